namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// GetUserSecurityLevel event.
  /// </summary>
  public class SnmptrapmgrGetUserSecurityLevelEventArgs : EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// The user in question.
    /// </summary>
    public string User { get { return _User; } }
    internal string _User = null;
  
    /// <summary>
    /// The binary authoritative engine ID associated with the user.
    /// </summary>
    public byte[] EngineIdB { get { return _EngineIdB; } }
    internal byte[] _EngineIdB = null;
  
    /// <summary>
    /// The binary authoritative engine ID associated with the user.
    /// </summary>
    public string EngineId { get { return TextCodec.GetString(EngineIdB, Charset); } }
  
    /// <summary>
    /// The Security Level corresponding to the security name of the user as configured in the USMTable.
    /// </summary>
    public int SecurityLevel { get { return _SecurityLevel; } set { _SecurityLevel = value; } }
    internal int _SecurityLevel = 0;
  
  }
}
