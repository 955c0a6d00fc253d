/*
 * Has the same two-field X and Y layout as TSBGroupElement448_Affine, but as a separate type.
 */
namespace SBEdMath
{
	public struct TSBGroupElement448_TwistedAffine
	{
		public TSBFieldElement448 XCoordinate;
		public TSBFieldElement448 YCoordinate;
	}
}
