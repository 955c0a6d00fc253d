/*
 * Event data for one ping reply, built by Ping.FireResponse from the request id, source, status
 * text and response time. Each value is exposed read-only.
 */
using System;
using System.Security;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
public class PingResponseEventArgs : EventArgs {
internal string Charset;
internal int _RequestId;
public int RequestId {
 get {
  return _RequestId;
 }
}

internal string _ResponseSource;
public string ResponseSource {
 get {
  return _ResponseSource;
 }
}

internal string _ResponseStatus;
public string ResponseStatus {
 get {
  return _ResponseStatus;
 }
}

internal int _ResponseTime;
public int ResponseTime {
 get {
  return _ResponseTime;
 }
}

}
}
