// Written from its callers (TElPOP3Client's APOP digest): the 128-bit digest as hex text.
namespace SBBufferUtils
{
	public partial class __Global
	{
		public static string DigestToStr128(SBTypes.TMessageDigest128 Digest, bool LowerCase)
		{
			string S = System.BitConverter.ToString(Digest.Bytes ?? new byte[0]).Replace("-", "");
			return LowerCase ? S.ToLowerInvariant() : S;
		}
	}
}
