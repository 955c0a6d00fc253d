/*
 * Lets a handler see an upcoming add on one connection. The handler can change Group and pick an
 * int Action; ConnectionId is read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerBeforeAddEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _Group;

    internal int _Action;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string Group
    {
        get { return _Group; }
        set { _Group = value; }
    }

    public int Action
    {
        get { return _Action; }
        set { _Action = value; }
    }

    public KMIPServerBeforeAddEventArgs()
    {
        return;
    }
}}
