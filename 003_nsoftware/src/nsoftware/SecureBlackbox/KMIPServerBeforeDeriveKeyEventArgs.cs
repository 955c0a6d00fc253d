/*
 * Lets a handler see an upcoming key derivation on one connection. ObjectType, ObjectIds (one
 * string) and DerivationMethod are read-only. Only Action can be changed.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerBeforeDeriveKeyEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal int _ObjectType;

    internal string _ObjectIds;

    internal string _DerivationMethod;

    internal int _Action;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public int ObjectType
    {
        get { return _ObjectType; }
    }

    public string ObjectIds
    {
        get { return _ObjectIds; }
    }

    public string DerivationMethod
    {
        get { return _DerivationMethod; }
    }

    /// <summary>
    /// An int chosen by the handler; this class gives no meaning to its values and the constructor
    /// leaves it zero.
    /// </summary>
    public int Action
    {
        get { return _Action; }
        set { _Action = value; }
    }

    public KMIPServerBeforeDeriveKeyEventArgs()
    {
        return;
    }
}}
