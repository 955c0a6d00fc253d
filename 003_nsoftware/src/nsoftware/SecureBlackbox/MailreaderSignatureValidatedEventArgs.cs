/*
 * Event data naming a signer by issuer RDN, serial number and subject key ID, together with an
 * integer validation result. All of these are read-only for handlers; the byte arrays start null
 * and the result starts at 0.
 */
using System;
using sbx220w;
namespace nsoftware.SecureBlackbox {
  public class MailreaderSignatureValidatedEventArgs : EventArgs {
    internal string Charset = null;
    internal string _IssuerRDN = null;
    public string IssuerRDN {
      get {
        return _IssuerRDN;
      }
    }    
    internal byte[] _SerialNumber = null;
    public byte[] SerialNumber {
      get {
        return _SerialNumber;
      }
    }    
    internal byte[] _SubjectKeyID = null;
    public byte[] SubjectKeyID {
      get {
        return _SubjectKeyID;
      }
    }    
    internal int _ValidationResult = 0;
    public int ValidationResult {
      get {
        return _ValidationResult;
      }
    }    
  }
}
