namespace nsoftware.@async.IPWorks {
  using System;
  using static nsoftware.@async.IPWorks.ipworksbase;

  /// <summary>The event arguments for the ConnectionStatus event of <see cref="Ftp"/>.</summary>
  public class FtpConnectionStatusEventArgs : EventArgs {
    /// <summary>The connection event.</summary>
    public string ConnectionEvent {
      get { return _ConnectionEvent; }
    }
    /// <summary>
    /// Stays null until the component fills it, so a handler may see null if nothing was assigned.
    /// </summary>
    internal string _ConnectionEvent = null;

    /// <summary>The connection event code.</summary>
    public int StatusCode {
      get { return _StatusCode; }
    }
    /// <summary>
    /// Defaults to zero; the public property is read-only, so only code inside this assembly sets
    /// it.
    /// </summary>
    internal int _StatusCode = 0;

    /// <summary>The event description.</summary>
    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;
    /// <summary>
    /// Internal only and never exposed, so handlers cannot read which charset applies to the
    /// strings.
    /// </summary>
    internal string Charset = null;

    public FtpConnectionStatusEventArgs() {
    }
  }
}
