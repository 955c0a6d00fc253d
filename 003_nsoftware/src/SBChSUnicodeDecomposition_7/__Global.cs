/*
 * Same shift constant; the sub-array size follows as 1 << 8 = 256.
 */
namespace SBChSUnicodeDecomposition_7
{
	public static class __Global
	{
		public const int DecompositionShift = 8, DecompositionSubArraySize = 1 << DecompositionShift;
	}
}
