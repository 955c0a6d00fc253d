namespace nsoftware.@async.IPWorks {
  using System;
  using static nsoftware.@async.IPWorks.ipworksbase;

  /// <summary>The event arguments for the Error event of <see cref="Ftp"/>.</summary>
  public class FtpErrorEventArgs : EventArgs {
    /// <summary>Error or warning identifier.</summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    /// <summary>
    /// Zero is the default when no code is assigned.
    /// </summary>
    internal int _ErrorCode = 0;

    /// <summary>The description of the event.</summary>
    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;
    /// <summary>
    /// Internal only; handlers never see it through the public properties.
    /// </summary>
    internal string Charset = null;

    public FtpErrorEventArgs() {
    }
  }
}
