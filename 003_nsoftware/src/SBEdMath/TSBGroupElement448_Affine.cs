/*
 * Holds two TSBFieldElement448 coordinates, X and Y, as public struct fields.
 */
namespace SBEdMath
{
	public struct TSBGroupElement448_Affine
	{
		public TSBFieldElement448 XCoordinate;
		public TSBFieldElement448 YCoordinate;
	}
}
