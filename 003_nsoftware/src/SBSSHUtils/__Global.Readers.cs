// Written from their callers (the SSH key storage, the SFTP common unit and the SSH client/server units): the SSH
// wire readers of the SBSSHUtils unit, absent from the first commit. Index is where the field starts, Size the length of the
// data in P; a field running past Size raises the unit's "Invalid size".
namespace SBSSHUtils
{
	public partial class __Global
	{
		/// <summary>The big-endian uint32 at Index.</summary>
		public static uint ReadLength(byte[] P, int Index, int Size)
		{
			if (Index < 0 || Index + 4 > Size)
				throw new SBBaseClasses.ESecureBlackboxError(SInvalidSize);
			return ((uint)P[Index] << 24) | ((uint)P[Index + 1] << 16) | ((uint)P[Index + 2] << 8) | P[Index + 3];
		}

		/// <summary>The SSH string (uint32 length, then the bytes) at Index.</summary>
		public static byte[] ReadBuffer(byte[] P, int Index, int Size)
		{
			uint Len = ReadLength(P, Index, Size);
			if (Len > (uint)(Size - Index - 4))
				throw new SBBaseClasses.ESecureBlackboxError(SInvalidSize);
			return SBBufferUtils.__Global.CloneArray(P, Index + 4, (int)Len);
		}

		/// <summary>The SSH mpint (or key string) at Index: its bytes as they stand; LenSize is set to the size of its length field.</summary>
		public static byte[] ReadSSH2MPInt(byte[] P, int Index, int Size, ref int LenSize)
		{
			LenSize = 4;
			return ReadBuffer(P, Index, Size);
		}

		/// <summary>The big-endian 64-bit number at Index.</summary>
		public static long ReadUINT64(byte[] P, int Index, int Size)
		{
			return (long)(((ulong)ReadLength(P, Index, Size) << 32) | ReadLength(P, Index + 4, Size));
		}

		/// <summary>The SSH string at Index as text (UTF-8).</summary>
		public static string ReadString(byte[] P, int Index, int Size)
		{
			return SBStrUtils.__Global.UTF8ToStr(ReadBuffer(P, Index, Size));
		}
	}
}
