/*
 * Reaches a handler after a signing on one object. The connection, object, the InputIsHash flag
 * and the signature bytes are read-only. CorrelationValue and OperationStatus can be replaced by
 * the handler.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterSignEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _ObjectId;

    /// <summary>
    /// Set inside the assembly; the constructor leaves it false.
    /// </summary>
    internal bool _InputIsHash;

    internal byte [] _SignatureData;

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
    /// Returns the stored array itself, so element writes through it change the signature held
    /// here.
    /// </summary>
    public byte [] SignatureData
    {
        get { return _SignatureData; }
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

    public KMIPServerAfterSignEventArgs()
    {
    }
}
}
