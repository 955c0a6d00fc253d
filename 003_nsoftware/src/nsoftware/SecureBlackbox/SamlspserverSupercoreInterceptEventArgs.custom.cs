/*
 * Carries an operation code, an ID string and an object, all read-only. Unlike the other event
 * argument classes here, Charset is a public settable property backed by _charset.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverSupercoreInterceptEventArgs : EventArgs {

internal int _opId = 0;
public int OpId {
    get { return _opId; }
}
internal string _charset = null;


internal string _id = null;
public string Id
{
    get { return _id; }
}
internal object _obj = null;
public object Obj
{
    get { return _obj; }
}
public string Charset
{
    get { return _charset; }
    set { _charset = value; }
}

public SamlspserverSupercoreInterceptEventArgs() {
}

}
}
