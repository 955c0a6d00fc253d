/*
 * Input-only data for OnAuthFailed: the connection, username and auth type. Nothing is copied
 * back.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SftpserverAuthFailedEventArgs : EventArgs {

  public string Charset;
  public long _ConnectionID;
  public int _AuthType;
  public string _Username;

  }

}
