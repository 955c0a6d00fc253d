/*
 * Declares callbacks for a key-management client: errors, notifications, external signing, TLS
 * stages, and the raw request and response bytes, which FireRequest and FireResponse pass as byte
 * arrays.
 */
namespace velsaNo {
  public interface IKMIPClientEvents {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// The first argument is named Key here, where most other ExternalSign callbacks in this
    /// namespace take a Certificate.
    /// </summary>
    void FireExternalSign(string Key, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireNotification(string EventId, string EventParam);
    void FireTLSCertValidate(string ServerAddress, string ServerName, bool[] Accept);
    void FireTLSCertNeeded(string ServerAddress, string ServerName);
    void FireTLSPSK(string Hint, string PSKIdentity);
    void FireTLSHandshake(string ServerAddress, bool[] Abort);
    void FireTLSEstablished(string Version, string Ciphersuite, string ConnectionId, byte[] SessionId, bool[] Abort);
    void FireTLSShutdown(string ServerAddress);
    void FireRequest(byte[] RequestData);
    void FireResponse(byte[] ResponseData);
  }
}
