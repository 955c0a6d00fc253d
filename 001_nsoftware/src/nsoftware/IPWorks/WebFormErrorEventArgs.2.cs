/*
 * Holds the error code and description from FireError or ReportEventError; ReportEventError leaves
 * Charset unset, so it stays null there.
 */
using System;
using CertificateTools;

namespace nsoftware.IPWorks {
    public class WebFormErrorEventArgs : EventArgs {
        #region Properties (WebFormErrorEventArgs)
        
        internal string Charset;
        
        internal int _ErrorCode;
        
        internal string _Description;
        public int ErrorCode { 
            get { return _ErrorCode; } 
        }
        public string Description { 
            get { return _Description; } 
        }
        
        #endregion
    }
}
