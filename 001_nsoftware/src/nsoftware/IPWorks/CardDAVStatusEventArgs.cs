/*
 * Carries a status line split into HTTP version, integer status code and description, all
 * read-only over internal fields that only this assembly can set.
 */
namespace nsoftware.IPWorks {
  using System;
  using System.ComponentModel;
  using nsoftware.Async;
  public class CardDAVStatusEventArgs : EventArgs {

    internal string _HTTPVersion;

    internal int _StatusCode;

    internal string _Description;

    public string HTTPVersion { get { return _HTTPVersion; } }

    public int StatusCode { get { return _StatusCode; } }

    public string Description { get { return _Description; } }

    internal string Charset;

    public CardDAVStatusEventArgs() {  }
  }
}
