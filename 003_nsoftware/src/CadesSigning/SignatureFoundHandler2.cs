/*
 * Handler can set ValidateTimestamp and ValidateChain through ref, given the issuer, serial and
 * key id.
 */
namespace CadesSigning
{
public delegate void SignatureFoundHandler2(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateTimestamp, ref bool ValidateChain);
}
