/*
 * Carries one received UDP datagram to an event handler: its raw bytes, the sender's address and
 * port, and a text form that is decoded with Charset each time it is read.
 */
using System;

namespace nsoftware.@async.IPWorks {

    public class UDPDataInEventArgs : AsyncEventArgs {
		//Used internally by EventParam properties
		internal String Charset; 

    internal byte[] _DatagramB;
    internal String _SourceAddress;
    internal int _SourcePort;

    public UDPDataInEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}
public byte[] DatagramB
{
    get { return _DatagramB; }
}

public String Datagram
{
    get { return Common.TextCodec.DecodeText(this.DatagramB, Charset); }
}

public String SourceAddress
{
    get { return _SourceAddress; }
}

public int SourcePort
{
    get { return _SourcePort; }
}

  }

}
