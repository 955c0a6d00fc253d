/*
 * Read-only operation number, string id and untyped object; unlike the other argument types,
 * Charset is a public read-write property.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ArchiveWriterSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		public int OpId {
			get { return	_opId; }
		}

		public string Id {
			get { return	_id; }
		}

		public object Obj {
			get { return	_obj; }
		}

		public string Charset {
			get { return	_charset; }
			set { _charset = value; }
		}

	}
}
