using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Retrieves a password associated with a user.
  /// </summary>
  public class SNMPTCPTrapMgrGetUserPasswordEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// Changing Charset changes how the engine id bytes are decoded into EngineId.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value; }}
    private string _Charset = "iso-8859-1";
    
    internal int _PasswordType;
    /// <summary>
    ///  The type of password to return.
    /// </summary>
    public int PasswordType
    {
      get { return this._PasswordType; }
    }
    
    internal string _User;
    /// <summary>
    ///  The user to search for.
    /// </summary>
    public string User
    {
      get { return this._User; }
    }
    
    internal byte[] _EngineIdB;
    /// <summary>
    ///  The engineId associated with this user.
    /// </summary>
    public string EngineId
    {
      get { return((DraviNixCharset) this._Charset).Decode(this._EngineIdB); }
      set { this._EngineIdB = ((DraviNixCharset) this._Charset).Encode(value); }
    }
    
    /// <summary>
    /// The handler supplies the password here, and FireGetUserPassword returns it to the engine.
    /// </summary>
    public string _Password;
    /// <summary>
    ///  A password associated with the given User.
    /// </summary>
    public string Password
    {
      get { return this._Password; }
      set { this._Password = value; }
    }
    
    /// <summary>
    /// Copied back to the engine together with Password, even if only one of them was changed.
    /// </summary>
    public int _Algorithm;
    /// <summary>
    ///  The algorithm to use to encrypt the password.
    /// </summary>
    public int Algorithm
    {
      get { return this._Algorithm; }
      set { this._Algorithm = value; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
