/*
 * Event data for EvalEntity handlers, carrying an entity name and its value.
 */
using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>The event args object for the EvalEntity event.</summary>
public class XMLEvalEntityEventArgs : AsyncEventArgs {
  internal string Charset;
  public XMLEvalEntityEventArgs(CancellationToken cancellationToken) : base(cancellationToken){ }

  // fields

  internal string _Entity; 
  public string Entity {
    get {
      return _Entity;
    }
  }

  internal string _Value; 
  public string Value {
    get {
      return _Value;
    }
    // Value is the only member here with a public setter, so a handler can change what is stored
    // in _Value.
    set {
                _Value = value;
    }
  }

}
}
