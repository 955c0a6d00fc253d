/*
 * Carries only the host name, read-only, to a handler; nothing goes back.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class SOAPVerifierTLSShutdownEventArgs : EventArgs {
  internal string Charset;

  internal string _Host;
  public string Host { get { return _Host; } }

  public SOAPVerifierTLSShutdownEventArgs() {
  }
}

}
