using System;
namespace nsoftware.async.IPWorks {
  /// <summary>
  ///   The event args class for the event for JSON events.
  /// </summary>
  public class JSONJSONEventArgs : AsyncEventArgs {
    internal String Charset;
    /// <summary>
    /// Internal, so subscribers cannot change it; Text returns null until it is assigned.
    /// </summary>
    internal String _Text;
    public JSONJSONEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

    /// <summary>
    ///   The JSON text.
    /// </summary>
    public string Text {
      get { return _Text; }
    }
  }
}
