/*
 * Runs a hop-by-hop route trace to a host. H sends one 21-byte probe per hop, tagged with the hop
 * index and a 24-bit trace id, then waits until that hop's hopStates slot leaves 0 or its timeout
 * passes. A takes received messages, matches them back to a hop by that tag, and records the
 * address, round-trip time and state on the hop's sko entry. When name resolution is on, w starts
 * an asynchronous DNS lookup per answered hop and OnResolved fills in the host name.
 * finishedCount, shared under the aff lock, lets H wait for those lookups before clearing the
 * tracing flag; results go out through the owner's FireHop, FireHopResolved and FireError.
 */
using ipw240x;
using System;
using System.Windows.Forms;

namespace ipw240x
{
    internal sealed class skV : skh
    {
        private int maxHops = 64;
        private int currentHop = 0;
        private int hopTimeout = 10;
        /// <summary>
        /// Multiplier that turns hopTimeout into tick units: 1000 by default, or 1 once
        /// HopTimeoutInMilliseconds is set true. With hopTimeout 10 the per-hop limit is 10000.
        /// </summary>
        private int timeoutScale = 1000;
        private int traceId = 0;
        /// <summary>
        /// Per-hop state, indexed by zero-based hop: 0 waiting, 1 echo reply, 2 unreachable, 3
        /// another error reply, 4 timed out. A and H write it, and the 256 slots cover the loop's
        /// limit of 255 hops.
        /// </summary>
        private int[] hopStates = new int[256];
        private bool resolveNames = false;
        private System.AsyncCallback resolveCallback = null;
        private System.IAsyncResult[] resolveResults = new System.IAsyncResult[256];
        /// <summary>
        /// Counts hops needing no more work. H counts timed-out, unanswered and address-less hops,
        /// and OnResolved counts each finished lookup; H's final wait compares this count with
        /// currentHop.
        /// </summary>
        private int finishedCount = 0;
        private d hopInfo = new d();
        private bool tracing = false;
        private sMP owner = null;

        /// <summary>
        /// The owner is kept only when the component is an sMP, so the event methods fire nothing
        /// otherwise. The DNS callback is created once and reused for every lookup.
        /// </summary>
        internal skV(object component, object parent) : base(null, parent)
        {
            if (component is sMP) {
                owner = (sMP)component;
            }
            resolveCallback = new System.AsyncCallback(OnResolved);

            Ys();
        }

        /// <summary>
        /// Restores every trace field to its default after base.Ys, so a reset object starts like a
        /// new one. O(true) is applied only when the OS major version is above 5.
        /// </summary>
        public override void Ys()
        {
            base.Ys();

            // Properties
            maxHops = 64;
            currentHop = 0;
            hopTimeout = 10;
            timeoutScale = 1000;
            traceId = 0;
            this.hopStates = new int[256];
            resolveNames = false;
            finishedCount = 0;
            hopInfo = new d();
            tracing = false;

            // Other
            bW(60);
            H(true);
            if (System.Environment.OSVersion.Version.Major > 5)
            {
                O(true);
            }
        }

        /// <summary>
        /// Prefers sMM.T() when NN.N() holds and the value is positive, and falls back to
        /// Environment.TickCount if T throws or returns 0 or less.
        /// </summary>
        private long GetTicks()
        {
            if (NN.N())
            {
                try
                {
                    long ticks = sMM.T();
                    if (ticks > 0) return ticks;
                }
                catch (Exception) { }
            }
            return System.Environment.TickCount;
        }
        protected internal override string bk(saF setting)
        {
            // Handles only HopTimeoutInMilliseconds and passes every other setting to the base.
            // When setting.m() holds, it returns "True" or "False" from the bool concatenation.
            // Otherwise j() chooses a scale of 1 or 1000 and the method returns an empty string.
            if (setting.w("HopTimeoutInMilliseconds"))
            {
                if (setting.m())
                {
                    return (1 == this.timeoutScale) + "";
                }
                this.timeoutScale = (setting.j() ? 1 : 1000);
            }
            else
            {
                return base.bk(setting);
            }
            return "";
        }

        // CONTROL
        private void ResetHops()
        {
            currentHop = 0;
            // resolveResults is not cleared here; H nulls each slot as its loop reaches that hop.
            for (int i = 0; i < 256; i++)
            {
                this.hopStates[i] = 0;
            }
            hopInfo.Clear();
        }

        //PROPERTIES
        public d S()
        {
            return hopInfo;
        }

        public int a()
        {
            return maxHops;
        }
        internal void L(int value)
        {
            // A negative value is stored as 0, which H's loop treats as the 255-hop limit.
            maxHops = ((value < 0) ? 0 : value);
        }
        internal int u()
        {
            return hopTimeout;
        }
        internal void x(int value)
        {
            hopTimeout = value;
        }

        private void SetTracing(bool value)
        {
            // Calls to only when the flag actually changes, so repeated calls with the same value
            // are no-ops.
            if (tracing == value)
                return;
            tracing = value;
            to(value);
        }
        private bool IsTracing()
        {
            return tracing;
        }
        /// <summary>
        /// True while no trace is running.
        /// </summary>
        public bool q()
        {
            return !tracing;
        }

        protected override int iA()
        {
            // Time left before afj + y()*V is reached, capped at the per-hop limit; with
            // hopTimeout 10 and scale 1000, a value of 25000 becomes 10000. A result of 0 or less
            // falls back to the base value.
            int remaining = (int)(afj + (double)((Ny)this).y() * V - ipw240x.x.n());
            remaining = Math.Min(remaining, this.u() * this.timeoutScale);
            if (remaining > 0)
            {
                return remaining;
            }
            return base.iA();
        }

        protected override bool YY()
        {
            return false;
        }

        public override void tk(string host)
        {
            // An empty or null host only calls to(false). Otherwise a running trace makes this
            // throw 17312, so a host cannot be changed mid-trace.
            if (host == null || host.Length == 0)
            {
                to(false);
            }
            else
            {
                if (this.IsTracing())
                    throw new sMu(17312, "Busy performing current action.");
                base.tk(host);
            }
        }
        internal bool y()
        {
            return resolveNames;
        }
        internal void u(bool value)
        {
            this.resolveNames = value;
        }

        internal void H(string host)
        {
            // tk must run before SetTracing(true), because tk throws 17312 once tracing is set.
            tk(host);
            Cl();
            SetTracing(true);
            ResetHops();
            base.YQ(host);
            // Passes 128 to base.x when ato is set or the resolved address is IPv6, and 8 (the
            // echo type noted in A) otherwise.
            if (ato || aug != null && aug.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                base.x(128);
            }
            else
            {
                base.x(1 << 3);
            }
            I(0);

            // Probe layout: byte 0 is the hop index, bytes 1–3 hold the low 24 bits of traceId in
            // little-endian order, bytes 4–19 are 42, and byte 20 stays 0. A reads back the same
            // positions.
            traceId = (int)(GetTicks() & 0xFFFFFF);
            byte[] packet = new byte[21];
            packet[1] = (byte)traceId;
            packet[2] = (byte)(traceId >> 8);
            packet[3] = (byte)(traceId >> 16);
            for (int i = 4; i < 20; i++)
            {
                packet[i] = (byte)42;
            }
            sko hop;
            #region Send Packets
            try
            {
                finishedCount = 0;
                hop = null;
                // The loop stops at min(maxHops, 255) hops, or at 255 when maxHops is 0, and also
                // as soon as YC() turns false.
                for (currentHop = 0; currentHop < ((maxHops != 0) ? Math.Min(maxHops, 255) : 255) && YC() ; currentHop++)
                {
                    hop = new sko();
                    hopInfo.j(hop);
                    this.resolveResults[currentHop] = null;
                    packet[0] = (byte)currentHop;
                    tF(currentHop + 1);
                    hop.f = GetTicks();
                    bool flag;
                    do
                    {
                        flag = true;
                        try
                        {
                            B(packet, 0, packet.Length);
                        }
                        catch (sMu ex)
                        {
                            // Error 135 runs CF() and resends the probe. Error 201 runs CF() and
                            // then waits for this hop without resending. Any other code ends the
                            // trace by rethrowing.
                            if (ex.O() != 135 && ex.O() != 201)
                            {
                                throw ex;
                            }
                            lock (aff)
                            {
                                CF();
                            }
                            if (ex.O() == 201)
                            {
                                break;
                            }
                            flag = false;
                        }
                    } while (!flag);
                    lock (aff)
                    {
                        while (this.hopStates[currentHop] == 0 && YC())
                        {
                            // Example: a send at tick 5000 with a 10000 limit is marked timed out
                            // (state 4) with an empty address once ticks pass 15000.
                            if ((long)GetTicks() > hop.f + (long)(hopTimeout * timeoutScale))
                            {
                                hop.m("");
                                this.hopStates[currentHop] = 4;
                                break;
                            }
                            CF();
                        }
                        string message = "Hop " + currentHop;
                        // A timed-out hop gets time -1 and raises error 17302, and an unreachable
                        // hop raises 17303. States 1 and 3 raise nothing.
                        if (this.hopStates[currentHop] == 4)
                        {
                            hop.S(-1);
                            message += " timed out.";
                            hop.g(17302);
                            hop.r(message);
                            Q(17302, message);
                            finishedCount++;
                        }
                        else if (this.hopStates[currentHop] == 2)
                        {
                            message += " destination unreachable.";
                            hop.g(17303);
                            hop.r(message);
                            Q(17303, message);
                        }
                        else if (this.hopStates[currentHop] == 0)
                        {
                            finishedCount++;
                        }
                        // A hop left without an address starts no lookup, so it is counted here too.
                        if (this.hopStates[currentHop] != 4 && this.hopStates[currentHop] != 0 && hop.c().Length == 0)
                        {
                            finishedCount++;
                        }
                        // Reports the hop and, if enabled, starts its lookup, even for timed-out
                        // or unreachable hops.
                        w(currentHop, hop.c(), hop.N());
                    }
                }
            }
            #endregion
            finally
            {
                try
                {
                    if (resolveNames)
                    {
                        lock (aff)
                        {
                            // With resolution on, waits until every iterated hop is counted in
                            // finishedCount, or tracing stops. The inner finally clears tracing
                            // even if this wait throws.
                            while (finishedCount < currentHop && IsTracing())
                            {
                                CF();
                            }
                        }
                    }
                }
                finally
                {
                    SetTracing(false);
                }
            }
        }
        internal void w(int hopIndex, string address, int time)
        {
            // Starts at most one lookup per hop and passes the hop index as async state. The hop
            // is reported with its 1-based number whether or not a lookup starts.
            if (resolveNames && address.Length > 0 && this.resolveResults[hopIndex] == null)
            {
                this.resolveResults[hopIndex] = System.Net.Dns.BeginResolve(address, resolveCallback, hopIndex);
            }
            j(hopIndex + 1, address, time);
        }

        private void OnResolved(System.IAsyncResult result)
        {
            int hopIndex = (int)result.AsyncState;
            // A result that is no longer the stored one for its hop is not applied, but it is
            // still counted below. A failed lookup stores the exception text as the name.
            if (this.resolveResults[hopIndex] == result)
            {
                sko hop = (sko)hopInfo.D(hopIndex);
                try
                {
                    System.Net.IPHostEntry entry = System.Net.Dns.EndResolve(result);
                    hop.w(entry.HostName);
                }
                catch (Exception ex)
                {
                    hop.w("Address could not be resolved. " + ex.Message);
                }
                q(hopIndex + 1, 0, hop.P());
            }
            lock (aff)
            {
                // Incremented under aff for every callback, so H's final wait can finish.
                finishedCount++;
                sad.B(aff);
            }
        }

        //OVERRIDDEN
        public override void A(int type, int code, byte[] data, bool flag, string address, long time)
        {
            long now = GetTicks();
            int hopIndex = 0;
            int id = 0;
            // Types 0 and 129 are matched by the id in bytes 1–3 and the hop in byte 0. Types 1, 3
            // and 11 are matched by the echoed probe inside the message. Type 8 is only accepted
            // when iE() or iJ() holds, and any other type is ignored.
            switch (type)
            {
                case 8: // Echo
                    if (!iE() && !iJ())
                    {
                        return;
                    }
                    break;
                case 0: // Echo reply
                case 129:// Echo reply
                    if (!iE() && !iJ())
                    {
                        if (data.Length < 4)
                        {
                            return;
                        }
                        id = (data[1] | (data[2] << 8) | (data[3] << 16));
                        if (id != traceId)
                        {
                            return;
                        }
                    }
                    if (data.Length < 1)
                    {
                        return;
                    }
                    hopIndex = data[0];
                    // Replies naming a hop past the one being sent are dropped.
                    if (hopIndex > currentHop)
                    {
                        return;
                    }
                    this.hopStates[hopIndex] = 1;
                    break;
                case 1:
                case 3:
                case 11:
                    if (!iE() && !iJ())
                    {
                        // The echoed id starts at offset 29, or 49 when ato is set, with the hop
                        // index in the byte before it. Messages too short to hold the three id
                        // bytes are dropped.
                        var nOffset = 29;
                        if (ato)
                            nOffset += 20;
                        if (data.Length < nOffset + 3)
                        {
                            return;
                        }
                        id = (data[nOffset] | (data[nOffset + 1] << 8) + (data[nOffset + 2] << 16));
                        if (id != traceId)
                        {
                            return;
                        }
                        hopIndex = data[nOffset - 1];
                        if (hopIndex > currentHop)
                        {
                            return;
                        }
                    }
                    else
                    {
                        hopIndex = currentHop;
                    }
                    // With ato, type 1 means unreachable; otherwise type 3 does. The remaining
                    // types become state 3.
                    if (ato)
                    {
                        this.hopStates[hopIndex] = ((type == 1) ? 2 : 3);
                    }
                    else
                    {
                        this.hopStates[hopIndex] = ((type == 3) ? 2 : 3);
                    }
                    break;
                default:
                    return;
            }
            sko hop = (sko)hopInfo.D(hopIndex);
            // Masking to 32 bits handles TickCount wraparound. A send at int.MaxValue-5 and a
            // reply at int.MinValue+4 give a diff of 10.
            var diff = (int)((now - hop.f) & 0xFFFFFFFFL);
            if (time > 0 && (iE() || iJ()))
                diff = (int)time;
            // A reply at or past the per-hop limit marks the hop timed out instead of recording
            // its address and time.
            if (diff < (hopTimeout * this.timeoutScale))
            {
                hop.m(address);
                hop.S(diff);
            }
            else
            {
                this.hopStates[hopIndex] = 4;
            }
            if (this.hopStates[hopIndex] == 1)
            {
                to(false);
            }
            sad.B(aff);
        }

        //EVENTS
        public override void Q(int code, string description)
        {
            if (owner != null)
            {
                owner.FireError(code, description);
            }
        }
        public void j(int hopNumber, string address, int time)
        {
            // Hop events fire only when an owner exists and NN's v is null.
            if (owner != null && ((NN)this).v == null)
            {
                owner.FireHop(hopNumber, address, time);
            }
        }
        public void q(int hopNumber, int status, string hostName)
        {
            if (owner != null && ((NN)this).v == null)
            {
                owner.FireHopResolved(hopNumber, status, hostName);
            }
        }
    }
}
