/*
 * Carries a REST ConnectionStatus event's connection event name, status code and description.
 * Assembly code fills each one into an internal field, and handlers see it through a read-only
 * property; the cancellation token goes to the AsyncEventArgs base.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTConnectionStatusEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _ConnectionEvent;
    internal int _StatusCode;
    internal String _Description;

    public RESTConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String ConnectionEvent {
      get {
        return _ConnectionEvent;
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
