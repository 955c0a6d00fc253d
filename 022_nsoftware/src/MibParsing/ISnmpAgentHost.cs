/*
 * Event callbacks an SNMP agent raises to its host: get, get-next, get-bulk and set requests,
 * discovery and report traffic, packet traces, cache entries, bad packets, errors, user credential
 * lookups and password hashing. Parameters are positional. Array-typed parameters such as int[],
 * string[] and bool[] are reference types, so the host can write into their elements and the
 * caller can read those values after the call returns; plain int and string parameters only carry
 * data in.
 */
namespace MibParsing
{
	internal interface ISnmpAgentHost
	{
		void FireCacheEntry(string p0, string p1, string p2, string p3, string p4);
		void FirePacketTrace(byte[] p0, int p1, string p2, int p3);
		void FireGetUserSecurityLevel(string p0, byte[] p1, int[] p2);
		void FireGetUserPassword(int p0, string p1, string[] p2, int[] p3);
		void FireDiscoveryRequest(byte[] p0, int p1, int p2, string p3, int p4, string p5, int p6, bool[] p7);
		void FireGetRequest(int p0, int p1, int p2, string p3, string p4, int p5, string p6, int p7, int[] p8, int[] p9, string p10, bool[] p11);
		void FireSetRequest(int p0, int p1, int p2, string p3, string p4, int p5, string p6, int p7, int[] p8, int[] p9, string p10, bool[] p11);
		void FireGetNextRequest(int p0, int p1, int p2, string p3, string p4, int p5, string p6, int p7, int[] p8, int[] p9, string p10, bool[] p11);
		void FireGetBulkRequest(int p0, int p1, int p2, string p3, string p4, int p5, string p6, int p7, int p8, int p9, int[] p10, int[] p11, string p12, bool[] p13);
		void FireReadyToSend();
		void FireReport(int p0, int p1, string p2, string p3, int p4, string p5, int p6, int p7, int p8, string p9);
		void FireBadPacket(byte[] p0, string p1, int p2, int p3, string p4, bool[] p5);
		void FireError(int p0, string p1);
		void FireHashPassword(string p0, int p1, string[] p2);
	}
}
