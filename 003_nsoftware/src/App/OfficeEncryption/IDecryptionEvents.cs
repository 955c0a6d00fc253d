/*
 * Decryption callbacks. Each encrypted item is announced with its certificate identifiers and a
 * credential flag, and the implementer may skip it, cancel after loading, or return decrypted
 * data.
 */
namespace App.OfficeEncryption {
public interface IDecryptionEvents {
	void FireError(int ErrorCode, string Description);
	void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);
	void FireDocumentLoaded(bool[] Cancel);
	void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
	void FireNotification(string EventID, string EventParam);
}

} // end of namespace App.OfficeEncryption
