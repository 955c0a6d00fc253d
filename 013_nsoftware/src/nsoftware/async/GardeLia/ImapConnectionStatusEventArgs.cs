/*
 * Carries a connection status change to handlers as read-only ConnectionEvent, StatusCode and
 * Description values. Their backing fields are internal, so only this assembly can fill them in.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapConnectionStatusEventArgs : EventArgs {

  internal String Charset = null;

    public string ConnectionEvent {
      get { return _ConnectionEvent; } 
    }
    internal string _ConnectionEvent = null;

    public int StatusCode {
      get { return _StatusCode; } 
    }
    internal int _StatusCode = 0;

    public string Description {
      get { return _Description; } 
    }
    internal string _Description = null;

    public ImapConnectionStatusEventArgs() { }

  }
}
