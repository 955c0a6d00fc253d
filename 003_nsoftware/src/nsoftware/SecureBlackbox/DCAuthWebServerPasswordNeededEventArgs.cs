/*
 * Asks a handler for a password, naming what it is needed for along with an Id. The handler may
 * fill in Password or set Cancel.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerPasswordNeededEventArgs : EventArgs {
		internal string Charset;
		internal string _NeededFor;
		internal string _Id;
		internal string _Password;
		/// <summary>
		/// Cancel starts false and Password starts null, so an untouched handler cancels nothing
		/// and supplies no password.
		/// </summary>
		internal bool _Cancel;
		
		public string NeededFor {
			get { return _NeededFor; }
		}
		
		public string Id {
			get { return _Id; }
		}
		
		public string Password {
			get { return _Password; }
			set { _Password = value; }
		}
		
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
		
		public DCAuthWebServerPasswordNeededEventArgs() : base() { }
	}
}
