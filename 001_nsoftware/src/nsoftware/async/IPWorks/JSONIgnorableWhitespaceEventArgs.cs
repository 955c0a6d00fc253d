namespace nsoftware.async.IPWorks {
  using System;
  using nsoftware.async.IPWorks;

  /// <summary>
  ///   The event args class for the event for JSON ignorable whitespace events.
  /// </summary>
  public class JSONIgnorableWhitespaceEventArgs : AsyncEventArgs {
    internal String Charset;
    /// <summary>
    /// Internal, so subscribers cannot set it; the Text property exposes it read-only and returns
    /// null until it is assigned.
    /// </summary>
    internal String _Text;
    public JSONIgnorableWhitespaceEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

    /// <summary>
    ///   The ignorable white space that was encountered.
    /// </summary>
    public string Text {
      get { return _Text; }
    }
  }
}
