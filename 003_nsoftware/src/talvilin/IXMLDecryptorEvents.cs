/*
 * Callbacks for XML decryption: an info request with a writable skip flag, external data bytes to
 * save, and an external decryption hook.
 */
namespace talvilin
{

public interface IXMLDecryptorEvents
{
	void FireError(int errorCode, string errorMessage);
	void FireDecryptionInfoNeeded(bool[] skipDecryption);
	void FireSaveExternalData(byte[] data);
	void FireExternalDecrypt(string algorithm, string additionalInfo, string algorithmOID, string dataOID, string[] data);
	void FireNotification(string eventID, string eventParam);
}
}
