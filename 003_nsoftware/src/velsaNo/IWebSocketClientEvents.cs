namespace velsaNo {
  /// <summary>
  /// Websocket client events, added on top of the TLS events in ITLSClientEvents.
  /// </summary>
  public interface IWebSocketClientEvents : ITLSClientEvents {
    void FireKeepAliveResponse();
    /// <summary>
    /// Final marks the last fragment of a message.
    /// </summary>
    void FireTextData(string Text, bool Final);
    /// <summary>
    /// Final marks the last fragment, as in FireTextData.
    /// </summary>
    void FireBinaryData(byte[] Data, bool Final);
    void FireConnect(string Address, string ServerID, string NegotiatedProtocol);
    void FireDisconnect();
  }
}
