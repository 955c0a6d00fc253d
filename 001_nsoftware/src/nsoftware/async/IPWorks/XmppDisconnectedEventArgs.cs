/*
 * Carries a status code and description as read-only event data.
 */
using System;

namespace nsoftware.async.IPWorks {
  public class XmppDisconnectedEventArgs : System.EventArgs {
    public int StatusCode { get { return _StatusCode; } }
    public string Description { get { return _Description; } }

    internal String Charset = null;

    /// <summary>
    /// Internal, so only assembly code sets these; the getters above just read them.
    /// </summary>
    internal int _StatusCode;
    internal string _Description;

    public XmppDisconnectedEventArgs() {
    }
    
  }
}
