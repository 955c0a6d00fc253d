/*
 * Lets a handler see an upcoming key generation on one connection. KeyAlgorithm and KeyLength have
 * setters, so the handler can change the requested parameters, and Action takes its decision.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerBeforeGenerateKeyEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _KeyAlgorithm;

    internal int _KeyLength;

    internal int _Action;

    public long ConnectionId
    {
        get { return _ConnectionId; }
    }

    public string KeyAlgorithm
    {
        get { return _KeyAlgorithm; }
        set { _KeyAlgorithm = value; }
    }

    /// <summary>
    /// No range check is made here; any int is stored as given.
    /// </summary>
    public int KeyLength
    {
        get { return _KeyLength; }
        set { _KeyLength = value; }
    }

    public int Action
    {
        get { return _Action; }
        set { _Action = value; }
    }

    public KMIPServerBeforeGenerateKeyEventArgs()
    {
        return;
    }
}
}
