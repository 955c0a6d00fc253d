/*
 * Shift of 8 and the sub-array size derived from it, 256.
 */
namespace SBChSUnicodeDecomposition_8
{
	public static class __Global
	{
		public const int DecompositionShift = 8, DecompositionSubArraySize = 1 << DecompositionShift;
	}
}
