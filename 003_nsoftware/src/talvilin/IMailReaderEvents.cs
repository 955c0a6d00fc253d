/*
 * Callbacks for reading mail: chain validation, decryption info, an external decryption hook with
 * writable string[] data, and signature calls. FireSignatureFound takes a bool validity with
 * writable arrays, while FireSignatureValidated takes an int validity.
 */
namespace talvilin
{

using talvilin;

public interface IMailReaderEvents
{
	void FireChainValidated(string text, int num1, int num2);
	void FireDecryptionInfoNeeded(string password, byte[] cert, byte[] keyId);
	void FireError(int errorCode, string errorMessage);
	void FireExternalDecrypt(string algorithm, string additionalInfo, string algorithmOID, string dataOID, string[] data);
	void FireSignatureFound(string namePtr, byte[] soID, byte[] sCert, bool validity, bool[] chainValid, bool[] skipSignature);
	void FireSignatureValidated(string namePtr, byte[] soID, byte[] sCert, int validity);

		void FireNotification(string eventID, string eventParam);
}
}
