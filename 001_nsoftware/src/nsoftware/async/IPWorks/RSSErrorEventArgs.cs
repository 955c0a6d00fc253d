/*
 * Carries an error code and its text description to an RSS error handler; both are read-only to
 * handlers and filled through internal fields.
 */
using System;
using System.ComponentModel;
using System.Threading;


namespace nsoftware.@async.IPWorks {
public class RSSErrorEventArgs : AsyncEventArgs {
internal String Charset;

	internal int _ErrorCode;
	internal String _Description;

	public RSSErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken)  {
	}

	public int ErrorCode {
		get { return _ErrorCode;}
	}

	public String Description {
		get { return _Description;}
	}

}
}
