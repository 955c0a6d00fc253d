/*
 * Decryption callbacks; arrays such as SkipThis, Cancel and Data let an implementer store answers
 * in elements the caller then reads.
 */
namespace Core
{
	public interface IDecryptionEvents3
	{
		void FireError(int ErrorCode, string Description);
		void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);
		void FireDocumentLoaded(bool[] Cancel);
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
		void FireNotification(string EventID, string EventParam);
	}
}
