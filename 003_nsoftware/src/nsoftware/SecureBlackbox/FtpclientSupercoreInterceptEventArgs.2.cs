/*
 * Event data holding an integer operation id, a string id and an arbitrary object, all read-only.
 * Unlike the other event classes here, Charset is a public read-write property.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientSupercoreInterceptEventArgs : EventArgs
  {
    internal int _opId = 0;
    public int OpId
    {
      get { return _opId; }
    }
    internal String _id = null;
    public String Id
    {
      get { return _id; }
    }
    internal Object _obj = null;
    public Object Obj
    {
      get { return _obj; }
    }
    internal String _charset = null;
    public String Charset
    {
      get { return _charset; }
      set { _charset = value; }
    }
  
  }
}
