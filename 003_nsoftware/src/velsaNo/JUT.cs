/*
 * Declares callbacks for validating signatures and timestamps: chain and signature results,
 * timestamp found and validated, chain element lookup and download, chain progress, and TLS
 * stages. Tampered, Cancel, Percent, Accept and Abort are writable arrays; every method returns
 * void.
 */
namespace velsaNo {
  public interface JUT {
    void FireChainValidated(string Subject, int ChainValidationResult, int ChainValidationDetails);
    void FireError(int ErrorCode, string Description);
    void FireSignatureValidated(string SignedObjectID, byte[] CertFile, byte[] SignTime, int ValidationResult);
    void FireSignatureFound(string SignedObjectID, byte[] CertFile, byte[] SignTime, bool IsValid, bool[] Tampered, bool[] Cancel);
    /// <summary>
    /// Same shape as FireSignatureFound, with a timestamped object ID and SigningTime in place of
    /// SignTime.
    /// </summary>
    void FireTimestampFound(string TimestampedObjectID, byte[] CertFile, byte[] SigningTime, bool IsValid, bool[] Tampered, bool[] Cancel);
    /// <summary>
    /// The two validity parameters carry ar attributes whose strings differ from the parameter
    /// names, so renaming a parameter does not change those strings.
    /// </summary>
    void FireTimestampValidated(string TimestampedObjectID, byte[] CertFile, byte[] SigningTime, string SignatureAlgorithm, [ar("SignatureValidity")] int SignatureValidationResult, [ar("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
    void FireNotification(string EventID, string EventParam);
    void FireChainElementNeeded(int ObjectID, string IssuerRDN, string SerialNumber);
    /// <summary>
    /// Cancel is an int array here rather than a bool array.
    /// </summary>
    void FireChainElementDownload(int ObjectID, string Location, string Status, string Details, int[] Cancel);
    void FireChainValidationProgress(string Message, string Debug, string CertificatePath, int[] Percent);
    void FireTLSCertValidate(string ServerAddress, string ServerName, bool[] Accept);
    void FireTLSHandshake(string ServerAddress, bool[] Abort);
    void FireTLSEstablished(string Version, string Ciphersuite, string ConnectionId, byte[] SessionId, bool[] Abort);
    void FireTLSShutdown(string ServerAddress);
    void FireTLSCertNeeded(string ServerAddress, string ServerName);
  }
}
