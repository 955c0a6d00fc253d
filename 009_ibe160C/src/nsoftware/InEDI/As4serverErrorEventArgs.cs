/*
 * Event data with an error code and a description, read-only to callers and set through internal
 * fields within the assembly.
 */
using System;
namespace nsoftware.InEDI {
  public class As4serverErrorEventArgs : EventArgs {
    internal string Charset = null;

    internal int _ErrorCode = (int)0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    internal string _Description = null;
    public string Description {
      get { return _Description; }
    }

  }
}
