/*
 * Callbacks for processing signed and encrypted messages. Signatures and timestamps are reported
 * when found and again when validated, each identified by issuer RDN, serial number and subject
 * key ID, and found recipients are reported as well.
 */
namespace App.Events
{
    public interface IRecipientEvents
    {
        /// <summary>
        /// ValidateSignature and ValidateChain can be written by the implementer, who answers back
        /// to the raiser for this signature.
        /// </summary>
        void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
        void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
        void FireError(int ErrorCode, string Description);
        void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateTimestamp, bool[] ValidateChain);
        void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);
        void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);
        void FireNotification(string EventID, string EventParam);
    }
}
