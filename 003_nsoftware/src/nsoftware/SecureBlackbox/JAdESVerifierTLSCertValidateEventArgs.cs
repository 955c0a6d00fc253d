using System;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Event data raised to let the handler judge a server certificate.
/// </summary>
public class JAdESVerifierTLSCertValidateEventArgs : EventArgs
{
  internal String Charset;
  internal String _ServerHost;
  internal String _ServerIP;
  /// <summary>
  /// Starts false unless the verifier sets it, since bool fields default to false.
  /// </summary>
  internal bool _Accept;

  /// <summary>
  /// Server host name.
  /// </summary>
  public String ServerHost
  {
    get {
      return _ServerHost;
    }
  }

  /// <summary>
  /// Server IP address.
  /// </summary>
  public String ServerIP
  {
    get {
      return _ServerIP;
    }
  }

  /// <summary>
  /// Controls whether the client should accept the certificate and continue the handshake.
  /// </summary>
  public bool Accept
  {
    get {
      return _Accept;
    }
    set {
      _Accept = value;
    }
  }

}

}
