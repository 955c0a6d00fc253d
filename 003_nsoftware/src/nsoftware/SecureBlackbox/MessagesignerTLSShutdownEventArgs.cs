/*
 * Passes the host of a TLS shutdown to handlers as a read-only string, null unless set within the
 * assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class MessagesignerTLSShutdownEventArgs : System.EventArgs {

  
  
  public string Host { get { return _Host; } }
  internal string Charset = null;
  internal string _Host = null;
  public MessagesignerTLSShutdownEventArgs() {}
}

}
