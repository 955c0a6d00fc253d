using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  Shows the progress of the secure connection.
  /// </summary>
  public class SNMPTCPTrapMgrSSLStatusEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// No byte-backed fields, so setting Charset changes nothing else.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value;}}
    private string _Charset = "iso-8859-1";
    
    internal string _RemoteAddress;
    public string RemoteAddress
    {
      get { return this._RemoteAddress; }
    }
    
    internal int _RemotePort;
    public int RemotePort
    {
      get { return this._RemotePort; }
    }
    
    /// <summary>
    /// This is a progress text from the engine, passed through unchanged.
    /// </summary>
    internal string _Message;
    public string Message
    {
      get { return this._Message; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
