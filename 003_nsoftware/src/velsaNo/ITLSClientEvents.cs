/*
 * Declares callbacks for a TLS client: errors, external signing, certificate validation and
 * requests, pre-shared key hints, handshake, establishment and shutdown. Accept, Abort and
 * Signature are writable arrays.
 */
namespace velsaNo {
  public interface ITLSClientEvents {
    /// <summary>
    /// Unlike most FireError callbacks here, this one also reports isFatal and isRemote.
    /// </summary>
    void FireError(int ErrorCode, bool isFatal, bool isRemote, string Description);
    void FireExternalSign(string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireTLSCertValidate(string ServerAddress, string ServerName, bool[] Accept);
    void FireTLSCertNeeded(string ServerAddress, string ServerName);
    void FireTLSPSK(string Hint, string PSKIdentity);
    void FireTLSHandshake(string ServerAddress, bool[] Abort);
    void FireTLSEstablished(string Version, string Ciphersuite, string ConnectionId, byte[] SessionId, bool[] Abort);
    void FireTLSShutdown(string ServerAddress);
    void FireNotification(string EventID, string EventParam);
  }
}
