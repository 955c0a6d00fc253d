/*
 * Declares an internal interface of nine members, two returning bool and the rest void.
 */
using System;
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82aa
	{
		void bj(bool param1);
		void bk(byte[] param1, int param2, int param3);
		void bl(int param1);
		void bm();
		void bn();
		void bo(String param1);
		bool bp(String param1);
		void bq();
		bool br();
	}
}
