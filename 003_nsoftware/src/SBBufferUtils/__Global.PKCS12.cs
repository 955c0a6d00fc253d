// Written from its callers (SBPKCS12's iterated hashes, the SSH client's exchange hash): members of the SBBufferUtils unit's absent
// __Global, the reverse of DigestToByteArray128/160.
namespace SBBufferUtils
{
	public partial class __Global
	{
		public static void ByteArrayToDigest128(byte[] Buffer, int Index, ref SBTypes.TMessageDigest128 Digest)
		{
			Digest.Bytes = new byte[16];
			SBMove(Buffer, Index, Digest.Bytes, 0, 16);
		}

		public static void ByteArrayToDigest160(byte[] Buffer, int Index, ref SBTypes.TMessageDigest160 Digest)
		{
			Digest.Bytes = new byte[20];
			SBMove(Buffer, Index, Digest.Bytes, 0, 20);
		}
	}
}
