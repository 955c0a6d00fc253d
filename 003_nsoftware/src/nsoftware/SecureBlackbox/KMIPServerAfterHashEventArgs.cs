/*
 * Reaches a handler after a hash over one object. ConnectionId, ObjectId and HashData are
 * read-only properties. CorrelationValue and OperationStatus can be replaced by the handler.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterHashEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _ObjectId;

    internal byte [] _HashData;

    internal string _CorrelationValue;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string ObjectId
    {
        get { return _ObjectId; }
    }

    /// <summary>
    /// Gives out the stored array reference, so element writes by a caller change the hash bytes
    /// kept here.
    /// </summary>
    public byte [] HashData
    {
        get { return _HashData; }
    }

    public string CorrelationValue
    {
        get { return _CorrelationValue; }
        set { _CorrelationValue = value; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    public KMIPServerAfterHashEventArgs()
    {
    }
}
}
