/*
 * Reports a server's host and IP address for certificate validation and lets a handler answer
 * through the writable Accept flag.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class MessagesignerTLSCertValidateEventArgs : System.EventArgs {

  
  
  public string ServerHost { get { return _ServerHost; } }
  public string ServerIP { get { return _ServerIP; } }
  public bool Accept { get { return _Accept; } set { _Accept = value; } }
  internal string Charset = null;
  internal string _ServerHost = null;
  internal string _ServerIP = null;
  /// <summary>
  /// Defaults to false, so a handler that never sets Accept leaves it false.
  /// </summary>
  internal bool _Accept = false;
  public MessagesignerTLSCertValidateEventArgs() {}
}

}
