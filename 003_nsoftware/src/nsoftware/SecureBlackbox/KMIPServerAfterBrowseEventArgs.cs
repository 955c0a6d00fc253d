/*
 * Reaches a handler after a browse of one object. ConnectionID (spelled with a capital D here) and
 * ObjectId are read-only, and only OperationStatus can be changed by the handler.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterBrowseEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionID;

    internal string _ObjectId;

    internal int _OperationStatus;

    public long ConnectionID
    {
        get { return _ConnectionID; }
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

    public KMIPServerAfterBrowseEventArgs()
    {
    }
}
}
