/*
 * Read-only event data holding a connection event name, a status code and a description. The
 * raising component fills the internal fields, which otherwise stay null or zero.
 */
using System;

using norviNor;

namespace nsoftware.IPWorks {
    public class ImapConnectionStatusEventArgs : EventArgs {

        internal String Charset = null;
        internal String _ConnectionEvent = null;
        internal int _StatusCode = 0;
        internal String _Description = null;

        public String ConnectionEvent {
            get { return _ConnectionEvent; }
        }

        public int StatusCode {
            get { return _StatusCode; }
        }

        public String Description {
            get { return _Description; }
        }

        public ImapConnectionStatusEventArgs() {
        }
    }
}
