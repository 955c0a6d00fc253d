/*
 * Carries one authentication attempt to OnAuthAttempt handlers. Accept is the only value
 * FireAuthAttempt reads back, and setting it also flags slot 0 of a private mask.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SftpserverAuthAttemptEventArgs : EventArgs {

  public bool _Accept;
  public bool Accept
  {
    get { return _Accept; }
    set { _modifiedMask[ 0] = true; _Accept = value; }
  }

  public string Charset;
  public long _ConnectionID;
  public int _AuthType;
  public string _Username;

  private bool[] _modifiedMask = new bool[1];

  }

}
