/*
 * Event data for one connection-status change: the event name, a numeric status code and a
 * description, all readable only through getters.
 */
using System;
using System.ComponentModel;
using System.Security;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
public class POPConnectionStatusEventArgs : EventArgs {
internal string Charset;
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
