using System;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Event data carrying an integer operation id, a string id and an arbitrary object, all read-only.
/// Handlers may also change its charset.
/// </summary>
public class CrlmanagerSupercoreInterceptEventArgs : EventArgs {

internal int _opId = 0;
public int OpId {
  get { return _opId; }
}

internal string _charset = null;

public string Charset {
   get { return _charset; }
   set { _charset = value; }
}


internal string _id = null;
public string Id {
  get { return _id; }
}

internal object _obj = null;
public object Obj {
  get { return _obj; }
}

public CrlmanagerSupercoreInterceptEventArgs() {}
}

}
