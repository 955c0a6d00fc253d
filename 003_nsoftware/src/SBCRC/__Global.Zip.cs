// Written from its callers (SBZipEntities' Unicode path/comment extensions): the three-argument CRC-32 form, which continues
// the raw CRC register (no inversion on entry or exit; start from 0xFFFFFFFF and invert the result for the standard value).
namespace SBCRC
{
	public partial class __Global
	{
		public static uint CRC32(byte[] Buffer, int Size, int Crc)
		{
			return ~CRC32(Buffer, 0, Size, ~(uint)Crc);
		}
	}
}
