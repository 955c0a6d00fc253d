/*
 * Gives a handler the remote address and port of an incoming connection. All fields are filled
 * inside the assembly; only Accept is writable, and the constructor leaves it false.
 */
using System;

namespace nsoftware.SecureBlackbox
{
public class KMIPServerAcceptEventArgs : EventArgs
{
	internal string Charset;

    internal string _RemoteAddress;

    internal int _RemotePort;

    internal bool _Accept;

    public string RemoteAddress
    {
        get { return _RemoteAddress; }
    }

    public int RemotePort
    {
        get { return _RemotePort; }
    }

    public bool Accept
    {
        get { return _Accept; }
        set { _Accept = value; }
    }

    public KMIPServerAcceptEventArgs()
    {
        return;
    }
}
}
