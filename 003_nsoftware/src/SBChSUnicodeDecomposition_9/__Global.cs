/*
 * Decomposition shift of 8, giving sub-array size 1 << 8 = 256.
 */
namespace SBChSUnicodeDecomposition_9
{
	public static class __Global
	{
		public const int DecompositionShift = 8, DecompositionSubArraySize = 1 << DecompositionShift;
	}
}
