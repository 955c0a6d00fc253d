using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Indicates that the chain element (CRL or OCSP responder certificate) needed to validate a certificate could not be located, and requests that the chain element be supplied by the caller.</summary>
	public class PDFVerifierChainElementNeededEventArgs : EventArgs
	{
		/// <summary>
		/// This event carries no output member, so an element the caller wants to supply has to be
		/// handed over some other way.
		/// </summary>
		internal string Charset;
		internal int _Kind;
		internal string _CertRDN;
		internal string _CACertRDN;

		/// <summary>
		///   Defines the kind of the chain element event.
		/// </summary>
		public int Kind
		{
			get { return _Kind; }
		}

		/// <summary>
		///   Contains the subject name of the certificate being validated.
		/// </summary>
		public string CertRDN
		{
			get { return _CertRDN; }
		}

		/// <summary>
		///   Contains the subject name of the certificate that issued the certificate being validated.
		/// </summary>
		public string CACertRDN
		{
			get { return _CACertRDN; }
		}

	}
#pragma warning restore
}
