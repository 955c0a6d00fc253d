/*
 * Holds the operation ID, ID and core object that FireSupercoreIntercept passes to
 * OnSupercoreIntercept handlers. Unlike the other event-args types, Charset here is public and
 * settable.
 */
using System;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox {
public class PGPKeyringSupercoreInterceptEventArgs : EventArgs {

  internal string _charset;
  internal int _opId;
  internal string _id;
  internal object _obj;

  public int OpId {
    get { return _opId; }
  }

  public string Id {
    get { return _id; }
  }

  public object Obj {
    get { return _obj; }
  }

  public string Charset {
    get { return _charset; }
    set { _charset = value; }
  }

	public PGPKeyringSupercoreInterceptEventArgs() {
	}
}

}
