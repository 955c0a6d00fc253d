namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// CacheEntry event.
  /// </summary>
  public class SnmptrapmgrCacheEntryEventArgs : EventArgs {
    /// <summary>
    /// Charset is used only for EngineId.
    /// </summary>
    internal string Charset = null;
    
    /// <summary>
    /// The binary EngineID represented in a string.
    /// </summary>
    public byte[] EngineIdB { get { return _EngineIdB; } }
    internal byte[] _EngineIdB = null;
  
    /// <summary>
    /// The binary EngineID represented in a string.
    /// </summary>
    public string EngineId { get { return TextCodec.GetString(EngineIdB, Charset); } }
  
    /// <summary>
    /// The authoritative engine's boots.
    /// </summary>
    public int EngineBoots { get { return _EngineBoots; } }
    internal int _EngineBoots = 0;
  
    /// <summary>
    /// The authoritative engine's time.
    /// </summary>
    public int EngineTime { get { return _EngineTime; } }
    internal int _EngineTime = 0;
  
    /// <summary>
    /// The user's name.
    /// </summary>
    public string User { get { return _User; } }
    internal string _User = null;
  
    /// <summary>
    /// The user's authentication protocol.
    /// </summary>
    public string AuthenticationProtocol { get { return _AuthenticationProtocol; } }
    internal string _AuthenticationProtocol = null;
  
    /// <summary>
    /// The user's authentication password.
    /// </summary>
    public string AuthenticationPassword { get { return _AuthenticationPassword; } }
    internal string _AuthenticationPassword = null;
  
    /// <summary>
    /// The user's encryption algorithm.
    /// </summary>
    public string EncryptionAlgorithm { get { return _EncryptionAlgorithm; } }
    internal string _EncryptionAlgorithm = null;
  
    /// <summary>
    /// The user's encryption password.
    /// </summary>
    public string EncryptionPassword { get { return _EncryptionPassword; } }
    internal string _EncryptionPassword = null;
  }
}
