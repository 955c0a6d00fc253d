/*
 * Event data describing one CMS recipient: the library fills the internal fields, and handlers
 * read the issuer, serial number, subject key identifier and encryption algorithm through
 * read-only properties. Any field left unset reads as null.
 */
using System;
using nsoftware.async.IPWorksEncrypt;

namespace nsoftware.async.IPWorksEncrypt {
	using ipc220B;
 public class CmsRecipientInfoEventArgs : EventArgs {		
		public string Issuer { get { return _Issuer; } }
		public string SerialNumber { get { return _SerialNumber; } }
		public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }
		public string EncryptionAlgorithm { get { return _EncryptionAlgorithm; } }
		internal string Charset = null;
		internal string _Issuer = null;
		internal string _SerialNumber = null;
		internal string _SubjectKeyIdentifier = null;
		internal string _EncryptionAlgorithm = null;
		public CmsRecipientInfoEventArgs() {
		}
	}
}
