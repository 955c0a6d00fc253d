/*
 * Gives a handler the server host and IP, both read-only, and an Accept flag it may set.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class SOAPVerifierTLSCertValidateEventArgs : EventArgs {
  internal string Charset;

  internal string _ServerHost;
  public string ServerHost { get { return _ServerHost; } }

  internal string _ServerIP;
  public string ServerIP { get { return _ServerIP; } }

  /// <summary>
  /// As a bool field, Accept is false until something assigns it.
  /// </summary>
  internal bool _Accept;
  public bool Accept { get { return _Accept; } set { _Accept = value; } }

  public SOAPVerifierTLSCertValidateEventArgs() {
  }
}

}
