namespace nsoftware.async.IPWorks {
  using System;
  using nsoftware.async.IPWorks;

  /// <summary>
  ///   The event args class for the event for JSON start document events.
  /// </summary>
  public class JSONStartDocumentEventArgs : AsyncEventArgs {
    internal String Charset;
    /// <summary>
    /// Carries no data of its own; the constructor only passes the token to the base class.
    /// </summary>
    public JSONStartDocumentEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

  }
}
