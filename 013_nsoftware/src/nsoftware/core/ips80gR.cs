/*
 * Sets a, b and c to 0, 1 and 2 once, before ips80gr is first used.
 */
using System.Security.Permissions;

namespace nsoftware.core
{
	internal class ips80gr : ips80gn
	{
		static ips80gr()
		{
			a = 0;
			b = 1;
			c = 2;
		}
	}
}
