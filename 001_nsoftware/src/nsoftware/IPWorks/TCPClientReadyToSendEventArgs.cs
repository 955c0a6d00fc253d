namespace nsoftware.IPWorks {
  /// <summary>The event data for the ReadyToSend event.</summary>
  public class TCPClientReadyToSendEventArgs : System.EventArgs {
    /// <summary>
    /// Kept for consistency although this event exposes no text to decode.
    /// </summary>
    internal string Charset;
    
  }

}
