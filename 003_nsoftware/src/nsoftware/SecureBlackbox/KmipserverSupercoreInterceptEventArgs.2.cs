using System;

namespace nsoftware.SecureBlackbox {
 /// <summary>
 /// Event data with a read-only int operation id, id string and untyped object, plus a Charset
 /// property that is public and settable.
 /// </summary>
 public class KmipserverSupercoreInterceptEventArgs : EventArgs {
	internal int _opId;

	public int OpId {
	  get {
		return _opId;
	  }
	} 

  internal string _charset = null;  
  internal string _id = null;  
  internal object _obj = null;  

	public string Id {
	  get {
		return _id;
	  }
	} 

	public object Obj {
	  get {
		return _obj;
	  }
	} 

  public string Charset {
    get {
      return _charset;
    }
    set {
      _charset = value;
    }
  }

 }
}
