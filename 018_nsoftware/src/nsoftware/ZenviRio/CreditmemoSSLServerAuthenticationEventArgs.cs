/*
 * Carries a server certificate's raw bytes, subject, issuer and status to handlers during SSL
 * server authentication, with Accept as the only value a handler can change.
 */
using System;
using App.Transactions;

namespace nsoftware.ZenviRio {
    public class CreditmemoSSLServerAuthenticationEventArgs : EventArgs {
        internal String Charset = null;

        internal byte[] _CertEncodedB = null;
        public byte[] CertEncodedB {
            get {
                return _CertEncodedB;
            }
        }
        /// <summary>
        /// Recomputed on each read by converting the raw bytes with this object's Charset.
        /// </summary>
        public String CertEncoded {
            get {
                return CertificateTextEncoder.G(this.CertEncodedB, this.Charset);
            }
        }

        internal String _CertSubject = null;
        public String CertSubject {
            get {
                return _CertSubject;
            }
        }

        internal String _CertIssuer = null;
        public String CertIssuer {
            get {
                return _CertIssuer;
            }
        }

        internal String _Status = null;
        public String Status {
            get {
                return _Status;
            }
        }

        /// <summary>
        /// Starts false; a handler must set it to true to report acceptance.
        /// </summary>
        internal bool _Accept = false;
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
