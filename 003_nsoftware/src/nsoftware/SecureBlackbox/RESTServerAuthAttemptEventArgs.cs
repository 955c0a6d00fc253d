/*
 * Passes a handler the connection ID, HTTP method, URI, authentication method, username and
 * password, all read-only. The handler sends its decision back through the writable Allow
 * property. The internal Charset field has no public accessor.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerAuthAttemptEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal string _HTTPMethod;
		internal string _URI;
		internal string _AuthMethod;
		internal string _Username;
		internal string _Password;
		internal bool _Allow;
		public long ConnectionID { get { return _ConnectionID; } }
		public string HTTPMethod { get { return _HTTPMethod; } }
		public string URI { get { return _URI; } }
		public string AuthMethod { get { return _AuthMethod; } }
		public string Username { get { return _Username; } }
		public string Password { get { return _Password; } }
		public bool Allow { get { return _Allow; } set { _Allow = value; } }
    }
}
