using System;

using norviNor;

namespace nsoftware.IPWorks {
    /// <summary>
    /// Reports which transfer has ended; the value is set by the component when the event fires.
    /// </summary>
    public class ImapEndTransferEventArgs : EventArgs {

        internal String Charset = null;
        internal int _Direction = 0;

        /// <summary>
        /// The direction of the data. It can be 0 (download) or 1 (upload).
        /// </summary>
        public int Direction {
            // Only the values 0 and 1 are documented; nothing here enforces that range.
            get { return _Direction; }
        }

        public ImapEndTransferEventArgs() {
        }
    }
}
