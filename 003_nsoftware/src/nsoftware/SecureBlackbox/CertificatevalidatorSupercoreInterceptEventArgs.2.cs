/*
 * Event data with an operation number, an id string and an untyped object, all read-only, plus a
 * public Charset that handlers can both read and replace.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class CertificatevalidatorSupercoreInterceptEventArgs : EventArgs {

  public int OpId {
    get { return _opId; }
  }
  internal int _opId;


  public string Id {
    get { return _id; }
  }
  internal string _id = null;


  public object Obj {
    get { return _obj; }
  }
  internal object _obj = null;


  public string Charset {
    get { return _charset; }
    set { _charset = value; }
  }
  internal string _charset = null;

}

}
