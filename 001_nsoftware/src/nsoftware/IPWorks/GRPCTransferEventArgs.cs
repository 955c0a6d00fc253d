using System;

using Asn1Support;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for transfer progress. The byte count is a long, so totals beyond the int range still
  /// fit.
  /// </summary>
  public class GRPCTransferEventArgs : EventArgs
  {
    
    internal string Charset;

    internal int _Direction;
    
    internal long _BytesTransferred;
    
    internal int _PercentDone;
    
    internal byte[] _TextB;
    
    /// <summary>
    /// The direction of the transfer.
    /// </summary>
    /// 
    public int Direction {
      get {
        return _Direction;
      }
    }

    /// <summary>
    /// Total number of bytes transferred.
    /// </summary>
    /// 
    public long BytesTransferred {
      get {
        return _BytesTransferred;
      }
    }

    /// <summary>
    /// The percentage for which the transfer has been completed.
    /// </summary>
    /// 
    public int PercentDone {
      get {
        return _PercentDone;
      }
    }

    /// <summary>
    /// The data transferred, as bytes.
    /// </summary>
    public byte[] TextB {
      get {
        // Returns the stored array itself, not a copy.
        return _TextB;
      }
    }

    /// <summary>
    /// The data transferred, as text.
    /// </summary>
    public string Text {
      get {
        // Decodes the bytes with Charset on every read.
        return Asn1Support.EncodingHelper.ToText(TextB, Charset);
      }
    }

  }
}
