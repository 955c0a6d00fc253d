using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///When data is being received and decrypted, contains the decrypted data.
    /// </summary>
    public class WebDAVServerDataEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal byte[] _Buffer;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

		/// <summary>
		///The decrypted data.
		/// </summary>
        public byte[] Buffer {
            get { return _Buffer; }
        }
			
    }
}
