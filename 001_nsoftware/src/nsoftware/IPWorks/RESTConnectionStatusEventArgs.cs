/*
 * Event data for a change in connection state: a ConnectionEvent string, a status code and a
 * description, all read-only and filled internally.
 */
namespace nsoftware.IPWorks {
using System;
using System.ComponentModel;
using System.Reflection.Emit;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

public class RESTConnectionStatusEventArgs : EventArgs {
  internal string Charset;


  internal string _ConnectionEvent;

  public string ConnectionEvent {
    get { return _ConnectionEvent; }
  }

  internal int _StatusCode;

  public int StatusCode {
    get { return _StatusCode; }
  }

  internal string _Description;

  public string Description {
    get { return _Description; }
  }

}
}
