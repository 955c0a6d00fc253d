/*
 * Carries just a read-only connection ID, along with an internal Charset field that has no
 * accessor.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerHeadersPreparedEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }
    }
}
