using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>The event args object for the EndPrefixMapping event.</summary>
public class XMLEndPrefixMappingEventArgs : AsyncEventArgs {
  internal string Charset;
  public XMLEndPrefixMappingEventArgs(CancellationToken cancellationToken) : base(cancellationToken){ }

  // fields

  internal string _Prefix; 
  /// <summary>
  /// Read-only to handlers; null unless code in this assembly sets _Prefix.
  /// </summary>
  public string Prefix {
    get {
      return _Prefix;
    }
  }

}
}
