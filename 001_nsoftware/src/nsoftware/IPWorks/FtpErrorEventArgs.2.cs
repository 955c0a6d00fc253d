/*
 * Carries an integer error code and a description string; both are set only within the assembly
 * and read-only outside it.
 */
using System;

namespace nsoftware.IPWorks {
  public class FtpErrorEventArgs : EventArgs {
  internal string Charset = null;
    internal int _ErrorCode;
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    internal string _Description;
    public string Description {
      get {
        return _Description;
      }
    }


  }
}
