/*
 * Wraps the connection object j so that callers can connect, disconnect, send and pump events, and
 * forwards callbacks from the base class to the exd handler whenever one is set. Connecting runs
 * in a fixed order: Lx, then the base connected flag is set, then j is prepared and configured,
 * and finally Bp is called on j.J(). Any failure during connecting clears the connected flag and
 * rethrows. Byte, slice and text sends all end in the same Ck call on j.J().
 */
using System;
using System.Threading.Tasks;

namespace ipw240P
{
    internal sealed class xM : xd, xV
    {

        /// <summary>
        /// The connected flag is raised before j is configured, and disconnecting calls BE on j.J()
        /// before the flag is cleared.
        /// </summary>
        public async Task g(bool connect)
        {
            if (connect)
            {
                try
                {
                    await Lx();
                    await BaseSetConnected(true);
                    j.b();
                    g(j, LD(), Li());
                    await j.J().Bp();
                }
                catch (Exception exc)
                {
                    await BaseSetConnected(false);
                    throw exc;
                }
            }
            else
            {
                await j.J().BE();
                await BaseSetConnected(false);
            }
        }

        public override bool jI()
        {
            return j.m();
        }

        public override async Task jv(bool value)
        {
            await j.m(value);
        }

        public override async Task jW(byte[] data)
        {
            await j.J().Ck(data);
        }

        public override async Task C(byte[] buffer, int offset, int count)
        {
            // dxa.s takes the offset and count range of buffer, which is then sent just like a
            // whole array in jW.
            await j.J().Ck(dxa.s(buffer, offset, count));
        }

        public override async Task jS(string text)
        {
            // The text is converted by dxa.sg together with H() before the shared send.
            await j.J().Ck(dxa.sg(text, H()));
        }

        public async Task A()
        {
            await g(true);
        }

        public async Task g()
        {
            await g(false);
        }

        public override async Task jf()
        {
            await jv(true);
        }

        public override async Task ja()
        {
            await jv(false);
        }

        /// <summary>
        /// A dxQ from either base event processing or MI fires an error with code 0, disconnects,
        /// and is then rethrown wrapped in a new dxQ.
        /// </summary>
        internal override async Task jr(int timeout)
        {
            try
            {
                await BaseDoEvents(timeout);
                await j.J().MI();
            }
            catch (dxQ exc)
            {
                FireError(0, "DoEvents error: " + exc.J());
                await g();
                throw new dxQ((Exception)exc);
            }
        }

        protected internal override void H(string source, string context, int code, int errorCode, string description)
        {
            if (exd != null)
            {
                exd.t(LU(), Li(), errorCode, description);
            }
        }

        protected internal override async Task Z(string source, int code, string description)
        {
            try
            {
                // Exceptions from the disconnect are swallowed, so exd still gets the notice even
                // when the disconnect fails.
                await g(false);
            }
            catch (Exception)
            {
            }
            if (exd != null)
            {
                // The disconnect notice passes on the code and description this method received.
                exd.n(LU(), Li(), code, description);
            }
        }

        protected internal override async Task r(string source, string text, int type, byte[] data)
        {
            if (exd != null)
            {
                exd.V(data, text, type);
            }
        }

        protected internal override void G(string source, int level, string message, string logType)
        {
            if (exd != null)
            {
                exd.S(level, message, logType);
            }
        }

        protected internal override void jU(string source, int code, string message)
        {
            if (exd != null)
            {
                exd.O(code, message);
            }
        }

        protected internal override void jy(string source, string message)
        {
            if (exd != null)
            {
                exd.O(message);
            }
        }

        protected internal override void p(string source, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            if (exd != null)
            {
                // The accept array is passed by reference, so changes the handler makes to it are
                // visible to the caller.
                exd.f(LU(), Li(), certEncoded, certSubject, certIssuer, status, accept);
            }
        }

        private Task BaseSetConnected(bool connected) => base.f(connected);

        private Task BaseDoEvents(int timeout) => base.jr(timeout);
    }
}
