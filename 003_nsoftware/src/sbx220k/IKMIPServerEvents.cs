/*
 * Callback interface in which every member except FireError and FireNotification takes a long
 * first parameter. Its members cover authentication attempts, requests, destroy actions, key and
 * certificate generation, and external signing. Array parameters let handlers return values to the
 * caller.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface IKMIPServerEvents
	{
		void FireError(int p0, string p1);
		void FireAuthAttempt(long p0, string p1, string p2, bool[] p3);
		void FireRequest(long p0, string p1, string p2, bool[] p3);
		void FireDestroyAction(long p0, string p1, int p2, int p3, bool[] p4);
		void FireBeforeGenerateKey(long p0, string[] p1, int[] p2, string[] p3);
		void FireBeforeGenerateCert(long p0);
		void FireAfterGenerateKey(long p0, string p1);
		void FireAfterGenerateCert(long p0, string p1);
		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);
		void FireNotification(string p0, string p1);
	}
}
