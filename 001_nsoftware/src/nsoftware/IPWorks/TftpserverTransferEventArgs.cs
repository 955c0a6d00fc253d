namespace nsoftware.IPWorks {
using System;

/// <summary>EventArgs class used by the TFTPServer Transfer event.</summary>
/// <remarks>EventArgs class used by the TFTPServer component .</remarks>
///
public class TftpserverTransferEventArgs : System.EventArgs {
  
  /// <summary>
  /// Charset captured when the event is raised. Text uses it to decode the packet bytes.
  /// </summary>
  internal string Charset = null;
  
  /// <summary> Unique ID for the client connection.</summary>
  internal string _ConnectionId = null;
  public string ConnectionId { get { return _ConnectionId; } }
  
  /// <summary> The direction of the current transfer.</summary>
  internal int _Direction = 0;
  public int Direction { get { return _Direction; } }
  
  /// <summary> The bytes transferred so far.</summary>
  internal long _BytesTransferred = 0;
  public long BytesTransferred { get { return _BytesTransferred; } }
  
  /// <summary> Percent of total bytes transferred so far.</summary>
  internal int _PercentDone = 0;
  public int PercentDone { get { return _PercentDone; } }
  
  /// <summary> The data of the current packet, as bytes.</summary>
  internal byte[] _TextB = null;
  /// <summary>
  /// May be null when no packet data was passed to the event. Text then decodes a null array.
  /// </summary>
  public byte[] TextB { get { return _TextB; } }
  
  /// <summary>
  /// The data of the current packet, decoded as a string using the component's charset.
  /// </summary>
  public string Text { get { return nsoftware.norviNor.Vhs.P(TextB,Charset); } }
  
  /// <summary>
  /// All fields are assigned by Tftpserver.FireTransfer before handlers run.
  /// </summary>
  public TftpserverTransferEventArgs() {}
}

}
