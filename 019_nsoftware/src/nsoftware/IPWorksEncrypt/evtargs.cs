/*
 * Two event argument types describe CMS recipients and signer certificates through read-only
 * public properties. Each property returns an internal backing field, so only code in the same
 * assembly can fill values in before handing the object to handlers, and all values stay null
 * until then. The signer type also exposes its certificate bytes as text by passing them and
 * Charset to ipc220B.QED.O.
 */
using System;

namespace nsoftware.IPWorksEncrypt {
    public class CmsRecipientInfoEventArgs : EventArgs {
        internal String Charset = null;
        public String Issuer {
            get {
                return _Issuer;
            }
        }
        internal String _Issuer = null;

        public String SerialNumber {
            get {
                return _SerialNumber;
            }
        }
        internal String _SerialNumber = null;

        public String SubjectKeyIdentifier {
            get {
                return _SubjectKeyIdentifier;
            }
        }
        internal String _SubjectKeyIdentifier = null;

        public String EncryptionAlgorithm {
            get {
                return _EncryptionAlgorithm;
            }
        }
        internal String _EncryptionAlgorithm = null;

        public CmsRecipientInfoEventArgs() {}
    }

    public class CmsSignerCertInfoEventArgs : EventArgs {
        /// <summary>
        /// Null unless set internally; it is handed unchanged to the conversion in CertEncoded.
        /// </summary>
        internal String Charset = null;
        public String Issuer {
            get {
                return _Issuer;
            }
        }
        internal String _Issuer = null;

        public String SerialNumber {
            get {
                return _SerialNumber;
            }
        }
        internal String _SerialNumber = null;

        public String SubjectKeyIdentifier {
            get {
                return _SubjectKeyIdentifier;
            }
        }
        internal String _SubjectKeyIdentifier = null;

        public byte[] CertEncodedB {
            get {
                return _CertEncodedB;
            }
        }
        /// <summary>
        /// If this stays null, CertEncoded passes null to the conversion call.
        /// </summary>
        internal byte[] _CertEncodedB = null;
        /// <summary>
        /// Computed on every read, not cached, so each access repeats the conversion.
        /// </summary>
        public string CertEncoded{
            get{
                return ipc220B.QED.O(CertEncodedB, Charset);
            }
        }
        public CmsSignerCertInfoEventArgs() {}
    }
}
