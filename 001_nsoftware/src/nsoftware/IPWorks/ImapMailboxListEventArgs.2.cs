using System;

using norviNor;

namespace nsoftware.IPWorks {
    /// <summary>
    /// One mailbox per event; each property may be null if the component does not set it.
    /// </summary>
    public class ImapMailboxListEventArgs : EventArgs {

        internal String Charset = null;
        internal String _Mailbox = null;
        internal String _Separator = null;
        internal String _Flags = null;

        /// <summary>
        /// Name of the mailbox, e.g. "Inbox."
        /// </summary>
        public String Mailbox {
            get { return _Mailbox; }
        }

        /// <summary>
        /// Hierarchy delimiter for the mailbox.
        /// </summary>
        public String Separator {
            // Kept as a string, so an empty or multi-character delimiter can be passed through
            // unchanged.
            get { return _Separator; }
        }

        /// <summary>
        /// A string of flags describing the mailbox and its properties.
        /// </summary>
        public String Flags {
            // All flags come together in one unparsed string; callers must split it themselves.
            get { return _Flags; }
        }

        public ImapMailboxListEventArgs() {
        }
    }
}
