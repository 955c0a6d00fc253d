/*
 * Shift constant and derived sub-array size: 1 << 8 equals 256.
 */
namespace SBChSUnicodeDecomposition_C
{
	public static class __Global
	{
		public const int DecompositionShift = 8, DecompositionSubArraySize = 1 << DecompositionShift;
	}
}
