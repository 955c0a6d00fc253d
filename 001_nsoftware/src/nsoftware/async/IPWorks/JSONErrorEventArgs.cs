namespace nsoftware.async.IPWorks {
  using System;
  using nsoftware.async.IPWorks;

  /// <summary>
  ///   The event args class for the event for JSON errors.
  /// </summary>
  public class JSONErrorEventArgs : AsyncEventArgs {
    internal String Charset;
    /// <summary>
    /// Internal, so subscribers cannot set it; as an int field it reads 0 until assigned.
    /// </summary>
    internal int _ErrorCode;
    /// <summary>
    /// Null until assigned; subscribers read it through Description but cannot change it.
    /// </summary>
    internal String _Description;
    public JSONErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

    /// <summary>
    ///   The error code.
    /// </summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    /// <summary>
    ///   A description of the error.
    /// </summary>
    public string Description {
      get { return _Description; }
    }
  }
}
