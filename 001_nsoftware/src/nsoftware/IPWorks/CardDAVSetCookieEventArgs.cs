/*
 * Describes one cookie by name, value, expiry, domain, path and secure flag. Expires is kept as a
 * string rather than a parsed date. Every property is read-only over an internal field.
 */
namespace nsoftware.IPWorks {
  using System;
  using System.IO;
  using nsoftware.Async;
  public class CardDAVSetCookieEventArgs : EventArgs {

    internal string _Name;

    internal string _Value;

    internal string _Expires;

    internal string _Domain;

    internal string _Path;

    internal bool _Secure;

    public string Name { get { return _Name; } }

    public string Value { get { return _Value; } }

    public string Expires { get { return _Expires; } }

    public string Domain { get { return _Domain; } }

    public string Path { get { return _Path; } }

    public bool Secure { get { return _Secure; } }

    internal string Charset;

    public CardDAVSetCookieEventArgs() {  }
  }
}
