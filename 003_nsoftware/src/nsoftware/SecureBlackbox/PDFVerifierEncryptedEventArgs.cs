using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Fires when an encrypted document is being processed.</summary>
	public class PDFVerifierEncryptedEventArgs : EventArgs
	{
		/// <summary>
		/// The issuer, serial number and subject key ID identify the certificate used for
		/// decryption, so they only mean something when CertUsed is true.
		/// </summary>
		internal string Charset;
		internal bool _CertUsed;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		/// <summary>
		/// When true, the handler has to provide a credential, or else set SkipThis, because
		/// decryption cannot go ahead without one.
		/// </summary>
		internal bool _NeedCredential;
		internal bool _SkipThis;

		/// <summary>
		///   Indicates whether a certificate was used to derive a decryption key.
		/// </summary>
		public bool CertUsed
		{
			get { return _CertUsed; }
		}

		/// <summary>
		///   The Issuer of the certificate used.
		/// </summary>
		public string IssuerRDN
		{
			get { return _IssuerRDN; }
		}

		/// <summary>
		///   The SerialNumber of the certificate used.
		/// </summary>
		public byte[] SerialNumber
		{
			get { return _SerialNumber; }
		}

		/// <summary>
		///   The SubjectKeyIdentifier of the certificate used.
		/// </summary>
		public byte[] SubjectKeyID
		{
			get { return _SubjectKeyID; }
		}

		/// <summary>
		///   Indicates whether a credential must be supplied for successful decryption.
		/// </summary>
		public bool NeedCredential
		{
			get { return _NeedCredential; }
		}

		/// <summary>
		///   Set this parameter to True to skip the current document.
		/// </summary>
		public bool SkipThis
		{
			// Setting SkipThis makes the component pass over this encrypted document instead of
			// decrypting it.
			get { return _SkipThis; }
			set { _SkipThis = value; }
		}
	}
#pragma warning restore
}
