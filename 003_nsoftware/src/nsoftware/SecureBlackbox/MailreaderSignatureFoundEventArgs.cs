/*
 * Event data describing a signer by issuer RDN, serial number and subject key ID, along with a
 * read-only CertFound flag. Handlers can choose further checks through the two writable flags.
 */
using System;
using sbx220w;
namespace nsoftware.SecureBlackbox {
  public class MailreaderSignatureFoundEventArgs : EventArgs {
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
    internal bool _CertFound = false;
    public bool CertFound {
      get {
        return _CertFound;
      }
    }    
    /// <summary>
    /// Both writable flags start false and keep that value unless a handler sets them.
    /// </summary>
    internal bool _ValidateSignature = false;
    public bool ValidateSignature {
      get {
        return _ValidateSignature;
      }
      set {
        _ValidateSignature = value;
      }
    }
    internal bool _ValidateChain = false;
    public bool ValidateChain {
      get {
        return _ValidateChain;
      }
      set {
        _ValidateChain = value;
      }
    }
  }
}
