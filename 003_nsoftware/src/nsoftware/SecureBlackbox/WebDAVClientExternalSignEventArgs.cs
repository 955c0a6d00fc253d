/*
 * Passes OperationId, HashAlgorithm, Pars and Data to a handler as read-only values. SignedData is
 * the only writable property, so the handler returns its result through it.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientExternalSignEventArgs : EventArgs
	{
        internal string Charset;

        internal string _OperationId;
        internal string _HashAlgorithm;
        internal string _Pars;
        internal string _Data;
        internal string _SignedData;

        public string OperationId { get { return _OperationId; } }
        public string HashAlgorithm { get { return _HashAlgorithm; } }
        public string Pars { get { return _Pars; } }
        public string Data { get { return _Data; } }
        public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
	}
}
