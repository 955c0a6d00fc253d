/*
 * Carries an event's byte buffer, readable directly or as text decoded using Charset.
 */
using System;
using Archiving;

namespace nsoftware.@async.RalnoLor {
	public class ZipStreamDecompressedDataEventArgs : EventArgs {
		internal string Charset = null;
		internal byte[] _DataB = null;
		public byte[] DataB { get { return _DataB; } }
		/// <summary>
		/// Decoding repeats on every read.
		/// </summary>
		public string Data { get { return TextCodec2.Decode (DataB, Charset); } }

	} // ZipStreamDecompressedDataEventArgs
}
