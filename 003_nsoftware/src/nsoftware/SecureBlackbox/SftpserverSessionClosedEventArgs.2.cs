/*
 * Holds the charset and connection ID that FireSessionClosed passes. Nothing is read back.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SftpserverSessionClosedEventArgs : EventArgs {

  public string Charset;
  public long _ConnectionID;

  }

}
