/*
 * Carries one message string as read-only event data; only code inside the assembly can set the
 * internal field behind it.
 */
using System;

namespace nsoftware.async.IPWorks {
    public class XmppSSLStatusEventArgs : System.EventArgs {

		public string Message { get { return _Message; } }

      #region Private Variables

      internal String Charset = null;

      internal string _Message;

      #endregion

    public XmppSSLStatusEventArgs() {
    }

    }
}
