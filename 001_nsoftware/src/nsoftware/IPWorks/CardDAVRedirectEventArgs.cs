/*
 * Holds a redirect target Location, which is read-only, and an Accept flag. Accept is the only
 * property with a setter, so a handler can change it.
 */
namespace nsoftware.IPWorks {
  using System;
  using nsoftware.Async;
  public class CardDAVRedirectEventArgs : EventArgs {

    internal string _Location;

    internal bool _Accept;

    public bool Accept { get { return _Accept; }
      set { _Accept = value; }
    }

    public string Location { get { return _Location; } }

    internal string Charset;

    public CardDAVRedirectEventArgs() {  }
  }
}
