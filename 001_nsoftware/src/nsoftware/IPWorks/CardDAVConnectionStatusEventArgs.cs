/*
 * Holds a connection event name with its status code and description. All three are exposed
 * read-only, and their internal backing fields can be written only within this assembly.
 */
namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using nsoftware.Async;
  public class CardDAVConnectionStatusEventArgs : EventArgs {

    internal string _ConnectionEvent;

    internal int _StatusCode;

    internal string _Description;

    public string ConnectionEvent { get { return _ConnectionEvent; } }

    public int StatusCode { get { return _StatusCode; } }

    public string Description { get { return _Description; } }

    internal string Charset;

    public CardDAVConnectionStatusEventArgs() {  }
  }
}
