/*
 * Carries a connection ID and a byte buffer. Buffer returns the stored array itself, so any change
 * to its contents shows up for every holder of that array.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerDataEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal byte[] _Buffer;
		public long ConnectionID { get { return _ConnectionID; } }
		public byte[] Buffer { get { return _Buffer; } }
    }
}
