/*
 * Event data for an element start: namespace, element name, qualified name and an IsEmpty flag,
 * all read-only to handlers and set through internal fields by code in the same assembly.
 */
namespace nsoftware.IPWorks {
using System;

public class XmlStartElementEventArgs : EventArgs {

  internal string Charset = null;

  public string Namespace {
    get {
      return _Namespace;
    }
  }
  internal string _Namespace = null;

  public string Element {
    get {
      return _Element;
    }
  }
  internal string _Element = null;

  public string QName {
    get {
      return _QName;
    }
  }
  internal string _QName = null;

  public bool IsEmpty {
    get {
      return _IsEmpty;
    }
  }
  internal bool _IsEmpty = false;


  public XmlStartElementEventArgs() { }
}
}
