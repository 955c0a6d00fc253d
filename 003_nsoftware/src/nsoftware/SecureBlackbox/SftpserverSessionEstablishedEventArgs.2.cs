/*
 * Holds the charset and connection ID that FireSessionEstablished passes. Nothing is read back.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SftpserverSessionEstablishedEventArgs : EventArgs {

  public string Charset;
  public long _ConnectionID;

  }

}
