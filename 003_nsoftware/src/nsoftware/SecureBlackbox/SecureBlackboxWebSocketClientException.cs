/*
 * Exception for WebSocketClient errors whose constructors only forward to SecureBlackboxException,
 * adding no state of its own.
 */
namespace nsoftware.SecureBlackbox
{
  using System;

  using Core;

  /// <summary>The exception that is thrown when a WebSocketClient error occurs.</summary>
  [System.Serializable]
  public class SecureBlackboxWebSocketClientException : SecureBlackboxException
  {
    public SecureBlackboxWebSocketClientException() {}

    public SecureBlackboxWebSocketClientException(string msg) : base(msg) {}

    public SecureBlackboxWebSocketClientException(string msg, System.Exception e) : base(msg, e) {}

    /// <summary>
    /// Internal, so only this assembly can build one from a SecureBlackboxErrorBase.
    /// </summary>
    internal SecureBlackboxWebSocketClientException(SecureBlackboxErrorBase e) : base(e) {}

  }
}
