/*
 * Reports one contact resource: its URI, response status, ETag and raw contact data. All values
 * are strings exposed read-only over internal fields that only this assembly can set.
 */
namespace nsoftware.IPWorks {
  using System;
  using nsoftware.Async;
  public class CardDAVContactDetailsEventArgs : EventArgs {

    internal string _ResourceURI;

    internal string _ResponseStatus;

    internal string _ETag;

    internal string _ContactData;

    public string ResourceURI { get { return _ResourceURI; } }

    public string ResponseStatus { get { return _ResponseStatus; } }

    public string ETag { get { return _ETag; } }

    public string ContactData { get { return _ContactData; } }

    internal string Charset;

    public CardDAVContactDetailsEventArgs() {  }
  }
}
