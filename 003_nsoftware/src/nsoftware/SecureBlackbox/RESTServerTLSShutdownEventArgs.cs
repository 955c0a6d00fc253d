/*
 * Holds only a read-only connection ID and an internal Charset field with no accessor.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerTLSShutdownEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }
    }
}
