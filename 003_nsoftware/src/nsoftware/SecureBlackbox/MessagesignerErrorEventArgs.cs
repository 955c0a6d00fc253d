/*
 * Carries an error code and description to event handlers; both are read-only outside the
 * assembly, where the internal fields hold them.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
public class MessagesignerErrorEventArgs : System.EventArgs {

  
  
  public int ErrorCode { get { return _ErrorCode; } }
  public string Description { get { return _Description; } }
  internal string Charset = null;
  internal int _ErrorCode = 0;
  internal string _Description = null;
  public MessagesignerErrorEventArgs() {}
}

}
