/*
 * Two dJT subclasses pass event callbacks on to another object. ddV forwards each callback to the
 * object held in O and does nothing while O is null. ddu has no such check. It tags each callback
 * with the id string it was given at construction and hands it to a dMy host, so one host can tell
 * which instance raised it. Device notifications through jD are dropped by ddu.
 */
using System;
using System.Threading.Tasks;

namespace ipw240P
{
#pragma warning disable CS8618

    internal sealed class ddV : dJT, dHQ
    {
        public async Task i(long position, byte[] buffer, int offset, int count)
        {
            await n(position, buffer, offset, count);
        }

        public override async Task jH(int direction, string address)
        {
            // Nothing is queued here, so every event raised before O is set is silently discarded.
            if (this.O != null)
                await this.O.jH(direction, address);
        }

        public override void jD(string device, int direction, string address)
        {
            if (this.O != null)
                this.O.jD(device, direction, address);
        }

        public override async Task jG(int direction, string address)
        {
            if (this.O != null)
                await this.O.jG(direction, address);
        }

        public override void FireError(int errorCode, string description)
        {
            if (this.O != null)
                this.O.FireError(errorCode, description);
        }

        public override void jC(int direction, string address, string text)
        {
            if (this.O != null)
                this.O.jC(direction, address, text);
        }

        public override void BZ(long value)
        {
            if (this.O != null)
                this.O.BZ(value);
        }

        public override void BI(long value)
        {
            if (this.O != null)
                this.O.BI(value);
        }

        public async Task K(long position, byte[] buffer, int offset, int count)
        {
            await I(position, buffer, offset, count);
        }

        public override async Task I(long position, byte[] buffer, int offset, int count)
        {
            if (this.O != null)
                await this.O.K(position, buffer, offset, count);
        }

        public override void BK(long value)
        {
            if (this.O != null)
                this.O.BK(value);
        }

        public override void BL(string text)
        {
            if (this.O != null)
                this.O.BL(text);
        }

        public override void r(byte[] data, string first, string second, string third, bool[] flags)
        {
            if (this.O != null)
                this.O.r(data, first, second, third, flags);
        }
    }

    internal sealed class ddu : dJT
    {
        /// <summary>
        /// Passed as the first argument of every host call, so the host can tell instances apart.
        /// </summary>
        private string m_iid;
        private dMy m_host;

        public ddu(object x, object a, dMy host, string iid) : base(x, a)
        {
            // Defaults are set before b(false) runs, so during that call m_host is still null and
            // m_iid is empty. The real values are assigned only afterwards.
            m_iid = "";
            m_host = null;
            b(false);
            m_host = host;
            m_iid = iid;
        }

        protected internal override async Task jW(byte[] buffer, int offset, int count)
        {
            // Only the buffer argument is used. The host receives Ls() and Li() in place of offset
            // and count.
            await m_host.F(buffer, Ls(), Li());
        }

        public override async Task jH(int direction, string address)
        {
            // The method has no await, so the host call runs before the returned task reaches the
            // caller.
            m_host.jS(m_iid, direction, address);
        }

        public override void jD(string device, int direction, string address)
        {
        }

        public override async Task jG(int direction, string address)
        {
            m_host.jO(m_iid, direction, address);
        }

        public override void FireError(int errorCode, string description)
        {
            m_host.jx(m_iid, errorCode, description);
        }

        public override void jC(int direction, string address, string text)
        {
            m_host.Z(m_iid, direction, address, text);
        }

        public override void BZ(long value)
        {
            m_host.jL(m_iid, value);
        }

        public override void BI(long value)
        {
            m_host.jZ(m_iid, value);
        }

        public override async Task I(long position, byte[] buffer, int offset, int count)
        {
            // All four values pass unchanged, prefixed by m_iid.
            m_host.a(m_iid, position, buffer, offset, count);
        }

        public override void BK(long value)
        {
            m_host.MU(m_iid, value);
        }

        public override void BL(string text)
        {
            m_host.Mj(m_iid, text);
        }

        /// <summary>
        /// The name argument is not passed to the host.
        /// </summary>
        public override void Q(string name, byte[] data, string first, string second, string third, bool[] flags)
        {
            m_host.D(m_iid, data, first, second, third, flags);
        }

        public object b() {
            // MemberwiseClone is shallow, so the copy shares m_host and the m_iid string with this
            // instance.
            return this.MemberwiseClone();
        }
    }
}
