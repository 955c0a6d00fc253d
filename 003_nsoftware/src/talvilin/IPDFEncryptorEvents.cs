/*
 * Error and notification callbacks, plus a document-loaded call with a writable bool[].
 */
namespace talvilin
{

public interface IPDFEncryptorEvents
{
	void FireError(int errorCode, string errorMessage);
	void FireNotification(string eventID, string eventParam);
	void FireDocumentLoaded(bool[] validResult);
}
}
