using System;

namespace nsoftware.async.IPWorksEncrypt {
	/// <summary>
    ///   Event arguments supplied in OnRecipientInfo events of Smime related classes.
    /// </summary>

	public class SmimeRecipientInfoEventArgs : EventArgs
	{
		// Members
		internal string Charset = null;
		
		// Class data members
		internal string _Issuer = null;
		internal string _SerialNumber = null;
		internal string _SubjectKeyIdentifier = null;
		/// <summary>
		/// Null unless the recipient entry supplied an algorithm.
		/// </summary>
		internal string _EncryptionAlgorithm = null;
		
		/// <summary>
		/// Fields are filled internally after construction. Every property stays null unless it was
		/// set.
		/// </summary>
		public SmimeRecipientInfoEventArgs() : base () { }

		/// <summary>
    ///   The Issuer field of this RecipientInfo.
    /// </summary>
		public string Issuer {
			get {
				return _Issuer;
			}
		}

		/// <summary>
    ///   The serial number of the certificate attached to this RecipientInfo.
    /// </summary>
		public string SerialNumber {
			get {
				return _SerialNumber;
			}
		}

		/// <summary>
    ///   The Subject Key Identifier of the certificate attached to this RecipientInfo.
    /// </summary>
		public string SubjectKeyIdentifier {
			get {
				return _SubjectKeyIdentifier;
			}
		}

		/// <summary>
    ///   The encryption algorithm to use with the recipient.
    /// </summary>
		public string EncryptionAlgorithm {
			get {
				return _EncryptionAlgorithm;
			}
		}
		
	}
}
