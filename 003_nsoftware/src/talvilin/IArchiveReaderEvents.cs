/*
 * Callbacks for an archive reader: errors, per-file extraction before and after, progress,
 * recipients, signatures, password needs, action requests and notifications. Arrays are reference
 * types, so a handler can write into the int[], string[] and bool[] elements and the caller sees
 * the change.
 */
namespace talvilin
{

public interface IArchiveReaderEvents
{
	void FireError(int errorCode, string errorMessage);
	void FireBeforeExtractFile(string path, long size, int[] action, string[] password, bool[] skipDecompression);
	void FireAfterExtractFile(string path, long size, int action);
	void FireProgress(long progressBytes, long decompressionPart, long progress, long progressTotal, bool[] cancel);
	void FireRecipientFound(string recipient, bool certificateFound);
	void FireDecryptionPasswordNeeded(string password, bool[] skipDecryption);
	void FireSignatureFound(string signerName, byte[] timestamp, byte[] signingCertificate, bool signatureValid, bool[] chainValid, bool[] skipSignature);
	void FireActionNeeded(int operation, string resourceName, string resourceLocation, string actionID, int[] action);
	void FireNotification(string eventID, string eventParam);
}
}
