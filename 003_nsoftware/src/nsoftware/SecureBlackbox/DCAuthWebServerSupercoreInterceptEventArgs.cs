/*
 * Carries an operation number, an ID string and an untyped object. Unlike the other event classes
 * here, its charset is public and writable.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerSupercoreInterceptEventArgs : EventArgs {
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
			get { return _charset; }
			set { _charset = value; }
		}
		
		public DCAuthWebServerSupercoreInterceptEventArgs() : base() { }
	}
}
