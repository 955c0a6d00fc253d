/*
 * Progress data for a TFTP server transfer: connection id, direction, bytes transferred so far and
 * percent done. It also carries the transferred chunk as raw bytes, with a string view derived
 * from those bytes.
 */
using System;
using norviNor;
namespace nsoftware.@async.IPWorks {
    public class TftpserverTransferEventArgs : EventArgs {
        public TftpserverTransferEventArgs() {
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
        public long BytesTransferred {
            get {
                return _BytesTransferred;
            }
        }
        public int PercentDone {
            get {
                return _PercentDone;
            }
        }
        public byte[] TextB {
            get {
                // The array itself is returned, not a copy, so a handler that modifies it also
                // changes what Text later yields.
                return _TextB;
            }
        }
        public String Text {
            get {
                // Text is not stored; each read passes the raw bytes and Charset through XQG.E, so
                // it reflects the current values of both fields.
                return XQG.E(TextB, Charset);
            }
        }
        internal String Charset = null;
        internal String _ConnectionId = null;
        internal int _Direction = 0;
        /// <summary>
        /// BytesTransferred is a long, so counts beyond the int range still fit.
        /// </summary>
        internal long _BytesTransferred = 0;
        internal int _PercentDone = 0;
        internal byte[] _TextB = null;
    }
}
