/*
 * Carries the values FireSetCookie receives for one cookie: name, value, expiry, domain, path and
 * secure flag, all read-only to handlers. The expiry stays the string given and is not parsed into
 * a date.
 */
using System;
using CertificateTools;

namespace nsoftware.IPWorks {
    public class WebFormSetCookieEventArgs : EventArgs {
        #region Properties (WebFormSetCookieEventArgs)
        
        internal string Charset;
        
        internal string _Name;
        
        internal string _Value;
        
        internal string _Expires;
        
        internal string _Domain;
        
        internal string _Path;
        
        internal bool _Secure;
        public string Name { 
            get { return _Name; } 
        }
        public string Value { 
            get { return _Value; } 
        }
        public string Expires { 
            get { return _Expires; } 
        }
        public string Domain { 
            get { return _Domain; } 
        }
        public string Path { 
            get { return _Path; } 
        }
        public bool Secure { 
            get { return _Secure; } 
        }
        
        #endregion
    }
}
