/*
 * Exposes a read-only connection ID. A handler can read and write Accept to give its verdict.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerTLSCertValidateEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal bool _Accept;
		public long ConnectionID { get { return _ConnectionID; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
    }
}
