/*
 * Read-only event data carrying a certificate string with integer validity and validation details,
 * which default to zero until set within the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {

public class CertificatevalidatorBeforeCertificateProcessingEventArgs : EventArgs {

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
