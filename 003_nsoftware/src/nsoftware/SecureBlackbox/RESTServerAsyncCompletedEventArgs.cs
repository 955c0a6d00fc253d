/*
 * Holds an error code and a description that handlers can read but not change, since only code
 * inside the assembly can set the backing fields.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerAsyncCompletedEventArgs : EventArgs
    {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
    }
}
