/*
 * Event data whose only public member is a writable Cancel flag, false unless a handler or
 * internal code sets it.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierDocumentLoadedEventArgs : System.EventArgs {
		internal string Charset;
		internal bool _Cancel;

		public bool Cancel {
			set { _Cancel = value; }
			get { return _Cancel; }
		}

		public XAdESVerifierDocumentLoadedEventArgs() : base() {
		}
	}
}
