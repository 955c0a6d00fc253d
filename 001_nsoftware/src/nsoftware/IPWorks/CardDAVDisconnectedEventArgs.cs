/*
 * Carries the status code and description reported on disconnect, as read-only properties over
 * internal fields that only this assembly can write.
 */
namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using nsoftware.Async;
  public class CardDAVDisconnectedEventArgs : EventArgs {

    internal int _StatusCode;

    internal string _Description;

    public int StatusCode { get { return _StatusCode; } }

    public string Description { get { return _Description; } }

    internal string Charset;

    public CardDAVDisconnectedEventArgs() {  }
  }
}
