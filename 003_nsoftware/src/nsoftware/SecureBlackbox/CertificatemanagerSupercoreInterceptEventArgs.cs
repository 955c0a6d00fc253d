/*
 * Event data for an intercepted operation, exposing a read-only id, object and operation number.
 * Unlike the other event classes here, Charset is a public property the handler can change.
 */
using System;
namespace nsoftware.SecureBlackbox {
  public class CertificatemanagerSupercoreInterceptEventArgs : EventArgs {
    internal string   _charset = null;
    public string Charset {
      get { return _charset; }
      set { _charset = value; }
    }
    internal string   _id = null;
    public string Id {
      get { return _id; }
    }
    internal object   _obj = null;
    public object Obj {
      get { return _obj; }
    }
    internal int _opId;
    public int OpId {
      get { return _opId; }
    }

    public CertificatemanagerSupercoreInterceptEventArgs() : base() {}

  }

}
