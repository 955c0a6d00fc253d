/*
 * Carries the status code and description of a REST Disconnected event; assembly code fills both
 * internal fields, and handlers read them through read-only properties.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTDisconnectedEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal int _StatusCode;
    internal String _Description;

    public RESTDisconnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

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
