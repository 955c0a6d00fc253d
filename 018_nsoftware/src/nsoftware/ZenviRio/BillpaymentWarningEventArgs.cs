using System;

namespace nsoftware.ZenviRio {
  #pragma warning disable 1591
  /// <summary>The event arguments for Warning.</summary>
  public class BillpaymentWarningEventArgs : EventArgs {
  #pragma warning restore 1591

    internal string Charset = null;

    /// <summary>The warning code reported.</summary>
    public int Code {
      get {
        return _Code;
      }
    }
    /// <summary>
    /// Zero and null are the defaults until code in this assembly assigns these internal fields.
    /// </summary>
    internal int _Code = 0;

    /// <summary>Text description of the warning.</summary>
    public string Description {
      get {
        return _Description;
      }
    }
    internal string _Description = null;
  }

}
