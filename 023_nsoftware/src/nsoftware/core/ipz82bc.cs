/*
 * Declares an internal interface with one void method taking a long and an int.
 */
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82bc
	{
		void a9(long param1, int param2);
	}
}
