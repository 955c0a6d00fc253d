/*
 * Error, notification and external signing callbacks; unlike IQp, ExternalSign here takes keyId
 * and no dataOID.
 */
namespace talvilin
{
public interface IkN
{
	void FireError(int errorCode, string errorMessage);
	void FireNotification(string eventID, string eventParam);
	void FireExternalSign(string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
}
}
