/*
 * Reaches a handler after key generation on one connection. KeyId and OperationStatus are writable
 * by the handler, while ConnectionId is exposed read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterGenerateKeyEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _KeyId;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string KeyId
    {
        get { return _KeyId; }
        set { _KeyId = value; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    public KMIPServerAfterGenerateKeyEventArgs()
    {
    }
}
}
