/*
 * Carries an error code and description as read-only event data.
 */
using System;

namespace nsoftware.async.IPWorks {
  public class XmppErrorEventArgs : System.EventArgs {
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }

    internal String Charset = null;

    /// <summary>
    /// Backing values set by assembly code; the public getters only read them.
    /// </summary>
    internal int _ErrorCode;
    internal string _Description;

    public XmppErrorEventArgs() {
    }
    
  }
}
