/*
 * Event data with a SectionId and its Text, both read-only to handlers and set through internal
 * fields.
 */
namespace nsoftware.IPWorks {
using System;

public class XmlSpecialSectionEventArgs : EventArgs {

  internal string Charset = null;

  public string SectionId {
    get {
      return _SectionId;
    }
  }
  internal string _SectionId = null;

  public string Text {
    get {
      return _Text;
    }
  }
  internal string _Text = null;


  public XmlSpecialSectionEventArgs() { }
}
}
