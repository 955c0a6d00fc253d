/*
 * Passes handlers a message and an integer direction, both read-only, defaulting to null and 0.
 */
using System;

namespace nsoftware.@async.IPWorks {
public class ImapPITrailEventArgs : EventArgs {

	public int Direction {
		get {
			return this._Direction;
		}
	}
	internal int _Direction = 0;

	public String Message {
		get {
			return this._Message;
		}
	}
	internal String _Message = null;

	internal string Charset = null;

}

}
