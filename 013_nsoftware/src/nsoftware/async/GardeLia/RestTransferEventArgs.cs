using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the Transfer event.
	/// </summary>
	public class RestTransferEventArgs : EventArgs {
		
		/// <summary>
		///   The direction of this transfer.
		/// </summary>
		public int Direction { 
			get {
					return _Direction; }
		}
		
		/// <summary>
		///   The total number of bytes transferred thus far.
		/// </summary>
		public long BytesTransferred { 
			get {
					return _BytesTransferred; }
		}
		
		/// <summary>
		///   The percent of the transfer that's been completed; this is equal to (total number of bytes transferred / total size) * 100.
		/// </summary>
		public int PercentDone { 
			// Truncated to an int; for example, 250 of 1000 bytes gives 25.
			get {
					return _PercentDone; }
		}
		
		/// <summary>
		///   The last block of data transferred.
		/// </summary>
		public byte[] TextB { 
			get {
					return _TextB; }
		}
		/// <summary>
		///   The last block of data transferred.
		/// </summary>
		public string Text {
			get {
					// Decodes the same bytes as TextB with Charset on each read, which is costly
					// for large blocks read repeatedly.
					return TextCodec.i(TextB, Charset); }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Read by Text to decode _TextB; a null Charset is passed straight to the decoder.
		/// </summary>
		internal string Charset = null;
		internal int _Direction = 0;
		/// <summary>
		/// A long, so running totals past 2 GB do not overflow.
		/// </summary>
		internal long _BytesTransferred = 0;
		internal int _PercentDone = 0;
		internal byte[] _TextB = null;
		public RestTransferEventArgs() {   }
		#endregion
	}
}
