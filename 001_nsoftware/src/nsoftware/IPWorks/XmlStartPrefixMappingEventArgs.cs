/*
 * Event data pairing a Prefix with a URI, both read-only to handlers and assigned internally
 * through _Prefix and _URI.
 */
namespace nsoftware.IPWorks {
using System;

public class XmlStartPrefixMappingEventArgs : EventArgs {

  internal string Charset = null;

  public string Prefix {
    get {
      return _Prefix;
    }
  }
  internal string _Prefix = null;

  public string URI {
    get {
      return _URI;
    }
  }
  internal string _URI = null;


  public XmlStartPrefixMappingEventArgs() { }
}
}
