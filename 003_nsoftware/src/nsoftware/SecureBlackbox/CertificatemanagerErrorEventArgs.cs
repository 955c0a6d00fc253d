/*
 * Event data for a certificate manager error, exposing a read-only code and description that are
 * filled in through internal fields.
 */
using System;
namespace nsoftware.SecureBlackbox {
  public class CertificatemanagerErrorEventArgs : EventArgs {
    internal string   Charset = null;
    public  int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int     _ErrorCode = 0;
    public  string Description {
      get { return _Description; }
    }
    internal string  _Description = null;

    public CertificatemanagerErrorEventArgs() : base() {}

  }

}
