/*
 * Declares callbacks for a component that answers signing requests: it asks the host for a key
 * secret by ID, reports received parameters, and raises FireSignRequest and then
 * FireSignRequestCompleted with the same Index, ID, Data and key fields. Secret, Sign, Signature
 * and Nonce are arrays, so a handler can write results into them.
 */
namespace velsaNo {
  public interface IDCAuthEvents {
    void FireKeySecretNeeded(string ID, string[] Secret);
    void FireParameterReceived(string Name, string Value);
    void FireCustomParametersReceived(string AllParameters);
    /// <summary>
    /// Sign is an array so the handler can write its decision back; scalar arguments such as Index
    /// cannot carry anything to the caller.
    /// </summary>
    void FireSignRequest(int Index, string ID, byte[] Data, string KeyId, string KeyAlgorithm, string Algorithm, bool[] Sign);
    void FireSignRequestCompleted(int Index, string ID, byte[] Data, string KeyId, string KeyAlgorithm, string Algorithm, byte[] Signature);
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string OperationId, string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireNotification(string EventID, string EventParam);
    void FireTimestampRequest(string Method, string OID, string[] Nonce, bool[] RequestCertificates);
    void FireTLSCertValidate(string ServerAddress, string ServerName, bool[] Accept);
  }
}
