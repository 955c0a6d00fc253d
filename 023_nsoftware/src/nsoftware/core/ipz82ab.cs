/*
 * Declares an internal interface of eleven void methods, one taking an ipz82ea and one taking a
 * byte array with two ints.
 */
using System;
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82ab
	{
		void bw(int param1);
		void bu(bool param1);
		void by(ipz82ea param1);
		void bz();
		void bx(bool param1);
		void b5(byte[] param1, int param2, int param3);
		void b0(int param1);
		void b1();
		void b2();
		void b3(String param1);
		void bv(long param1);
	}
}
