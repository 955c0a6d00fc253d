// Written from their callers (cf: the DC signing-certificate search by fingerprint, SBDCDef's integer
// parameters): the 160/256-bit digests as hex text, and an Int64 as 8 little-endian bytes.
namespace SBBufferUtils
{
	public partial class __Global
	{
		public static string DigestToStr160(SBTypes.TMessageDigest160 Digest, bool LowerCase)
		{
			string S = System.BitConverter.ToString(Digest.Bytes ?? new byte[0]).Replace("-", "");
			return LowerCase ? S.ToLowerInvariant() : S;
		}

		public static string DigestToStr256(SBTypes.TMessageDigest256 Digest, bool LowerCase)
		{
			string S = System.BitConverter.ToString(Digest.Bytes ?? new byte[0]).Replace("-", "");
			return LowerCase ? S.ToLowerInvariant() : S;
		}

		public static byte[] GetByteArrayFromInt64LE(long Value)
		{
			byte[] R = new byte[8];
			for (int i = 0; i < 8; i++)
				R[i] = (byte)(Value >> (8 * i));
			return R;
		}
	}
}
