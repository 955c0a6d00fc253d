using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Shows engines and users in the internal cache.
  /// </summary>
  public class SNMPTCPTrapMgrCacheEntryEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// Changing Charset changes how the stored engine id bytes are decoded so that EngineId matches the new
    /// encoding.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value; }}
    /// <summary>
    /// The ISO-8859-1 default maps each byte to one character, so arbitrary engine id bytes survive
    /// decoding.
    /// </summary>
    private string _Charset = "iso-8859-1";
    
    internal byte[] _EngineIdB;
    /// <summary>
    ///  The Engine Id.
    /// </summary>
    public string EngineId
    {
      get { return((DraviNixCharset) this._Charset).Decode(this._EngineIdB); }
      // Assigning EngineId replaces the raw bytes using the charset that is current at that
      // moment.
      set { this._EngineIdB = ((DraviNixCharset) this._Charset).Encode(value); }
    }
    
    internal int _EngineBoots;
    /// <summary>
    ///  The engineBoots value of an SNMP engine.
    /// </summary>
    public int EngineBoots
    {
      get { return this._EngineBoots; }
    }
    
    internal int _EngineTime;
    /// <summary>
    ///  The engineTime value of an SNMP engine.
    /// </summary>
    public int EngineTime
    {
      get { return this._EngineTime; }
    }
    
    internal string _User;
    /// <summary>
    ///  The name of an SNMP user.
    /// </summary>
    public string User
    {
      get { return this._User; }
    }
    
    internal string _AuthenticationProtocol;
    /// <summary>
    ///  The authentication protocol of the SNMP user.
    /// </summary>
    public string AuthenticationProtocol
    {
      get { return this._AuthenticationProtocol; }
    }
    
    internal string _AuthenticationPassword;
    /// <summary>
    ///  The authentication password of the SNMP user.
    /// </summary>
    public string AuthenticationPassword
    {
      get { return this._AuthenticationPassword; }
    }
    
    internal string _EncryptionAlgorithm;
    /// <summary>
    ///  The encryption algorithm of the SNMP user.
    /// </summary>
    public string EncryptionAlgorithm
    {
      get { return this._EncryptionAlgorithm; }
    }
    
    internal string _EncryptionPassword;
    /// <summary>
    ///  The encryption password of the SNMP user.
    /// </summary>
    public string EncryptionPassword
    {
      get { return this._EncryptionPassword; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
