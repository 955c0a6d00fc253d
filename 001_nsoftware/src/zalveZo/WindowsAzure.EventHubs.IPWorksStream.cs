/*
 * Wraps sources so a shared Cht writer can use them. Chh wraps a COp and passes writes, sizing and
 * end-of-output calls to it. It also keeps named marks holding values of source.D(), which UG
 * hands back to source.M, and tY returns to the value saved by the last UG. Chp is a COS that
 * builds a Cht over a ChO around another COS and passes most of its calls to that Cht.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.IPWorks;

namespace zalveZo
{
    internal sealed class Chh : Chm
    {
        /// <summary>
        /// Wrapped COp, set once in the constructor. Nearly every member of this class except the
        /// empty ones and tA works through it.
        /// </summary>
        private COp source;

        /// <summary>
        /// Only sets the flag that tC reads; nothing else happens until tC runs.
        /// </summary>
        public void UC(bool value)
        {
            closeWhenDone = value;
        }

        private bool closeWhenDone = false;
        /// <summary>
        /// Holds the value of source.D() taken at the start of each UG call, even a call that finds
        /// no mark, so tY goes back to where UG was called from.
        /// </summary>
        internal long savedPosition = 0L;
        /// <summary>
        /// markNames and markPositions are parallel lists kept in step by UA: entry i of each
        /// belongs to the same mark, and repeated names are allowed.
        /// </summary>
        internal Cpm markNames = new Cpm();
        internal Cpm markPositions = new Cpm();

        public Chh(COp stream)
        {
            source = stream;
        }

        public void qI(byte[] buffer, int offset, int count)
        {
            source.H(buffer, offset, count);
        }

        public async Task qk(byte[] buffer, int offset, int count)
        {
            await source.R(buffer, offset, count);
        }

        public void UY(int size)
        {
            source.n(size);
        }

        public void tN()
        {
        }

        public async Task tP()
        {
        }

        /// <summary>
        /// The finally block runs source.c whenever closeWhenDone is set, even if source.J throws.
        /// </summary>
        public void tC()
        {
            try
            {
                source.J(source.D());
            }
            finally
            {
                if (closeWhenDone)
                    source.c();
            }
        }

        public void UA(string name)
        {
            markNames.Add(name);
            markPositions.Add(source.D());
        }

        /// <summary>
        /// Scans from the newest mark backwards. With marks named A recorded at 10 and then 40, it
        /// passes 40 to source.M and returns true. An unknown name returns false without calling
        /// source.M, but savedPosition is still overwritten.
        /// </summary>
        public bool UG(string name)
        {
            savedPosition = source.D();

            for (int i = markNames.Count - 1; i >= 0; i--)
            {
                if (((string)markNames[i]).Equals(name))
                {
                    source.M((long)markPositions.X(i));
                    return true;
                }
            }

            return false;
        }

        public void w()
        {
            source.J(source.D());
        }

        public void tY()
        {
            source.M(savedPosition);
        }

        public bool tA()
        {
            return false;
        }
    }

    /// <summary>
    /// A COS whose overrides send writes to inner, so it can stand wherever a COS is expected.
    /// </summary>
    internal sealed class Chp : COS, Chg
    {
        protected internal Cht inner;

        public Chp()
        {
        }

        public void UP(long position)
        {
            inner.Q(position);
        }

        /// <summary>
        /// Layers the given COS under a ChO that carries options, then under a Cht that carries
        /// context and name. All later calls go through that Cht.
        /// </summary>
        public Chp(COS source, CtA context, string name, Ctu options)
        {
            inner = new Cht(new ChO(source, options), context, name);
        }

        public void Ud(bool enabled)
        {
            inner.J(enabled);
        }

        public void Uh(int size)
        {
            inner.n(size);
        }

        public void UU(bool enabled)
        {
            inner.e().UC(enabled);
        }

        public void Ux(ChY item)
        {
            inner.F(item);
        }

        public async Task UL(ChY item)
        {
            await inner.l(item);
        }

        public void tU()
        {
            inner.T();
        }

        public async Task tx()
        {
            await inner.Q();
        }

        public override void r(byte[] buffer, int offset, int count)
        {
            inner.Sz(buffer, offset, count);
        }

        public override async Task C(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            await inner.qE(buffer, offset, count);
        }

        /// <summary>
        /// Only the low byte of value is kept: 0x1FF becomes the single byte 0xFF passed to r.
        /// </summary>
        public override void St(int value)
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
        /// Unlike the other members, this passes the result of inner.tq() to COd.u instead of
        /// awaiting it or forwarding a call.
        /// </summary>
        public override void St()
        {
            COd.u(inner.tq());
        }

        public void UN(string text)
        {
            inner.X(text);
        }
    }
}
