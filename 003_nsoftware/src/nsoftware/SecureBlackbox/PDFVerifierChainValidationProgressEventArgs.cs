using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Reports the progress of the chain validation.</summary>
	public class PDFVerifierChainValidationProgressEventArgs : EventArgs
	{
		/// <summary>
		/// EventKind is a string code here, unlike the integer Kind used by the download and needed
		/// events.
		/// </summary>
		internal string Charset;
		internal string _EventKind;
		internal string _CertRDN;
		internal string _CACertRDN;
		internal int _Action;

		/// <summary>
		///   Contains a code describing the event.
		/// </summary>
		public string EventKind
		{
			get { return _EventKind; }
		}

		/// <summary>
		///   The SubjectRDN of the certificate being processed.
		/// </summary>
		public string CertRDN
		{
			get { return _CertRDN; }
		}

		/// <summary>
		///   The SubjectRDN of the CA certificate of the certificate being processed.
		/// </summary>
		public string CACertRDN
		{
			get { return _CACertRDN; }
		}

		/// <summary>
		///   Allows the application to specify which action to undertake.
		/// </summary>
		public int Action
		{
			// Action is read back after the handler returns and chooses the next step in chain
			// validation.
			get { return _Action; }
			set { _Action = value; }
		}
	}
#pragma warning restore
}
