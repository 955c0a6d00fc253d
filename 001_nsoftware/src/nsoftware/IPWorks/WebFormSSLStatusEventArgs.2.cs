/*
 * Carries one secure-connection progress message from FireSSLStatus, plus the charset captured at
 * raise time.
 */
using System;
using CertificateTools;

namespace nsoftware.IPWorks {
    public class WebFormSSLStatusEventArgs : EventArgs {
        #region Properties (WebFormSSLStatusEventArgs)
        
        internal string Charset;
        
        internal string _Message;
        public string Message { 
            get { return _Message; } 
        }
        
        #endregion
    }
}
