using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///Exposes the connect operation.
    /// </summary>
    public class WebDAVServerConnectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _RemoteAddress;
        internal int _RemotePort;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

		/// <summary>
		///The client remote address.
		/// </summary>
        public string RemoteAddress {
            get { return _RemoteAddress; }
        }

		/// <summary>
		///The client remote port.
		/// </summary>
        public int RemotePort {
            get { return _RemotePort; }
        }
			
    }

    /// <summary>
    ///Exposes the object copy/move operation.
    /// </summary>
    public class WebDAVServerCopyObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _OldPath;
        internal string _NewPath;
        internal bool _Overwrite;
        /// <summary>
        /// Depth is passed through as an int with no range check here.
        /// </summary>
        internal int _Depth;
        internal int _OperationStatus;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

		/// <summary>
		///The source virtual path.
		/// </summary>
        public string OldPath {
            get { return _OldPath; }
        }

		/// <summary>
		///The destination virtual path.
		/// </summary>
        public string NewPath {
            get { return _NewPath; }
        }

		/// <summary>
		///Whether to allow to overwrite an object.
		/// </summary>
        public bool Overwrite {
            get { return _Overwrite; }
        }

		/// <summary>
		///The required depth of recursive copying.
		/// </summary>
        public int Depth {
            get { return _Depth; }
        }

		/// <summary>
		///The status code to return to the client.
		///</p><p>A client-supplied value of 0 (default) indicates success. A positive value indicates a HTTP status code error which should be returned to the client.
		/// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
			
    }

    /// <summary>
    ///Exposes the create calendar operation.
    /// </summary>
    public class WebDAVServerCreateCalendarEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _OperationStatus;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

		/// <summary>
		///The requested virtual path.
		/// </summary>
        public string Path {
            get { return _Path; }
        }

		/// <summary>
		///The status code to return to the client.
		///</p><p>A client-supplied value of 0 (default) indicates success. A positive value indicates a HTTP status code error which should be returned to the client.
		/// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
			
    }

    /// <summary>
    ///Exposes the create collection operation.
    /// </summary>
    public class WebDAVServerCreateCollectionEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _OperationStatus;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

		/// <summary>
		///The requested virtual path.
		/// </summary>
        public string Path {
            get { return _Path; }
        }

		/// <summary>
		///The status code to return to the client.
		///</p><p>A client-supplied value of 0 (default) indicates success. A positive value indicates a HTTP status code error which should be returned to the client.
		/// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
			
    }

	/// <summary>
    ///Exposes the custom request operation.
    /// </summary>
    public class WebDAVServerCustomRequestEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _RequestMethod;
        internal string _Path;
        internal int _OperationStatus;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

		/// <summary>
		///The custom request method.
		/// </summary>
        public string RequestMethod {
            get { return _RequestMethod; }
        }

		/// <summary>
		///The requested virtual path.
		/// </summary>
        public string Path {
            get { return _Path; }
        }

		/// <summary>
		///The status code to return to the client.
		///</p><p>A client-supplied value of 0 (default) indicates success. A positive value indicates a HTTP status code error which should be returned to the client.
		/// </summary>
        public int OperationStatus {
            get { return _OperationStatus; }
            set { _OperationStatus = value; }
        }
			
    }
}
