/*
 * Event data naming an issuer RDN, serial number and subject key ID, which handlers can only read;
 * each backing field defaults to null.
 */
using System;
using sbx220w;
namespace nsoftware.SecureBlackbox {
  public class MailreaderDecryptionInfoNeededEventArgs : EventArgs {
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
  }
}
