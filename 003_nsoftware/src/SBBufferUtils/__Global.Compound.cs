// Written from its callers (SBCompoundFileBase's header and directory-entry records): SBBufferUtils members absent
// from the first commit.
namespace SBBufferUtils
{
	public partial class __Global
	{
		public static void WriteWordToByteArrayLE(ushort Value, byte[] Buffer, int Offset)
		{
			Buffer[Offset] = (byte)Value;
			Buffer[Offset + 1] = (byte)(Value >> 8);
		}

		public static void WriteInt64ToByteArrayLE(long Value, byte[] Buffer, int Offset)
		{
			for (int i = 0; i < 8; i++)
				Buffer[Offset + i] = (byte)(Value >> (8 * i));
		}

		public static ushort GetWordFromByteArrayLE(byte[] Buffer, int Offset)
		{
			return (ushort)(Buffer[Offset] | (Buffer[Offset + 1] << 8));
		}

		public static uint GetDWordFromByteArrayLE(byte[] Buffer, int Offset)
		{
			return (uint)(Buffer[Offset] | (Buffer[Offset + 1] << 8) | (Buffer[Offset + 2] << 16) | (Buffer[Offset + 3] << 24));
		}

		public static long GetInt64FromByteArrayLE(byte[] Buffer, int Offset)
		{
			return (long)GetDWordFromByteArrayLE(Buffer, Offset) | ((long)GetDWordFromByteArrayLE(Buffer, Offset + 4) << 32);
		}
	}
}
