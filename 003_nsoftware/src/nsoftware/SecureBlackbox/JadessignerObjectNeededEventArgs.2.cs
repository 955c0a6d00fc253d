/*
 * Event data that names a needed object by URI and ContentType, both read-only. Its Base64 flag
 * starts false and is the only property a handler can change.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerObjectNeededEventArgs : EventArgs {

    internal String Charset = null;

    internal String _URI = null;
    internal String _ContentType = null;
    internal bool   _Base64 = false;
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
    public bool Base64 
    { 
      get {
        return _Base64;
      }
      set {
        _Base64 = value;
      }
    }

    public JadessignerObjectNeededEventArgs() {}
  }

}
