/*
 * Carries only a read-only connection ID and an internal Charset field.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerTLSEstablishedEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		public long ConnectionID { get { return _ConnectionID; } }
    }
}
