using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Fired before and after a password is hashed.
  /// </summary>
  public class SNMPTCPTrapMgrHashPasswordEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// This class has no byte fields, so setting Charset does not affect Hash.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value;}}
    private string _Charset = "iso-8859-1";
    
    internal string _Password;
    /// <summary>
    ///  The initial password to hash.
    /// </summary>
    public string Password
    {
      get { return this._Password; }
    }
    
    internal int _AuthAlgorithm;
    /// <summary>
    ///  The hashing algorithm.
    /// </summary>
    public int AuthAlgorithm
    {
      get { return this._AuthAlgorithm; }
    }
    
    /// <summary>
    /// It starts with the engine's hash[0], and whatever the handler leaves here is copied back to
    /// the engine.
    /// </summary>
    public string _Hash;
    /// <summary>
    ///  The hashed password.
    /// </summary>
    public string Hash
    {
      get { return this._Hash; }
      set { this._Hash = value; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
