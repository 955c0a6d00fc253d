namespace nsoftware.async.IPWorks {
  using System;
  using nsoftware.async.IPWorks;

  /// <summary>
  ///   The event args class for the event for JSON start element events.
  /// </summary>
  public class JSONStartElementEventArgs : AsyncEventArgs {
    internal String Charset;
    /// <summary>
    /// Internal, so subscribers cannot set it; Element gives them read-only access and returns null
    /// until it is assigned.
    /// </summary>
    internal String _Element;
    public JSONStartElementEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

    /// <summary>
    ///   The element name (including the schema name) of the start tag in the JSON.
    /// </summary>
    public string Element {
      get { return _Element; }
    }
  }
}
