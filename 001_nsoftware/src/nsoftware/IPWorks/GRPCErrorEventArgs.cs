using System;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for an error in an asynchronous operation. Handlers can only read it.
  /// </summary>
  public class GRPCErrorEventArgs : EventArgs
  {
    
    internal string Charset;

    internal int _ErrorCode;
    
    internal string _Description;
    
    /// <summary>
    /// The error code during an asynchronous operation.
    /// </summary>
    /// 
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    /// <summary>
    /// The description of the error.
    /// </summary>
    /// 
    public string Description {
      get {
        return _Description;
      }
    }

  }
}
