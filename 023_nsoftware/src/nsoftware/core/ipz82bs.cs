/*
 * Extends ipz82a0 with one extra void method taking an int and a string array.
 */
using System;
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82bs : ipz82a0
	{
		void b(int param1, String[] param2);
	}
}
