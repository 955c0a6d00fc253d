// Written from its callers (absent from the first commit): the zlib-style inflate entry points SBXMLSAMLBind's
// compressed processor drives (the SAML redirect binding's DEFLATE data) over the BouncyCastle zlib stream that
// SBZCommonUnit.TZStreamRec holds. A negative window size is raw DEFLATE, as in zlib.
namespace SBZUncompressUnit
{
	public class __Global
	{
		public static int inflateInit2_(ref SBZCommonUnit.TZStreamRec strm, int windowBits, string version)
		{
			strm.Z = new Org.BouncyCastle.Utilities.Zlib.ZStream();
			strm.Deflating = false;
			return strm.Z.inflateInit(System.Math.Abs(windowBits), windowBits < 0);
		}

		// flush as zlib's (2 = Z_SYNC_FLUSH); returns 0 (Z_OK), 1 (Z_STREAM_END) or a negative error.
		public static int inflate(ref SBZCommonUnit.TZStreamRec strm, int flush)
		{
			return strm.Z.inflate(flush);
		}

		public static int inflateEnd(ref SBZCommonUnit.TZStreamRec strm)
		{
			int Result = strm.Z.inflateEnd();
			strm.Z.free();
			return Result;
		}
	}
}
