using System;
using System.ComponentModel;
using System.Threading;


namespace nsoftware.@async.IPWorks {
/// <summary>
/// Event data for the server's status line: HTTP version, numeric status code and its text, for
/// example 1.1, 200 and OK.
/// </summary>
public class RSSStatusEventArgs : AsyncEventArgs {
internal String Charset;

	internal String _HTTPVersion;
	internal int _StatusCode;
	internal String _Description;

	public RSSStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// The HTTP version of the server response.
	/// 
	/// </summary>
	public String HTTPVersion {
		get { return _HTTPVersion;}
	}

	/// <summary>
	/// The status code for the response from the server.
	/// 
	/// </summary>
	public int StatusCode {
		get { return _StatusCode;}
	}

	/// <summary>
	/// The accompanying text description for the status code.
	/// 
	/// </summary>
	public String Description {
		get { return _Description;}
	}

}
}
