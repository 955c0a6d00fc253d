using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Fired immediately after a connection completes (or fails).
  /// </summary>
  public class SNMPTCPTrapMgrConnectedEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// No byte fields here, so setting Charset changes only the recorded value.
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
    ///  The status code indicating success or failure.
    /// </summary>
    public int StatusCode
    {
      get { return this._StatusCode; }
    }
    
    internal string _Description;
    /// <summary>
    ///  A description of the connection attempt result.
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
