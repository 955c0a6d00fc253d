using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///Exposes the browse operation.
    /// </summary>
    public class WebDAVServerBeforeBrowseEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

    /// <summary>
    ///Exposes the object copy/move operation.
    /// </summary>
    public class WebDAVServerBeforeCopyObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _OldPath;
        /// <summary>
        /// Source path of the copy or move. NewPath holds the destination.
        /// </summary>
        internal string _NewPath;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

    /// <summary>
    ///Exposes the create calendar operation.
    /// </summary>
    public class WebDAVServerBeforeCreateCalendarEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

    /// <summary>
    ///Exposes the create collection operation.
    /// </summary>
    public class WebDAVServerBeforeCreateCollectionEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

	 /// <summary>
    ///Exposes the custom request operation.
    /// </summary>
    public class WebDAVServerBeforeCustomRequestEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _RequestMethod;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

    /// <summary>
    ///Exposes the object download operation.
    /// </summary>
    public class WebDAVServerBeforeDownloadObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

    /// <summary>
    ///Exposes the lock operation.
    /// </summary>
    public class WebDAVServerBeforeLockObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

    /// <summary>
    ///Exposes the lock refresh operation.
    /// </summary>
    public class WebDAVServerBeforeRefreshLockEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

    /// <summary>
    ///Exposes the object remove operation.
    /// </summary>
    public class WebDAVServerBeforeRemoveObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

    /// <summary>
    ///Exposes the object rename operation.
    /// </summary>
    public class WebDAVServerBeforeRenameObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _OldPath;
        internal string _NewPath;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

	 /// <summary>
    ///Incoming request.
    /// </summary>
    public class WebDAVServerBeforeRequestEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _HTTPMethod;
        internal string _URL;
        internal bool _Accept;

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
		///The URL of the request.
		/// </summary>
        public string URL {
            get { return _URL; }
        }

		/// <summary>
		///Whether to accept the request.
		/// </summary>
        public bool Accept {
            get { return _Accept; }
            set { _Accept = value; }
        }
			
    }

	/// <summary>
    ///Exposes the set attributes operation.
    /// </summary>
    public class WebDAVServerBeforeSetAttributesEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

    /// <summary>
    ///Exposes the unlock operation.
    /// </summary>
    public class WebDAVServerBeforeUnlockObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }

    /// <summary>
    ///Exposes the object upload operation.
    /// </summary>
    public class WebDAVServerBeforeUploadObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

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
		///The action to take.
		/// </summary>
        public int Action {
            get { return _Action; }
            set { _Action = value; }
        }
			
    }
}
