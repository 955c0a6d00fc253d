/*
 * Describes an established TLS connection for a handler: host, version, ciphersuite and connection
 * id, all read-only, plus an Abort flag it may set.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class SOAPVerifierTLSEstablishedEventArgs : EventArgs {
  internal string Charset;

  internal string _Host;
  public string Host { get { return _Host; } }

  internal string _Version;
  public string Version { get { return _Version; } }

  internal string _Ciphersuite;
  public string Ciphersuite { get { return _Ciphersuite; } }

  /// <summary>
  /// The getter hands out the stored array itself, not a copy.
  /// </summary>
  internal byte[] _ConnectionId;
  public byte[] ConnectionId { get { return _ConnectionId; } }

  internal bool _Abort;
  public bool Abort { get { return _Abort; } set { _Abort = value; } }

  public SOAPVerifierTLSEstablishedEventArgs() {
  }
}

}
