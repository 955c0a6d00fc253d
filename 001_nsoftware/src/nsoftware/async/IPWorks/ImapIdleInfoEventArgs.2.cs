/*
 * Carries a message to handlers with a Cancel flag, the only public property here a handler can
 * set; it starts false.
 */
using System;

namespace nsoftware.@async.IPWorks {
public class ImapIdleInfoEventArgs : EventArgs {

	public String Message {
		get {
			return this._Message;
		}
	}
	internal String _Message = null;

	public bool Cancel {
			get {
				return this._Cancel;
			}
			set {
				this._Cancel = value;
			}
		}
	internal bool _Cancel = false;

	internal string Charset = null;

}

}
