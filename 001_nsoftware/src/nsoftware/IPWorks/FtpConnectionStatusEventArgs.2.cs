/*
 * Holds read-only connection status data: an event name, a status code and a description, each
 * exposed through a getter over an internal field.
 */
using System;

namespace nsoftware.IPWorks {
  public class FtpConnectionStatusEventArgs : EventArgs {
  internal string Charset = null;
    internal string _ConnectionEvent;
    public string ConnectionEvent {
      get {
        return _ConnectionEvent;
      }
    }

    internal int _StatusCode;
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }

    internal string _Description;
    public string Description {
      get {
        return _Description;
      }
    }


  }
}
