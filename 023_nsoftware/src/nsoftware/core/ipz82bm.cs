/*
 * Declares an internal interface with a single void method taking an int.
 */
using System.Net.Sockets;
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82bm
	{
		void a(int param1);
	}
}
