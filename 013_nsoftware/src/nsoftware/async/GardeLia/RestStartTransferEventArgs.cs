using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the StartTransfer event.
	/// </summary>
	public class RestStartTransferEventArgs : EventArgs {
		
		/// <summary>
		///   The direction of the transfer.
		/// </summary>
		public int Direction { 
			get {
					return _Direction; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused; Direction defaults to 0 until the component sets it for the starting
		/// transfer.
		/// </summary>
		internal string Charset = null;
		internal int _Direction = 0;
		public RestStartTransferEventArgs() { }
		#endregion
	}
}
