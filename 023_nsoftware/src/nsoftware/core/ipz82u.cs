/*
 * ipz82a1 calls this interface's single method with the current file name, the bytes written and
 * the bytes remaining.
 */
using System;

namespace nsoftware.core
{
	internal interface ipz82u
	{
		void a(String param1, long param2, int param3);
	}
}
