using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///Information about errors during data delivery.
    /// </summary>
    public class WebDAVServerErrorEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal int _ErrorCode;
        internal bool _Fatal;
        internal bool _Remote;
        internal string _Description;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

		/// <summary>
		///Error code (see Error Codes for details).
		/// </summary>
        public int ErrorCode {
            get { return _ErrorCode; }
        }

		/// <summary>
		///Is it a fatal error? If it is, the connection will be closed after firing this event.
		/// </summary>
        public bool Fatal {
            get { return _Fatal; }
        }

		/// <summary>
		///Is it possible that the error is raised due to improper behavior of the remote host?
		/// </summary>
        public bool Remote {
            get { return _Remote; }
        }

		/// <summary>
		///Error message.
		/// </summary>
        public string Description {
            get { return _Description; }
        }
			
    }
}
