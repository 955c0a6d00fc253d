/*
 * Carries the direction value passed to FireEndTransfer, plus the request object's charset at
 * raise time.
 */
using System;
using CertificateTools;

namespace nsoftware.IPWorks {
    public class WebFormEndTransferEventArgs : EventArgs {
        #region Properties (WebFormEndTransferEventArgs)
        
        internal string Charset;
        
        internal int _Direction;
        public int Direction { 
            get { return _Direction; } 
        }
        
        #endregion
    }
}
