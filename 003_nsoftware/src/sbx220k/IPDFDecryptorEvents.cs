/*
 * Callbacks for errors, notifications, encryption details, document loading and external
 * decryption. Array parameters carry handler replies back to the caller.
 */
namespace sbx220k
{
	public interface IPDFDecryptorEvents
	{
		void FireError(int p0, string p1);
		void FireEncrypted(bool p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5);
		void FireDocumentLoaded(bool[] p0);
		void FireExternalDecrypt(string p0, string p1, string p2, string p3, string[] p4);
		void FireNotification(string p0, string p1);
	}
}
