using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Sets the security level for an incoming packet.
  /// </summary>
  public class SNMPTCPTrapMgrGetUserSecurityLevelEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// Changing Charset changes how the engine id bytes are decoded into EngineId.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value; }}
    private string _Charset = "iso-8859-1";
    
    internal string _User;
    /// <summary>
    ///  The user of the packet.
    /// </summary>
    public string User
    {
      get { return this._User; }
    }
    
    internal byte[] _EngineIdB;
    /// <summary>
    ///  The engine id of the packet.
    /// </summary>
    public string EngineId
    {
      get { return((DraviNixCharset) this._Charset).Decode(this._EngineIdB); }
      set { this._EngineIdB = ((DraviNixCharset) this._Charset).Encode(value); }
    }
    
    /// <summary>
    /// The value the handler sets here is returned to the engine through securityLevel[0].
    /// </summary>
    public int _SecurityLevel;
    /// <summary>
    ///  A value indiciating the security level of the packet.
    /// </summary>
    public int SecurityLevel
    {
      get { return this._SecurityLevel; }
      set { this._SecurityLevel = value; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
