using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>The event args object for the Meta event.</summary>
public class XMLMetaEventArgs : AsyncEventArgs {
  internal string Charset;
  public XMLMetaEventArgs(CancellationToken cancellationToken) : base(cancellationToken){ }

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
