/*
 * Declares an interface that takes a byte array with two ints, returns a byte array, and returns a
 * long.
 */
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82b8
	{
		void ab(byte[] param1, int param2, int param3);
		byte[] ac();
		long aa();
	}
}
