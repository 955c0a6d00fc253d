/*
 * Event data that hands a handler the Body bytes of a chain element with its Kind. URI is the only
 * writable property, so the handler can set it.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerChainElementStoreEventArgs : EventArgs {

    internal String Charset = null;

    internal int    _Kind = 0;
    internal byte[] _Body = null;
    internal String _URI = null;
    public int Kind 
    { 
      get {
        return _Kind;
      }
    }
    public byte[] Body 
    { 
      get {
        return _Body;
      }
    }
    public String URI 
    { 
      get {
        return _URI;
      }
      set {
        _URI = value;
      }
    }

    public JadessignerChainElementStoreEventArgs() {}
  }

}
