/*
 * Event data for a Ping error. FireError fills the code, description and Charset, while
 * ReportEventError leaves Charset unset.
 */
using System;
using System.ComponentModel;
using System.Security;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
public class PingErrorEventArgs : EventArgs {
internal string Charset;
internal int _ErrorCode;
public int ErrorCode {
 get {
  return _ErrorCode;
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
