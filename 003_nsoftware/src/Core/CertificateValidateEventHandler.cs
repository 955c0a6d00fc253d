/*
 * Declares a callback about a certificate identified by issuer RDN, serial and key ID.
 * ValidateTimestamp and ValidateChain are ref flags that the handler may change for the caller.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void CertificateValidateEventHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateTimestamp, ref bool ValidateChain);
}
