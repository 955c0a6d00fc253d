/*
 * Event data for an incoming connection request, giving the remote address and port.
 */
using System;


namespace nsoftware.IPWorks {

public class TCPServerConnectionRequestEventArgs : EventArgs {

	public TCPServerConnectionRequestEventArgs() {}

	internal String Charset;

	internal String _Address;
	public String Address {
		get {
			return _Address;
		}
	}

	internal int _Port;
	public int Port {
		get {
			return _Port;
		}
	}

	/// <summary>
	/// Accept is the only member a handler can write back to the component.
	/// </summary>
	internal bool _Accept;
	public bool Accept {
		get {
			return _Accept;
		}
		set {
			_Accept = value;
		}
	}
}

}
