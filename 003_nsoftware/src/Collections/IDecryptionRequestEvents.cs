/*
 * Declares decryption callbacks; the implementer may cancel through CancelDecryption or return a
 * result string through the Data array in FireExternalDecrypt.
 */
namespace Collections {
	public interface IDecryptionRequestEvents {
		void FireError(int ErrorCode, string Description);
		void FireDecryptionInfoNeeded(bool[] CancelDecryption);
		void FireSaveExternalData(byte[] ExternalData);
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
		void FireNotification(string EventID, string EventParam);
	}
}
