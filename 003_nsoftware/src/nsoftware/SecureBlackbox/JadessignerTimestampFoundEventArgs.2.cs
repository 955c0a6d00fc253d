/*
 * Event data for a timestamp found during processing, with the same shape as the signature-found
 * data. Index, IssuerRDN, SerialNumber, SubjectKeyID and CertFound are read-only, while
 * ValidateTimestamp and ValidateChain are writable flags.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerTimestampFoundEventArgs : EventArgs {

    internal String Charset = null;

    internal int    _Index = 0;
    internal String _IssuerRDN = null;
    internal byte[] _SerialNumber = null;
    internal byte[] _SubjectKeyID = null;
    internal bool   _CertFound = false;
    /// <summary>
    /// Both writable flags start false.
    /// </summary>
    internal bool   _ValidateTimestamp = false;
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
    /// The byte array getters return the stored arrays themselves, so a caller that changes them
    /// changes this object's data.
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
    public bool ValidateTimestamp 
    { 
      get {
        return _ValidateTimestamp;
      }
      set {
        _ValidateTimestamp = value;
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

    public JadessignerTimestampFoundEventArgs() {}
  }

}
