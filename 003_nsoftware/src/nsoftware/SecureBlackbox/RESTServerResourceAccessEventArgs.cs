/*
 * Gives a handler the connection ID, HTTP method and URI, all read-only. The handler can write two
 * things back: the Allow flag and a RedirectURI string.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerResourceAccessEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal string _HTTPMethod;
		internal string _URI;
		internal bool _Allow;
		internal string _RedirectURI;
		public long ConnectionID { get { return _ConnectionID; } }
		public string HTTPMethod { get { return _HTTPMethod; } }
		public string URI { get { return _URI; } }
		public bool Allow { get { return _Allow; } set { _Allow = value; } }
		public string RedirectURI { get { return _RedirectURI; } set { _RedirectURI = value; } }
    }
}
