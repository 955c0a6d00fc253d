/*
 * Signature validation callbacks; Found members pass bool[] ValidateSignature or ValidateTimestamp
 * and ValidateChain arrays the implementer can set, while Validated members report int results.
 */
namespace Core
{
	public interface ISignatureEvents
	{
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
		void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
		void FireError(int ErrorCode, string Description);
		void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateTimestamp, bool[] ValidateChain);
		/// <summary>
		/// Adds the Time string and the chain result and details ints to the usual signer fields.
		/// </summary>
		void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);
		void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);
		void FireNotification(string EventID, string EventParam);
	}
}
