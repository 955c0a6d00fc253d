using System;

namespace nsoftware.ZenviRio {
  #pragma warning disable 1591
  /// <summary>The event arguments for Status.</summary>
  public class BillpaymentStatusEventArgs : EventArgs {
  #pragma warning restore 1591

    internal string Charset = null;

    /// <summary>Text description of the status reported.</summary>
    public string Message {
      get {
        return _Message;
      }
    }
    /// <summary>
    /// Null until code in this assembly assigns it; handlers cannot change it.
    /// </summary>
    internal string _Message = null;
  }

}
