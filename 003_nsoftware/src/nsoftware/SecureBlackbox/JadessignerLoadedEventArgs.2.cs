/*
 * Event data whose single Cancel flag, false by default, is the one value a handler can set.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerLoadedEventArgs : EventArgs {

    internal String Charset = null;

    internal bool   _Cancel = false;
    public bool Cancel 
    { 
      get {
        return _Cancel;
      }
      set {
        _Cancel = value;
      }
    }

    public JadessignerLoadedEventArgs() {}
  }

}
