/*
 * Carries the progress values from one FireTransfer call: direction, byte count, percent done and
 * the data chunk as bytes.
 */
using System;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
    public class WebFormTransferEventArgs : EventArgs {
        #region Properties (WebFormTransferEventArgs)
        
        internal string Charset;
        
        internal int _Direction;
        
        internal long _BytesTransferred;
        
        internal int _PercentDone;
        
        /// <summary>
        /// The array FireTransfer received, stored as the same reference rather than a copy.
        /// </summary>
        internal byte[] _TextB;
        public int Direction { 
            get { return _Direction; } 
        }
        public long BytesTransferred { 
            get { return _BytesTransferred; } 
        }
        public int PercentDone { 
            get { return _PercentDone; } 
        }
        public byte[] TextB { 
            get { return _TextB; } 
        }
        /// <summary>
        /// Decodes TextB with the Charset set by FireTransfer each time it is read.
        /// </summary>
        public string Text {
            get { return EncodingHelper.ToText(_TextB, Charset); }
        }
        
        #endregion
    }
}
