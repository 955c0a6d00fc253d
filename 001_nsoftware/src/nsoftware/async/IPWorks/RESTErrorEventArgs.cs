/*
 * Carries the error code and description of a REST Error event; assembly code fills both internal
 * fields, and handlers read them through read-only properties.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTErrorEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal String _Description;

    public RESTErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    public String Description {
      get {
        return _Description;
      }
    }
  }
}
