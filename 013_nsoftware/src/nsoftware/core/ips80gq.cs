/*
 * Sets the static members a, b and c to 0, 1 and 2 before the class is first used.
 */
namespace nsoftware.core
{
	internal class ips80gq : ips80gm
	{
		static ips80gq()
		{
			a = 0;
			b = 1;
			c = 2;
		}
	}
}
