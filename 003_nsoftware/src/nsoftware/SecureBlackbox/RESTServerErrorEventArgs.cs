/*
 * Reports a connection ID, error code, Fatal and Remote flags, and a description, all read-only to
 * handlers. The ID property is spelled ConnectionId here, unlike ConnectionID in the sibling
 * classes.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerErrorEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionId;
		internal int _ErrorCode;
		internal bool _Fatal;
		internal bool _Remote;
		internal string _Description;
		public long ConnectionId { get { return _ConnectionId; } }
		public int ErrorCode { get { return _ErrorCode; } }
		public bool Fatal { get { return _Fatal; } }
		public bool Remote { get { return _Remote; } }
		public string Description { get { return _Description; } }
    }
}
