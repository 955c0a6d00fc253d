namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// GetUserPassword event.
  /// </summary>
  public class SnmptrapmgrGetUserPasswordEventArgs : EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// The type of password requested.
    /// </summary>
    public int PasswordType { get { return _PasswordType; } }
    internal int _PasswordType = 0;
  
    /// <summary>
    /// The user whose password is requested.
    /// </summary>
    public string User { get { return _User; } }
    internal string _User = null;
  
    /// <summary>
    /// The binary authoritative engine ID for which the user password was requested.
    /// </summary>
    public byte[] EngineIdB { get { return _EngineIdB; } }
    internal byte[] _EngineIdB = null;
  
    /// <summary>
    /// The binary authoritative engine ID for which the user password was requested.
    /// </summary>
    public string EngineId { get { return TextCodec.GetString(EngineIdB, Charset); } }
  
    /// <summary>
    /// The password to be used. The component uses this password for the appropriate purpose depends on the passwordtype.
    /// </summary>
    public string Password { get { return _Password; } set { _Password = value; } }
    internal string _Password = null;
  
    /// <summary>
    /// The encryption algorithm specified by the user in the USM Table.
    /// </summary>
    public int EncryptionAlgorithm { get { return _EncryptionAlgorithm; } set { _EncryptionAlgorithm = value; } }
    internal int _EncryptionAlgorithm = 0;
  }
}
