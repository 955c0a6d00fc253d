/*
 * Carries the redirect location and an Accept flag. Accept is the only writable member, and
 * FireRedirect copies its final value back to the caller's array.
 */
using System;
using CertificateTools;

namespace nsoftware.IPWorks {
    public class WebFormRedirectEventArgs : EventArgs {
        #region Properties (WebFormRedirectEventArgs)
        
        internal string Charset;
        
        internal string _Location;
        
        internal bool _Accept;
        public string Location { 
            get { return _Location; } 
        }
        public bool Accept { 
            get { return _Accept; } 
            set { _Accept = value;  }
        }
        
        #endregion
    }
}
