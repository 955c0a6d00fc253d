/*
 * Lets a handler see an upcoming browse of one object. ConnectionID and ObjectId are read-only;
 * the handler writes its choice into Action.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerBeforeBrowseEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionID;

    internal string _ObjectId;

    internal int _Action;

    public long ConnectionID
    {
        get { return _ConnectionID; }
    }

    public string ObjectId
    {
        get { return _ObjectId; }
    }

    public int Action
    {
        get { return _Action; }
        set { _Action = value; }
    }

    public KMIPServerBeforeBrowseEventArgs()
    {
        return;
    }
}
}
