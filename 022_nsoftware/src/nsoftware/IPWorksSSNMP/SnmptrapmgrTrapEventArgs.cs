namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// Trap event.
  /// </summary>
  public class SnmptrapmgrTrapEventArgs : EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Trap's requestID.
    /// </summary>
    public int RequestId { get { return _RequestId; } }
    internal int _RequestId = 0;
  
    /// <summary>
    /// Trap's SNMPVersion.
    /// </summary>
    public int SNMPVersion { get { return _SNMPVersion; } }
    internal int _SNMPVersion = 0;
  
    /// <summary>
    /// Trap's community.
    /// </summary>
    public string Community { get { return _Community; } }
    internal string _Community = null;
  
    /// <summary>
    /// Trap's user.
    /// </summary>
    public string User { get { return _User; } }
    internal string _User = null;
  
    /// <summary>
    /// Trap's security level.
    /// </summary>
    public int SecurityLevel { get { return _SecurityLevel; } }
    internal int _SecurityLevel = 0;
  
    /// <summary>
    /// The Trap's trapOID.
    /// </summary>
    public string TrapOID { get { return _TrapOID; } }
    internal string _TrapOID = null;
  
    /// <summary>
    /// Time stamp pulled out from Trap packet.
    /// </summary>
    public long TimeStamp { get { return _TimeStamp; } }
    internal long _TimeStamp = 0;
  
    /// <summary>
    /// The address of the agent that sent the Trap packet.
    /// </summary>
    public string AgentAddress { get { return _AgentAddress; } }
    internal string _AgentAddress = null;
  
    /// <summary>
    /// The source address of the Trap packet.
    /// </summary>
    public string SourceAddress { get { return _SourceAddress; } }
    internal string _SourceAddress = null;
  
    /// <summary>
    /// The source port of the Trap packet.
    /// </summary>
    public int SourcePort { get { return _SourcePort; } }
    internal int _SourcePort = 0;
  
  }
}
