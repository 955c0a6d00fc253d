using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for SSLStatus.</summary>
  public class HttpSSLStatusEventArgs : EventArgs {
    /// <summary>The message representing the SSL Status.</summary>
    public string Message { 
      get { return _Message; }
    }

    internal string Charset = null;
    /// <summary>
    /// Null unless assigned before the event is raised.
    /// </summary>
    internal string _Message = null;
  }

}
