/*
 * Carries a REST Redirect event's location and an Accept flag. Location is read-only, while a
 * handler may change Accept through its setter, which writes straight to _Accept.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTRedirectEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _Location;
    internal bool _Accept;

    public RESTRedirectEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String Location {
      get {
        return _Location;
      }
    }

    public bool Accept {
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }
  }
}
