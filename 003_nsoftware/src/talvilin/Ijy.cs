/*
 * Error and notification callbacks, plus signature found and validated calls and an encrypted
 * call; skipSignature, result and cancel are writable arrays.
 */
namespace talvilin
{

public interface Ijy
{
	void FireError(int errorCode, string errorMessage);
	void FireNotification(string eventID, string eventParam);
	void FireSignatureFound(int index, string name, byte[] time, byte[] hash, bool certFound, bool[] skipSignature);
	void FireSignatureValidated(int index, string name, byte[] time, byte[] sighash, int[] result);
	void FireEncrypted(string subject, byte[] friendly, byte[] cert, bool skip, bool[] cancel);
}
}
