/*
 * Callbacks for checking a signed message that may also be encrypted. Decryption info is requested
 * by issuer, serial number and key ID, and each found signature can have its signature and chain
 * checks switched through arrays. Results arrive as integer codes.
 */
namespace App.OfficeEncryption {
public interface ISignatureCheckEvents {
	void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);
	void FireDecryptionInfoNeeded(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID);
	void FireError(int ErrorCode, string Description);
	void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
	/// <summary>
	/// ValidateSignature and ValidateChain are separate arrays, so either check can be turned off
	/// alone.
	/// </summary>
	void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
	void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
	void FireNotification(string EventID, string EventParam);
}

} // end of namespace App.OfficeEncryption
