/*
 * Event data describing a recipient by issuer, serial number, encryption algorithm and subject key
 * identifier; all four are read-only to callers and populated through internal fields within the
 * assembly.
 */
using System;
namespace nsoftware.InEDI {
  public class As4serverRecipientInfoEventArgs : EventArgs {
    internal string Charset = null;

    internal string _Issuer = null;
    public string Issuer {
      get { return _Issuer; }
    }

    internal string _SerialNumber = null;
    public string SerialNumber {
      get { return _SerialNumber; }
    }

    internal string _EncryptionAlgorithm = null;
    public string EncryptionAlgorithm {
      get { return _EncryptionAlgorithm; }
    }

    internal string _SubjectKeyIdentifier = null;
    public string SubjectKeyIdentifier {
      get { return _SubjectKeyIdentifier; }
    }

  }
}
