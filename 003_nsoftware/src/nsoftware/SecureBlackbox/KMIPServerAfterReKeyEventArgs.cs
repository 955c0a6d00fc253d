/*
 * Reaches a handler after a re-key on one connection. NewKeyId and OperationStatus have setters
 * for the handler, and ConnectionId is exposed read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterReKeyEventArgs : EventArgs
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

    public KMIPServerAfterReKeyEventArgs()
    {
    }
}
}
