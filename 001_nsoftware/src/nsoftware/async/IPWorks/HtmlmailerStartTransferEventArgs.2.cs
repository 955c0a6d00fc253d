using System;

namespace nsoftware.@async.IPWorks {
    /// <summary>
    ///   Information about an upcoming data transfer.
    /// </summary>
    public class HtmlmailerStartTransferEventArgs : EventArgs {
        /// <summary>
        ///   Indicates the direction of the transfer.
        /// </summary>
        public int Direction { get { return _Direction; } }
        /// <summary>
        /// Zero until the event is raised with a real direction value.
        /// </summary>
        internal int _Direction = 0;

        /// <summary>
        /// Charset kept for text conversion, matching the other HTMLMailer event data classes.
        /// </summary>
        internal string Charset = null;

        /// <summary>
        /// Creates a new HtmlmailerStartTransferEventArgs.
        /// </summary>
        public HtmlmailerStartTransferEventArgs() {}
    }
    
}
