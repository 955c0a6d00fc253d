/*
 * Event data carrying only a connection id, set internally before the event is raised.
 */
using System;


namespace nsoftware.IPWorks {

public class TCPServerReadyToSendEventArgs : EventArgs {

	public TCPServerReadyToSendEventArgs() {}

	internal String Charset;

	internal String _ConnectionId;
	public String ConnectionId {
		get {
			return _ConnectionId;
		}
	}
}

}
