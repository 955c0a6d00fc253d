/*
 * Has the same five-field layout as TSBGroupElement448_Extensible, but neither struct declares a
 * conversion, so one cannot be assigned to the other.
 */
namespace SBEdMath
{
	public struct TSBGroupElement448_TwistedExtensible
	{
		public TSBFieldElement448 XCoordinate;
		public TSBFieldElement448 YCoordinate;
		public TSBFieldElement448 ZCoordinate;
		public TSBFieldElement448 TCoordinate;
		public TSBFieldElement448 UCoordinate;
	}
}
