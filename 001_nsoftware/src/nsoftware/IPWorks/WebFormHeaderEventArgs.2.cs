/*
 * Holds one header field name and its value from FireHeader, read-only to handlers, plus the
 * charset captured at raise time.
 */
using System;
using CertificateTools;

namespace nsoftware.IPWorks {
    public class WebFormHeaderEventArgs : EventArgs {
        #region Properties (WebFormHeaderEventArgs)
        
        internal string Charset;
        
        internal string _Field;
        
        internal string _Value;
        public string Field { 
            get { return _Field; } 
        }
        public string Value { 
            get { return _Value; } 
        }
        
        #endregion
    }
}
