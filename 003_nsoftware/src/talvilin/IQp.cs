/*
 * Error, notification and external signing callbacks; only the signing call's string[] data is
 * writable.
 */
namespace talvilin
{
public interface IQp
{
	void FireError(int errorCode, string errorMessage);
	void FireExternalSign(string algorithm, string additionalInfo, string algorithmOID, string dataOID, string[] data);
	void FireNotification(string eventID, string eventParam);
}
}
