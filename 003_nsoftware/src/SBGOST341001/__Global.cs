// Written from its callers (the built-in GOST R 34.10-2001 key): the SBGOST341001 unit is absent from the first commit. Only the
// member called: key generation on the prime-field curve (d random in [1, n-1], Q = d*G), the same computation as SBECDSA's
// GenerateEx, which it uses; buffers big-endian, two-pass size convention.
namespace SBGOST341001
{
	public class __Global
	{
		public static bool Generate(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int Field, ref byte[] D, ref int DSize,
			ref byte[] Qx, ref int QxSize, ref byte[] Qy, ref int QySize)
		{
			return SBECDSA.__Global.GenerateEx(A, B, X, Y, N, P, 24577, Field, ref D, ref DSize, ref Qx, ref QxSize, ref Qy, ref QySize);
		}
	}
}
