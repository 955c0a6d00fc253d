using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Fires when a new signature is located in PDF document.</summary>
	public class PDFVerifierSignatureFoundEventArgs : EventArgs
	{
		/// <summary>
		/// IssuerRDN, SerialNumber and SubjectKeyID identify the signer's certificate even when
		/// CertFound is false.
		/// </summary>
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal bool _CertFound;
		/// <summary>
		/// The handler sets these two flags to choose which checks run; the signature check and the
		/// chain check can be turned on or off separately.
		/// </summary>
		internal bool _ValidateSignature;
		internal bool _ValidateChain;

		/// <summary>
		///   Identifies the index of the signature being validated.
		/// </summary>
		public int Index
		{
			get { return _Index; }
		}

		/// <summary>
		///   The label of the entity associated with the signature.
		/// </summary>
		public string EntityLabel
		{
			get { return _EntityLabel; }
		}

		/// <summary>
		///   The IssuerRDN of the certificate.
		/// </summary>
		public string IssuerRDN
		{
			get { return _IssuerRDN; }
		}

		/// <summary>
		///   The SerialNumber of the certificate.
		/// </summary>
		public byte[] SerialNumber
		{
			get { return _SerialNumber; }
		}

		/// <summary>
		///   The SubjectKeyID of the certificate.
		/// </summary>
		public byte[] SubjectKeyID
		{
			get { return _SubjectKeyID; }
		}

		/// <summary>
		///   Indicates whether the signer's certificate has been found.
		/// </summary>
		public bool CertFound
		{
			get { return _CertFound; }
		}

		/// <summary>
		///   Set to True if the signature should be verified.
		/// </summary>
		public bool ValidateSignature
		{
			// Set this to false to skip the cryptographic check of this signature.
			get { return _ValidateSignature; }
			set { _ValidateSignature = value; }
		}

		/// <summary>
		///   When set to True, signals the certificate chain to be validated.
		/// </summary>
		public bool ValidateChain
		{
			// Set this to false to skip building and validating the certificate chain for this
			// signature.
			get { return _ValidateChain; }
			set { _ValidateChain = value; }
		}
	}
#pragma warning restore
}
