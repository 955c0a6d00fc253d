using System;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Event data raised when a handshake begins; the handler may interrupt it through Abort.
/// </summary>
public class JAdESVerifierTLSHandshakeEventArgs : EventArgs
{
  internal String Charset;
  internal String _Host;
  internal bool _Abort;

  /// <summary>
  /// The name of the server that the client is connecting to.
  /// </summary>
  public String Host
  {
    get {
      return _Host;
    }
  }

  /// <summary>
  /// Set this parameter to true if the handshake should be interrupted.
  /// </summary>
  public bool Abort
  {
    get {
      return _Abort;
    }
    set {
      _Abort = value;
    }
  }

}

}
