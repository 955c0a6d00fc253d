/*
 * Event data with a read-only host and an Abort flag, false by default, that handlers may set.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorTLSHandshakeEventArgs : EventArgs {

  public string Host {
    get { return _Host; }
  }
  internal string _Host = null;

  public bool Abort {
    get { return _Abort; }
    set { _Abort = value; }
  }
  internal bool _Abort = false;

  internal String Charset = null;

}

}
