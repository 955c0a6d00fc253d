/*
 * Gives handlers the host and the CA names string of a TLS certificate request, both read-only and
 * null by default.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class MessagesignerTLSCertNeededEventArgs : System.EventArgs {

  
  
  public string Host { get { return _Host; } }
  public string CANames { get { return _CANames; } }
  internal string Charset = null;
  internal string _Host = null;
  internal string _CANames = null;
  public MessagesignerTLSCertNeededEventArgs() {}
}

}
