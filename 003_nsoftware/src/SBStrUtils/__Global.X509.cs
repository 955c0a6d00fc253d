// Written from its callers (SBX509: the PEM block search): SBStrUtils members absent from the first commit.
namespace SBStrUtils
{
	public partial class __Global
	{
		public static readonly string EmptyString = "";

		public static bool StringIsEmpty(string S)
		{
			return string.IsNullOrEmpty(S);
		}

		/// <summary>Index of the first occurrence of SubP in P at or after StartPos; -1 when absent.</summary>
		public static int SBPos(byte[] SubP, byte[] P, int StartPos)
		{
			return MemPos(SubP, 0, SubP == null ? 0 : SubP.Length, P, StartPos, (P == null ? 0 : P.Length) - StartPos);
		}

		/// <summary>Index (in Buffer) of the first occurrence of SubP[SubIndex..+SubCount) in Buffer[Index..+Count); -1 when absent.</summary>
		public static int MemPos(byte[] SubP, int SubIndex, int SubCount, byte[] Buffer, int Index, int Count)
		{
			if (SubCount <= 0 || Buffer == null || Count < SubCount)
				return -1;
			for (int i = Index; i <= Index + Count - SubCount; i++)
			{
				int j = 0;
				while (j < SubCount && Buffer[i + j] == SubP[SubIndex + j])
					j++;
				if (j == SubCount)
					return i;
			}
			return -1;
		}
	}
}
