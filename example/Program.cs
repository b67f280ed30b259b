/*
 * Writes one sample record through a writer that forwards each byte to two file writers, so the
 * named file and its .standby copy match.
 */
namespace Ems.Common.Example {
	using System;
	using System.IO;
	using System.Collections;

	public static class Program {
		public static void Main( string[] args ) {
			EmsBinaryWriter master = new EmsBinaryWriter( File.Create( args[0] ) );
			EmsBinaryWriter standby = new EmsBinaryWriter( File.Create( args[0] + ".standby" ) );
			EmsBinaryWriter w = new EmsBinaryWriter( master, standby );
			w.WriteFixedString( "PUMP1", 8 );
			w.Write( (ushort)42 );
			w.Write( 100000u );
			w.Write( new BitArray( new bool[] { true, false, true } ) );
			w.Write( "running" );
			// ProcessEndOfFile returns the byte count and resets the position to zero, while the
			// checksum keeps its value.
			Console.WriteLine( "bytes: " + w.ProcessEndOfFile() );
			Console.WriteLine( "checksum: 0x" + w.Checksum.ToString( "X" ) );
			master.Close();
			standby.Close();
		}
	}
}
