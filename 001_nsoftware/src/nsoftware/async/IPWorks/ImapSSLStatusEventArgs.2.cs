/*
 * Passes a single read-only message to handlers; it is null unless set internally.
 */
using System;

namespace nsoftware.@async.IPWorks {
public class ImapSSLStatusEventArgs : EventArgs {

	public String Message {
		get {
			return this._Message;
		}
	}
	internal String _Message = null;

	internal string Charset = null;

}

}
