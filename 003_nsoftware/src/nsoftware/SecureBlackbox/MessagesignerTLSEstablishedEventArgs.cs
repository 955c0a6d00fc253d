/*
 * Reports a finished TLS connection's host, version, cipher suite and connection id, and offers a
 * writable Abort flag to the handler.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class MessagesignerTLSEstablishedEventArgs : System.EventArgs {

  
  
  
  
  public string Host { get { return _Host; } }
  public string Version { get { return _Version; } }
  public string Ciphersuite { get { return _Ciphersuite; } }
  /// <summary>
  /// Returns the stored array itself, not a copy, so a handler that changes its bytes changes the
  /// field's contents.
  /// </summary>
  public byte[] ConnectionId { get { return _ConnectionId; } }
  public bool Abort { get { return _Abort; } set { _Abort = value; } }
  internal string Charset = null;
  internal string _Host = null;
  internal string _Version = null;
  internal string _Ciphersuite = null;
  internal byte[] _ConnectionId = null;
  /// <summary>
  /// False until a handler sets Abort to true.
  /// </summary>
  internal bool _Abort = false;
  public MessagesignerTLSEstablishedEventArgs() {}
}

}
