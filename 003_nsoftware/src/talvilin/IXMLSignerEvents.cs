/*
 * Declares the same six members, in the same order and with the same signatures, as
 * ISOAPQuickSignerEvents, so one class can implement both with a single set of methods.
 */
namespace talvilin
{

public interface IXMLSignerEvents
{
	void FireError(int errorCode, string errorMessage);
	void FireExternalSign(string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void FireResolveReference(int referenceIndex, string referenceURI);
	void FireFormatText(string[] text, int referenceIndex, int referenceLen, string referenceTransform);
	void FireFormatElement(string[] prefix, string[] suffix, int referenceIndex, string referenceTransform, bool isText);
	void FireNotification(string eventID, string eventParam);
}
}
