/*
 * Reaches a handler after a verification on one object. ConnectionId, ObjectId and InputIsHash are
 * read-only. ValidationResult, CorrelationValue and OperationStatus all have setters, so a handler
 * may override the validation outcome as well as the status.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterVerifyEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _ObjectId;

    internal bool _InputIsHash;

    internal int _ValidationResult;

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

    public bool InputIsHash
    {
        get { return _InputIsHash; }
    }

    /// <summary>
    /// An int whose values are not interpreted in this class; it starts at zero from the
    /// constructor.
    /// </summary>
    public int ValidationResult
    {
        get { return _ValidationResult; }
        set { _ValidationResult = value; }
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

    public KMIPServerAfterVerifyEventArgs()
    {
    }
}
}
