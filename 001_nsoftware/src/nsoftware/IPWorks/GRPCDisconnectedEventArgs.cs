using System;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for the disconnected event. Handlers can only read its values.
  /// </summary>
  public class GRPCDisconnectedEventArgs : EventArgs
  {
    
    internal string Charset;

    internal int _StatusCode;
    
    internal string _Description;
    
    /// <summary>
    /// The status code reported for the disconnect.
    /// </summary>
    /// 
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }

    /// <summary>
    /// A description of the disconnect.
    /// </summary>
    /// 
    public string Description {
      get {
        return _Description;
      }
    }

  }
}
