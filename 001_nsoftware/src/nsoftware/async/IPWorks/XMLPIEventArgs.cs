using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>The event args object for the PI event.</summary>
public class XMLPIEventArgs : AsyncEventArgs {
  internal string Charset;
  public XMLPIEventArgs(CancellationToken cancellationToken) : base(cancellationToken){ }

  // fields

  internal string _Text; 
  /// <summary>
  /// Read-only to handlers; only code in this assembly sets _Text.
  /// </summary>
  public string Text {
    get {
      return _Text;
    }
  }

}
}
