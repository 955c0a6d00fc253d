using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Fired when a SNMP trap packet is received.
  /// </summary>
  public class SNMPTCPTrapMgrTrapEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// No byte-backed fields, so setting Charset has no effect on the other values.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value;}}
    private string _Charset = "iso-8859-1";
    
    /// <summary>
    /// This is the request-id taken from the received message.
    /// </summary>
    internal int _RequestId;
    
    public int RequestId
    {
      get { return this._RequestId; }
    }
    
    internal int _SNMPVersion;
    /// <summary>
    ///  The version of SNMP used by the host that sent the packet.
    /// </summary>
    public int SNMPVersion
    {
      get { return this._SNMPVersion; }
    }
    
    internal string _Community;
    /// <summary>
    ///  The community used by the host that sent the packet.
    /// </summary>
    public string Community
    {
      get { return this._Community; }
    }
    
    internal string _User;
    /// <summary>
    ///  The agent authentication name (for SNMPv3).
    /// </summary>
    public string User
    {
      get { return this._User; }
    }
    
    internal int _SecurityLevel;
    /// <summary>
    ///  The agent's security level (for SNMPv3).
    /// </summary>
    public int SecurityLevel
    {
      get { return this._SecurityLevel; }
    }
    
    internal string _TrapOID;
    /// <summary>
    ///  The trap type, specified as an OID.
    /// </summary>
    public string TrapOID
    {
      get { return this._TrapOID; }
    }
    
    /// <summary>
    /// The value is passed through from the engine unchanged, in whatever unit the engine uses.
    /// </summary>
    internal long _TimeStamp;
    /// <summary>
    ///  The time stamp of the received trap.
    /// </summary>
    public long TimeStamp
    {
      get { return this._TimeStamp; }
    }
    
    /// <summary>
    /// This can differ from SourceAddress, because AgentAddress is the address the trap names for
    /// its agent and SourceAddress is where the packet came from.
    /// </summary>
    internal string _AgentAddress;
    /// <summary>
    ///  The IP address of the agent that sent the trap.
    /// </summary>
    public string AgentAddress
    {
      get { return this._AgentAddress; }
    }
    
    /// <summary>
    /// This is the peer address of the TCP connection the trap arrived on.
    /// </summary>
    internal string _SourceAddress;
    /// <summary>
    ///  The IP address from which the packet was received.
    /// </summary>
    public string SourceAddress
    {
      get { return this._SourceAddress; }
    }
    
    internal int _SourcePort;
    /// <summary>
    ///  The port of the remote host from which the packet was received.
    /// </summary>
    public int SourcePort
    {
      get { return this._SourcePort; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
