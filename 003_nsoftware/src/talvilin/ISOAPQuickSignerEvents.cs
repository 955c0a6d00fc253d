/*
 * Callbacks for signing SOAP messages: errors, external signing, reference resolution,
 * notifications, and two formatting hooks whose string arrays let the handler write text or an
 * element's prefix and suffix.
 */
namespace talvilin
{

public interface ISOAPQuickSignerEvents
{
	void FireError(int errorCode, string errorMessage);
	void FireExternalSign(string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void FireResolveReference(int referenceIndex, string referenceURI);
	void FireFormatText(string[] text, int referenceIndex, int referenceLen, string referenceTransform);
	void FireFormatElement(string[] prefix, string[] suffix, int referenceIndex, string referenceTransform, bool isText);
	void FireNotification(string eventID, string eventParam);
}
}
