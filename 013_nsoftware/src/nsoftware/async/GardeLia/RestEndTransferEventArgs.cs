using System;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	/// <summary>
	///   The arguments to the EndTransfer event.
	/// </summary>
	public class RestEndTransferEventArgs : EventArgs {
		
		/// <summary>
		///   The direction of this transfer.
		/// </summary>
		public int Direction { 
			get {
					return _Direction; }
		}
		
		#region Internal Implementation
		
		/// <summary>
		/// Charset is unused; Direction defaults to 0 until the component sets the transfer's
		/// direction.
		/// </summary>
		internal string Charset = null;
		internal int _Direction = 0;
		public RestEndTransferEventArgs() { }
		#endregion
	}
}
