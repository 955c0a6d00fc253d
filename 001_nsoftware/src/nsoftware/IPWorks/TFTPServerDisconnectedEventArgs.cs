/*
 * Event argument types for a TFTP server's disconnect, transfer start, progress, end, error and
 * log events. Each keeps internal fields written by the code that raises the event and exposes
 * them only through getter-only properties, so handlers cannot change the reported values. All but
 * the error type carry a ConnectionId that ties the event to one connection.
 */
namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;
  using System;
  using System.ComponentModel;
  using System.Security;
  
  public class TFTPServerDisconnectedEventArgs : EventArgs {
    
    internal string Charset;
    internal string _ConnectionId;
    internal int _StatusCode;
    internal string _Description;
    
    public string ConnectionId {
      get {
        return _ConnectionId;
      }
    }
    
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }
    
    public string Description {
      get {
        return _Description;
      }
    }
  }
  
  public class TFTPServerEndTransferEventArgs : EventArgs {
    
    internal string Charset;
    
    internal string _ConnectionId;
    internal int _Direction;
    
    public string ConnectionId {
      get {
        return _ConnectionId;
      }
    }
    
    public int Direction {
      get {
        return _Direction;
      }
    }
  }
  
  public class TFTPServerErrorEventArgs : EventArgs {
    
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;
    
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    
    public string Description {
      get {
        return _Description;
      }
    }
  }
  
  public class TFTPServerLogEventArgs : EventArgs {
    
    /// <summary>
    /// Every type here holds a Charset, but only TFTPServerTransferEventArgs reads it, in Text.
    /// </summary>
    internal string Charset;
    
    internal string _ConnectionId;
    internal int _LogLevel;
    internal string _Message;
    internal string _LogType;
    
    public string ConnectionId {
      get {
        return _ConnectionId;
      }
    }
    
    public int LogLevel {
      get {
        return _LogLevel;
      }
    }
    
    public string Message {
      get {
        return _Message;
      }
    }
    
    public string LogType {
      get {
        return _LogType;
      }
    }
  }
  
  public class TFTPServerStartTransferEventArgs : EventArgs {
    
    internal string Charset;
    
    internal string _ConnectionId;
    internal int _Direction;
    
    public string ConnectionId {
      get {
        return _ConnectionId;
      }
    }
    
    public int Direction {
      get {
        return _Direction;
      }
    }
  }
  
  public class TFTPServerTransferEventArgs : EventArgs {
    
    internal string Charset;
    
    internal string _ConnectionId;
    internal int _Direction;
    internal long _BytesTransferred;
    internal int _PercentDone;
    /// <summary>
    /// TextB returns this same array, not a copy, so a handler that changes its contents changes
    /// what later readers of TextB and Text see.
    /// </summary>
    internal byte[] _TextB;
    
    public string ConnectionId {
      get {
        return _ConnectionId;
      }
    }
    
    public int Direction {
      get {
        return _Direction;
      }
    }
    
    public long BytesTransferred {
      get {
        return _BytesTransferred;
      }
    }
    
    public int PercentDone {
      get {
        return _PercentDone;
      }
    }
    
    public byte[] TextB {
      get {
        return _TextB;
      }
    }
    
    /// <summary>
    /// Nothing is cached: the bytes are decoded with Charset through EncodingHelper on each access.
    /// </summary>
    public string Text {
      get {
        return EncodingHelper.ToText(TextB, Charset);
      }
    }
  }
}
