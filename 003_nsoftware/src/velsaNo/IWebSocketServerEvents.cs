/*
 * Adds websocket hooks on top of the base server callbacks: authentication, keepalive replies,
 * text and binary frames with a Final flag, the HTTP GET that may be upgraded, and websocket
 * connect and disconnect. AcceptUpgrade and Cancel are writable arrays.
 */
namespace velsaNo {
  /// <summary>
  /// Websocket server events, added on top of the ITLSServerEvents base.
  /// </summary>
  public interface IWebSocketServerEvents : ITLSServerEvents {
    void FireAuthAttempt(long ConnectionID, string WebServerId, string UserName, string Password, string UserNameFormat, string UserID, bool[] Cancel);
    void FireKeepAliveResponse(long ConnectionID);
    /// <summary>
    /// Final marks the last fragment, so a handler may need to join fragments until it is true.
    /// </summary>
    void FireTextData(long ConnectionID, string Text, bool Final);
    void FireBinaryData(long ConnectionID, byte[] Data, bool Final);
    void FireGetRequest(long ConnectionID, string Resource, bool[] AcceptUpgrade);
    /// <summary>
    /// Its signature matches the base member, so it hides it; one public method satisfies both.
    /// </summary>
    void FireExternalSign(long ConnectionID, string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireWebSocketConnect(long ConnectionID, string Resource, string ServerId, string NegotiatedExtension, string NegotiatedProtocol);
    void FireWebSocketDisconnect(long ConnectionID);
  }
}
