/*
 * Event data identifying a signer certificate by issuer, serial number and subject key identifier,
 * all read-only to callers and filled through internal fields.
 */
using System;
namespace nsoftware.InEDI {
  public class As4serverSignerCertInfoEventArgs : EventArgs {
    internal string Charset = null;

    internal string _Issuer = null;
    public string Issuer {
      get { return _Issuer; }
    }

    internal string _SerialNumber = null;
    public string SerialNumber {
      get { return _SerialNumber; }
    }

    internal string _SubjectKeyIdentifier = null;
    public string SubjectKeyIdentifier {
      get { return _SubjectKeyIdentifier; }
    }

  }
}
