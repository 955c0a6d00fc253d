using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///Exposes the disconnect operation.
    /// </summary>
    public class WebDAVServerDisconnectEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }
			
    }
}
