/*
 * Carries the server certificate from FireSSLServerAuthentication as raw bytes, with its subject,
 * issuer and status. Accept is the handler's only writable member.
 */
using System;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
    public class WebFormSSLServerAuthenticationEventArgs : EventArgs {
        #region Properties (WebFormSSLServerAuthenticationEventArgs)
        
        internal string Charset;
        
        internal byte[] _CertEncodedB;
        
        internal string _CertSubject;
        
        internal string _CertIssuer;
        
        internal string _Status;
        
        internal bool _Accept;
        public byte[] CertEncodedB { 
            get { return _CertEncodedB; } 
        }
        /// <summary>
        /// Decodes the raw certificate bytes with the charset captured when the args were built;
        /// each read decodes again.
        /// </summary>
        public string CertEncoded {
            get { return EncodingHelper.ToText(_CertEncodedB, Charset); }
        }
        public string CertSubject { 
            get { return _CertSubject; } 
        }
        public string CertIssuer { 
            get { return _CertIssuer; } 
        }
        public string Status { 
            get { return _Status; } 
        }
        /// <summary>
        /// FireSSLServerAuthentication copies the final value back to its accept[0], even if the
        /// handler threw.
        /// </summary>
        public bool Accept { 
            get { return _Accept; } 
            set { _Accept = value;  }
        }
        
        #endregion
    }
}
