/*
 * Client callback interface for transfer progress, list entries and per-operation errors, external
 * signing, errors and notifications. It also repeats, with exactly the same signatures, the TLS
 * callbacks of ITLSClientEvents. Bool arrays let handlers return answers to the caller.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface IWebDAVClientEvents
	{
		void FireError(int p0, string p1);
		void FireProgress(long p0, long p1, bool[] p2);
		void FireListEntry(string p0);
		void FireOperationError(string p0, string p1, string p2, string p3);
		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
		void FireTLSCertValidate(string p0, string p1, bool[] p2);
		void FireTLSCertNeeded(string p0, string p1);
		void FireTLSPSK(string p0, string p1);
		void FireTLSHandshake(string p0, bool[] p1);
		void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
		void FireTLSShutdown(string p0);
		void FireNotification(string p0, string p1);
	}
}
