/*
 * Carries one status message string, exposed read-only.
 */
namespace nsoftware.IPWorks {
  using System;
  using nsoftware.Async;
  public class CardDAVSSLStatusEventArgs : EventArgs {

    internal string _Message;

    public string Message { get { return _Message; } }

    internal string Charset;

    public CardDAVSSLStatusEventArgs() {  }
  }
}
