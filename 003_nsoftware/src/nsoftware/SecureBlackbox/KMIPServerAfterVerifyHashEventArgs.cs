/*
 * Reaches a handler after a hash verification on one object. ConnectionId and ObjectId are
 * read-only. IsValid, CorrelationValue and OperationStatus are writable, so the handler can change
 * the boolean outcome.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterVerifyHashEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _ObjectId;

    internal bool _IsValid;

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
    /// Starts false unless the assembly sets the field before the handler sees it.
    /// </summary>
    public bool IsValid
    {
        get { return _IsValid; }
        set { _IsValid = value; }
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

    public KMIPServerAfterVerifyHashEventArgs()
    {
    }
}
}
