/*
 * Event argument types for TFTPClient's OnError, OnStartTransfer and OnTransfer events.
 * TFTPClient's Fire methods write the internal fields, including Charset taken from the native
 * object. Handlers read those values back through getter-only properties.
 */
namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;
  using System;
  using System.ComponentModel;
  using System.Security;
  
  public class TFTPClientErrorEventArgs : EventArgs {
    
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
  
  public class TFTPClientStartTransferEventArgs : EventArgs {
    
    internal string Charset;
    internal int _Direction;
    
    public int Direction {
      get {
        return _Direction;
      }
    }
  }
  
  public class TFTPClientTransferEventArgs : EventArgs {
    
    internal string Charset;
    internal int _Direction;
    internal long _BytesTransferred;
    internal int _PercentDone;
    internal byte[] _TextB;
    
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
    /// Decoded again from TextB on every read, using EncodingHelper and the Charset captured when
    /// the event fired; TextB gives the same data undecoded.
    /// </summary>
    public string Text {
      get {
        return EncodingHelper.ToText(TextB, Charset);
      }
    }
  }
}
