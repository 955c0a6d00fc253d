/*
 * Signature event contract without indexes or timestamps. SignatureFound returns two choices
 * through ValidateSignature and ValidateChain, while SignatureValidated only reports a result.
 */
namespace CadesSigning
{
public interface ISignatureEvents
{
    void FireError(int ErrorCode, string Description);

    void FireNotification(string EventID, string EventParam);

    void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);

    void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [ElementName("XMLSignatureValidity")] int ValidationResult);
}
}
