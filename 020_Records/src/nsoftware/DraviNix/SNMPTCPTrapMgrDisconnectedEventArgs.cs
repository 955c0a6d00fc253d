using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Fired when a connection is closed.
  /// </summary>
  public class SNMPTCPTrapMgrDisconnectedEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// No byte-backed fields, so setting Charset does not re-decode anything.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value;}}
    private string _Charset = "iso-8859-1";
    
    internal string _RemoteAddress;
    /// <summary>
    ///  Address of the remote host.
    /// </summary>
    public string RemoteAddress
    {
      get { return this._RemoteAddress; }
    }
    
    internal int _RemotePort;
    /// <summary>
    ///  Port on the remote host.
    /// </summary>
    public int RemotePort
    {
      get { return this._RemotePort; }
    }
    
    /// <summary>
    /// The meaning of each code is defined by the engine that raises the event.
    /// </summary>
    internal int _StatusCode;
    /// <summary>
    ///  Status code indicating reason for disconnect.
    /// </summary>
    public int StatusCode
    {
      get { return this._StatusCode; }
    }
    
    internal string _Description;
    /// <summary>
    ///  Description of the reason for disconnect.
    /// </summary>
    public string Description
    {
      get { return this._Description; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
