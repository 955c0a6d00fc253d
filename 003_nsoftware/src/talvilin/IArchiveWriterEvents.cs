/*
 * Callbacks for an archive writer. FirePrepareFile carries int[] and string[] slots that the
 * handler may write, such as compression level, password and action. FireBeforeCompressFile and
 * FireAfterCompressFile take plain values only, so they cannot hand anything back.
 */
namespace talvilin
{

public interface IArchiveWriterEvents
{
	void FireError(int errorCode, string errorMessage);
	void FirePrepareFile(string path, long size, int[] compressionLevel, string[] password, int[] action);
	void FireBeforeCompressFile(string path, long size, int action);
	void FireAfterCompressFile(string path, long size, int compressionLevel);
	void FireProgress(long progressBytes, long compressionPart, long progress, long progressTotal, bool[] cancel);
	void FireRecipientFound(string recipient, bool certificateFound);
	void FireDecryptionPasswordNeeded(string password, bool[] skipDecryption);
	void FireActionNeeded(int operation, string resourceName, string resourceLocation, string actionID, int[] action);
	void FireNotification(string eventID, string eventParam);
}
}
