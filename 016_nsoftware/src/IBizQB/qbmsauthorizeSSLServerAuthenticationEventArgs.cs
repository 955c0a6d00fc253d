/*
 * Carries one server certificate to event handlers as read-only bytes, text, subject, issuer and
 * status. Accept is the only writable member, so it is how a handler records its decision.
 */
using System; 
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {	
    public class QbmsauthorizeSSLServerAuthenticationEventArgs : EventArgs {
        /// <summary>
        /// Internal fields are set from within the assembly; outside code reaches them only through
        /// the properties below.
        /// </summary>
        internal byte[] _CertEncodedB;
        internal string _CertSubject;
        internal string _CertIssuer;
        internal string _Status;
        internal bool _Accept;

        public byte[] CertEncodedB { 
            get {
                // Returns the stored array itself, so changing its elements changes what later
                // reads of CertEncodedB and CertEncoded see.
                byte[] retval = _CertEncodedB;
                return retval;
            }
        }
        public string CertEncoded { 
            get {
                // Converted from the same bytes by ByteConverter.ToText on every read; nothing is
                // cached.
                String retval = ByteConverter.ToText(CertEncodedB);
                return retval;
            }
        }
        public string CertSubject { 
            get {
                String retval = _CertSubject;
                return retval;
            }
        }
        public string CertIssuer { 
            get {
                String retval = _CertIssuer;
                return retval;
            }
        }
        public string Status { 
            get {
                String retval = _Status;
                return retval;
            }
        }
        public bool Accept { 
            get {
                bool retval = _Accept;
                return retval;
            }
            // A handler's choice is stored straight in _Accept.
            set {_Accept = value;}
        }
    }
}
