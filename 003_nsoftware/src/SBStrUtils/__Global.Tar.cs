// Written from its caller SBTar.TElTarReaderLow (absent from the first commit).
namespace SBStrUtils
{
	public partial class __Global
	{
		/// <summary>ASCII letters made upper case (a new array).</summary>
		public static byte[] SBUppercase(byte[] Buffer)
		{
			byte[] r = (byte[])Buffer.Clone();
			for (int i = 0; i < r.Length; i++)
				if (r[i] >= (byte)'a' && r[i] <= (byte)'z')
					r[i] -= 32;
			return r;
		}
	}
}
