/*
 * Event data for an element end: namespace, element name, qualified name and an IsEmpty flag, all
 * read-only and set internally.
 */
namespace nsoftware.IPWorks {
using System;
using System.Reflection.Emit;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

public class RESTEndElementEventArgs : EventArgs {
  internal string Charset;


  internal string _Namespace;

  public string Namespace {
    get { return _Namespace; }
  }

  internal string _Element;

  public string Element {
    get { return _Element; }
  }

  internal string _QName;

  public string QName {
    get { return _QName; }
  }

  internal bool _IsEmpty;

  public bool IsEmpty {
    get { return _IsEmpty; }
  }

}
}
