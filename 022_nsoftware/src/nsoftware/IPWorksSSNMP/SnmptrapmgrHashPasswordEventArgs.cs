namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// HashPassword event.
  /// </summary>
  public class SnmptrapmgrHashPasswordEventArgs : EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// The password to hash.
    /// </summary>
    public string Password { get { return _Password; } }
    internal string _Password = null;
  
    /// <summary>
    /// The authentication protocol used.
    /// </summary>
    public int AuthAlgorithm { get { return _AuthAlgorithm; } }
    internal int _AuthAlgorithm = 0;
  
    /// <summary>
    /// The generated hashed password.
    /// </summary>
    public string Hash { get { return _Hash; } set { _Hash = value; } }
    internal string _Hash = null;
  }
}
