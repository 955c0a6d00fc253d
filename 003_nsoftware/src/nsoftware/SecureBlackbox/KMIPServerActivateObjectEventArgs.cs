/*
 * Reports an activation of one object on one connection. ConnectionId and ObjectId are read-only
 * to handlers, while OperationStatus can be replaced by a handler and read back by code in the
 * same assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerActivateObjectEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _ObjectId;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string ObjectId
    {
        get { return _ObjectId; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    public KMIPServerActivateObjectEventArgs()
    {
    }
}
}
