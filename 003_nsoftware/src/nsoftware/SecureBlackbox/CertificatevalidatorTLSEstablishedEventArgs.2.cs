using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Event data for an established connection: read-only host, version, cipher suite and connection
/// id, plus an Abort flag that starts false and handlers may set.
/// </summary>
public class CertificatevalidatorTLSEstablishedEventArgs : EventArgs {

  public string Host {
    get { return _Host; }
  }
  internal string _Host = null;

  public string Version {
    get { return _Version; }
  }
  internal string _Version = null;

  public string Ciphersuite {
    get { return _Ciphersuite; }
  }
  internal string _Ciphersuite = null;

  /// <summary>
  /// The getter hands out the stored array itself, so a handler that changes its elements changes
  /// the field's contents.
  /// </summary>
  public byte[] ConnectionId {
    get { return _ConnectionId; }
  }
  internal byte[] _ConnectionId = null;

  public bool Abort {
    get { return _Abort; }
    set { _Abort = value; }
  }
  internal bool _Abort = false;

  internal String Charset = null;

}

}
