/*
 * Event data for a signature found during processing. Index, IssuerRDN, SerialNumber, SubjectKeyID
 * and CertFound describe it read-only, while ValidateSignature and ValidateChain are flags a
 * handler can switch.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerSignatureFoundEventArgs : EventArgs {

    internal String Charset = null;

    internal int    _Index = 0;
    internal String _IssuerRDN = null;
    internal byte[] _SerialNumber = null;
    internal byte[] _SubjectKeyID = null;
    internal bool   _CertFound = false;
    /// <summary>
    /// Both writable flags start false and each stays false unless the handler sets it.
    /// </summary>
    internal bool   _ValidateSignature = false;
    internal bool   _ValidateChain = false;
    public int Index 
    { 
      get {
        return _Index;
      }
    }
    public String IssuerRDN 
    { 
      get {
        return _IssuerRDN;
      }
    }
    /// <summary>
    /// SerialNumber and SubjectKeyID return the stored arrays directly rather than copies.
    /// </summary>
    public byte[] SerialNumber 
    { 
      get {
        return _SerialNumber;
      }
    }
    public byte[] SubjectKeyID 
    { 
      get {
        return _SubjectKeyID;
      }
    }
    public bool CertFound 
    { 
      get {
        return _CertFound;
      }
    }
    public bool ValidateSignature 
    { 
      get {
        return _ValidateSignature;
      }
      set {
        _ValidateSignature = value;
      }
    }
    public bool ValidateChain 
    { 
      get {
        return _ValidateChain;
      }
      set {
        _ValidateChain = value;
      }
    }

    public JadessignerSignatureFoundEventArgs() {}
  }

}
