using System;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for the connected event. Handlers can only read its values.
  /// </summary>
  public class GRPCConnectedEventArgs : EventArgs
  {
    
    internal string Charset;

    internal int _StatusCode;
    
    internal string _Description;
    
    /// <summary>
    /// The status code of the message reported by the server (if any).
    /// </summary>
    /// 
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }

    /// <summary>
    /// A status message reported by the server (if any).
    /// </summary>
    /// 
    public string Description {
      get {
        return _Description;
      }
    }

  }
}
