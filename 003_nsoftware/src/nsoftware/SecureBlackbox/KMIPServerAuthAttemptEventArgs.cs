/*
 * Gives a handler the details of one authentication attempt: the HTTP method, URI, auth method,
 * username and password as plain strings, all read-only. Allow is the only writable member.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAuthAttemptEventArgs : EventArgs
{
	internal string Charset;

    internal long _ConnectionID;

    internal string _HTTPMethod;

    internal string _URI;

    internal string _AuthMethod;

    internal string _Username;

    internal string _Password;

    internal bool _Allow;

    public long ConnectionID
    {
        get { return _ConnectionID; }
    }

    public string HTTPMethod
    {
        get { return _HTTPMethod; }
    }

    public string URI
    {
        get { return _URI; }
    }

    public string AuthMethod
    {
        get { return _AuthMethod; }
    }

    public string Username
    {
        get { return _Username; }
    }

    public string Password
    {
        get { return _Password; }
    }

    /// <summary>
    /// The constructor leaves this false, so the value a handler assigns, or the value the assembly
    /// sets beforehand, is what remains.
    /// </summary>
    public bool Allow
    {
        get { return _Allow; }
        set { _Allow = value; }
    }

    public KMIPServerAuthAttemptEventArgs()
    {
        return;
    }
}
}
