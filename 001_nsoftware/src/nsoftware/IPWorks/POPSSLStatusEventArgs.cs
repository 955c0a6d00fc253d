/*
 * Event data carrying one SSL status message as a read-only string.
 */
using System;
using System.Security;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
public class POPSSLStatusEventArgs : EventArgs {
internal string Charset;
internal string _Message;
public string Message {
 get {
  return _Message;
 }
}

}
}
