/*
 * Passes one SSL status message to an RSS handler; handlers can read the message but not set it,
 * since its field is internal.
 */
using System;
using System.Threading;


namespace nsoftware.@async.IPWorks {
public class RSSSSLStatusEventArgs : AsyncEventArgs {
internal String Charset;

	internal String _Message;

	public RSSSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	/// <summary>
	/// Message received from the host.
	/// 
	/// </summary>
	public String Message {
		get { return _Message;}
	}

}
}
