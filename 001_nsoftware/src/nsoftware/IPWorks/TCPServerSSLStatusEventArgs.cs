/*
 * Read-only event data pairing a connection id with a status message text.
 */
using System;


namespace nsoftware.IPWorks {

public class TCPServerSSLStatusEventArgs : EventArgs {

	public TCPServerSSLStatusEventArgs() {}

	internal String Charset;

	internal String _ConnectionId;
	public String ConnectionId {
		get {
			return _ConnectionId;
		}
	}

	internal String _Message;
	public String Message {
		get {
			return _Message;
		}
	}
}

}
