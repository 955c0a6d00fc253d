/*
 * Reaches a handler after a decrypt on one object. The connection, object and result bytes are
 * read-only properties. CorrelationValue and OperationStatus can be replaced by the handler.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterDecryptEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _ObjectId;

    internal byte [] _DecryptedData;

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
    /// Returns the stored array itself, not a copy. Changing its elements changes the data held by
    /// this instance, although the property has no setter.
    /// </summary>
    public byte [] DecryptedData
    {
        get { return _DecryptedData; }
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

    public KMIPServerAfterDecryptEventArgs()
    {
    }
}
}
