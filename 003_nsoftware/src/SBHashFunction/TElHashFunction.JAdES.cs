// Written from the JAdES units' callers.
namespace SBHashFunction
{
	public partial class TElHashFunction
	{
		public int Algorithm
		{
			get { return FAlgorithm; }
		}

		public static byte[] Hash(int Algorithm, byte[] Buffer)
		{
			return Hash(Algorithm, Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}
	}
}
