/*
 * Carries one header as a field name and value string pair, both exposed read-only.
 */
namespace nsoftware.IPWorks {
  using System;
  using nsoftware.Async;
  public class CardDAVHeaderEventArgs : EventArgs {

    internal string _Field;

    internal string _Value;

    public string Field { get { return _Field; } }

    public string Value { get { return _Value; } }

    internal string Charset;

    public CardDAVHeaderEventArgs() {  }
  }
}
