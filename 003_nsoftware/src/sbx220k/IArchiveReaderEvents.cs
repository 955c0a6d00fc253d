/*
 * Callback interface for errors, before and after each file extraction, progress, recipients,
 * password requests, signatures and notifications. Its bool[], int[] and string[] parameters let
 * handlers hand values back to the caller.
 */
namespace sbx220k
{
	public interface IArchiveReaderEvents
	{
		void FireError(int p0, string p1);
		void FireBeforeExtractFile(string p0, long p1, int[] p2, string[] p3, bool[] p4);
		void FireAfterExtractFile(string p0, long p1, int p2);
		void FireProgress(long p0, long p1, long p2, long p3, bool[] p4);
		void FireRecipientFound(byte[] p0, bool p1);
		void FireDecryptionPasswordNeeded(string p0, bool[] p1);
		void FireSignatureFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);
		void FireNotification(string p0, string p1);
	}
}
