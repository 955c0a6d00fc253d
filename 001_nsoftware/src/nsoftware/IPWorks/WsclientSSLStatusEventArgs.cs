/*
 * Carries a status message as event data; Message reads the internally assigned _Message field.
 */
using System;

namespace nsoftware.IPWorks {
    public class WsclientSSLStatusEventArgs : EventArgs {
		public string Message { get { return _Message; } }
        internal string Charset = null;
        internal string _Message = null;
        public WsclientSSLStatusEventArgs() { }
    }
}
