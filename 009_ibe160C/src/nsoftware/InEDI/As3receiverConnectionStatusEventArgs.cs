/*
 * Read-only event data for a connection-status report: the event text, a status code and a
 * description, each filled in through the internal underscore fields.
 */
namespace nsoftware.InEDI {
  using System;

  public class As3receiverConnectionStatusEventArgs : System.EventArgs {
    internal string Charset = null;

    public string ConnectionEvent {get {return _ConnectionEvent;}}
    internal string _ConnectionEvent = null;

    public int StatusCode {get {return _StatusCode;}}
    internal int _StatusCode = 0;

    public string Description {get {return _Description;}}
    internal string _Description = null;

  }
}
