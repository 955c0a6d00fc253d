using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Fired when an SNMPv3 discovery packet is received.
  /// </summary>
  public class SNMPTCPTrapMgrDiscoveryRequestEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// Changing Charset changes how the engine id bytes are decoded into EngineId using the new encoding.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value; }}
    private string _Charset = "iso-8859-1";
    
    internal byte[] _EngineIdB;
    /// <summary>
    ///  The Engine Id of the remote agent.
    /// </summary>
    public string EngineId
    {
      get { return((DraviNixCharset) this._Charset).Decode(this._EngineIdB); }
      // Assigning EngineId replaces the raw bytes using the charset in effect at that time.
      set { this._EngineIdB = ((DraviNixCharset) this._Charset).Encode(value); }
    }
    
    internal int _EngineBoots;
    
    public int EngineBoots
    {
      get { return this._EngineBoots; }
    }
    
    internal int _EngineTime;
    /// <summary>
    ///  The engineTime of the remote agent.
    /// </summary>
    public int EngineTime
    {
      get { return this._EngineTime; }
    }
    
    internal string _User;
    /// <summary>
    ///  The user name associated with an incoming packet.
    /// </summary>
    public string User
    {
      get { return this._User; }
    }
    
    internal int _SecurityLevel;
    /// <summary>
    ///  The security level of an incoming packet.
    /// </summary>
    public int SecurityLevel
    {
      get { return this._SecurityLevel; }
    }
    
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
    /// FireDiscoveryRequest copies this value back to the engine after the handler returns. It
    /// starts out as the engine's default.
    /// </summary>
    public bool _Respond;
    /// <summary>
    ///  Whether or not to send a response to the packet.
    /// </summary>
    public bool Respond
    {
      get { return this._Respond; }
      set { this._Respond = value; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
