/*
 * Event data carrying an error code and description, set through internal fields and read-only to
 * outside code.
 */
using System;
using CadesSigning;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
  public class PgpreaderAsyncCompletedEventArgs : System.EventArgs {
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }

    public PgpreaderAsyncCompletedEventArgs() {}
  }

}
