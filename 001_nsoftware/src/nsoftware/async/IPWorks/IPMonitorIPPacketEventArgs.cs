using System;

namespace nsoftware.@async.IPWorks {

using Common;

	/// <summary>
  ///		The event arguments for IPPacket.
	/// </summary>
	public class IPMonitorIPPacketEventArgs : AsyncEventArgs {
		/// <summary>
		/// Copied from the component when the event is raised. Payload decodes PayloadB with it on
		/// every read, so the text is never cached.
		/// </summary>
		internal String Charset;

		/// <summary>
		/// Header fields are stored exactly as passed in, with no range checks.
		/// </summary>
		internal String _SourceAddress;
		/// <summary>
		/// Ports apply only to TCP or UDP packets.
		/// </summary>
		internal int _SourcePort;
		internal String _DestinationAddress;
		internal int _DestinationPort;
		internal int _IPVersion;
		internal int _TOS;
		internal int _Id;
		internal int _Flags;
		internal int _Offset;
		internal int _TTL;
		internal int _Checksum;
		internal int _IPProtocol;
		/// <summary>
		/// Holds the same array reference passed to FireIPPacket. Changing its contents changes
		/// what Payload decodes afterwards.
		/// </summary>
		internal Byte[] _PayloadB;
		/// <summary>
		/// A raw long. Its unit and epoch come from whatever raises the event.
		/// </summary>
		internal long _Timestamp;

		/// <summary>
		///		Initializes a new instance of the IPMonitorIPPacketEventArgs class.
		/// </summary>
		/// <param name = "cancellationToken" >A cancellation token that can be used to cancel events and callbacks.</param>
		public IPMonitorIPPacketEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

    /// <summary>
    /// An IP address for the packet originator.
    /// </summary>
    public String SourceAddress { get { return _SourceAddress; } }

    /// <summary>
    /// The source port of a TCP/IP or UDP/IP packet.
    /// </summary>
    public int SourcePort { get { return _SourcePort; } }

    /// <summary>
    /// An IP address defined on this host.
    /// </summary>
    public String DestinationAddress { get { return _DestinationAddress; } }

    /// <summary>
    /// The destination port of a TCP/IP or UDP/IP packet.
    /// </summary>
    public int DestinationPort { get { return _DestinationPort; } }

    /// <summary>
    /// The IP version.
    /// </summary>
    public int IPVersion { get { return _IPVersion; } }

    /// <summary>
    /// The value of the ToS field in the IP header.
    /// </summary>
    public int TOS { get { return _TOS; } }

    /// <summary>
    /// The ID of the IP Packet
    /// </summary>
    public int Id { get { return _Id; } }

    /// <summary>
    /// The value of the Flags field in the IP header.
    /// </summary>
    public int Flags { get { return _Flags; } }

    /// <summary>
    /// The value of the Fragment Offset field in the IP header.
    /// </summary>
    public int Offset { get { return _Offset; } }

    /// <summary>
    /// The value of the TTL field in the IP header.
    /// </summary>
    public int TTL { get { return _TTL; } }

    /// <summary>
    /// The value of the checksum field.
    /// </summary>
    public int Checksum { get { return _Checksum; } }

    /// <summary>
    /// The value of the Protocol field in the IP header.
    /// </summary>
    public int IPProtocol { get { return _IPProtocol; } }

    /// <summary>
    /// An array of 1 byte integers.
    /// </summary>
    public Byte[] PayloadB { get { return _PayloadB; } }

    /// <summary>
    /// The payload decoded as text.
    /// </summary>
    public String Payload { get {return TextCodec.DecodeText(PayloadB, Charset); }  }

    /// <summary>
    /// The timestamp of when the packet was captured.
    /// </summary>
    public long Timestamp { get { return _Timestamp; } }
  }
}
