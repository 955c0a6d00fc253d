using System;
using System.ComponentModel;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Event data for a finished connection attempt. Values are set inside the library and are
/// read-only to handlers.
/// </summary>
public class RSSConnectedEventArgs : AsyncEventArgs {
internal String Charset;

	internal int _StatusCode;
	internal String _Description;

	public RSSConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The status code indicating the success or failure of the connection.
	/// 
	/// </summary>
	public int StatusCode {
		get { return _StatusCode;}
	}

	/// <summary>
	/// A text description of the status code. In case of a failure this will often provide some insight into its cause.
	/// 
	/// </summary>
	public String Description {
		get { return _Description;}
	}

}
}
