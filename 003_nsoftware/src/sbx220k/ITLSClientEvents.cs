/*
 * Client callback interface for errors, external signing, certificate validation and requests,
 * FireTLSPSK, and handshake, establishment and shutdown. It also has a notification callback.
 * Handlers answer through the bool arrays.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface ITLSClientEvents
	{
		void FireError(int p0, string p1);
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
