/*
 * Exposes the connection ID, URI and HTTP method read-only. Handled is the only property a handler
 * can write back, so it is the only answer this object can carry.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerCustomRequestEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal string _URI;
		internal string _HTTPMethod;
		internal bool _Handled;
		public long ConnectionID { get { return _ConnectionID; } }
		public string URI { get { return _URI; } }
		public string HTTPMethod { get { return _HTTPMethod; } }
		public bool Handled { get { return _Handled; } set { _Handled = value; } }
    }
}
