/*
 * Carries an operation number, a string ID and an arbitrary object to a handler. Unlike the other
 * event classes here, Charset is a public read-write property rather than a bare internal field.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierSupercoreInterceptEventArgs : EventArgs {
    internal string _charset = null;
    internal int _opId;
    internal string _id = null;
    internal object _obj = null;
    


    public int OpId {
      get {
        return this._opId;
      }
    }

    public string Id {
      get {
        return this._id;
      }
    }

    public object Obj {
      get {
        return this._obj;
      }
    }

    public string Charset {
      get {
        return this._charset;
      }
      set {
        this._charset = value;
      }
    }

  }
}
