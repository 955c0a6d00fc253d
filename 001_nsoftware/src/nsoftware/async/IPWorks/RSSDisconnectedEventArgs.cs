using System;
using System.ComponentModel;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Event data raised when a connection closes. Status code and description are set inside the
/// library and are read-only to handlers.
/// </summary>
public class RSSDisconnectedEventArgs : AsyncEventArgs {
internal String Charset;

	internal int _StatusCode;
	internal String _Description;

	public RSSDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The status code indicating the success or failure of the disconnection.
	/// 
	/// </summary>
	public int StatusCode {
		get { return _StatusCode;}
	}

	/// <summary>
	/// A text description of the status code.
	/// 
	/// </summary>
	public String Description {
		get { return _Description;}
	}

}
}
