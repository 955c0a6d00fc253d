/*
 * Event data holding an operation number, an ID string and an untyped object, all read-only, plus
 * a Charset a handler can set; here Charset is a public property backed by _charset, not an
 * internal field.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierSupercoreInterceptEventArgs : System.EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		public int OpId {
			get { return _opId; }
		}

		public string Id {
			get { return _id; }
		}

		public object Obj {
			get { return _obj; }
		}

		public string Charset {
			set { _charset = value; }
			get { return _charset; }
		}

		public XAdESVerifierSupercoreInterceptEventArgs() : base() {
		}
	}
}
