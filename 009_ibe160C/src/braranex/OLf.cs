/*
 * Condition record read by OLp.j: m and A apply when E is 0, g applies otherwise, and P and L are
 * compared in both cases.
 */
namespace braranex
{
	sealed internal class OLf : Lz
	{
		public int A;
		public int P;
		public int L;
		public int E;
		public braranex.dk m = new braranex.dk();
		public braranex.dk g = new braranex.dk();
		public OLf()
		{
			this.A = 0;
			this.P = 0;
			this.L = 0;
			this.E = 0;
		}
	} // End class
} // End namespace
