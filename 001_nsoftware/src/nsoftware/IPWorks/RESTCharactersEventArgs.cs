/*
 * Event data holding one read-only Text string, set internally, plus an internal Charset.
 */
namespace nsoftware.IPWorks {
using System;
using System.Reflection.Emit;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

public class RESTCharactersEventArgs : EventArgs {
  internal string Charset;


  internal string _Text;

  public string Text {
    get { return _Text; }
  }

}
}
