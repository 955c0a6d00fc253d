/*
 * Reaches a handler after a key-pair re-key on one connection. NewPrivateKeyId, NewPublicKeyId and
 * OperationStatus are writable, so the handler can substitute either identifier. ConnectionId is
 * read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterRekeyKeyPairEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _NewPrivateKeyId;

    internal string _NewPublicKeyId;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string NewPrivateKeyId
    {
        get { return _NewPrivateKeyId; }
        set { _NewPrivateKeyId = value; }
    }

    public string NewPublicKeyId
    {
        get { return _NewPublicKeyId; }
        set { _NewPublicKeyId = value; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    /// <summary>
    /// Leaves both identifiers null until assigned.
    /// </summary>
    public KMIPServerAfterRekeyKeyPairEventArgs()
    {
    }
}
}
