namespace nsoftware.async.IPWorks {
  using System.Threading;
  using System.ComponentModel;

  /// <summary>The event args object which is passed to the Error event.</summary>
  public class PingErrorEventArgs : AsyncEventArgs {
    /// <summary>
    /// Ping fills this from the client's charset before any handler runs. It is internal, so
    /// handlers cannot read it.
    /// </summary>
    internal string Charset;
    /// <summary>
    /// Only Ping sets these fields; handlers get read-only getters.
    /// </summary>
    internal int _ErrorCode;
    internal string _Description;

    /// <summary>Created a new instance of PingErrorEventArgs args</summary>
    public PingErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
    }

    /// <summary>Provides the numeric code for the error that occurred.</summary>
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    /// <summary>A textual description of the error.</summary>
    public string Description {
      get {
        return _Description;
      }
    }

  }
}
