/*
 * Static integers inherited by subclasses; y and X are 1, and M and L are 2.
 */
using braranex;

namespace braranex
{
	internal class OdL
	{
		public OdL()
		{
		}

		public static int y = 1;

		public static int M = 2;

		public static int S = 3;

		public static int X = 1;

		public static int L = 2;
	}
}
