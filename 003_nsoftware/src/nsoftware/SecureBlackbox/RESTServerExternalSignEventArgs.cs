/*
 * Gives a handler the connection ID, operation id, hash algorithm, Pars and Data as read-only
 * strings. SignedData is the single writable property and is the only way this object carries the
 * handler's result back.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerExternalSignEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;
		public long ConnectionID { get { return _ConnectionID; } }
		public string OperationId { get { return _OperationId; } }
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		public string Pars { get { return _Pars; } }
		public string Data { get { return _Data; } }
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
    }
}
