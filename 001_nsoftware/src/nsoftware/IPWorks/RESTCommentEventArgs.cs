/*
 * Event data with a single read-only Text string filled internally, alongside an internal Charset.
 */
namespace nsoftware.IPWorks {
using System;
using System.Reflection.Emit;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

public class RESTCommentEventArgs : EventArgs {
  internal string Charset;


  internal string _Text;

  public string Text {
    get { return _Text; }
  }

}
}
