// Written from their callers (Core.RandomCore, Core.RetrieverRegistrar): members of the SBUtils unit's absent __Global, additive to
// the other written parts.
namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>Writes Value big-endian at Buffer[Index..Index+4) and advances Index by 4.</summary>
		public static void SwapUInt32(uint Value, ref byte[] Buffer, ref int Index)
		{
			Buffer[Index] = (byte)(Value >> 24);
			Buffer[Index + 1] = (byte)(Value >> 16);
			Buffer[Index + 2] = (byte)(Value >> 8);
			Buffer[Index + 3] = (byte)Value;
			Index += 4;
		}

		/// <summary>Reads the big-endian 32-bit value at Buffer[Index..Index+4).</summary>
		public static uint SwapUInt32(byte[] Buffer, int Index)
		{
			return ((uint)Buffer[Index] << 24) | ((uint)Buffer[Index + 1] << 16) | ((uint)Buffer[Index + 2] << 8) | Buffer[Index + 3];
		}

		public static void RegisterGlobalObject(object Obj)
		{
			RegisterGlobalObject(Obj, 0, null);
		}
	}
}
