/*
 * Groups five TSBFieldElement448 coordinates, X, Y, Z, T and U, into one value type with public
 * fields.
 */
namespace SBEdMath
{
	public struct TSBGroupElement448_Extensible
	{
		public TSBFieldElement448 XCoordinate;
		public TSBFieldElement448 YCoordinate;
		public TSBFieldElement448 ZCoordinate;
		public TSBFieldElement448 TCoordinate;
		public TSBFieldElement448 UCoordinate;
	}
}
