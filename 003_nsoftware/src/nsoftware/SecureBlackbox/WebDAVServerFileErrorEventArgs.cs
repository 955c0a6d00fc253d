using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///Information about errors during file processing.
    /// </summary>
    public class WebDAVServerFileErrorEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _FileName;
        internal int _ErrorCode;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

		/// <summary>
		///The path of the file that was being processed when the error occured.
		/// </summary>
        public string FileName {
            get { return _FileName; }
        }

		/// <summary>
		///An error code.
		/// </summary>
        public int ErrorCode {
            get { return _ErrorCode; }
        }
			
    }
}
