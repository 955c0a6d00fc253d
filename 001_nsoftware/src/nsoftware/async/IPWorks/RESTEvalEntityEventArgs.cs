/*
 * Carries an entity name and a value for a REST EvalEntity event. Entity is read-only, while Value
 * has a setter that writes straight to _Value, so a handler can replace what it holds.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTEvalEntityEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _Entity;
    internal String _Value;

    public RESTEvalEntityEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String Entity {
      get {
        return _Entity;
      }
    }

    public String Value {
      get {
        return _Value;
      }
      set {
        _Value = value;
      }
    }
  }
}
