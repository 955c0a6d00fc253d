/*
 * Carries the message of a REST SSLStatus event, set internally in _Message and read by handlers
 * through the read-only Message property.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTSSLStatusEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _Message;

    public RESTSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String Message {
      get {
        return _Message;
      }
    }
  }
}
