namespace nsoftware.async.IPWorks {
  using System.Threading;

  /// <summary>The event args object which is passed to the Response event.</summary>
  public class PingResponseEventArgs : AsyncEventArgs {
    /// <summary>
    /// FireResponse writes these fields before any handler runs. One instance is shared by every
    /// handler of a single firing, so a handler's view depends on nothing the others do.
    /// </summary>
    internal string Charset;
    internal int _RequestId;
    internal string _ResponseSource;
    internal string _ResponseStatus;
    /// <summary>
    /// Milliseconds, as supplied by the client.
    /// </summary>
    internal int _ResponseTime;

    /// <summary>Created a new instance of PingResponseEventArgs args</summary>
    public PingResponseEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {
    }

    /// <summary>This is the number assigned to the packet in question.</summary>
    public int RequestId {
      get {
        return _RequestId;
      }
    }

    /// <summary>The address of the host which responded to a packet.</summary>
    public string ResponseSource {
      get {
        return _ResponseSource;
      }
    }

    /// <summary>This property includes the status of the corresponding response to the echo message.</summary>
    public string ResponseStatus {
      get {
        return _ResponseStatus;
      }
    }

    /// <summary>The elapsed time between the packet's transmission and it's response, in milliseconds.</summary>
    public int ResponseTime {
      get {
        return _ResponseTime;
      }
    }

  }
}
