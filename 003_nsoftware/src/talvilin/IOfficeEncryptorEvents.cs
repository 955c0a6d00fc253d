/*
 * Declares only error and notification callbacks, none taking a writable argument.
 */
namespace talvilin
{
public interface IOfficeEncryptorEvents
{
	void FireError(int errorCode, string errorMessage);
	void FireNotification(string eventID, string eventParam);
}
}
