/*
 * Read-only event data that names a needed chain element by Kind, CertRDN and CACertRDN. Code in
 * this assembly fills the internal fields, so a handler can only inspect them.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerChainElementNeededEventArgs : EventArgs {

    internal String Charset = null;

    internal int    _Kind = 0;
    internal String _CertRDN = null;
    internal String _CACertRDN = null;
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

    public JadessignerChainElementNeededEventArgs() {}
  }

}
