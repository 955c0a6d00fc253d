namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// InformRequest event.
  /// </summary>
  public class SnmptrapmgrInformRequestEventArgs : EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Request's requestID.
    /// </summary>
    public int RequestId { get { return _RequestId; } }
    internal int _RequestId = 0;
  
    /// <summary>
    /// Request's SNMPVersion.
    /// </summary>
    public int SNMPVersion { get { return _SNMPVersion; } }
    internal int _SNMPVersion = 0;
  
    /// <summary>
    /// Request's community.
    /// </summary>
    public string Community { get { return _Community; } }
    internal string _Community = null;
  
    /// <summary>
    /// Request's user.
    /// </summary>
    public string User { get { return _User; } }
    internal string _User = null;
  
    /// <summary>
    /// Request's security level.
    /// </summary>
    public int SecurityLevel { get { return _SecurityLevel; } }
    internal int _SecurityLevel = 0;
  
    /// <summary>
    /// The source address of the InformRequest.
    /// </summary>
    public string SourceAddress { get { return _SourceAddress; } }
    internal string _SourceAddress = null;
  
    /// <summary>
    /// The source port of the InformRequest.
    /// </summary>
    public int SourcePort { get { return _SourcePort; } }
    internal int _SourcePort = 0;
  
    /// <summary>
    /// The ErrorIndex to send back.
    /// </summary>
    public int ErrorIndex { get { return _ErrorIndex; } set { _ErrorIndex = value; } }
    internal int _ErrorIndex = 0;
  
    /// <summary>
    /// The ErrorStatus to send back in the response to the InformRequest.
    /// </summary>
    public int ErrorStatus { get { return _ErrorStatus; } set { _ErrorStatus = value; } }
    internal int _ErrorStatus = 0;
  
    /// <summary>
    /// The textual description of the error in the InformRequest.
    /// </summary>
    public string ErrorDescription { get { return _ErrorDescription; } }
    internal string _ErrorDescription = null;
  
    /// <summary>
    /// Determines whether or not the received InformRequest will be responded to.
    /// </summary>
    public bool Respond { get { return _Respond; } set { _Respond = value; } }
    internal bool _Respond = false;
  }
}
