/*
 * Declares an internal interface of five void methods whose parameters are byte buffers, strings,
 * numbers and bool arrays.
 */
using System;
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82a0
	{
		void ar(byte[] param1, String param2, long param3, int param4);
		void @as(String[] param1, bool[] param2);
		void at(String param1, int param2, int param3, String param4, bool[] param5);
		void au(int param1, bool[] param2);
		void av(int param1);
	}
}
