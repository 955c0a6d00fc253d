/*
 * Event data asking the handler for a password. The handler may set Password, or set Cancel to
 * true, which starts as false.
 */
using System;
namespace nsoftware.SecureBlackbox {
  public class CertificatemanagerPasswordNeededEventArgs : EventArgs {
    internal string   Charset = null;
    public  string Password {
      get { return _Password; }
      set { _Password = value; }
    }
    internal string  _Password = null;
    public  bool Cancel {
      get { return _Cancel; }
      set { _Cancel = value; }
    }
    internal bool    _Cancel = false;

    public CertificatemanagerPasswordNeededEventArgs() : base() {}

  }

}
