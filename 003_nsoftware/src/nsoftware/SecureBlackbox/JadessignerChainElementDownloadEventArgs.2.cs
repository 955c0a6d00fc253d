/*
 * Carries one chain element download notice to a handler. Kind, CertRDN, CACertRDN and Location
 * are read-only and are filled through the internal fields, while Action is the only value a
 * handler can write back.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerChainElementDownloadEventArgs : EventArgs {

    internal String Charset = null;

    internal int    _Kind = 0;
    internal String _CertRDN = null;
    internal String _CACertRDN = null;
    internal String _Location = null;
    /// <summary>
    /// Action starts at 0 and keeps that value unless a handler assigns it.
    /// </summary>
    internal int    _Action = 0;
    public int Kind 
    { 
      get {
        return _Kind;
      }
    }
    public String CertRDN 
    { 
      get {
        return _CertRDN;
      }
    }
    public String CACertRDN 
    { 
      get {
        return _CACertRDN;
      }
    }
    public String Location 
    { 
      get {
        return _Location;
      }
    }
    public int Action 
    { 
      set {
        _Action = value;
      }
      get {
        return _Action;
      }
    }

    public JadessignerChainElementDownloadEventArgs() {}
  }

}
