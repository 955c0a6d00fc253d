/*
 * Event data that names the server by ServerHost and ServerIP for a TLS certificate check. Accept
 * is the only writable property.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerTLSCertValidateEventArgs : EventArgs {

    internal String Charset = null;

    internal String _ServerHost = null;
    internal String _ServerIP = null;
    /// <summary>
    /// Accept starts false and reads false unless the handler sets it.
    /// </summary>
    internal bool   _Accept = false;
    public String ServerHost 
    { 
      get {
        return _ServerHost;
      }
    }
    public String ServerIP 
    { 
      get {
        return _ServerIP;
      }
    }
    public bool Accept 
    { 
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }

    public JadessignerTLSCertValidateEventArgs() {}
  }

}
