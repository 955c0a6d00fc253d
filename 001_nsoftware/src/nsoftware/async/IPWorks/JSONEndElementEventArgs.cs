namespace nsoftware.async.IPWorks {
  using System;
  using nsoftware.async.IPWorks;

  /// <summary>
  ///   The event args class for the event for JSON end element events.
  /// </summary>
  public class JSONEndElementEventArgs : AsyncEventArgs {
    internal String Charset;
    /// <summary>
    /// Internal, so subscribers cannot set it; they read it through the read-only Element property,
    /// which returns null until it is assigned.
    /// </summary>
    internal String _Element;
    public JSONEndElementEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

    /// <summary>
    ///   The element name (including the schema tag) of the End element tag in the JSON.
    /// </summary>
    public string Element {
      get { return _Element; }
    }
  }
}
