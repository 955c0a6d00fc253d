/*
 * Carries one header's field name and value for a REST Header event; assembly code fills both
 * internal fields, and handlers read them without setters.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTHeaderEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _Field;
    internal String _Value;

    public RESTHeaderEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String Field {
      get {
        return _Field;
      }
    }

    public String Value {
      get {
        return _Value;
      }
    }
  }
}
