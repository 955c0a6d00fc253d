namespace nsoftware.IPWorks {
using System;

/// <summary>EventArgs class used by the TFTPServer StartTransfer event.</summary>
/// <remarks>EventArgs class used by the TFTPServer component .</remarks>
///
public class TftpserverStartTransferEventArgs : System.EventArgs {
  
  /// <summary>
  /// Held here only so the event args carry the component's charset. No public member reads it.
  /// </summary>
  internal string Charset = null;
  
  /// <summary> Unique ID for the client connection.</summary>
  internal string _ConnectionId = null;
  public string ConnectionId { get { return _ConnectionId; } }
  
  /// <summary> The transfer direction.</summary>
  internal int _Direction = 0;
  public int Direction { get { return _Direction; } }
  
  /// <summary>
  /// Fields are filled in by the component after construction, so a handler sees them already set.
  /// </summary>
  public TftpserverStartTransferEventArgs() {}
}

}
