/*
 * Declares a sealed XUZ subtype whose only constructor passes a code and message unchanged to XUZ.
 */
using System;

namespace ipw240T
{
	internal sealed class Xav : XUZ
	{
		public Xav(int code, String msg) : base(code, msg) {}
	}
}
