/*
 * Event data with a read-only server host and IP and an Accept flag a handler may set; it starts
 * false, so a handler that leaves it alone leaves Accept false.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorTLSCertValidateEventArgs : EventArgs {

  public string ServerHost {
    get { return _ServerHost; }
  }
  internal string _ServerHost = null;

  public string ServerIP {
    get { return _ServerIP; }
  }
  internal string _ServerIP = null;

  public bool Accept {
    get { return _Accept; }
    set { _Accept = value; }
  }
  internal bool _Accept = false;

  internal String Charset = null;

}

}
