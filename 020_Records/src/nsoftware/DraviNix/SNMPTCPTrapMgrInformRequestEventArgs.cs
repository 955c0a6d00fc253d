using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Fired when an InformRequest packet is received.
  /// </summary>
  public class SNMPTCPTrapMgrInformRequestEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// No byte-backed fields, so setting Charset has no effect on the other values.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value;}}
    private string _Charset = "iso-8859-1";
    
    internal int _RequestId;
    /// <summary>
    ///  The request-id of the received message.
    /// </summary>
    public int RequestId
    {
      get { return this._RequestId; }
    }
    
    internal int _SNMPVersion;
    /// <summary>
    ///  The version of SNMP used by the host that sent the packet.
    /// </summary>
    public int SNMPVersion
    {
      get { return this._SNMPVersion; }
    }
    
    internal string _Community;
    /// <summary>
    ///  The community used by the host that sent the packet.
    /// </summary>
    public string Community
    {
      get { return this._Community; }
    }
    
    internal string _User;
    /// <summary>
    ///  The agent authentication name (for SNMPv3).
    /// </summary>
    public string User
    {
      get { return this._User; }
    }
    
    internal int _SecurityLevel;
    /// <summary>
    ///  The agent's security level (for SNMPv3).
    /// </summary>
    public int SecurityLevel
    {
      get { return this._SecurityLevel; }
    }
    
    internal string _SourceAddress;
    /// <summary>
    ///  The IP address from which the packet was received.
    /// </summary>
    public string SourceAddress
    {
      get { return this._SourceAddress; }
    }
    
    internal int _SourcePort;
    /// <summary>
    ///  The port of the remote host from which the packet was received.
    /// </summary>
    public int SourcePort
    {
      get { return this._SourcePort; }
    }
    
    /// <summary>
    /// ErrorIndex, ErrorStatus and Respond are the only fields FireInformRequest copies back.
    /// Changing any other field has no effect on the reply.
    /// </summary>
    public int _ErrorIndex;
    /// <summary>
    ///  The index of the SNMP object that triggered an error.
    /// </summary>
    public int ErrorIndex
    {
      get { return this._ErrorIndex; }
      set { this._ErrorIndex = value; }
    }
    
    /// <summary>
    /// Written back to errorStatus[0] after the handler returns, so it can change the status in the
    /// reply.
    /// </summary>
    public int _ErrorStatus;
    /// <summary>
    ///  The local error status.
    /// </summary>
    public int ErrorStatus
    {
      get { return this._ErrorStatus; }
      set { this._ErrorStatus = value; }
    }
    
    /// <summary>
    /// This field is read-only to handlers. It is not copied back, so the handler cannot change the
    /// error description in the reply.
    /// </summary>
    internal string _ErrorDescription;
    /// <summary>
    ///  The local error description.
    /// </summary>
    public string ErrorDescription
    {
      get { return this._ErrorDescription; }
    }
    
    /// <summary>
    /// Starts with the engine's proposed value. If it is left unchanged, that default decides
    /// whether a response is sent.
    /// </summary>
    public bool _Respond;
    /// <summary>
    ///  Whether a response should be sent back to the client.
    /// </summary>
    public bool Respond
    {
      get { return this._Respond; }
      set { this._Respond = value; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
