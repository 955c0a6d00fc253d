/*
 * Event data for checking one referenced object. URI, ContentType, HashAlgorithm, the Hash bytes
 * and the Base64 flag are read-only, and the handler gives its verdict through Valid, which reads
 * false until assigned.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerObjectValidateEventArgs : EventArgs {

    internal String Charset = null;

    internal String _URI = null;
    internal String _ContentType = null;
    internal String _HashAlgorithm = null;
    internal byte[] _Hash = null;
    internal bool   _Base64 = false;
    internal bool   _Valid = false;
    public String URI 
    { 
      get {
        return _URI;
      }
    }
    public String ContentType 
    { 
      get {
        return _ContentType;
      }
    }
    public String HashAlgorithm 
    { 
      get {
        return _HashAlgorithm;
      }
    }
    /// <summary>
    /// Hash returns the stored array itself, so a handler that edits it also changes _Hash.
    /// </summary>
    public byte[] Hash 
    { 
      get {
        return _Hash;
      }
    }
    public bool Base64 
    { 
      get {
        return _Base64;
      }
    }
    public bool Valid 
    { 
      get {
        return _Valid;
      }
      set {
        _Valid = value;
      }
    }

    public JadessignerObjectValidateEventArgs() {}
  }

}
