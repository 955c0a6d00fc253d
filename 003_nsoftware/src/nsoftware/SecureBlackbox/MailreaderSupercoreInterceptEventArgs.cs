/*
 * Event data with an integer operation id, a string id and an untyped object, all read-only. It
 * also has a Charset that, unlike in the other event classes here, handlers may both read and
 * overwrite.
 */
using System;
using sbx220w;
namespace nsoftware.SecureBlackbox {
  public class MailreaderSupercoreInterceptEventArgs : EventArgs {
    internal int _opId = 0;
    public int OpId {
      get {
        return _opId;
      }
    }

    internal string _charset = null;
    public string Charset {
      get {
        return _charset;
      }
      set {
        _charset = value;
      }
    }    
    internal string _id = null;
    public string Id {
      get {
        return _id;
      }
    }    
    internal object _obj = null;
    public object Obj {
      get {
        return _obj;
      }
    }    
  }
}
