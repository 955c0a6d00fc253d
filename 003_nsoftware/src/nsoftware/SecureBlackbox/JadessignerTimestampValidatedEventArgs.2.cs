/*
 * Read-only event data that reports a validated timestamp. It is identified by Index, IssuerRDN,
 * SerialNumber and SubjectKeyID, Time is a string, and ValidationResult, ChainValidationResult and
 * ChainValidationDetails are integers. No property has a setter.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerTimestampValidatedEventArgs : EventArgs {

    internal String Charset = null;

    internal int    _Index = 0;
    internal String _IssuerRDN = null;
    internal byte[] _SerialNumber = null;
    internal byte[] _SubjectKeyID = null;
    /// <summary>
    /// Time is kept as a string rather than a DateTime, so any parsing falls to whoever reads it.
    /// </summary>
    internal String _Time = null;
    internal int    _ValidationResult = 0;
    /// <summary>
    /// The three integer results each read 0 until the internal fields are assigned.
    /// </summary>
    internal int    _ChainValidationResult = 0;
    internal int    _ChainValidationDetails = 0;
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
    public String Time 
    { 
      get {
        return _Time;
      }
    }
    public int ValidationResult 
    { 
      get {
        return _ValidationResult;
      }
    }
    public int ChainValidationResult 
    { 
      get {
        return _ChainValidationResult;
      }
    }
    public int ChainValidationDetails 
    { 
      get {
        return _ChainValidationDetails;
      }
    }

    public JadessignerTimestampValidatedEventArgs() {}
  }

}
