/*
 * Event data for an intercept event: OpId, Id and Obj are read-only to handlers and are filled
 * through internal fields within the assembly, while Charset is the only member a handler can
 * change.
 */
using System;
using Core;


namespace nsoftware.SecureBlackbox {
  public class DTLSClientSupercoreInterceptEventArgs : EventArgs {

    internal string _charset;
    public int OpId {
      get {
        return _opId;
      }
    }
    internal int _opId;

    public string Id {
      get {
        return _id;
      }
    }
    internal string _id;

    public object Obj {
      get {
        return _obj;
      }
    }
    internal object _obj;

    public string Charset {
      get {
        return _charset;
      }
      set {
        _charset = value;
      }
    }

    public DTLSClientSupercoreInterceptEventArgs() {}
  }

}
