/*
 * Event data for the start of a TFTP server transfer, shaped like the end-transfer arguments: a
 * read-only connection id and integer direction.
 */
using System;
using norviNor;
namespace nsoftware.@async.IPWorks {
    public class TftpserverStartTransferEventArgs : EventArgs {
        public TftpserverStartTransferEventArgs() {
        }
        public String ConnectionId {
            get {
                return _ConnectionId;
            }
        }
        public int Direction {
            get {
                return _Direction;
            }
        }
        /// <summary>
        /// Charset is held here but none of this class's properties read it.
        /// </summary>
        internal String Charset = null;
        internal String _ConnectionId = null;
        internal int _Direction = 0;
    }
}
