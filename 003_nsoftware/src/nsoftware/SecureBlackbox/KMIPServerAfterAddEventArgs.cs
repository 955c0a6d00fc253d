/*
 * Reaches a handler after an add on one connection. The handler may still rewrite Group, CertId
 * and OperationStatus, and code in the same assembly can read the new values back from the
 * internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterAddEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _Group;

    internal string _CertId;

    internal int _OperationStatus;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string Group
    {
        get { return _Group; }
        set { _Group = value; }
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

    /// <summary>
    /// Leaves every field at its default value.
    /// </summary>
    public KMIPServerAfterAddEventArgs()
    {
    }
}
}
