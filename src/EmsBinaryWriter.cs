namespace Ems.Common {
	using System;
	using System.IO;
	using System.Collections;

	public class EmsBinaryWriter {
		public const byte reserved=0;
		private uint checksum;
		private BinaryWriter file;
		private long position;
		private bool odd;

		// This variant supports a duplicate data stream, for failover
		// purposes.  Needless to say, performance gets worse.
		private EmsBinaryWriter master, standby;
		public EmsBinaryWriter( EmsBinaryWriter Master, EmsBinaryWriter Standby ) : this( null ) {
			master = Master;
			standby = Standby;
		}
		public void Write( byte b ) {
			doChecksum( b );
			if( file != null ) {
				file.Write( b );
			} else {
				if( master != null ) master.Write( b );
				if( standby != null ) standby.Write( b );
			}
		}
		public long Position { get { return position; } }
		public uint Checksum {
			get {
				// Reading the checksum can write a zero pad byte, which changes the output and
				// Position.
				if( odd ) Write( (byte)0 );
				return checksum;
			}
		}
		public EmsBinaryWriter( Stream Output ) {
			checksum = 0;
			ProcessEndOfFile();
			master = null;
			standby = null;
			if( Output != null ) {
				file = new BinaryWriter( Output );
			} else file = null;
		}

		public EmsBinaryWriter() : this( null ) {
		}

		public void Close() {
			ProcessEndOfFile();
			if( file != null ) file.Close();
		}

		/// <summary>
		/// Resets position and word parity but keeps the checksum; the returned count includes any
		/// pad byte.
		/// </summary>
		public long ProcessEndOfFile() {
			// Reading the checksum writes the padder byte if needed
			_ = Checksum;
			long p = position;
			odd = false;
			position = 0;
			return p;
		}

		/// <summary>
		/// Only the low 8 bits of the char are written.
		/// </summary>
		public void Write( char c ) { Write((byte)c); }

		public void Write( ushort u ) {
			byte b = (byte)(u >> 8);
			Write( b );
			b = (byte)u;
			Write( b );
		}

		public void Write( uint u ) {
			byte b = (byte)(u >> 24);
			Write( b );
			b = (byte)(u >> 16);
			Write( b );
			b = (byte)(u >> 8);
			Write( b );
			b = (byte)u;
			Write( b );
		}

		/// <summary>
		/// Write the given (bit) array, writing the whole array.
		/// </summary>
		public void Write( BitArray b) {
			Write( b, b.Count );
		}

		/// <summary>
		/// Write the given (bit) array, writing only as many bits as specified.
		/// </summary>
		public void Write( BitArray b, int howMany ) {
			// How many bytes is that?
			int howManyBytes = (howMany-1)/8;
			howManyBytes++;
			byte[] bytes = new byte[howManyBytes];
			new BitArray( b ) { Length = howMany }.CopyTo( bytes, 0 );
			// Little endian
			for( int i=howManyBytes; i>0; --i ) Write( bytes[i-1] );
		}

		/// <summary>
		/// Write the given string.
		/// </summary>
		public void Write( string s ) {
			foreach( char c in s ) {
				Write( c );
			}
			Write( (byte)0 );
		}

		public void WriteFixedString( string str, int len ) {
			WriteFixedString( str, len, '\0' ); // \0 by default
		}
		public void WriteFixedString( string str, uint len ) {
			WriteFixedString( str, (int)len, '\0' ); // \0 by default
		}
		/// <summary>
		/// Longer strings are cut to len and shorter ones padded: "AB" with len 4 writes
		/// 'A','B',0,0.
		/// </summary>
		public void WriteFixedString( string str, int len, char padder ) {
			if( len < 1 ) len = 1;
			string lenPad = new string( padder, len );
			string str1 = str + lenPad;
			for( int i=0; i<len; ++i ) Write( str1[i] );
		}
		public uint Pos {
			get {
				return (uint)file.Seek( 0, SeekOrigin.Current );
			}
			set {
				file.Seek( (int)value, SeekOrigin.Begin );
			}
		}

		/// <summary>
		/// Bytes are summed as big-endian 16-bit words: an even-position byte adds b&lt;&lt;8 and
		/// the next adds b, so 0x12 then 0x34 adds 0x1234.
		/// </summary>
		private void doChecksum( byte b ) {
			position++;
			if( odd ) checksum += b;
			else checksum += (uint)(b<<8); 
			odd = !odd;
		}
	}
}
