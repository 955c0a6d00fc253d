/*
 * Declares the callbacks a component raises to its host while signing: errors, validation start,
 * external signing, chain element lookup and download, chain progress, timestamp requests and each
 * TLS connection stage. Every method returns void, so the array parameters (Signature, Accept,
 * Abort, Cancel, Percent, Nonce and others) are how a handler sends values back: arrays are
 * references, so writes to their elements are visible to the caller.
 */
namespace velsaNo {
  public interface IAuthenticodeSignerEvents {
    void FireError(int ErrorCode, string Description);
    void FireStart(int ValidationStarted, int ValidationDepth, bool ExhaustiveValidation, bool[] OCSPAccessAllowed);
    void FireExternalSign(string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireNotification(string EventID, string EventParam);
    void FireChainElementNeeded(int ObjectID, string IssuerRDN, string SerialNumber);
    void FireChainElementDownload(int ObjectID, string Location, string Status, string Details, int[] Cancel);
    void FireChainValidationProgress(string Message, string Debug, string CertificatePath, int[] Percent);
    void FireTimestampRequest(string Method, string OID, string[] Nonce, bool[] RequestCertificates);
    void FireTLSCertValidate(string ServerAddress, string ServerName, bool[] Accept);
    void FireTLSHandshake(string ServerAddress, bool[] Abort);
    void FireTLSEstablished(string Version, string Ciphersuite, string ConnectionId, byte[] SessionId, bool[] Abort);
    void FireTLSShutdown(string ServerAddress);
    void FireTLSCertNeeded(string ServerAddress, string ServerName);
  }
}
