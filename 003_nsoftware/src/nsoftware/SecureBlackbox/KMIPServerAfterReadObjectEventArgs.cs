/*
 * Reaches a handler after one object is read. ConnectionId, ObjectId and the numeric ObjectType
 * are read-only. Only OperationStatus can be changed by the handler.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterReadObjectEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _ObjectId;

    internal int _ObjectType;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string ObjectId
    {
        get { return _ObjectId; }
    }

    public int ObjectType
    {
        get { return _ObjectType; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    public KMIPServerAfterReadObjectEventArgs()
    {
    }
}
}
