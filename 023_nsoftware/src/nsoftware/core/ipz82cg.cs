/*
 * Declares fifteen void methods, mostly overloads of a, and many of their signatures match methods
 * of ipz82a0 and ipz82ax, such as a(byte[], String, long, int) against ipz82a0.ar. Because the
 * overloads differ only by parameter types, a new one must not repeat an existing parameter list.
 */
using System;
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82cg
	{
		void a(byte[] param1, String param2, long param3, int param4);
		void a(String[] param1, bool[] param2);
		void a(int param1, bool[] param2);
		void a(int param1);
		void a(int param1, String param2);
		void a(byte[] param1);
		void a(String param1);
		void a(String param1, String param2, String param3, bool param4);
		void b(String param1);
		void a(String param1, String[] param2);
		void c(String param1);
		void d(String param1);
		void e(String param1);
		void b(String param1, String param2, String param3, bool param4);
		void a(String param1, String param2);
	}
}
