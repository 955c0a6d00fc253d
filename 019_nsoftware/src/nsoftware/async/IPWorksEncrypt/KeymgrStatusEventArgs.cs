/*
 * Hands a status message to handlers as a read-only string.
 */
using System;
namespace nsoftware.@async.IPWorksEncrypt {
	public class KeymgrStatusEventArgs : EventArgs {
		internal string Charset = null;

		public string Message {
			get { return _Message; }
		}
		internal string _Message = null;
	}
}
