// Written from its caller SBTar.TElTarReaderLow (absent from the first commit).
namespace SBBufferUtils
{
	public partial class __Global
	{
		/// <summary>The bytes before the first zero byte (a NUL-padded field); all of them when there is none.</summary>
		public static byte[] TrimTrailingZeros(byte[] Buffer)
		{
			if (Buffer == null)
				return new byte[0];
			int n = System.Array.IndexOf(Buffer, (byte)0);
			if (n < 0)
				n = Buffer.Length;
			byte[] r = new byte[n];
			System.Array.Copy(Buffer, r, n);
			return r;
		}
	}
}
