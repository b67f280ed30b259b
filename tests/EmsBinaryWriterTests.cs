/*
 * Checks the writer's byte format by writing into memory streams and comparing the bytes produced:
 * big-endian values, terminated or fixed-length strings, bit arrays written last byte first, a
 * word-sum checksum that pads odd counts, seeking, mirroring to two writers, and counting with no
 * stream.
 */
namespace Ems.Common.Tests {
	using System;
	using System.IO;
	using System.Collections;
	using Xunit;

	public class EmsBinaryWriterTests {
		/// <summary>
		/// Runs the write calls against a fresh writer over a memory stream and returns every byte
		/// it produced.
		/// </summary>
		static byte[] Bytes( Action<EmsBinaryWriter> write ) {
			MemoryStream ms = new MemoryStream();
			write( new EmsBinaryWriter( ms ) );
			return ms.ToArray();
		}

		[Fact]
		public void ValuesAreBigEndian() {
			// The char 0x0141 yields only 0x41, so a char goes out as one byte.
			Assert.Equal( new byte[] { 0x01, 0x41, 0x12, 0x34, 0x89, 0xAB, 0xCD, 0xEF },
				Bytes( w => { w.Write( (byte)0x01 ); w.Write( '\u0141' ); w.Write( (ushort)0x1234 ); w.Write( 0x89ABCDEFu ); } ) );
		}

		[Fact]
		public void StringsAreTerminatedOrFixedLength() {
			Assert.Equal( new byte[] { 0x41, 0x42, 0 }, Bytes( w => w.Write( "AB" ) ) );
			Assert.Equal( new byte[] { 0 }, Bytes( w => w.Write( "" ) ) );
			// A length shorter than the text truncates it; a longer one pads with zero, or with
			// the given fill char.
			Assert.Equal( new byte[] { 0x41, 0x42, 0x43 }, Bytes( w => w.WriteFixedString( "ABCD", 3 ) ) );
			Assert.Equal( new byte[] { 0x41, 0x42, 0, 0 }, Bytes( w => w.WriteFixedString( "AB", 4u ) ) );
			Assert.Equal( new byte[] { 0x41, 0x20, 0x20 }, Bytes( w => w.WriteFixedString( "A", 3, ' ' ) ) );
			// Length 0 still writes one character.
			Assert.Equal( new byte[] { 0x41 }, Bytes( w => w.WriteFixedString( "AB", 0 ) ) );
		}

		[Fact]
		public void BitArraysWriteLastByteFirst() {
			BitArray b = new BitArray( new byte[] { 0x01, 0x80 } );
			// A bit count of 8 keeps only the first byte; 12 rounds up to two bytes, the second
			// all zero, which is written first.
			Assert.Equal( new byte[] { 0x80, 0x01 }, Bytes( w => w.Write( b ) ) );
			Assert.Equal( new byte[] { 0x01 }, Bytes( w => w.Write( b, 8 ) ) );
			Assert.Equal( new byte[] { 0x00, 0x01 }, Bytes( w => w.Write( b, 12 ) ) );
			// Five set bits padded to 16 give 0x1F and a zero byte, reversed.
			Assert.Equal( new byte[] { 0x00, 0x1F }, Bytes( w => w.Write( new BitArray( 5, true ), 16 ) ) );
		}

		[Fact]
		public void ChecksumSumsWordsAndPadsOddCount() {
			MemoryStream ms = new MemoryStream();
			EmsBinaryWriter w = new EmsBinaryWriter( ms );
			w.Write( (byte)0x12 ); w.Write( (byte)0x34 ); w.Write( (byte)0x56 );
			// 0x12,0x34 sum as 0x1234 and the lone 0x56 as 0x5600; Position, read after Checksum
			// here, counts the zero pad byte.
			Assert.Equal( 0x1234u + 0x5600u, w.Checksum );
			Assert.Equal( new byte[] { 0x12, 0x34, 0x56, 0 }, ms.ToArray() );
			Assert.Equal( 4, w.Position );
		}

		[Fact]
		public void EndOfFileResetsPositionAndKeepsChecksum() {
			EmsBinaryWriter w = new EmsBinaryWriter( new MemoryStream() );
			w.Write( "AB" );
			// Three bytes written, yet 4 is returned, the count padded to even.
			Assert.Equal( 4, w.ProcessEndOfFile() );
			Assert.Equal( 0, w.Position );
			w.Write( (ushort)0x0102 );
			// The checksum carries across the end of file.
			Assert.Equal( 0x4142u + 0x0102u, w.Checksum );
		}

		[Fact]
		public void PosSeeksTheStream() {
			Assert.Equal( new byte[] { 0x01, 0xFF, 0x03, 0x04 }, Bytes( w => {
				w.Write( 0x01020304u );
				Assert.Equal( 4u, w.Pos );
				// Seeking back to offset 1 makes the next byte overwrite 0x02.
				w.Pos = 1;
				w.Write( (byte)0xFF );
			} ) );
		}

		[Fact]
		public void FailoverSendsEveryByteToBoth() {
			MemoryStream m = new MemoryStream(), s = new MemoryStream(), only = new MemoryStream();
			EmsBinaryWriter master = new EmsBinaryWriter( m ), standby = new EmsBinaryWriter( s );
			// Bytes written through w reach both inner writers, each keeping its own position and
			// checksum.
			EmsBinaryWriter w = new EmsBinaryWriter( master, standby );
			w.Write( (ushort)0x1234 ); w.Write( (byte)0x56 );
			foreach( EmsBinaryWriter x in new[] { master, standby } ) {
				Assert.Equal( 3, x.Position );
				Assert.Equal( 0x1234u + 0x5600u, x.Checksum );
			}
			Assert.Equal( new byte[] { 0x12, 0x34, 0x56, 0 }, m.ToArray() );
			Assert.Equal( m.ToArray(), s.ToArray() );
			// A null master is allowed; the standby alone gets the bytes.
			new EmsBinaryWriter( null, new EmsBinaryWriter( only ) ).Write( "A" );
			Assert.Equal( new byte[] { 0x41, 0 }, only.ToArray() );
		}

		[Fact]
		public void NoOutputStillCounts() {
			// With no stream, writes still advance Position and the checksum.
			EmsBinaryWriter w = new EmsBinaryWriter();
			w.Write( "AB" );
			Assert.Equal( 3, w.Position );
			Assert.Equal( 0x4142u, w.Checksum );
		}

		[Fact]
		public void ClosePadsAndClosesTheStream() {
			MemoryStream ms = new MemoryStream();
			EmsBinaryWriter w = new EmsBinaryWriter( ms );
			w.Write( (byte)0x07 );
			// Close pads the odd byte count with a zero before closing the stream.
			w.Close();
			Assert.False( ms.CanWrite );
			Assert.Equal( new byte[] { 0x07, 0 }, ms.ToArray() );
		}
	}
}
