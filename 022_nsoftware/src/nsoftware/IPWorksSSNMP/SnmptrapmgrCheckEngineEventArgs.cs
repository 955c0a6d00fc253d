namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// CheckEngine event.
  /// </summary>
  public class SnmptrapmgrCheckEngineEventArgs : EventArgs {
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
    /// The user's security level.
    /// </summary>
    public int SecurityLevel { get { return _SecurityLevel; } }
    internal int _SecurityLevel = 0;
  
    /// <summary>
    /// The remote agent's address.
    /// </summary>
    public string RemoteAddress { get { return _RemoteAddress; } }
    internal string _RemoteAddress = null;
  
    /// <summary>
    /// The remote agent's port.
    /// </summary>
    public int RemotePort { get { return _RemotePort; } }
    internal int _RemotePort = 0;
  
    /// <summary>
    /// Determines whether the USM entry is a new entry.
    /// </summary>
    public bool IsNew { get { return _IsNew; } }
    internal bool _IsNew = false;
  
    /// <summary>
    /// Determines whether or not the query should be granted.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  

  }
}
