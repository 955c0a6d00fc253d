/*
 * Describes a server certificate to handlers: its encoded bytes, a text view of those bytes,
 * subject, issuer and a status string. Accept is the only property with a setter, so it is the
 * only value a handler can change.
 */
using System;

namespace nsoftware.IPWorks {

    public class FTPSSLServerAuthenticationEventArgs : EventArgs {
        public FTPSSLServerAuthenticationEventArgs() {}

        internal string Charset;
        internal byte[] _CertEncodedB;
    
        public byte[] CertEncodedB {
            get {
                return _CertEncodedB;
            }
        }
        /// <summary>
        /// Decodes CertEncodedB with this instance's Charset each time it is read, with no caching.
        /// </summary>
        public string CertEncoded {
            get {
                return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset);
            }
        }

        internal string _CertSubject;
    
        public string CertSubject {
            get {
                return _CertSubject;
            }
        }

        internal string _CertIssuer;
    
        public string CertIssuer {
            get {
                return _CertIssuer;
            }
        }

        internal string _Status;
    
        public string Status {
            get {
                return _Status;
            }
        }

        internal bool _Accept;
    
        public bool Accept {
            get {
                return _Accept;
            }
            set {
                _Accept = value;
            }
        }

    }




}
