/*
 * Carries the HTTP version string, integer status code and description of a REST Status event.
 * Assembly code fills all three internal fields, and handlers read them through read-only
 * properties, none of which has a setter.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTStatusEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _HTTPVersion;
    internal int _StatusCode;
    internal String _Description;

    public RESTStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String HTTPVersion {
      get {
        return _HTTPVersion;
      }
    }

    public int StatusCode {
      get {
        return _StatusCode;
      }
    }

    public String Description {
      get {
        return _Description;
      }
    }
  }
}
