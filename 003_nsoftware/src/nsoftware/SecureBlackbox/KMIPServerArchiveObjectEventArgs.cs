/*
 * Reports the archiving of one object on a connection. ConnectionId and ObjectId are read-only,
 * while OperationStatus can be replaced by the handler.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerArchiveObjectEventArgs : EventArgs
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

    public KMIPServerArchiveObjectEventArgs()
    {
    }
}
}
