namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// DiscoveryRequest event.
  /// </summary>
  public class SnmptrapmgrDiscoveryRequestEventArgs : EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// The binary engine ID. This is a hexadecimal representation of the EngineIDB property.
    /// </summary>
    public byte[] EngineIdB { get { return _EngineIdB; } }
    internal byte[] _EngineIdB = null;
  
    /// <summary>
    /// The binary engine ID. This is a hexadecimal representation of the EngineIDB property.
    /// </summary>
    public string EngineId { get { return TextCodec.GetString(EngineIdB, Charset); } }
  
    /// <summary>
    /// The authoritative engine's boots.
    /// </summary>
    public int EngineBoots { get { return _EngineBoots; } }
    internal int _EngineBoots = 0;
  
    /// <summary>
    /// The authoritative engine's time.
    /// </summary>
    public int EngineTime { get { return _EngineTime; } }
    internal int _EngineTime = 0;
  
    /// <summary>
    /// The user's name.
    /// </summary>
    public string User { get { return _User; } }
    internal string _User = null;
  
    /// <summary>
    /// The user's security level.
    /// </summary>
    public int SecurityLevel { get { return _SecurityLevel; } }
    internal int _SecurityLevel = 0;
  
    /// <summary>
    /// The address of the sender of the DiscoveryRequest Packet.
    /// </summary>
    public string SourceAddress { get { return _SourceAddress; } }
    internal string _SourceAddress = null;
  
    /// <summary>
    /// The sender's port of the DiscoveryRequestPacket.
    /// </summary>
    public int SourcePort { get { return _SourcePort; } }
    internal int _SourcePort = 0;
  
    /// <summary>
    /// Determines whether or not the received DiscoveryRequest will be responded to.
    /// </summary>
    public bool Respond { get { return _Respond; } set { _Respond = value; } }
    internal bool _Respond = false;
  }
}
