using System;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// [DO NOT USE DIRECTLY. This class is intended to be used only as an "argument" for the event it's named for.] Provides information for the Supercore Intercept event.
	/// </summary>
	public class MailwriterSupercoreInterceptEventArgs: System.EventArgs {

		/// <summary>
		/// Read-only to handlers; written only through the internal field.
		/// </summary>
		internal int _opId;
		public int OpId { 
			get {
				return _opId;
			}
		}
		internal string _id = null;
		public string Id  { 
			get {
				return _id;
			}
		}
		internal object _obj = null;
		public object Obj  { 
			get {
				return _obj;
			}
		}
		/// <summary>
		/// Charset is the only member a handler can set; the others are filled internally before
		/// the event is raised.
		/// </summary>
		internal string _charset = null;
		public string Charset  { 
			get {
				return _charset;
			} 
			set { 
				_charset = value;
			}
		}

		public MailwriterSupercoreInterceptEventArgs() {
		}
	}
}
