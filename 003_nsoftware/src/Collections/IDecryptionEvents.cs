/*
 * Declares error and notification callbacks plus a password request the implementer can cancel
 * through CancelDecryption.
 */
namespace Collections {
public interface IDecryptionEvents {
	void FireError(int ErrorCode, string Description);
	void FireDecryptionPasswordNeeded(bool[] CancelDecryption);
	void FireNotification(string EventID, string EventParam);
}

}
