using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
  /// <summary>The RequestComplete event is fired when an asynchronous DNS request is completed by the server.</summary>
  public class IpinfoRequestCompleteEventArgs : EventArgs {
    internal String Charset = null;

    /// <summary>
    /// This matches the ID returned by Lookup, so handlers can pair each completion with its
    /// pending request when several are outstanding.
    /// </summary>
    internal Int32 _RequestId = 0;
    /// <summary>The unique ID of the request as returned by Lookup.</summary>
    public Int32 RequestId {
      get { return _RequestId; }
    }

    /// <summary>
    /// This defaults to 0 until the component sets it, so read it only inside the event.
    /// </summary>
    internal Int32 _StatusCode = 0;
    /// <summary>The numeric code returned by the server.</summary>
    public Int32 StatusCode {
      get { return _StatusCode; }
    }

    internal String _Description = null;
    /// <summary>The text description returned by the server.</summary>
    public String Description {
      get { return _Description; }
    }

  }
}
