// SBBufferUtils' member the PDF document's annotation sort calls, absent from the unit's files.
namespace SBBufferUtils
{
	public partial class __Global
	{
		/// <summary>Lexicographic order of two byte arrays (a shorter prefix sorts first).</summary>
		public static int CompareBuffers(byte[] A, byte[] B)
		{
			A = A ?? new byte[0];
			B = B ?? new byte[0];
			for (int i = 0; i < A.Length && i < B.Length; i++)
				if (A[i] != B[i]) return A[i] < B[i] ? -1 : 1;
			return A.Length.CompareTo(B.Length);
		}
	}
}
