/*
 * Carries an error code and description that only code in the same assembly can set, exposed
 * read-only.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class PdfdecryptorAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    public int ErrorCode {
      get { return _ErrorCode; } 
    }
    internal string _Description;
    public string Description {
      get { return _Description; }
    }

  }

}
