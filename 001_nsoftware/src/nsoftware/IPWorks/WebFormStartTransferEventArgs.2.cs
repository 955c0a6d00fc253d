/*
 * Carries the direction value passed to FireStartTransfer, plus the request object's charset at
 * raise time.
 */
using System;
using CertificateTools;

namespace nsoftware.IPWorks {
    public class WebFormStartTransferEventArgs : EventArgs {
        #region Properties (WebFormStartTransferEventArgs)
        
        internal string Charset;
        
        internal int _Direction;
        public int Direction { 
            get { return _Direction; } 
        }
        
        #endregion
    }
}
