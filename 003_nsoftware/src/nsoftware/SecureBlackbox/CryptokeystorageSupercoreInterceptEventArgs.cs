/*
 * Gives OnSupercoreIntercept handlers an operation number, an identifier and an object, all
 * read-only; Charset is set by the component.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class CryptokeystorageSupercoreInterceptEventArgs : EventArgs {
		private string _Charset;
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}

		internal int _opId;
		public int OpId {
			get { return _opId; }
		}

		internal string _id;
		public string Id {
			get { return _id; }
		}

		internal object _obj;
		public object Obj {
			get { return _obj; }
		}

	}
}
