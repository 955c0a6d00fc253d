/*
 * Carries the status code and description of a REST Connected event; assembly code fills both
 * internal fields, and handlers can only read them.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTConnectedEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal int _StatusCode;
    internal String _Description;

    public RESTConnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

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
