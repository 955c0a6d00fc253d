namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// BadPacket event.
  /// </summary>
  public class SnmptrapmgrBadPacketEventArgs : EventArgs {
    /// <summary>
    /// Charset is used to decode the byte fields into text. A null charset is passed straight to
    /// TextCodec.
    /// </summary>
    internal string Charset = null;
    
    /// <summary>
    /// The original packet data.
    /// </summary>
    public byte[] PacketB { get { return _PacketB; } }
    internal byte[] _PacketB = null;
  
    /// <summary>
    /// The original packet data.
    /// </summary>
    public string Packet { get { return TextCodec.GetString(PacketB, Charset); } }
  
    /// <summary>
    /// The source address of the packet.
    /// </summary>
    public string SourceAddress { get { return _SourceAddress; } }
    internal string _SourceAddress = null;
  
    /// <summary>
    /// The source port of the packet.
    /// </summary>
    public int SourcePort { get { return _SourcePort; } }
    internal int _SourcePort = 0;
  
    /// <summary>
    /// An error code indicating the cause that the packet to be bad.
    /// </summary>
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
  
    /// <summary>
    /// A description of what causes the packet to be bad.
    /// </summary>
    public string ErrorDescription { get { return _ErrorDescription; } }
    internal string _ErrorDescription = null;
  
    /// <summary>
    /// Determines whether the event should be recorded in the Event Log.
    /// </summary>
    public bool Report { get { return _Report; } set { _Report = value; } }
    internal bool _Report = false;
  }
}
