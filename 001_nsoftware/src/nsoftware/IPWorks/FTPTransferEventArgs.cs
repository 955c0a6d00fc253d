/*
 * Reports transfer progress to handlers: direction, a byte count, percent done and the data as
 * bytes, with a text view of the same bytes.
 */
using System;

namespace nsoftware.IPWorks {

    public class FTPTransferEventArgs : EventArgs {
        public FTPTransferEventArgs() {}

        internal string Charset;
        internal int _Direction;
    
        public int Direction {
            get {
                return _Direction;
            }
        }

        internal long _BytesTransferred;
    
        public long BytesTransferred {
            get {
                return _BytesTransferred;
            }
        }

        internal int _PercentDone;
    
        public int PercentDone {
            get {
                return _PercentDone;
            }
        }

        internal byte[] _TextB;
    
        public byte[] TextB {
            get {
                return _TextB;
            }
        }
        /// <summary>
        /// Converted from TextB with this instance's Charset on every read, so the text and the
        /// bytes come from the same data.
        /// </summary>
        public string Text {
            get {
                return Asn1Support.EncodingHelper.ToText(TextB, Charset);
            }
        }

    }




}
