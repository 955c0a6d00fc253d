/*
 * Holds the code and text for an Error event; ReportEventError and FireError fill the internal
 * fields, and the public setters let handlers overwrite them.
 */
using System;

namespace nsoftware.DraviNix
{
    
  public class SNMPTCPTrapMgrErrorEventArgs : System.EventArgs
  {
    
    
    /// <summary>
    /// Only FireError sets this from the session; ReportEventError leaves iso-8859-1.
    /// </summary>
    public string Charset{ get { return _Charset; } set { _Charset = value;}}
    private string _Charset = "iso-8859-1";
    
    internal int _ErrorCode;
    public int ErrorCode
    {
      get { return this._ErrorCode; }
      set { this._ErrorCode = value; }
    }
    
    internal string _Description;
    public string Description
    {
      get { return this._Description; }
      set { this._Description = value; }
    }
    
    /// <summary>
    ///  A collection of key value pairs.
    /// </summary> 
    public KeyValuePairList Tags = new KeyValuePairList();

  }
  

  
}
