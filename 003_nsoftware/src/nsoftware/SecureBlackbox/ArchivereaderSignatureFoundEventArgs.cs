/*
 * Identifies a signer by issuer RDN, serial number and subject key ID, and reports through
 * CertFound whether a certificate was found. Handlers can set ValidateSignature and ValidateChain.
 */
using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   Provides data for the SignatureFound event.
	/// </summary>
	public class ArchivereaderSignatureFoundEventArgs : EventArgs {
	
		internal string Charset = null;
		internal string _IssuerRDN = null;
		public string IssuerRDN { get { return _IssuerRDN; } }
		internal byte[] _SerialNumber = null;
		public byte[] SerialNumber { get { return _SerialNumber; } }
		internal byte[] _SubjectKeyID = null;
		public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
		internal bool _CertFound = false;
		public bool CertFound { get { return _CertFound; } }
		/// <summary>
		/// Both validation flags start false, so each stays off unless a handler sets it to true.
		/// </summary>
		internal bool _ValidateSignature = false;
public bool ValidateSignature { get { return _ValidateSignature; } set { _ValidateSignature = value; } }
		internal bool _ValidateChain = false;
public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }
	
	}
	
}
