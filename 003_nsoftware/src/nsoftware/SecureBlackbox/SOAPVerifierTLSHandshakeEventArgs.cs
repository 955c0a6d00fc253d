/*
 * Hands a handler the host name, read-only, and an Abort flag it may set; Abort defaults to false.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class SOAPVerifierTLSHandshakeEventArgs : EventArgs {
  internal string Charset;

  internal string _Host;
  public string Host { get { return _Host; } }

  internal bool _Abort;
  public bool Abort { get { return _Abort; } set { _Abort = value; } }

  public SOAPVerifierTLSHandshakeEventArgs() {
  }
}

}
