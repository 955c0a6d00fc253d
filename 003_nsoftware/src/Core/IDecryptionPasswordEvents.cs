/*
 * Callbacks whose CancelDecryption array lets the implementer answer a password request.
 */
namespace Core
{
	public interface IDecryptionPasswordEvents
	{
		void FireError(int ErrorCode, string Description);
		void FireDecryptionPasswordNeeded(bool[] CancelDecryption);
		void FireNotification(string EventID, string EventParam);
	}
}
