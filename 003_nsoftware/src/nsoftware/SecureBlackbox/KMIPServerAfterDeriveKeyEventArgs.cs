/*
 * Reaches a handler after a key derivation on one connection. Both NewKeyId and OperationStatus
 * are writable, so the handler can replace the identifier, while ConnectionId stays read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterDeriveKeyEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _NewKeyId;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string NewKeyId
    {
        get { return _NewKeyId; }
        set { _NewKeyId = value; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    public KMIPServerAfterDeriveKeyEventArgs()
    {
    }
}
}
