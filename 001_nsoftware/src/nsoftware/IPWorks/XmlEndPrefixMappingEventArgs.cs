/*
 * Event data carrying a single read-only Prefix, assigned by code in this assembly via _Prefix.
 */
namespace nsoftware.IPWorks {
using System;

public class XmlEndPrefixMappingEventArgs : EventArgs {

  internal string Charset = null;

  public string Prefix {
    get {
      return _Prefix;
    }
  }
  internal string _Prefix = null;


  public XmlEndPrefixMappingEventArgs() { }
}
}
