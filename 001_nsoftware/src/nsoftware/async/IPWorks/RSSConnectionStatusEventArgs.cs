using System;
using System.ComponentModel;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Event data for each connection step. ConnectionEvent names the step, and StatusCode with
/// Description gives its outcome. All are read-only to handlers.
/// </summary>
public class RSSConnectionStatusEventArgs : AsyncEventArgs {
internal String Charset;

	internal String _ConnectionEvent;
	internal int _StatusCode;
	internal String _Description;

	public RSSConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The type of connection event that has occurred.
	/// 
	/// </summary>
	public String ConnectionEvent {
		get { return _ConnectionEvent;}
	}

	/// <summary>
	/// The status code of the event.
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
