/*
 * Error and notification callbacks, plus the two formatting hooks also declared on the XML and
 * SOAP signers.
 */
namespace talvilin
{

public interface IXMLEncryptorEvents
{
	void FireError(int errorCode, string errorMessage);
	void FireFormatText(string[] text, int referenceIndex, int referenceLen, string referenceTransform);
	void FireFormatElement(string[] prefix, string[] suffix, int referenceIndex, string referenceTransform, bool isText);
	void FireNotification(string eventID, string eventParam);
}
}
