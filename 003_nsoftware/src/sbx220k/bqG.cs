/*
 * Extends bqk with callbacks that each take a long first parameter, for auth attempts, keep-alive
 * responses, text and binary data, GET requests and external signing.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface bqG : bqk
	{
		void FireAuthAttempt(long p0, string p1, string p2, string p3, string p4, string p5, bool[] p6);
		void FireKeepAliveResponse(long p0);
		void FireTextData(long p0, string p1, bool p2);
		void FireBinaryData(long p0, byte[] p1, bool p2);
		void FireGetRequest(long p0, string p1, bool[] p2);
		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);
	}
}
