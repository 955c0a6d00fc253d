/*
 * Declares callbacks for a certificate-status server: connection and TLS lifecycle,
 * authentication, external signing, and status requests. Every method returns void, so values go
 * back through array parameters such as Accept, Identity, PSK and Signature.
 */
namespace velsaNo {
  public interface IOCSPServerEvents {
    void FireAuthAttempt(long ConnectionID, string RelyingPartyId, string ResponseID, string AssertionID, string UserNameFormat, string UserName, bool[] Cancel);
    void FireAccept(string Address, int Port, bool[] Accept);
    void FireError(long ConnectionID, int ErrorCode, bool Fatal, bool Remote, string Message);
    void FireConnect(long ConnectionID, string Address, int Port);
    void FireDisconnect(long ConnectionID);
    void FireTLSEstablished(long ConnectionID);
    void FireTLSPSK(long ConnectionID, string Hint, string[] Identity, string[] PSK);
    void FireTLSShutdown(long ConnectionID);
    void FireTLSCertValidate(long ConnectionID, bool[] Accept);
    /// <summary>
    /// CertificateId and the requestor bytes are inputs; HashAlgorithm, LocationType, Location,
    /// RequestorCertificate and RequestExtensionOIDs are arrays the handler can write into.
    /// </summary>
    void FireStatusRequest(long ConnectionID, string CertificateId, byte[] RequestorName, byte[] RequestorKeyHash, byte[] RequestExtensions, int[] HashAlgorithm, int[] LocationType, string[] Location, string[] RequestorCertificate, string[] RequestExtensionOIDs);
    void FireExternalSign(long ConnectionID, string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireNotification(string EventID, string EventParam);
  }
}
