/*
 * Holds the charset and connection ID that FireDisconnect gives OnDisconnect. Nothing is read
 * back.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SftpserverDisconnectEventArgs : EventArgs {

  public string Charset;
  public long _ConnectionID;

  }

}
