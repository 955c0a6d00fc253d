/*
 * Reaches a handler after a key-pair generation on one connection. Both key identifiers and
 * OperationStatus have setters, so a handler may replace any of them. ConnectionId is read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterGenerateKeyPairEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _PrivateKeyId;

    internal string _PublicKeyId;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string PrivateKeyId
    {
        get { return _PrivateKeyId; }
        set { _PrivateKeyId = value; }
    }

    public string PublicKeyId
    {
        get { return _PublicKeyId; }
        set { _PublicKeyId = value; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    /// <summary>
    /// Leaves both identifiers null and the numbers zero.
    /// </summary>
    public KMIPServerAfterGenerateKeyPairEventArgs()
    {
    }
}
}
