/*
 * Delivers an operation number, an ID string and an untyped object to a handler. Here Charset is
 * public and settable, unlike the internal Charset field of the other event classes.
 */
using System;
namespace nsoftware.SecureBlackbox
{
    public class SAMLSPServerSupercoreInterceptEventArgs : EventArgs
    {
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal Object _obj;

    public int OpId
    {
      get { return _opId; }
    }

    public string Id
    {
      get { return _id; }
    }

    public Object Obj
    {
      get { return _obj; }
    }

    public string Charset
    {
          get { return _charset; }
          set { _charset = value; }
    }
  }
}
