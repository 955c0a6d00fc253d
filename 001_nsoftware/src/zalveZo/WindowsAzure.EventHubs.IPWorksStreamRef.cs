/*
 * Offers the Cht-backed writer as a Chg without deriving from COS. Callers get the same forwarding
 * members as Chp, plus calls that reach inner.K, inner.a, inner.V and inner.M. The constructor
 * picks the adapter: a COp goes through Chh with its named marks, and a COS goes through ChO with
 * no options.
 */
using System;
using System.Threading.Tasks;
using nsoftware.IPWorks;

namespace zalveZo
{
    internal sealed class Chl : Chg
    {
        private Cht inner;

        /// <summary>
        /// Passes the whole array of ChY items to inner in one call, where Ux takes a single item.
        /// </summary>
        public void s(ChY[] items)
        {
            inner.K(items);
        }

        public void Ud(bool enabled)
        {
            inner.J(enabled);
        }

        public void UP(long position)
        {
            inner.Q(position);
        }

        public void Uh(int size)
        {
            inner.n(size);
        }

        public void UU(bool enabled)
        {
            inner.e().UC(enabled);
        }

        /// <summary>
        /// The COp source is wrapped in Chh, so Cht reaches it through the mark and close logic of
        /// Chh.
        /// </summary>
        public Chl(COp source, CtA context, string name)
        {
            inner = new Cht(new Chh(source), context, name);
        }

        /// <summary>
        /// Passes null options to ChO, whereas Chp forwards the caller's options.
        /// </summary>
        public Chl(COS source, CtA context, string name)
        {
            inner = new Cht(new ChO(source, null), context, name);
        }

        public void Ux(ChY item)
        {
            inner.F(item);
        }

        public async Task UL(ChY item)
        {
            await inner.l(item);
        }

        public async Task X()
        {
            await inner.a();
        }

        public void tU()
        {
            inner.T();
        }

        public async Task tx()
        {
            await inner.Q();
        }

        public void r(byte[] buffer, int offset, int count)
        {
            inner.Sz(buffer, offset, count);
        }

        public async Task qm(byte[] buffer, int offset, int count)
        {
            await inner.qE(buffer, offset, count);
        }

        /// <summary>
        /// Keeps only the low byte, so 300 is written as the single byte 44.
        /// </summary>
        public void St(int value)
        {
            byte[] single = new byte[1] { (byte)value };
            r(single, 0, 1);
        }

        public void tL()
        {
            inner.tk();
        }

        public async Task th()
        {
            await inner.tS();
        }

        /// <summary>
        /// Passes the result of inner.tq() to COd.u instead of forwarding a call, the same as
        /// Chp.St().
        /// </summary>
        public void St()
        {
            COd.u(inner.tq());
        }

        public void UN(string text)
        {
            inner.X(text);
        }

        public void J()
        {
            inner.V();
        }

        public async Task K()
        {
            await inner.M();
        }
    }
}
