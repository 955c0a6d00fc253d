/*
 * Reaches a handler after a key add on one connection. Group, KeyId and OperationStatus keep their
 * setters, so a handler can overwrite them. ConnectionId is exposed read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAfterAddKeyEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _Group;

    internal string _KeyId;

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

    /// <summary>
    /// Leaves every field at its default value.
    /// </summary>
    public KMIPServerAfterAddKeyEventArgs()
    {
    }
}
}
