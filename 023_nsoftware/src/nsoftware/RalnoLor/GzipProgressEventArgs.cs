using System;
using Archiving;

namespace nsoftware.RalnoLor {
	/// <summary>The event arguments for the Progress event. </summary>
	public class GzipProgressEventArgs : EventArgs {
		internal string Charset = null;
		
		internal byte[] _DataB = null;
		/// <summary>
		///  A portion of the data being compressed/decompressed. 
		/// </summary>
		public byte[] DataB { get { return _DataB;} }
	
		///  <summary>A string representation of DataB, encoded in the charset of this event.</summary>
		///  <remarks>
		///  A portion of the data being compressed/decompressed.
		///  </remarks>
		public string Data { get { return TextCodec2.s(DataB, Charset);} }
		internal string _Filename = null;
		/// <summary>
		///  The name of the file being read/written 
		/// </summary>
		public string Filename { get { return _Filename;} }
	
		/// <summary>
		/// A long, so it can hold counts for files larger than 2 GB.
		/// </summary>
		internal long _BytesProcessed = 0L;
		/// <summary>
		///  The number of bytes processed so far. 
		/// </summary>
		public long BytesProcessed { get { return _BytesProcessed;} }
	
		/// <summary>
		/// Counts across all files, not only the current one.
		/// </summary>
		internal int _PercentProcessed = 0;
		/// <summary>
		///  Percentage progress even when working with multiple files. 
		/// </summary>
		public int PercentProcessed { get { return _PercentProcessed;} }
	
	}
}
