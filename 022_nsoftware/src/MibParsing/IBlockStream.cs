/*
 * Contract for writing and reading byte blocks and reporting a length.
 */
namespace MibParsing {
	internal interface IBlockStream
	{
		void WriteBlock(byte[] p0, int p1, int p2);
		byte[] ReadBlock();
		long GetLength();
	}
}
