/*
 * Carries the host of a TLS handshake; the writable Abort flag starts false and a handler may set
 * it to true.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class MessagesignerTLSHandshakeEventArgs : System.EventArgs {

  
  
  public string Host { get { return _Host; } }
  public bool Abort { get { return _Abort; } set { _Abort = value; } }
  internal string Charset = null;
  internal string _Host = null;
  internal bool _Abort = false;
  public MessagesignerTLSHandshakeEventArgs() {}
}

}
