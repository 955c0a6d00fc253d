// Written from its callers (SBXMLSAMLBind's artifact, whose type code and endpoint index are big-endian words).
namespace SBBufferUtils
{
	public partial class __Global
	{
		public static byte[] GetByteArrayFromWordBE(ushort Value)
		{
			return new byte[] { (byte)(Value >> 8), (byte)Value };
		}

		public static ushort GetWordFromByteArrayBE(byte[] Buffer, int Offset)
		{
			return (ushort)((Buffer[Offset] << 8) | Buffer[Offset + 1]);
		}
	}
}
