using System;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for the response status line. It holds the HTTP version text, the numeric status code and
  /// its description.
  /// </summary>
  public class GRPCStatusEventArgs : EventArgs
  {
    
    internal string Charset;

    internal string _HTTPVersion;
    
    internal int _StatusCode;
    
    internal string _Description;
    
    /// <summary>
    /// The version of the response (for example, HTTP/1.0).
    /// </summary>
    /// 
    public string HTTPVersion {
      get {
        return _HTTPVersion;
      }
    }

    /// <summary>
    /// The status code of the response.
    /// </summary>
    /// 
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }

    /// <summary>
    /// The description of the status of the response.
    /// </summary>
    /// 
    public string Description {
      get {
        return _Description;
      }
    }

  }
}
