// Written from its caller (SBPKCS12's password-to-key derivation): a member of the SBStrUtils unit's absent __Global.
namespace SBStrUtils
{
	public partial class __Global
	{
		/// <summary>A UTF-16 byte string with each 16-bit unit's two bytes swapped (little- to big-endian and back).</summary>
		public static byte[] UnicodeChangeEndianness(byte[] Data)
		{
			byte[] Result = SBBufferUtils.__Global.CloneArray(Data);
			if (Result == null)
				return SBUtils.__Global.EmptyArray();
			for (int i = 0; i + 1 < Result.Length; i += 2)
			{
				byte b = Result[i];
				Result[i] = Result[i + 1];
				Result[i + 1] = b;
			}
			return Result;
		}
	}
}
