/*
 * Event data for a connection result: a read-only status code and description, both filled through
 * internal fields, with the charset kept internally.
 */
namespace nsoftware.IPWorks {
using System;
using System.ComponentModel;
using System.Reflection.Emit;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

public class RESTConnectedEventArgs : EventArgs {
  internal string Charset;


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
