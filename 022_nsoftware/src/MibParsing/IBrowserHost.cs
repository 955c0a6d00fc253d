/*
 * Callbacks for errors, imported symbols, MIB nodes and trap nodes; every argument is positional
 * and unnamed.
 */
namespace MibParsing
{
	internal interface IBrowserHost
	{
		void FireError(int p0, string p1);
		void FireImportSymbols(string p0, string p1);
		void FireMibNode(string p0, string p1, int p2, string p3, int p4, string p5, int p6, string p7, string p8, string p9, string p10, string p11);
		void FireTrapNode(string p0, int p1, string p2, string p3, string p4, string p5, string p6, string p7);
	}
}
