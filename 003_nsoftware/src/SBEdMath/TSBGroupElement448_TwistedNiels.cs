/*
 * Stores three TSBFieldElement448 values, YPlusX, YMinusX and TwoDXY, and does no computation
 * itself.
 */
namespace SBEdMath
{
	public struct TSBGroupElement448_TwistedNiels
	{
		public TSBFieldElement448 YPlusX;
		public TSBFieldElement448 YMinusX;
		public TSBFieldElement448 TwoDXY;
	}
}
