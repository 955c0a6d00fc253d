/*
 * Carries an operation id, a string id, an arbitrary object and a charset. Unlike the sibling
 * argument classes, Charset here is a public read-write property rather than an internal field.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  public class XMLVerifierSupercoreInterceptEventArgs : EventArgs {
    internal int _opId;
    public int OpId{
      get { return _opId; }
    }

    internal string _id;
    public string Id{
      get { return _id; }
    }

    internal object _obj;
    public object Obj{
      get { return _obj; }
    }

    internal string _charset;
    public string Charset {
        get { return _charset; }
        set { _charset = value; }
    }

    public XMLVerifierSupercoreInterceptEventArgs() {}
  }
}
