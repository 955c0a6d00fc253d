// Written from its callers: SBBufferUtils members the SSH key storage and the SFTP common unit call, absent from the first commit.
namespace SBBufferUtils
{
	public partial class __Global
	{
		/// <summary>True when Buffer begins with Prefix (the SSH server's signature-name checks).</summary>
		public static bool ArrayStartsWith(byte[] Prefix, byte[] Buffer)
		{
			if (Prefix == null || Buffer == null || Buffer.Length < Prefix.Length)
				return false;
			for (int i = 0; i < Prefix.Length; i++)
				if (Buffer[i] != Prefix[i])
					return false;
			return true;
		}

		/// <summary>A zero-filled array of Size bytes.</summary>
		public static byte[] NewByteArray(int Size)
		{
			return new byte[Size];
		}

		/// <summary>The 8 big-endian bytes of Value (SFTP sizes and 64-bit fields).</summary>
		public static byte[] GetByteArrayFromInt64BE(long Value)
		{
			return SBConcatArrays(GetByteArrayFromDWordBE((uint)((ulong)Value >> 32)), GetByteArrayFromDWordBE((uint)Value));
		}

		public static byte[] SBConcatArrays(byte[] A, byte[] B, byte[] C, byte[] D, byte[] E)
		{
			return SBConcatMultipleArrays(new byte[][] { A, B, C, D, E });
		}
	}
}
