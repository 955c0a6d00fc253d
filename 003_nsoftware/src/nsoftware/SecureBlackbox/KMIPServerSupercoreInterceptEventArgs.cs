/*
 * Passes an intercepted operation to a handler as an int OpId, a string Id and an untyped Obj, all
 * read-only. Unlike the other event classes, Charset here is a public writable property.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerSupercoreInterceptEventArgs : EventArgs
{
	internal string _charset;

    internal int _opId;

    internal string _id;

    internal object _obj;

    public int OpId
    {
        get { return _opId; }
    }

    public string Id
    {
        get { return _id; }
    }

    public object Obj
    {
        get { return _obj; }
    }

    public string Charset
    {
        get { return _charset; }
        set { _charset = value; }
    }

    public KMIPServerSupercoreInterceptEventArgs()
    {
    }
}
}
