namespace nsoftware.@async.IPWorks {
  using System;
  using static nsoftware.@async.IPWorks.ipworksbase;

  /// <summary>The event arguments for the SSLStatus event of <see cref="Ftp"/>.</summary>
  public class FtpSSLStatusEventArgs : EventArgs {
    /// <summary>The event message text.</summary>
    public string Message {
      get { return _Message; }
    }
    /// <summary>
    /// Null until the component assigns the message text.
    /// </summary>
    internal string _Message = null;
    /// <summary>
    /// Internal only and not exposed to event handlers.
    /// </summary>
    internal string Charset = null;

    public FtpSSLStatusEventArgs() {
    }
  }
}
