/*
 * Carries a path to OnTranslatePath handlers. FireTranslatePath seeds AbsolutePath and Action and
 * copies both back afterwards. Property writes flag mask slots 0 and 1.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SftpserverTranslatePathEventArgs : EventArgs {

  public string _AbsolutePath;
  public string AbsolutePath
  {
    get { return _AbsolutePath; }
    set { _modifiedMask[ 0] = true; _AbsolutePath = value; }
  }

  public int _Action;
  public int Action
  {
    get { return _Action; }
    set { _modifiedMask[ 1] = true; _Action = value; }
  }

  public string Charset;
  public long _ConnectionID;
  public string _Path;

  private bool[] _modifiedMask = new bool[2];
  }

}
