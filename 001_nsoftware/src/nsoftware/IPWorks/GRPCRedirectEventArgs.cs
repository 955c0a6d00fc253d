using System;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for a redirect. Accept is the only value a handler can change.
  /// </summary>
  public class GRPCRedirectEventArgs : EventArgs
  {
    
    internal string Charset;

    internal string _Location;
    
    internal bool _Accept;
    
    /// <summary>
    /// The URL to be redirected to as received from the server.
    /// </summary>
    /// 
    public string Location {
      get {
        return _Location;
      }
    }

    /// <summary>
    /// Whether to accept the redirect.
    /// </summary>
    /// 
    public bool Accept {
      get {
        return _Accept;
      }
      // The handler sets this to decide whether Location is followed.
      set {
        _Accept = value;
      }
    }

  }
}
