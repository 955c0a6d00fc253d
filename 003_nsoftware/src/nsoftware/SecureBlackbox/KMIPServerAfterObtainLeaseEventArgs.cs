/*
 * Reaches a handler after a lease request on one object. ConnectionId and ObjectId are fixed for
 * the handler. LeaseTime, LastChangeDate and OperationStatus are all writable, so the handler can
 * supply different lease values.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterObtainLeaseEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _ObjectId;

    internal int _LeaseTime;

    internal string _LastChangeDate;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string ObjectId
    {
        get { return _ObjectId; }
    }

    public int LeaseTime
    {
        get { return _LeaseTime; }
        set { _LeaseTime = value; }
    }

    public string LastChangeDate
    {
        get { return _LastChangeDate; }
        set { _LastChangeDate = value; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    /// <summary>
    /// Leaves LeaseTime zero and LastChangeDate null.
    /// </summary>
    public KMIPServerAfterObtainLeaseEventArgs()
    {
    }
}
}
