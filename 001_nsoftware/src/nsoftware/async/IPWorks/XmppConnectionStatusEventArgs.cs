/*
 * Carries a connection event name, a status code and a description as read-only event data.
 */
using System;

namespace nsoftware.async.IPWorks {
  public class XmppConnectionStatusEventArgs : System.EventArgs {
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    public int StatusCode { get { return _StatusCode; } }
    public string Description { get { return _Description; } }

    internal String Charset = null;

    /// <summary>
    /// Only code inside the assembly can set these, since they are internal; the public properties
    /// above just return them.
    /// </summary>
    internal string _ConnectionEvent;
    internal int _StatusCode;
    internal string _Description;

    public XmppConnectionStatusEventArgs() {
    }
    
  }
}
