using System;

using norviNor;

namespace nsoftware.IPWorks {
    /// <summary>
    /// One header field per event; the Charset field is stored but not used by these properties.
    /// </summary>
    public class ImapHeaderEventArgs : EventArgs {

        internal String Charset = null;
        internal String _Field = null;
        internal String _Value = null;

        /// <summary>
        /// Field name, e.g. "Content-Type"
        /// </summary>
        public String Field {
            get { return _Field; }
        }

        /// <summary>
        /// Field value, e.g. "text/plain".
        /// </summary>
        public String Value {
            // Returned as received, with no decoding applied in this class.
            get { return _Value; }
        }

        public ImapHeaderEventArgs() {
        }
    }
}
