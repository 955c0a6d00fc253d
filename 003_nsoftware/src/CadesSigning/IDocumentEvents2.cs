/*
 * Document-level event contract that gathers load, encryption, signing, decryption, TLS,
 * chain-building, signature and timestamp callbacks in one interface. Every parameter is passed by
 * value, so replies travel through array elements such as Cancel, SkipThis, Data, Action,
 * TimestampResponse or the Validate flags. The caller can read those after the call returns,
 * because arrays are shared by reference.
 */
using System;

namespace CadesSigning
{
public interface IDocumentEvents2
{
    void FireError(int ErrorCode, string Description);

    void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);

    void FireDocumentLoaded(bool[] Cancel);

    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);

    void FireNotification(string EventID, string EventParam);

    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

    void FireTLSHandshake(string Host, bool[] Abort);

    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);

    void FireTLSShutdown(string Host);

    void FireTLSCertNeeded(string Host, string CANames);

    void FireChainElementNeeded(int ElementKind, string Cert, string CACert);

    void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);

    void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);

    /// <summary>
    /// SignatureFound, SignatureValidated and ChainValidated all take the same int SigIndex, which
    /// an implementer can use to match a found signature with its later results.
    /// </summary>
    void FireSignatureFound(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);

    void FireSignatureValidated(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);

    void FireChainValidated(int SigIndex, string SubjectRDN, int ValidationResult, int ValidationDetails);

    /// <summary>
    /// The timestamp pair uses Index in the same way; TimestampValidated also carries Time and
    /// separate chain result and detail codes.
    /// </summary>
    void FireTimestampFound(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateTimestamp, bool[] ValidateChain);

    void FireTimestampValidated(int Index, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);

    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);

    void FirePreRenderWidget(bool[] AddAnother, bool[] ResetAnother);
}
}
