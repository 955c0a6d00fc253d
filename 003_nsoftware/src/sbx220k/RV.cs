/*
 * Sealed internal RW subclass; its SpecialName method q just returns J.
 */
namespace sbx220k
{
	internal sealed class RV : RW
	{
		[System.Runtime.CompilerServices.SpecialName]
		public bool q() => J;
	}
}
