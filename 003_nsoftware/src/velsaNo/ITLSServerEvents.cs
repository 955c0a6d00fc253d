/*
 * Declares callbacks for a multi-connection TLS server: accept, connect and disconnect, TLS
 * stages, incoming data, external signing and notifications. ConnectionID ties each call to one
 * client; Accept, Allow, Identity, PSK and Signature are writable arrays.
 */
namespace velsaNo {
  /// <summary>
  /// Base server callbacks shared by IWebDAVServerEvents and IWebSocketServerEvents.
  /// </summary>
  public interface ITLSServerEvents {
    /// <summary>
    /// The peer is identified by address and port alone, since this method has no ConnectionID.
    /// </summary>
    void FireAccept(string Address, int Port, bool[] Accept);
    void FireError(long ConnectionID, int ErrorCode, bool Fatal, bool Remote, string Message);
    void FireConnect(long ConnectionID, string Address, int Port);
    void FireDisconnect(long ConnectionID);
    void FireTLSHandshake(long ConnectionID, string Host, bool[] Allow);
    void FireTLSEstablished(long ConnectionID);
    void FireTLSPSK(long ConnectionID, string Hint, string[] Identity, string[] PSK);
    void FireTLSShutdown(long ConnectionID);
    void FireTLSCertValidate(long ConnectionID, bool[] Accept);
    /// <summary>
    /// The received bytes for one connection arrive in DataPtr as a byte array.
    /// </summary>
    void FireData(long ConnectionID, byte[] DataPtr);
    void FireExternalSign(long ConnectionID, string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireNotification(string EventID, string EventParam);
  }
}
