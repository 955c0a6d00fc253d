// Written from its callers: SBStrUtils members the SSH key storage and key manager call, absent from the first commit.
namespace SBStrUtils
{
	public partial class __Global
	{
		/// <summary>Zero-based index of the first byte C in P, -1 when absent (the SSH server's identification line).</summary>
		public static int SBPos(byte C, byte[] P)
		{
			return P == null ? -1 : System.Array.IndexOf(P, C);
		}

		/// <summary>A copy of the whole buffer.</summary>
		public static byte[] SBCopy(byte[] Buffer)
		{
			return SBCopy(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>Count bytes of Buffer from Index (SFTP check-file hashes).</summary>
		public static byte[] Copy(byte[] Buffer, int Index, int Count)
		{
			return SBCopy(Buffer, Index, Count);
		}

		/// <summary>Index of SubP's first SubCount bytes within Buffer's first Count bytes, -1 when absent.</summary>
		public static int MemPos(byte[] SubP, int SubCount, byte[] Buffer, int Count)
		{
			return MemPos(SubP, 0, SubCount, Buffer, 0, Count);
		}

		/// <summary>Zero-based index of the last C in S, -1 when absent.</summary>
		public static int StringLastIndexOf(string S, char C)
		{
			return S == null ? -1 : S.LastIndexOf(C);
		}
	}
}
