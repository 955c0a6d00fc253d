/*
 * Carries an error code and description to handlers; both default to 0 and null unless set
 * internally.
 */
using System;

namespace nsoftware.@async.IPWorks {
public class ImapErrorEventArgs : EventArgs {

	public int ErrorCode {
		get {
			return this._ErrorCode;
		}
	}
	internal int _ErrorCode = 0;

	public String Description {
		get {
			return this._Description;
		}
	}
	internal String _Description = null;

	internal string Charset = null;

}

}
