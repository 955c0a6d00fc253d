/*
 * Extends ipz82bu with a method that accepts another ipz82bu instance.
 */
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82by : ipz82bu
	{
		void an(ipz82bu param1);
	}
}
