// Written from its callers: TTalveLixManager reads the PE header fields and the certificate table entry as
// little-endian 32-bit values (the counterpart of UInt32ToBytes in __Global.cs).
namespace SBAuthenticode
{
	public static partial class __Global
	{
		internal static uint BytesToUInt32(byte[] Buffer, int Offset)
		{
			return (uint) (Buffer[Offset] | (Buffer[Offset + 1] << 8) | (Buffer[Offset + 2] << 16) | (Buffer[Offset + 3] << 24));
		}
	}
}
