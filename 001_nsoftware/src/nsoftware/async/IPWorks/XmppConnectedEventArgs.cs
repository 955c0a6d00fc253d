/*
 * Carries a status code and description as read-only event data; assembly code fills the internal
 * backing fields.
 */
using System;

namespace nsoftware.async.IPWorks {
  public class XmppConnectedEventArgs : System.EventArgs {
    public int StatusCode { get { return _StatusCode; } }
    public string Description { get { return _Description; } }

    internal String Charset = null;

    internal int _StatusCode;
    internal string _Description;

    public XmppConnectedEventArgs() {
    }
    
  }
}
