/*
 * Event data holding one read-only Prefix string, filled internally with an internal Charset.
 */
namespace nsoftware.IPWorks {
using System;
using System.Reflection.Emit;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

public class RESTEndPrefixMappingEventArgs : EventArgs {
  internal string Charset;


  internal string _Prefix;

  public string Prefix {
    get { return _Prefix; }
  }

}
}
