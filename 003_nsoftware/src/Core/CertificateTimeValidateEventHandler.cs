/*
 * Declares a callback that reports a certificate by issuer RDN, serial and key ID, with a time
 * string and three integer results. Two of these integers carry Label attributes whose arguments
 * are SignatureValidity and ChainValidity. No parameter is ref, so the handler only observes.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void CertificateTimeValidateEventHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [Label("SignatureValidity")] int ValidationResult, [Label("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
}
