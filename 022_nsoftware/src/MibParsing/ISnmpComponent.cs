/*
 * Event callbacks for responses, traps, inform requests, reports, discovery requests and
 * responses, bad packets, packet traces, errors and password hashing. Seven members have exactly
 * the same signatures as in ISnmpAgentHost, so a class implementing both can serve each pair with
 * one method.
 */
namespace MibParsing
{
	internal interface ISnmpComponent
	{
		void FireBadPacket(byte[] p0, string p1, int p2, int p3, string p4, bool[] p5);
		void FireDiscoveryRequest(byte[] p0, int p1, int p2, string p3, int p4, string p5, int p6, bool[] p7);
		void FireDiscoveryResponse(byte[] p0, int p1, int p2, string p3, int p4, string p5, int p6);
		void FireError(int p0, string p1);
		void FireInformRequest(int p0, int p1, string p2, string p3, int p4, string p5, int p6, int[] p7, int[] p8, string p9, bool[] p10);
		void FirePacketTrace(byte[] p0, int p1, string p2, int p3);
		void FireReadyToSend();
		void FireReport(int p0, int p1, string p2, string p3, int p4, string p5, int p6, int p7, int p8, string p9);
		void FireResponse(int p0, int p1, string p2, string p3, int p4, string p5, int p6, int p7, int p8, string p9);
		void FireTrap(int p0, int p1, string p2, string p3, int p4, string p5, long p6, string p7, int p8);
		void FireHashPassword(string p0, int p1, string[] p2);
	}
}
