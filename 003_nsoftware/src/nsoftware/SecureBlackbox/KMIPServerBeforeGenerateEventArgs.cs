/*
 * Lets a handler see an upcoming generate operation on one connection. ConnectionId and
 * PublicKeyId are read-only, and Action is the only member the handler can set.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerBeforeGenerateEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _PublicKeyId;

    internal int _Action;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string PublicKeyId
    {
        get { return _PublicKeyId; }
    }

    public int Action
    {
        get { return _Action; }
        set { _Action = value; }
    }

    public KMIPServerBeforeGenerateEventArgs()
    {
        return;
    }
}
}
