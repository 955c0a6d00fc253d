using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Fires when an element of a certificate chain is validated.</summary>
	public class PDFVerifierChainValidatedEventArgs : EventArgs
	{
		/// <summary>
		/// The component fills these fields before raising the event; Cancel is the only one it
		/// reads back afterwards.
		/// </summary>
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _SubjectRDN;
		internal int _ValidationResult;
		internal int _ValidationDetails;
		internal bool _Cancel;

		/// <summary>
		///   Identifies the index of the certificate being validated.
		/// </summary>
		public int Index
		{
			get { return _Index; }
		}

		/// <summary>
		///   Contains the label of the entity associated with the validated element.
		/// </summary>
		public string EntityLabel
		{
			get { return _EntityLabel; }
		}

		/// <summary>
		///   Contains the subject name of the certificate being validated.
		/// </summary>
		public string SubjectRDN
		{
			get { return _SubjectRDN; }
		}

		/// <summary>
		///   Contains the validation result for the certificate.
		/// </summary>
		public int ValidationResult
		{
			get { return _ValidationResult; }
		}

		/// <summary>
		///   Details the validation process and status of the certificate being validated.
		/// </summary>
		public int ValidationDetails
		{
			get { return _ValidationDetails; }
		}

		/// <summary>
		///   When set to True, cancels the validation process.
		/// </summary>
		public bool Cancel
		{
			// If a handler sets this to true, validation stops after the element that was just
			// reported.
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
#pragma warning restore
}
