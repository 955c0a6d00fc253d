/*
 * Event data naming an entity plus a Value string.
 */
namespace nsoftware.IPWorks {
using System;

public class XmlEvalEntityEventArgs : EventArgs {

  internal string Charset = null;

  public string Entity {
    get {
      return _Entity;
    }
  }
  internal string _Entity = null;

  /// <summary>
  /// Unlike the other event properties, Value has a public setter, so a handler can assign it.
  /// </summary>
  public string Value {
    get {
      return _Value;
    }
    set {
      _Value = value;
    }
  }
  internal string _Value = null;


  public XmlEvalEntityEventArgs() { }
}
}
