/*
 * Lets a handler see an upcoming key add on one connection. Group and the int Action are writable,
 * while ConnectionId can be set only internally.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerBeforeAddKeyEventArgs : EventArgs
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

    public KMIPServerBeforeAddKeyEventArgs()
    {
        return;
    }
}}
