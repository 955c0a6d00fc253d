/*
 * A signature notice; the handler sets ref ValidateSignature and ValidateChain.
 */
namespace CadesSigning
{
    public delegate void SignatureFoundHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain);
}
