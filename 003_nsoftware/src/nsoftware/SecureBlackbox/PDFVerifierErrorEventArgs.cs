using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Error and warning information from the PDF verifier.</summary>
	public class PDFVerifierErrorEventArgs : EventArgs
	{
		/// <summary>
		/// The same event carries both errors and warnings, so the code alone does not show how
		/// severe an entry is.
		/// </summary>
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		/// <summary>
		///   Represents an error or warning code.
		/// </summary>
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}

		/// <summary>
		///   Contains a textual description of an event.
		/// </summary>
		public string Description
		{
			get { return _Description; }
		}
	}
#pragma warning restore
}
