/*
 * Event-argument types carry the data for error, log, recipient-info and signer-certificate
 * events. Each exposes read-only public getters over internal fields, so only code inside this
 * assembly fills them in. Each also holds an internal Charset field for text decoding.
 */
using System;
using XmlEncryption;
using System.ComponentModel;
using System.Text;
namespace nsoftware.@async.IPWorksEncrypt {

	/// <summary>
	/// ErrorCode stays 0 and Description stays null unless assembly code sets the backing fields.
	/// </summary>
	public class CMSErrorEventArgs : EventArgs {
		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		public string Description {
			get {
				return _Description;
			}
		}
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	public class CMSLogEventArgs : EventArgs {
		public int LogLevel {
			get {
				return _LogLevel;
			}
		}
		public string Message {
			get {
				return _Message;
			}
		}
		public string LogType {
			get {
				return _LogType;
			}
		}
		internal string Charset = null;
		internal int _LogLevel = 0;
		internal string _Message = null;
		internal string _LogType = null;
	}

	public class CMSRecipientInfoEventArgs : EventArgs {
		public string Issuer {
			get {
				return _Issuer;
			}
		}
		public string SerialNumber {
			get {
				return _SerialNumber;
			}
		}
		public string SubjectKeyIdentifier {
			get {
				return _SubjectKeyIdentifier;
			}
		}
		public string EncryptionAlgorithm {
			get {
				return _EncryptionAlgorithm;
			}
		}
		internal string Charset = null;
		internal string _Issuer = null;
		internal string _SerialNumber = null;
		internal string _SubjectKeyIdentifier = null;
		internal string _EncryptionAlgorithm = null;
	}

	public class CMSSignerCertInfoEventArgs : EventArgs {
		public string Issuer {
			get {
				return _Issuer;
			}
		}
		public string SerialNumber {
			get {
				return _SerialNumber;
			}
		}
		public string SubjectKeyIdentifier {
			get {
				return _SubjectKeyIdentifier;
			}
		}
		/// <summary>
		/// Returns the stored array itself, so a handler that changes its bytes also changes what
		/// CertEncoded later decodes.
		/// </summary>
		public byte[] CertEncodedB {
			get {
				return _CertEncodedB;
			}
		}
		/// <summary>
		/// Decodes _CertEncodedB with the Charset field on every read, rather than caching a
		/// string.
		/// </summary>
		public string CertEncoded {
			get {
				return XmlEncryption.CharsetEncoding.GetString(_CertEncodedB, Charset);
			}
		}
		internal string Charset = null;
		internal string _Issuer = null;
		internal string _SerialNumber = null;
		internal string _SubjectKeyIdentifier = null;
		internal byte[] _CertEncodedB = null;
	}
} // end namespace
