/*
 * Gives a handler the connection ID and URI, which it can only read. Handled is writable so the
 * handler can report back.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerOptionsRequestEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal string _URI;
		internal bool _Handled;
		public long ConnectionID { get { return _ConnectionID; } }
		public string URI { get { return _URI; } }
		public bool Handled { get { return _Handled; } set { _Handled = value; } }
    }
}
