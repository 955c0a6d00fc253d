using System;

namespace nsoftware.ZenviRio {
  #pragma warning disable 1591
  /// <summary>The event arguments for SSLStatus.</summary>
  public class BillpaymentSSLStatusEventArgs : EventArgs {
  #pragma warning restore 1591

    internal string Charset = null;

    /// <summary>The secure communication status message.</summary>
    public string Message {
      get {
        return _Message;
      }
    }
    /// <summary>
    /// Internal, so only the component can set it; handlers see it read-only.
    /// </summary>
    internal string _Message = null;
  }

}
