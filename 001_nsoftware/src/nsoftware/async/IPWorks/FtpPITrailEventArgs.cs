namespace nsoftware.@async.IPWorks {
  using System;
  using static nsoftware.@async.IPWorks.ipworksbase;

  /// <summary>The event arguments for the PITrail event of <see cref="Ftp"/>.</summary>
  public class FtpPITrailEventArgs : EventArgs {
    /// <summary>The direction of the message.</summary>
    public int Direction {
      get { return _Direction; }
    }
    /// <summary>
    /// Defaults to zero; the shown code defines no names for the direction values.
    /// </summary>
    internal int _Direction = 0;

    /// <summary>The contents of the message.</summary>
    public string Message {
      get { return _Message; }
    }
    internal string _Message = null;
    /// <summary>
    /// Internal only and not exposed to event handlers.
    /// </summary>
    internal string Charset = null;

    public FtpPITrailEventArgs() {
    }
  }
}
