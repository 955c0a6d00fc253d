/*
 * Declares one void method taking a long and an int, the same shape as ipz82bc.
 */
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82cd
	{
		void ba(long param1, int param2);
	}
}
