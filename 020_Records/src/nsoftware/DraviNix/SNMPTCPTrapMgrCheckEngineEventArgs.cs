using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Fired to check engine parameters (timeliness, etc.).
  /// </summary>
  public class SNMPTCPTrapMgrCheckEngineEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// Changing Charset changes how the engine id bytes are decoded, so EngineId always reflects the current
    /// encoding.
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
      set { this._EngineIdB = ((DraviNixCharset) this._Charset).Encode(value); }
    }
    
    internal int _EngineBoots;
    
    public int EngineBoots
    {
      get { return this._EngineBoots; }
    }
    
    internal int _EngineTime;
    /// <summary>
    ///  The engineTime value of the remote agent.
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
      // This setter can be written by a handler, but FireCheckEngine copies back only Accept, so a
      // changed SecurityLevel is not returned to the engine.
      set { this._SecurityLevel = value; }
    }
    
    internal string _RemoteAddress;
    /// <summary>
    ///  The IP address of the remote host.
    /// </summary>
    public string RemoteAddress
    {
      get { return this._RemoteAddress; }
    }
    
    internal int _RemotePort;
    /// <summary>
    ///  The port of the remote host.
    /// </summary>
    public int RemotePort
    {
      get { return this._RemotePort; }
    }
    
    internal bool _IsNew;
    /// <summary>
    ///  Whether the engineId is new or being updated.
    /// </summary>
    public bool IsNew
    {
      get { return this._IsNew; }
    }
    
    /// <summary>
    /// The value the handler leaves in Accept is copied back to the engine after the event returns.
    /// </summary>
    public bool _Accept;
    /// <summary>
    ///  Whether or not the user/engine combination are accepted, and will be cached.
    /// </summary>
    public bool Accept
    {
      get { return this._Accept; }
      set { this._Accept = value; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
