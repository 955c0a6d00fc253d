// Written from its callers (SBOCSPServer's responder key hash): the 160-bit digest as bytes, like DigestToBinary128.
namespace SBBufferUtils
{
	public partial class __Global
	{
		public static byte[] DigestToBinary160(SBTypes.TMessageDigest160 Digest) { return CloneArray(Digest.Bytes); }
	}
}
