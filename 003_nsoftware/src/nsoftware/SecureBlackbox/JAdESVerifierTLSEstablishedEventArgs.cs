using System;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Event data raised once a secure connection is set up, reporting the negotiated settings.
/// </summary>
public class JAdESVerifierTLSEstablishedEventArgs : EventArgs
{
  internal String Charset;
  internal String _Host;
  internal String _Version;
  internal String _Ciphersuite;
  /// <summary>
  /// The getter hands back the stored array itself, so changes by the caller reach this object.
  /// </summary>
  internal byte[] _ConnectionId;
  /// <summary>
  /// False by default; setting it true asks that the connection not go ahead.
  /// </summary>
  internal bool _Abort;

  /// <summary>
  /// The name of the host that the client is connecting to.
  /// </summary>
  public String Host
  {
    get {
      return _Host;
    }
  }

  /// <summary>
  /// Negotiated protocol version.
  /// </summary>
  public String Version
  {
    get {
      return _Version;
    }
  }

  /// <summary>
  /// Negotiated ciphersuite details.
  /// </summary>
  public String Ciphersuite
  {
    get {
      return _Ciphersuite;
    }
  }

  /// <summary>
  /// Negotiated connection ID.
  /// </summary>
  public byte[] ConnectionId
  {
    get {
      return _ConnectionId;
    }
  }

  /// <summary>
  /// Set this parameter to true if the connection should not be established.
  /// </summary>
  /// <remarks>Set this parameter to true if the connection should not be established. This parameter is false by default.</remarks>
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
