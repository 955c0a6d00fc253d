using System;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for an incoming message. The length is an int count of bytes.
  /// </summary>
  public class GRPCMessageInEventArgs : EventArgs
  {
    
    internal string Charset;

    internal bool _Compressed;
    
    internal int _MessageLength;
    
    /// <summary>
    /// Whether this message is compressed.
    /// </summary>
    /// 
    public bool Compressed {
      get {
        return _Compressed;
      }
    }

    /// <summary>
    /// The length of the incoming message in bytes.
    /// </summary>
    /// 
    public int MessageLength {
      get {
        return _MessageLength;
      }
    }

  }
}
