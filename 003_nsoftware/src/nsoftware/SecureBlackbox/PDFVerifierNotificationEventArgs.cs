using System;
using Core;

namespace nsoftware.SecureBlackbox
{
#pragma warning disable
	///<summary>Contains general notification messages output by the PDF verifier.</summary>
	public class PDFVerifierNotificationEventArgs : EventArgs
	{
		/// <summary>
		/// Both the ID and the parameter are free-form strings, so a handler has to match on
		/// EventID before it reads EventParam.
		/// </summary>
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		/// <summary>
		///   Identifies the event.
		/// </summary>
		public string EventID
		{
			get { return _EventID; }
		}

		/// <summary>
		///   Provides more information about the event.
		/// </summary>
		public string EventParam
		{
			get { return _EventParam; }
		}
	}
#pragma warning restore
}
