using System;

namespace nsoftware.ZenviRio {
  #pragma warning disable 1591
  /// <summary>The event arguments for Error.</summary>
  public class BillpaymentErrorEventArgs : EventArgs {
  #pragma warning restore 1591

    internal string Charset = null;

    /// <summary>The error code reported.</summary>
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    /// <summary>
    /// Internal, so only code in this assembly sets it; handlers read it through ErrorCode, which
    /// defaults to zero.
    /// </summary>
    internal int _ErrorCode = 0;

    /// <summary>Text description of the error reported.</summary>
    public string Description {
      get {
        return _Description;
      }
    }
    internal string _Description = null;
  }

}
