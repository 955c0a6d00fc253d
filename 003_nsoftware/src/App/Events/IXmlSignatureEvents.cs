/*
 * Signature discovery and validation without an index, each identified by issuer RDN, serial
 * number and subject key ID; ValidateSignature and ValidateChain can be written by the
 * implementer.
 */
namespace App.Events
{
    public interface IXmlSignatureEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
        void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
        void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [ResultLabel("XMLSignatureValidity")]
         int ValidationResult);
    }
}
