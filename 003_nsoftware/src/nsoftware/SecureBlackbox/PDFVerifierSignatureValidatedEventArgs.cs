using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Fires when a PDF signature is validated.</summary>
	public class PDFVerifierSignatureValidatedEventArgs : EventArgs
	{
		/// <summary>
		/// The certificate identifiers here match those reported by the SignatureFound event that
		/// had the same Index.
		/// </summary>
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal int _ValidationResult;
		internal bool _Cancel;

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
		///   Contains the signature validation result.
		/// </summary>
		public int ValidationResult
		{
			get { return _ValidationResult; }
		}

		/// <summary>
		///   When set to True, cancels the validation process.
		/// </summary>
		public bool Cancel
		{
			// If a handler sets this to true, processing stops once this signature result has been
			// reported.
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
#pragma warning restore
}
