using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Reports an error. All values are get-only. The sign of ErrorCode tells where the error came
	/// from, Fatal marks its severity, and Remote marks the side it happened on.
	/// </summary>
	public class SFTPServerErrorEventArgs : System.EventArgs {
		// The ID of the connection.
		internal long _ConnectionID;

		// The error code; a positive value points to an error which originates from the Server class.
		internal int _ErrorCode;

		// This value is True for a critical error, and False if the error is minor.
		internal bool _Fatal;

		// A value indicating whether the error occured on the server (True) or client (False) side.
		internal bool _Remote;

		// A description of the error, if available.
		internal string _Description;

		/// <summary>Returns the ID of the connection.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns the error code; a positive value points to an error which originates from the Server class.</summary>
		public int ErrorCode { get { return _ErrorCode; } }
		/// <summary>Returns this value is True for a critical error, and False if the error is minor.</summary>
		public bool Fatal { get { return _Fatal; } }
		/// <summary>Returns a value indicating whether the error occured on the server (True) or client (False) side.</summary>
		public bool Remote { get { return _Remote; } }
		/// <summary>Returns a description of the error, if available.</summary>
		public string Description { get { return _Description; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
