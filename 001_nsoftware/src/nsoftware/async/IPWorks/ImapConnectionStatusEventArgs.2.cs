/*
 * Carries a connection event name, status code and description to handlers through read-only
 * properties.
 */
using System;

namespace nsoftware.@async.IPWorks {
public class ImapConnectionStatusEventArgs : EventArgs {

	public String ConnectionEvent {
		get {
			return this._ConnectionEvent;
		}
	}
	/// <summary>
	/// Null until set internally; handlers cannot assign it.
	/// </summary>
	internal String _ConnectionEvent = null;

	public int StatusCode {
		get {
			return this._StatusCode;
		}
	}
	internal int _StatusCode = 0;

	public String Description {
		get {
			return this._Description;
		}
	}
	internal String _Description = null;

	internal string Charset = null;

}

}
