/*
 * Carries a key-add operation on one connection to a handler. Group, KeyId and OperationStatus are
 * writable, so the handler can change them; ConnectionId is read-only outside the assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAddKeyEventArgs : EventArgs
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
    /// Sets nothing: strings start null and numbers zero until the internal fields are assigned.
    /// </summary>
    public KMIPServerAddKeyEventArgs()
    {
    }
}}
