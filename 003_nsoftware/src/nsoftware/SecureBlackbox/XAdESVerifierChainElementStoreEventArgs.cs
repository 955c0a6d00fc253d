/*
 * Event data that hands a handler a kind and a byte body, and lets it set URI, the only writable
 * value here.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierChainElementStoreEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Kind;
		internal byte[] _Body;
		internal string _URI;

		public int Kind {
			get { return _Kind; }
		}

		/// <summary>
		/// Body returns the stored array itself rather than a copy, so any edit to its contents is
		/// seen by everyone holding it.
		/// </summary>
		public byte[] Body {
			get { return _Body; }
		}

		public string URI {
			set { _URI = value; }
			get { return _URI; }
		}

		public XAdESVerifierChainElementStoreEventArgs() : base() {
		}
	}
}
