/*
 * Signature and timestamp validation contract without an index. SignatureFound and TimestampFound
 * pass a Last flag instead, and the Validated and Processed members take a Proceed array the
 * implementer can set.
 */
using System;

namespace CadesSigning
{
public interface ISignatureChainEvents2
{
    void FireError(int ErrorCode, string Description);

    /// <summary>
    /// ValidateSig and ValidateChain are separate arrays, so an implementer can choose signature
    /// and chain checks independently.
    /// </summary>
    void FireSignatureFound(int Scope, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool Last, bool[] ValidateSig, bool[] ValidateChain);

    void FireSignatureValidated(int ValidationResult, bool[] Proceed);

    /// <summary>
    /// Processed carries both the signature result and the chain result and details, plus the same
    /// Last flag as SignatureFound.
    /// </summary>
    void FireSignatureProcessed(int ValidationResult, int ChainValidationResult, int ChainValidationDetails, bool Last, bool[] Proceed);

    void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);

    void FireTimestampFound(int TimestampType, string Time, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool Last, bool[] ValidateTimestamp, bool[] ValidateChain);

    void FireTimestampValidated(int ValidationResult, bool[] Proceed);

    void FireTimestampProcessed(int ValidationResult, int ChainValidationResult, int ChainValidationDetails, bool Last, bool[] Proceed);

    void FireNotification(string EventID, string EventParam);

    void FireChainElementNeeded(int ElementKind, string Cert, string CACert);

    void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);

    void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);

    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

    void FireTLSHandshake(string Host, bool[] Abort);

    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

    void FireTLSShutdown(string Host);

    void FireTLSCertNeeded(string Host, string CANames);
}
}
