/*
 * Wraps UvN to write and read byte arrays prefixed by one length byte: Yu writes the low 8 bits of
 * the length before the data, and DG reads that many bytes back.
 */
using System.Net.Sockets;

namespace ipw240T
{
	sealed class UKH : UvN
	{
		public UKH()
		{
			km(0x00);km(0x00);km(0x00);km(0x00);
		}

		public UKH(byte[] data) : base(data)
		{
			z();z();z();z();
		}

		override public int DY() {
			return N-16;
		}

		public bool F() {
			return h < N;
		}

		override public void Yu(byte[] data) {
			z(data.Length&0xFF);
			V(data, 0, data.Length);
		}

		override public byte[] DG() {
			return kp((int)(this.q()&0xFF));
		}

		public void A(int r, byte[] msg) {
			kE(r);
			kE(msg.Length);
			V(msg, 0, msg.Length);
		}

		public void F(int i) {
			kw(i);
			h += i;
		}
	}
}
