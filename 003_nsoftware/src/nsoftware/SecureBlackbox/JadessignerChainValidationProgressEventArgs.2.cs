/*
 * Event data for one chain validation progress step, identified by a string EventKind and the
 * CertRDN and CACertRDN pair. A handler can only read these values but may write Action back.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerChainValidationProgressEventArgs : EventArgs {

    internal String Charset = null;

    internal String _EventKind = null;
    internal String _CertRDN = null;
    internal String _CACertRDN = null;
    /// <summary>
    /// Action starts at 0 if the handler leaves it unset.
    /// </summary>
    internal int    _Action = 0;
    public String EventKind 
    { 
      get {
        return _EventKind;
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
    public int Action 
    { 
      set {
        _Action = value;
      }
      get {
        return _Action;
      }
    }

    public JadessignerChainValidationProgressEventArgs() {}
  }

}
