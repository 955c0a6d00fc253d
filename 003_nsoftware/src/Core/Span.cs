/*
 * Holds two public integer bounds, Start and End, with no check on their order.
 */
namespace Core
{
	internal class Span
	{
		public int Start;

		public int End;
	}
}
