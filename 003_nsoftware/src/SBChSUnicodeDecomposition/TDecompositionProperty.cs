/*
 * Holds one character's decomposition data: combining class, decomposition type, decomposed value
 * and a composition flag.
 */
namespace SBChSUnicodeDecomposition
{
	using System;
	using SBUtils;

	public struct TDecompositionProperty
	{
		public short combining_class;
		public short decomp_type;
		public String decomp_value;
		public short is_comp;
	}
}
