/*
 * Error and notification callbacks, plus a password request whose bool[] lets the handler skip
 * decryption.
 */
namespace talvilin
{

public interface IOfficeDecryptorEvents
{
	void FireError(int errorCode, string errorMessage);
	void FireDecryptionPasswordNeeded(bool[] skipDecryption);
	void FireNotification(string eventID, string eventParam);
}
}
