/*
 * Declares an internal interface of twelve void methods taking strings, string arrays, a byte
 * array, an int and a bool; most signatures match overloads in ipz82cg.
 */
using System;
using System.Net.Sockets;
using nsoftware.async;

namespace nsoftware.core
{
	internal interface ipz82ax
	{
		void c(byte[] param1);
		void d(String param1);
		void e(String param1, String param2, String param3, bool param4);
		void f(String param1);
		void z(int param1, String param2);
		void g(String param1, String[] param2);
		void h(String param1);
		void i(String param1);
		void j(String param1);
		void k(String param1, String param2);
		void l(String param1, String param2, String param3, bool param4);
		void m(String param1, String param2);
	}
}
