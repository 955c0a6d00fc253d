/*
 * Carries only a connection ID that is read-only outside the assembly, plus an internal Charset
 * field.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerDisconnectEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }
    }
}
