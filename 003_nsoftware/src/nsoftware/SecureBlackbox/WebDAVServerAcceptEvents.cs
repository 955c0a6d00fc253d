using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///Exposes information on a pending incoming connection.
    /// </summary>
    public class WebDAVServerAcceptEventArgs : EventArgs {
        /// <summary>
        /// Charset is internal and has no public accessor, so handlers cannot read or set it.
        /// </summary>
        internal string Charset;
        internal string _RemoteAddress;
        internal int _RemotePort;
        /// <summary>
        /// The handler's value in Accept decides whether the connection is kept. The default value
        /// depends on what the server fills in before raising the event.
        /// </summary>
        internal bool _Accept;

		/// <summary>
		///The IP address of the client.
		/// </summary>
        public string RemoteAddress {
            get { return _RemoteAddress; }
        }

		/// <summary>
		///The port number of the client.
		/// </summary>
        public int RemotePort {
            get { return _RemotePort; }
        }

		/// <summary>
		///Indicates whether the server should accept the connection.
		/// </summary>
        public bool Accept {
            get { return _Accept; }
            set { _Accept = value; }
        }
			
    }

    /// <summary>
    ///Exposes the browse operation.
    /// </summary>
    public class WebDAVServerAfterBrowseEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        /// <summary>
        /// Only the status is writable. Path and ConnectionID are fixed before the handler runs.
        /// </summary>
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
    ///Exposes the object copy/move operation.
    /// </summary>
    public class WebDAVServerAfterCopyObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _OldPath;
        internal string _NewPath;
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
        public string OldPath {
            get { return _OldPath; }
        }

		/// <summary>
		///The requested virtual path.
		/// </summary>
        public string NewPath {
            get { return _NewPath; }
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
    public class WebDAVServerAfterCreateCalendarEventArgs : EventArgs {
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
    public class WebDAVServerAfterCreateCollectionEventArgs : EventArgs {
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
    public class WebDAVServerAfterCustomRequestEventArgs : EventArgs {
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

    /// <summary>
    ///Exposes the lock operation.
    /// </summary>
    public class WebDAVServerAfterLockObjectEventArgs : EventArgs {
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
    ///Exposes the lock refresh operation.
    /// </summary>
    public class WebDAVServerAfterRefreshLockEventArgs : EventArgs {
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
    ///Exposes the object remove operation.
    /// </summary>
    public class WebDAVServerAfterRemoveObjectEventArgs : EventArgs {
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
    ///Exposes the object rename operation.
    /// </summary>
    public class WebDAVServerAfterRenameObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _OldPath;
        internal string _NewPath;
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
        public string OldPath {
            get { return _OldPath; }
        }

		/// <summary>
		///The requested virtual path.
		/// </summary>
        public string NewPath {
            get { return _NewPath; }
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
    ///Exposes the set attributes operation.
    /// </summary>
    public class WebDAVServerAfterSetAttributesEventArgs : EventArgs {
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
    ///Exposes the unlock operation.
    /// </summary>
    public class WebDAVServerAfterUnlockObjectEventArgs : EventArgs {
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
}
