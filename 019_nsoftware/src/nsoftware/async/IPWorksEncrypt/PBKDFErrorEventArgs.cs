/*
 * Event data for a PBKDF error: read-only error code and description, filled in by internal code.
 */
using System;

namespace nsoftware.@async.IPWorksEncrypt {
  public class PBKDFErrorEventArgs : EventArgs {
    internal String Charset = null;
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal String _Description = null;
    public string Description {
      get { return _Description; }
    }
  }
}
