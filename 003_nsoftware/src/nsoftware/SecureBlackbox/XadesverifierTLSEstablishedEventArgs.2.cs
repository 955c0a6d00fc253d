/*
 * Reports an established TLS connection: host, version, cipher suite and connection ID bytes.
 * Abort is the only writable property, and it stays false until a handler or internal code sets
 * it.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierTLSEstablishedEventArgs : EventArgs {
    internal string Charset = null;
internal string _Host = null;
internal string _Version = null;
internal string _Ciphersuite = null;
internal byte[] _ConnectionId = null;
internal bool _Abort = false;


public string Host {
  get {
    return _Host;
  }
}

public string Version {
  get {
    return _Version;
  }
}

public string Ciphersuite {
  get {
    return _Ciphersuite;
  }
}

public byte[] ConnectionId {
  get {
    return _ConnectionId;
  }
}

public bool Abort {
  get {
    return _Abort;
  }
  set {
    _Abort = value;
  }
}


  }
}
