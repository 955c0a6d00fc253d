/*
 * Read-only event data with a certificate string and integer validity and validation details; only
 * code in this assembly can set the internal backing fields.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorAfterCertificateProcessingEventArgs : EventArgs {

  public string Cert {
    get { return _Cert; }
  }
  internal string _Cert = null;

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
