/*
 * Declares the callbacks used while loading encrypted content. FireEncrypted reports recipient
 * certificate details and lets the implementer set SkipThis, and FireExternalDecrypt returns
 * output through Data.
 */
namespace Collections {
	public interface IEncryptedEvents {
		void FireError(int ErrorCode, string Description);
		void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);
		void FireDocumentLoaded(bool[] Cancel);
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
		void FireNotification(string EventID, string EventParam);
	}
}
