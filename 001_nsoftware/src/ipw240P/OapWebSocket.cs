/*
 * Presents a wrapped hCV object as a Vf by sending f and i straight on to its c and k methods, and
 * T on to its own T.
 */
using System;
using System.Threading.Tasks;

namespace ipw240p
{
	internal sealed class OapWebSocket : Vf
	{
		private hCV wrapped = null;

		public OapWebSocket(hCV wrapped, object val) : base(null, val)
		{
			this.wrapped = wrapped;
			this.qV(false);
			this.iy(hZ.bme);

		}

		public override async Task f(byte[] opData, bool start)
        {
			await this.wrapped.c(opData, start);
        }
        public override async Task i(int id, string location)
        {
			await this.wrapped.k(id, location);
        }

		public override void T(int number, string val)
		{
			// The number is folded into the text, so T(5, "x") sends "5: x" under the fixed code.
			this.wrapped.T(4204, number.ToString() + ": " + val);
		}
	}
}
