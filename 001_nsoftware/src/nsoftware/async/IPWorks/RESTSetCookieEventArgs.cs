/*
 * Carries the name, value, expiry, domain, path and secure flag of a cookie from a REST SetCookie
 * event. Assembly code fills each internal field, and handlers read them through matching
 * read-only properties; the expiry is kept as a string, not a date type. The cancellation token is
 * handed to the AsyncEventArgs base.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTSetCookieEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _Name;
    internal String _Value;
    internal String _Expires;
    internal String _Domain;
    internal String _Path;
    internal bool _Secure;

    public RESTSetCookieEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String Name {
      get {
        return _Name;
      }
    }

    public String Value {
      get {
        return _Value;
      }
    }

    public String Expires {
      get {
        return _Expires;
      }
    }

    public String Domain {
      get {
        return _Domain;
      }
    }

    public String Path {
      get {
        return _Path;
      }
    }

    public bool Secure {
      get {
        return _Secure;
      }
    }
  }
}
