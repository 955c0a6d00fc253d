/*
 * Arguments for an intercept event. They carry an operation number, a string id and the object
 * involved, and Charset is the only member with a public setter.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class OCSPManagerSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		public string Charset { 
			get {
				return _charset;
			} set {
				_charset = value;
			}
		}
		internal int _opId; public int OpId { 
			get {
				return _opId;
			}
		}
		internal string _id; public string Id { 
			get {
				return _id;
			}
		}
		/// <summary>
		/// The object being intercepted, handed over as a plain object.
		/// </summary>
		internal object _obj; public object Obj { 
			get {
				return _obj;
			}
		}

		public OCSPManagerSupercoreInterceptEventArgs() {
		}
	}
}
