using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports the end of an async call. It has no connection ID and no Charset field, unlike the
	/// other event classes here. The sign of ErrorCode tells where an error came from.
	/// </summary>
	public class SFTPServerAsyncCompletedEventArgs : System.EventArgs {
		// The error code; a positive value points to an error which originates from the SBSFTPServer class.
		internal int _ErrorCode;

		// A description of the error, if available.
		internal string _Description;

		/// <summary>Returns the error code; a positive value points to an error which originates from the SBSFTPServer class.</summary>
		public int ErrorCode { get { return _ErrorCode; } }
		/// <summary>Returns a description of the error, if available.</summary>
		public string Description { get { return _Description; } }
	}
}
