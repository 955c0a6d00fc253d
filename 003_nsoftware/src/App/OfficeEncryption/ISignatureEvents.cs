/*
 * Signature callbacks in which every found or validated signature carries an integer Scope, with
 * per-signature validation switches.
 */
namespace App.OfficeEncryption {
public interface ISignatureEvents {
	void FireError(int ErrorCode, string Description);
	void FireNotification(string EventID, string EventParam);
	void FireSignatureFound(int Scope, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature);
	/// <summary>
	/// ValidationResult is an array the implementer may overwrite.
	/// </summary>
	void FireSignatureValidated(int Scope, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int[] ValidationResult);
	/// <summary>
	/// Encrypted items can be passed over through SkipThis.
	/// </summary>
	void FireEncrypted(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);
}

} // end of namespace App.OfficeEncryption
