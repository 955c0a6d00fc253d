/*
 * Read-only event data for a server connection. It carries the connection id, a status code and
 * its description, all filled internally before the event is raised.
 */
using System;


namespace nsoftware.IPWorks {

public class TCPServerConnectedEventArgs : EventArgs {

	public TCPServerConnectedEventArgs() {}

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
