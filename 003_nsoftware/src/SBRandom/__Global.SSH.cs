// Written from its caller (the SSH key storage's SSH1 key blob): SBRandom's bounded random number, absent from the first commit.
namespace SBRandom
{
	public partial class __Global
	{
		/// <summary>A random number in [0, Max).</summary>
		public static uint SBRndGenerate(uint Max)
		{
			if (Max == 0)
				return 0;
			byte[] b = new byte[4];
			uint limit = uint.MaxValue - uint.MaxValue % Max, v;
			do
			{
				SBRndGenerate(b, 0, 4);
				v = System.BitConverter.ToUInt32(b, 0);
			}
			while (v >= limit);
			return v % Max;
		}
	}
}
