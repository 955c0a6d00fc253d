/*
 * Callbacks where the CancelDecryption and Data arrays carry an implementer's answers back;
 * FireSaveExternalData hands over raw bytes.
 */
namespace Core
{
	public interface IDecryptionInfoEvents
	{
		void FireError(int ErrorCode, string Description);
		void FireDecryptionInfoNeeded(bool[] CancelDecryption);
		void FireSaveExternalData(byte[] ExternalData);
		void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
		void FireNotification(string EventID, string EventParam);
	}
}
