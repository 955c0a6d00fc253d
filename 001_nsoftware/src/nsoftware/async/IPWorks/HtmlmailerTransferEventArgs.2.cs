using System;

namespace nsoftware.@async.IPWorks {
    /// <summary>
    ///   Information about the size and progress of an upcoming data transfer.
    /// </summary>
    public class HtmlmailerTransferEventArgs : EventArgs {
        /// <summary>
        ///   Indicates the direction of the transfer.
        /// </summary>
        public int Direction { get { return _Direction; } }
        /// <summary>
        /// Zero until the event is raised with a real direction value.
        /// </summary>
        internal int _Direction = 0;

        /// <summary>
        ///   Total bytes transferred as of this event.
        /// </summary>
        public long BytesTransferred { get { return _BytesTransferred; } }
        /// <summary>
        /// Running total for the whole transfer, not the size of TextB; long so large transfers
        /// fit.
        /// </summary>
        internal long _BytesTransferred = 0;

        /// <summary>
        ///   Percent of the transfer that has been completed.
        /// </summary>
        public int PercentDone { get { return _PercentDone; } }
        /// <summary>
        /// Percent of the whole transfer done; zero until the event sets it.
        /// </summary>
        internal int _PercentDone = 0;

        /// <summary>
        ///   The latest block of data transferred.
        /// </summary>
        public byte[] TextB { get { return _TextB; } }
        /// <summary>
        /// Only the latest block; Text decodes this array with Charset on each read.
        /// </summary>
        internal byte[] _TextB = null;

        /// <summary>
        ///   The latest block of data transferred.
        /// </summary>
        public string Text { get { return norviNor.XQG.E(TextB, Charset); } }

        /// <summary>
        /// Charset used by Text to decode TextB.
        /// </summary>
        internal string Charset = null;

        /// <summary>
        /// Creates a new HtmlmailerTransferEventArgs.
        /// </summary>
        public HtmlmailerTransferEventArgs() {}
    }
    
}
