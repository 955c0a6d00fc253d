namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// PacketTrace event.
  /// </summary>
  public class SnmptrapmgrPacketTraceEventArgs : EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// The packet data.
    /// </summary>
    public byte[] PacketB { get { return _PacketB; } }
    internal byte[] _PacketB = null;
  
    /// <summary>
    /// The packet data.
    /// </summary>
    public string Packet { get { return TextCodec.GetString(PacketB, Charset); } }
  
    /// <summary>
    /// The direction of the packet (multiple packets might sent in both direction).
    /// </summary>
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  
    /// <summary>
    /// The ip address involved in this packet exchange.
    /// </summary>
    public string PacketAddress { get { return _PacketAddress; } }
    internal string _PacketAddress = null;
  
    /// <summary>
    /// The port involved in this packet exchange.
    /// </summary>
    public int PacketPort { get { return _PacketPort; } }
    internal int _PacketPort = 0;
  }
}
