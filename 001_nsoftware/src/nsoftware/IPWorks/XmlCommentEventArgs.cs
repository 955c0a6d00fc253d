/*
 * Event data carrying comment text, read-only to handlers and set through internal _Text.
 */
namespace nsoftware.IPWorks {
using System;

public class XmlCommentEventArgs : EventArgs {

  internal string Charset = null;

  public string Text {
    get {
      return _Text;
    }
  }
  internal string _Text = null;


  public XmlCommentEventArgs() { }
}
}
