/*
 * Adds one external-sign callback with a leading long to NX.
 */
namespace sbx220k
{
	public interface bqI : NX
	{
		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);
	}
}
