using System;

namespace nsoftware.async.IPWorksEncrypt {
	using TextCodec = XmlEncryption.StringCodec;

	/// <summary>
    ///   Event arguments supplied in OnSignerCertInfo events of Smime related classes.
    /// </summary>

	public class SmimeSignerCertInfoEventArgs : EventArgs
	{
		// Members
		internal string Charset = null;
		// Class data members
		internal string _Issuer = null;
		internal string _SerialNumber = null;
		internal string _SubjectKeyIdentifier = null;
		internal byte[] _CertEncodedB = null;
		
		/// <summary>
		/// Fields are filled internally after construction. Every property stays null unless it was
		/// set.
		/// </summary>
		public SmimeSignerCertInfoEventArgs() : base () { }

		/// <summary>
    ///   The Issuer field of this SignerInfo.
    /// </summary>
		public string Issuer {
			get {
				return _Issuer;
			}
		}

		/// <summary>
    ///   The serial number of the certificate attached to this SignerInfo.
    /// </summary>
		public string SerialNumber {
			get {
				return _SerialNumber;
			}
		}

		/// <summary>
    ///   The Subject Key Identifier of the certificate attached to this SignerInfo.
    /// </summary>
		public string SubjectKeyIdentifier {
			get {
				return _SubjectKeyIdentifier;
			}
		}

		/// <summary>
    ///   The certificate attached to this SignerInfo.
    /// </summary>
		public byte[] CertEncodedB {
			get {
				// Returns the stored array itself, so changes made by a handler show up in later
				// reads, including CertEncoded.
				return _CertEncodedB;
			}
		}

		/// <summary>
    ///   The certificate attached to this SignerInfo.
    /// </summary>
		public string CertEncoded {
			get {
#pragma warning disable 0618
				// Decodes on every read using Charset, which may be null. Each call builds a new
				// string from the current bytes.
				return TextCodec.s(CertEncodedB, Charset);
#pragma warning restore 0618
			}
		}
		
	}
}
