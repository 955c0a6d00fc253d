/*
 * Callback interface for file preparation, before and after each compressed file, progress,
 * recipients, password requests, errors and notifications. Array parameters carry handler answers
 * back to the caller.
 */
namespace sbx220k
{
	public interface IArchiveWriterEvents
	{
		void FireError(int p0, string p1);
		void FirePrepareFile(string p0, long p1, int[] p2, string[] p3, int[] p4);
		void FireBeforeCompressFile(string p0, long p1, int p2);
		void FireAfterCompressFile(string p0, long p1, int p2);
		void FireProgress(long p0, long p1, long p2, long p3, bool[] p4);
		void FireRecipientFound(byte[] p0, bool p1);
		void FireDecryptionPasswordNeeded(string p0, bool[] p1);
		void FireNotification(string p0, string p1);
	}
}
