/*
 * Event data for StartPrefixMapping handlers, giving a namespace prefix and the URI it maps to.
 * Handlers can only read them, and the values are set inside the assembly.
 */
using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>The event args object for the StartPrefixMapping event.</summary>
public class XMLStartPrefixMappingEventArgs : AsyncEventArgs {
  internal string Charset;
  public XMLStartPrefixMappingEventArgs(CancellationToken cancellationToken) : base(cancellationToken){ }

  // fields

  internal string _Prefix; 
  public string Prefix {
    get {
      return _Prefix;
    }
  }

  internal string _URI; 
  public string URI {
    get {
      return _URI;
    }
  }

}
}
