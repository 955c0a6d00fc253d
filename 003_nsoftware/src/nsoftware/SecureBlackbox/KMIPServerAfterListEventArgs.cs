/*
 * Reaches a handler after a list request on one connection. The request's filters (ObjectType,
 * ObjectStatus and OnlyFreshObjects) are read-only. ObjectIds, a single string, and
 * OperationStatus can be replaced, letting the handler change the listed identifiers.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterListEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal int _ObjectType;

    internal int _ObjectStatus;

    internal bool _OnlyFreshObjects;

    internal string _ObjectIds;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public int ObjectType
    {
        get { return _ObjectType; }
    }

    public int ObjectStatus
    {
        get { return _ObjectStatus; }
    }

    public bool OnlyFreshObjects
    {
        get { return _OnlyFreshObjects; }
    }

    public string ObjectIds
    {
        get { return _ObjectIds; }
        set { _ObjectIds = value; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    /// <summary>
    /// Leaves the filters at zero and false and ObjectIds null until the internal fields are set.
    /// </summary>
    public KMIPServerAfterListEventArgs()
    {
    }
}
}
