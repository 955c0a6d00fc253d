/*
 * Event data exposing an error code and description as read-only properties, filled only through
 * internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class DcauthwebserverAsyncCompletedEventArgs: System.EventArgs {
    
    internal int _ErrorCode;

    internal string _Description;

    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }

    /// <summary>
    /// Leaves ErrorCode at 0 and Description null until assembly-internal code assigns the fields.
    /// </summary>
    public DcauthwebserverAsyncCompletedEventArgs() {
    }
  }
}
