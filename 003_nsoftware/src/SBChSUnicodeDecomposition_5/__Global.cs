/*
 * Decomposition shift and the sub-array size it derives, 1 << 8 = 256.
 */
namespace SBChSUnicodeDecomposition_5
{
	public static class __Global
	{
		public const int DecompositionShift = 8, DecompositionSubArraySize = 1 << DecompositionShift;
	}
}
