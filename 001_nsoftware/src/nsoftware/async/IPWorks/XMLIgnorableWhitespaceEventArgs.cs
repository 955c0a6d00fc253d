using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>The event args object for the IgnorableWhitespace event.</summary>
public class XMLIgnorableWhitespaceEventArgs : AsyncEventArgs {
  internal string Charset;
  public XMLIgnorableWhitespaceEventArgs(CancellationToken cancellationToken) : base(cancellationToken){ }

  // fields

  internal string _Text; 
  /// <summary>
  /// Read-only to handlers; null unless code in this assembly sets _Text.
  /// </summary>
  public string Text {
    get {
      return _Text;
    }
  }

}
}
