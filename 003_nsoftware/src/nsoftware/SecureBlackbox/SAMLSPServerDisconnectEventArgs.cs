/*
 * Carries only the ID of a disconnecting connection, and it is read-only.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerDisconnectEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;

    public long ConnectionID{
      get { return _ConnectionID; }
    }
  }
}
