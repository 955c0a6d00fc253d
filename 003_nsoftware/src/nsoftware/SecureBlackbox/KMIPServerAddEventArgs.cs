/*
 * Carries an add operation on one connection to a handler. Group, CertId and OperationStatus have
 * setters, so a handler may replace them; ConnectionId can only be set through the internal field.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAddEventArgs : EventArgs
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
    /// Sets nothing, so the strings start null and the numbers zero until the assembly fills the
    /// internal fields.
    /// </summary>
    public KMIPServerAddEventArgs()
    {
    }
}
}
