/*
 * Declares an interface with one void method taking a byte array and two ints.
 */
namespace nsoftware.core
{
	internal interface ipz82bu
	{
		void a5(byte[] param1, int param2, int param3);
	}
}
