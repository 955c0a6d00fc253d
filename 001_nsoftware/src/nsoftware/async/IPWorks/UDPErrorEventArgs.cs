/*
 * Reports a UDP error to handlers as a numeric code plus a description, both read-only to them.
 */
using System;

namespace nsoftware.@async.IPWorks {

    public class UDPErrorEventArgs : AsyncEventArgs {
		internal String Charset; 

    internal int _ErrorCode;
    internal String _Description;

    public UDPErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
public int ErrorCode
{
    get { return _ErrorCode; }
}

public String Description
{
    get { return _Description; }
}

  }

}
