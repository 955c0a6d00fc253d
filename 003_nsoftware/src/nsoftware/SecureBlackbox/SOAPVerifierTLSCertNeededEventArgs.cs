/*
 * Passes a host name and a CANames string to a handler; both are read-only here.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class SOAPVerifierTLSCertNeededEventArgs : EventArgs {
  internal string Charset;

  internal string _Host;
  public string Host { get { return _Host; } }

  internal string _CANames;
  public string CANames { get { return _CANames; } }

  public SOAPVerifierTLSCertNeededEventArgs() {
  }
}

}
