/*
 * Extends Odd with two more int fields, K and d.
 */
using braranex;

namespace braranex
{
	internal sealed class Odf : Odd
	{
		public int K;

		public int d;

		public Odf()
		{
		}
	}
}
