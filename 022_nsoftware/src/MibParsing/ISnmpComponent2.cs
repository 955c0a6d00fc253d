/*
 * Callbacks for traps, inform requests, cache entries, engine checks, discovery requests, bad
 * packets, packet traces, credential lookups, errors and password hashing. FireTrap takes one more
 * string than ISnmpComponent.FireTrap. FireCacheEntry and FireGetUserPassword differ from
 * ISnmpAgentHost's members of the same names, so a class implementing both needs separate
 * overloads for them.
 */
namespace MibParsing
{
	internal interface ISnmpComponent2
	{
		void FireCacheEntry(byte[] p0, int p1, int p2, string p3, string p4, string p5, string p6, string p7);
		void FirePacketTrace(byte[] p0, int p1, string p2, int p3);
		void FireGetUserSecurityLevel(string p0, byte[] p1, int[] p2);
		void FireGetUserPassword(int p0, string p1, byte[] p2, string[] p3, int[] p4);
		void FireCheckEngine(byte[] p0, int p1, int p2, string p3, int p4, string p5, int p6, bool p7, bool[] p8);
		void FireDiscoveryRequest(byte[] p0, int p1, int p2, string p3, int p4, string p5, int p6, bool[] p7);
		void FireTrap(int p0, int p1, string p2, string p3, int p4, string p5, long p6, string p7, string p8, int p9);
		void FireInformRequest(int p0, int p1, string p2, string p3, int p4, string p5, int p6, int[] p7, int[] p8, string p9, bool[] p10);
		void FireBadPacket(byte[] p0, string p1, int p2, int p3, string p4, bool[] p5);
		void FireError(int p0, string p1);
		void FireHashPassword(string p0, int p1, string[] p2);
	}
}
