using System;

namespace nsoftware.SecureBlackbox {

/// <summary>
/// Read-only notification event data made of an event identifier string and a parameter string,
/// both set within the assembly.
/// </summary>
public class CertificatevalidatorNotificationEventArgs : EventArgs {

  public string EventID {
    get { return _EventID; }
  }
  internal string _EventID = null;

  public string EventParam {
    get { return _EventParam; }
  }
  internal string _EventParam = null;

  internal String Charset = null;

}

}
