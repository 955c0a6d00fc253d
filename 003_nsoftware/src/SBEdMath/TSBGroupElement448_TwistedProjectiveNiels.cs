/*
 * Pairs a TSBGroupElement448_TwistedNiels value with one more TSBFieldElement448 stored as
 * ZCoordinate.
 */
namespace SBEdMath
{
	public struct TSBGroupElement448_TwistedProjectiveNiels
	{
		public TSBGroupElement448_TwistedNiels Niels;
		public TSBFieldElement448 ZCoordinate;
	}
}
