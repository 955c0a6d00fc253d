/*
 * Reaches a handler after a re-certify operation on one connection. A handler can replace
 * NewCertId and OperationStatus, while ConnectionId stays read-only outside the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterReCertifyEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _NewCertId;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string NewCertId
    {
        get { return _NewCertId; }
        set { _NewCertId = value; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    public KMIPServerAfterReCertifyEventArgs()
    {
    }
}
}
