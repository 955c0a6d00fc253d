/*
 * Lets a handler see an upcoming key-pair generation on one connection. KeyAlgorithm, KeyLength,
 * Scheme, SchemeParams and Action are all writable, so the handler can change every requested
 * parameter. ConnectionId alone is read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerBeforeGenerateKeyPairEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionId;

    internal string _KeyAlgorithm;

    internal int _KeyLength;

    internal string _Scheme;

    internal string _SchemeParams;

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

    public int KeyLength
    {
        get { return _KeyLength; }
        set { _KeyLength = value; }
    }

    public string Scheme
    {
        get { return _Scheme; }
        set { _Scheme = value; }
    }

    /// <summary>
    /// Stored as one plain string with no parsing or checking in this class.
    /// </summary>
    public string SchemeParams
    {
        get { return _SchemeParams; }
        set { _SchemeParams = value; }
    }

    public int Action
    {
        get { return _Action; }
        set { _Action = value; }
    }

    /// <summary>
    /// Leaves the strings null and KeyLength and Action zero until assigned.
    /// </summary>
    public KMIPServerBeforeGenerateKeyPairEventArgs()
    {
        return;
    }
}
}
