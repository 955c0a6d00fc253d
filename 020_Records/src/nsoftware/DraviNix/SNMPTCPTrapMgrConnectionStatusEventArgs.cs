using System;

namespace nsoftware.DraviNix
{
    
  /// <summary>
  ///  This event is fired to indicate changes in the connection state.
  /// </summary>
  public class SNMPTCPTrapMgrConnectionStatusEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// No byte-backed fields, so setting Charset has no effect on the other values.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value;}}
    private string _Charset = "iso-8859-1";
    
    /// <summary>
    /// The text comes straight from the engine and is passed through unchanged.
    /// </summary>
    internal string _ConnectionEvent;
    /// <summary>
    ///  A description of the connection event that occurred.
    /// </summary>
    public string ConnectionEvent
    {
      get { return this._ConnectionEvent; }
    }
    
    internal int _StatusCode;
    /// <summary>
    ///  The status code of the connection.
    /// </summary>
    public int StatusCode
    {
      get { return this._StatusCode; }
    }
    
    internal string _Description;
    /// <summary>
    ///  A description of the connection event.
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
