/*
 * Adds a round count, 10 by default, and two 64-word key schedule arrays.
 */
namespace nsoftware.core
{
		internal class ipz71by : ipz71au
		{
			internal int rounds = 10;
			internal uint[] firstkeyschedule = new uint[64];
			internal uint[] lastkeyschedule = new uint[64];
		}
}
