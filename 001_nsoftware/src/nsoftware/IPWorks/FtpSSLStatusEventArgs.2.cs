/*
 * Carries one Message string, read-only publicly and set only within the assembly.
 */
using System;

namespace nsoftware.IPWorks {
  public class FtpSSLStatusEventArgs : EventArgs {
  internal string Charset = null;
    internal string _Message;
    public string Message {
      get {
        return _Message;
      }
    }


  }
}
