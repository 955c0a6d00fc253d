/*
 * Read-only event data pairing a certificate with its CA certificate plus integer validity and
 * validation details; the internal backing fields let only this assembly fill them in.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorAfterCertificateValidationEventArgs : EventArgs {

  public string Cert {
    get { return _Cert; }
  }
  internal string _Cert = null;

  public string CACert {
    get { return _CACert; }
  }
  internal string _CACert = null;

  public int Validity {
    get { return _Validity; }
  }
  internal int _Validity = 0;

  public int ValidationDetails {
    get { return _ValidationDetails; }
  }
  internal int _ValidationDetails = 0;

  internal String Charset = null;

}

}
