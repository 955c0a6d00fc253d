/*
 * Gives a handler the connection ID and the ServerName string, both read-only. The writable Abort
 * flag lets the handler pass back a request to abort.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerTLSHandshakeEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal string _ServerName;
		internal bool _Abort;
		public long ConnectionID { get { return _ConnectionID; } }
		public string ServerName { get { return _ServerName; } }
		public bool Abort { get { return _Abort; } set { _Abort = value; } }
    }
}
