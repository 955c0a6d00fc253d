/*
 * Carries a connection's status code and description as read-only properties. The backing fields
 * are internal, so only this assembly can fill them.
 */
namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using nsoftware.Async;
  public class CardDAVConnectedEventArgs : EventArgs {

    internal int _StatusCode;

    internal string _Description;

    public int StatusCode { get { return _StatusCode; } }

    public string Description { get { return _Description; } }

    internal string Charset;

    public CardDAVConnectedEventArgs() {  }
  }
}
