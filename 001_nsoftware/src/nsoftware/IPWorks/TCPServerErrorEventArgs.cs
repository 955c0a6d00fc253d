/*
 * Read-only event data for an error on a connection. It holds the connection id, an error code and
 * its description, set internally before raising.
 */
using System;


namespace nsoftware.IPWorks {

public class TCPServerErrorEventArgs : EventArgs {

	public TCPServerErrorEventArgs() {}

	internal String Charset;

	internal String _ConnectionId;
	public String ConnectionId {
		get {
			return _ConnectionId;
		}
	}

	internal int _ErrorCode;
	public int ErrorCode {
		get {
			return _ErrorCode;
		}
	}

	internal String _Description;
	public String Description {
		get {
			return _Description;
		}
	}
}

}
