/*
 * Read-only event data that reports a validated signature by Index, IssuerRDN, SerialNumber and
 * SubjectKeyID, together with its integer ValidationResult. No property has a setter, so a handler
 * cannot write anything back.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerSignatureValidatedEventArgs : EventArgs {

    internal String Charset = null;

    internal int    _Index = 0;
    internal String _IssuerRDN = null;
    internal byte[] _SerialNumber = null;
    internal byte[] _SubjectKeyID = null;
    /// <summary>
    /// ValidationResult reads 0 until the internal field is assigned.
    /// </summary>
    internal int    _ValidationResult = 0;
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
    public int ValidationResult 
    { 
      get {
        return _ValidationResult;
      }
    }

    public JadessignerSignatureValidatedEventArgs() {}
  }

}
