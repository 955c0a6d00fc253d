/*
 * The sub-array size must stay equal to one shifted left by DecompositionShift, 256 for a shift of
 * 8.
 */
namespace SBChSUnicodeDecomposition_4
{
	public static class __Global
	{
		public const int DecompositionShift = 8;
		public const int DecompositionSubArraySize = 256; // 1 << DecompositionShift;
	}
}
