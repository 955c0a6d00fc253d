/*
 * Describes one authentication attempt on a connection as read-only values: the HTTP method, URI,
 * auth method, username and password. Allow is the only value a handler can change.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerAuthAttemptEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _HTTPMethod;
		internal string _URI;
		internal string _AuthMethod;
		internal string _Username;
		internal string _Password;
		/// <summary>
		/// _Allow starts false, so a handler that leaves Allow untouched reports false.
		/// </summary>
		internal bool _Allow;
		
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		
		public string HTTPMethod {
			get { return _HTTPMethod; }
		}
		
		public string URI {
			get { return _URI; }
		}
		
		public string AuthMethod {
			get { return _AuthMethod; }
		}
		
		public string Username {
			get { return _Username; }
		}
		
		public string Password {
			get { return _Password; }
		}
		
		public bool Allow {
			get { return _Allow; }
			set { _Allow = value; }
		}
		
		public DCAuthWebServerAuthAttemptEventArgs() : base() { }
	}
}
