/*
 * Tells a handler which file name and error code apply to a connection. All three values are
 * read-only outside the assembly.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerFileErrorEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal string _FileName;
		internal int _ErrorCode;
		public long ConnectionID { get { return _ConnectionID; } }
		public string FileName { get { return _FileName; } }
		public int ErrorCode { get { return _ErrorCode; } }
    }
}
