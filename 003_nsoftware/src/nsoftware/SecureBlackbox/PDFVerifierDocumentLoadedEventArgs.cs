using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Reports a successful load of a document.</summary>
	public class PDFVerifierDocumentLoadedEventArgs : EventArgs
	{
		/// <summary>
		/// Cancel is the only data this event carries.
		/// </summary>
		internal string Charset;
		internal bool _Cancel;

		/// <summary>
		///   Set this parameter to True to abort the processing.
		/// </summary>
		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
#pragma warning restore
}
