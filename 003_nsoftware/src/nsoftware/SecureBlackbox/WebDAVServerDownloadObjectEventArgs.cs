using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///Exposes the object download operation.
    /// </summary>
    public class WebDAVServerDownloadObjectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _Path;
        internal long _RestartAt;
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
		///The data offset from which downloading should commence.
		///</p><p>Assigning a positive value to this parameter allows to restart the downloading process after an interruption or request a specific portion of the object.
		/// </summary>
        public long RestartAt {
            get { return _RestartAt; }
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
