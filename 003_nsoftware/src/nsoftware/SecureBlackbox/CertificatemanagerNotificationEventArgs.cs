/*
 * Event data for a notification, carrying a read-only event identifier and its parameter, both set
 * through internal fields and null by default.
 */
using System;
namespace nsoftware.SecureBlackbox {
  public class CertificatemanagerNotificationEventArgs : EventArgs {
    internal string   Charset = null;
    public  string EventID {
      get { return _EventID; }
    }
    internal string  _EventID = null;
    public  string EventParam {
      get { return _EventParam; }
    }
    internal string  _EventParam = null;

    public CertificatemanagerNotificationEventArgs() : base() {}

  }
}
