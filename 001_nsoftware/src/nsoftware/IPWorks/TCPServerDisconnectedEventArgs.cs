/*
 * Read-only event data for a closed connection. It carries the connection id, a status code and
 * its description, all filled internally before raising.
 */
using System;


namespace nsoftware.IPWorks {

public class TCPServerDisconnectedEventArgs : EventArgs {

	public TCPServerDisconnectedEventArgs() {}

	internal String Charset;

	internal String _ConnectionId;
	public String ConnectionId {
		get {
			return _ConnectionId;
		}
	}

	internal int _StatusCode;
	public int StatusCode {
		get {
			return _StatusCode;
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
