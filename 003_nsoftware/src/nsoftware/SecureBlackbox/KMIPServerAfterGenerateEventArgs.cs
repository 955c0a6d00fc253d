/*
 * Reaches a handler after a generate operation on one connection. A handler can replace CertId and
 * OperationStatus through their setters; ConnectionId is set only inside the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterGenerateEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _CertId;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string CertId
    {
        get { return _CertId; }
        set { _CertId = value; }
    }

    public int OperationStatus
    {
        get { return _OperationStatus; }
        set { _OperationStatus = value; }
    }

    public KMIPServerAfterGenerateEventArgs()
    {
    }
}
}
