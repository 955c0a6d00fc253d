/*
 * Declares a callback about a certificate identified by issuer RDN, serial number and key ID.
 * ValidateSignature and ValidateChain are ref flags that the handler may change before the caller
 * reads them back.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void CertificateSignatureEventHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain);
}
