/*
 * Event data for StartElement handlers, shaped like the EndElement args: namespace, local element
 * name, qualified name and an empty-element flag. All are read-only to handlers and assigned
 * through internal fields inside the assembly.
 */
using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>The event args object for the StartElement event.</summary>
public class XMLStartElementEventArgs : AsyncEventArgs {
  internal string Charset;
  public XMLStartElementEventArgs(CancellationToken cancellationToken) : base(cancellationToken){ }

  // fields

  internal string _Namespace; 
  public string Namespace {
    get {
      return _Namespace;
    }
  }

  internal string _Element; 
  public string Element {
    get {
      return _Element;
    }
  }

  internal string _QName; 
  public string QName {
    get {
      return _QName;
    }
  }

  internal bool _IsEmpty; 
  public bool IsEmpty {
    get {
      return _IsEmpty;
    }
  }

}
}
