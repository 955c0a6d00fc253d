/*
 * Offers a redirect location read-only, plus an Accept flag. Accept starts false and is the only
 * value a handler can change.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapRedirectEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Location = null;
		internal bool _Accept = false;

		public string Location { get { return _Location; } }

		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

	}

}
