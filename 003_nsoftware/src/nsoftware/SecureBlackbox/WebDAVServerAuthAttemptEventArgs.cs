using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///Authentication attempt.
    /// </summary>
    public class WebDAVServerAuthAttemptEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _HTTPMethod;
        internal string _URI;
        internal string _AuthMethod;
        internal string _Username;
        internal string _Password;
        /// <summary>
        /// Only Allow is writable. All request details are read-only to the handler.
        /// </summary>
        internal bool _Allow;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

		/// <summary>
		///The HTTP method of the request.
		/// </summary>
        public string HTTPMethod {
            get { return _HTTPMethod; }
        }

		/// <summary>
		///The URI of the request.
		/// </summary>
        public string URI {
            get { return _URI; }
        }

		/// <summary>
		///The authentication method of the request.
		/// </summary>
        public string AuthMethod {
            get { return _AuthMethod; }
        }

		/// <summary>
		///The username of the request.
		/// </summary>
        public string Username {
            get { return _Username; }
        }

		/// <summary>
		///The password of the request.
		/// </summary>
        public string Password {
            get { return _Password; }
        }

		/// <summary>
		///Whether to allow the request.
		/// </summary>
        public bool Allow {
            get { return _Allow; }
            set { _Allow = value; }
        }
			
    }
}
