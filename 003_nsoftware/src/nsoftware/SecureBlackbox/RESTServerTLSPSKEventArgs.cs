/*
 * Passes the connection ID and Identity read-only. PSK and Ciphersuite are both writable, so a
 * handler can supply each of them as a string.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerTLSPSKEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal string _Identity;
		internal string _PSK;
		internal string _Ciphersuite;
		public long ConnectionID { get { return _ConnectionID; } }
		public string Identity { get { return _Identity; } }
		public string PSK { get { return _PSK; } set { _PSK = value; } }
		public string Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; } }
    }
}
