/*
 * Holds the error code and description reported when an asynchronous WebSocket server operation
 * completes; both are set through internal fields and exposed read-only.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class WebSocketServerAsyncCompletedEventArgs : EventArgs {
		#region Private Properties
		internal int _ErrorCode;
		internal string _Description;
		#endregion

		#region Public Properties
		public int ErrorCode { get{ return _ErrorCode; }}
		public string Description { get{ return _Description; }}
		#endregion
	
	}
}
