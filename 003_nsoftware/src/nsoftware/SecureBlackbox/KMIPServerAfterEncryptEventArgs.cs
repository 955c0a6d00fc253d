/*
 * Reaches a handler after an encrypt on one object. The connection, object and output bytes are
 * read-only properties. CorrelationValue and OperationStatus can be rewritten by the handler.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterEncryptEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _ObjectId;

    internal byte [] _EncryptedData;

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
    /// Hands out the internal array by reference. Writing into its elements alters the stored bytes
    /// even though no setter exists.
    /// </summary>
    public byte [] EncryptedData
    {
        get { return _EncryptedData; }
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

    public KMIPServerAfterEncryptEventArgs()
    {
    }
}}
