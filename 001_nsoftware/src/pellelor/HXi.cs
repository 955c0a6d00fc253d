/*
 * Runs a hop-by-hop trace. G sends one small probe per hop index and waits under the lock on
 * ((HoX)this).J until the override d records a state for that hop or the hop timeout passes. It
 * then reports the hop and, when resolveNames is set, starts a reverse DNS lookup. hopStates
 * passes results from d to the wait loop in G, and completedCount passes results from
 * OnHostResolved to G's final wait, so G returns only after every lookup it started has finished.
 * Each hop index has one HlZ entry in hops, and events go to the HXV owner when one was given.
 */
namespace pellelor {
    using System;
    using System.Net;
    using System.Net.Sockets;
    using nsoftware.Sys.Internal.Public;
    using static nsoftware.Sys.Internal.Public.SecurityBase;
    internal sealed class HXi : HlK {
        /// <summary>
        /// Upper bound on hops probed. G treats 0 as 255 and caps larger values at 255, so 64
        /// probes hop indexes 0 to 63 and 300 probes 0 to 254.
        /// </summary>
        private int maxHops = 64;
        private int currentHop = 0;
        /// <summary>
        /// Multiplied by timeoutScale before it is compared with GetTimestamp differences: 10 with
        /// the default scale of 1000 gives 10000.
        /// </summary>
        private int hopTimeout = 10;
        /// <summary>
        /// Stays 1000 unless the HopTimeoutInMilliseconds setting is turned on, which makes it 1 so
        /// hopTimeout is used directly.
        /// </summary>
        private int timeoutScale = 1000;
        /// <summary>
        /// Low 24 bits of a timestamp, written into probe bytes 1 to 3. d matches replies against
        /// it so messages not answering this run are dropped.
        /// </summary>
        private int probeId = 0;
        /// <summary>
        /// Per-hop outcome: 0 pending, 1 reply from the target, 2 unreachable, 3 other error reply,
        /// 4 timed out. The 256 slots let any hop byte read from a packet index the array.
        /// </summary>
        private int[] hopStates = new int[256];
        private bool resolveNames = false;
        private System.AsyncCallback resolveCallback = null;
        /// <summary>
        /// Lookup started for each hop. OnHostResolved compares its result against this slot, so
        /// only the stored lookup updates the entry.
        /// </summary>
        private IAsyncResult[] pendingResolves = new IAsyncResult[256];
        /// <summary>
        /// Counts hops whose reporting is finished, either because no lookup will start or because
        /// its callback ran.
        /// </summary>
        private int completedCount = 0;
        private Hct hops = new Hct();
        private bool busy = false;
        private HXV owner = null;
        /// <summary>
        /// The owner is kept only when the component is an HXV. The callback delegate is created
        /// once and reused by every lookup.
        /// </summary>
        internal HXi(object component, object state) : base(null, state) {
            if (component is HXV) {
                owner = (HXV)component;
            }
            resolveCallback = new System.AsyncCallback(OnHostResolved);
            gi();
        }
        /// <summary>
        /// Restores defaults for a new run. pendingResolves, owner and the callback are left
        /// unchanged.
        /// </summary>
        public override void gi() {
            base.gi();
            maxHops = 64;
            currentHop = 0;
            hopTimeout = 10;
            timeoutScale = 1000;
            probeId = 0;
            hopStates = new int[256];
            resolveNames = false;
            completedCount = 0;
            hops = new Hct();
            busy = false;
            gU(60);
            D(true);
            if (System.Environment.OSVersion.Version.Major > 5) {
                oV(true);
            }
        }

        /// <summary>
        /// Uses HXF.b when HoX.k holds and HXF.b returns a positive value. An exception or a
        /// non-positive result falls back to Environment.TickCount, in milliseconds.
        /// </summary>
        private long GetTimestamp() {
            if (HoX.k()) {
                try {
                    long ticks = HXF.b();
                    if (ticks > 0) return (long) (ticks);
                } catch (System.Exception) {}
            }
            return System.Environment.TickCount;
        }

        /// <summary>
        /// Handles only HopTimeoutInMilliseconds. When config.h holds it returns "True" if the
        /// scale is 1; otherwise it sets the scale from config.a. Every other name goes to the
        /// base.
        /// </summary>
        protected internal override string gj(Hoj config) {
            if (config.a("HopTimeoutInMilliseconds")) {
                if (config.h()) {
                    return (timeoutScale == 1).ToString() ?? "";
                } else {
                    timeoutScale = config.a() ? 1 : 1000;
                }
            }
            else return base.gj(config);
            return "";
        }

        /// <summary>
        /// All 256 slots are cleared because d may have written any slot from a packet byte, and a
        /// stale state would end a wait early.
        /// </summary>
        private void ResetHops() {
            currentHop = 0;
            for (int index = 0; index < 256; index++) {
                hopStates[index] = 0;
            }
            hops.Clear();
        }

        public Hct f() {
            return hops;
        }

        public int Y() {
            return maxHops;
        }

        /// <summary>
        /// Negative values are stored as 0, which G then runs as 255 hops.
        /// </summary>
        internal void J(int value) {
            maxHops = value < 0 ? 0 : value;
        }

        internal int k() {
            return hopTimeout;
        }

        internal void n(int value) {
            hopTimeout = value;
        }

        /// <summary>
        /// oB is called only when the value actually changes.
        /// </summary>
        private void SetBusy(bool value) {
            if (busy == value) return;
            busy = value;
            oB(value);
        }

        private bool IsBusy() {
            return busy;
        }

        public bool C() {
            return !busy;
        }

        protected override int Xr() {
            // Example: if base.i + Fi() * F - Hci.J() is 30000 and hopTimeout is 10 at scale 1000,
            // the result is 10000. A non-positive result falls back to the base.
            int timeout = (int)(base.i + Fi() * F - Hci.J());
            timeout = Math.Min(timeout, k() * timeoutScale);
            if (timeout > 0) {
                return timeout;
            } else {
                return base.Xr();
            }
        }

        protected override bool XV() {
            return false;
        }

        public override void cA(string host) {
            // A null or empty host only calls oB(false) and never reaches the base. A host given
            // while G is running throws 17312.
            if (host == null || host.Length == 0) { oB(false); return; }
            if (IsBusy()) {
                throw new Hoe((int)17312, "Busy performing current action.");
            }
            base.cA(host);
        }

        internal bool R() {
            return resolveNames;
        }

        internal void Y(bool value) {
            resolveNames = value;
        }
        
        /// <summary>
        /// Runs the whole trace synchronously. A second call while it is running throws from cA.
        /// </summary>
        internal void G(string host) {
            cA(host);
            mQ();
            SetBusy(true);
            ResetHops();
            wb(host);
            // The value passed matches the ICMPv6 echo request type (128) when xqp is set or xrg
            // is IPv6, and otherwise the ICMPv4 type (8).
            if (xqp || (xrg != null && xrg.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)) {
                og(128);
            } else {
                og(8);
            }
            oF(0);
            // Example: a timestamp of 0x12345678 gives 0x345678, stored as 0x78, 0x56, 0x34 in
            // bytes 1 to 3. Byte 0 carries the hop index and bytes 4 to 19 are filler.
            probeId = (int)(GetTimestamp() & 0x00ffffff);
            byte[] probe = new byte[21];
            probe[1] = ((byte)(probeId));
            probe[2] = ((byte)(probeId >> 8));
            probe[3] = ((byte)(probeId >> 16));
            for (int index = 4; index < 20; index++) {
                probe[index] = 0x2a; // * (42)
            }
            try {
                HlZ entry = null;
                completedCount = 0;
                // Stops early once lZ is false. On normal exit currentHop equals the number of
                // hops attempted, which the final wait compares with completedCount.
                for (currentHop = 0; currentHop < (maxHops != 0 ? Math.Min(maxHops, 255) : 255) && lZ(); currentHop++) {
                    entry = new HlZ();
                    hops.Nr(entry);
                    pendingResolves[currentHop] = null;
                    probe[0] = ((byte)currentHop);
                    op(currentHop + 1);
                    entry.xsj = GetTimestamp();
                    // Error 135 is retried after ml runs under the lock. Error 201 stops sending
                    // this probe but still waits for the hop. Any other error leaves through the
                    // finally block.
                    while (true) {
                        try {
                            J(probe, 0, probe.Length);
                            break;
                        }
                        catch (Hoe error) {
                            if (error.a() != 135 && error.a() != 201) {
                                throw error;
                            }
                            lock (((HoX)this).J) {
                                ml();
                            }
                            if (error.a() == 201) {
                                break;
                            }
                        }
                    }
                    lock (((HoX)this).J) {
                        // If nothing arrives before entry.xsj plus the scaled timeout, the hop
                        // becomes state 4 with an empty address.
                        while (hopStates[currentHop] == 0 && lZ()) {
                            if (GetTimestamp() > entry.xsj + hopTimeout * timeoutScale) {
                                entry.cS("");
                                hopStates[currentHop] = 4;
                                break;
                            }
                            ml();
                        }
                        string message = "Hop " + Convert.ToString(currentHop);
                        // Timed-out hops report time -1 and error 17302 and are counted here
                        // because no lookup will start for them. Unreachable hops report 17303.
                        if (hopStates[currentHop] == 4) {
                            entry.cU(-1);
                            message += " timed out.";
                            entry.cZ(17302);
                            entry.Ni(message);
                            pF(17302, message);
                            completedCount++;
                        } else if (hopStates[currentHop] == 2) {
                            message += " destination unreachable.";
                            entry.cZ(17303);
                            entry.Ni(message);
                            pF(17303, message);
                        } else if (hopStates[currentHop] == 0) {
                            completedCount++;
                        }
                        // A hop left without an address starts no lookup, so it is counted here too.
                        if (hopStates[currentHop] != 4 && hopStates[currentHop] != 0 && entry.J().Length == 0) {
                            completedCount++;
                        }
                        // Called for every attempted hop whatever its state, so each hop produces
                        // a hop report.
                        J(currentHop, entry.J(), entry.E());
                    }
                }
            }
            finally {
                try {
                    // Waits until every attempted hop is counted or busy is cleared. The inner
                    // finally clears busy even if this wait throws.
                    if (resolveNames) {
                        lock (((HoX)this).J) {
                            while (completedCount < currentHop && IsBusy()) {
                                ml();
                            }
                        }
                    }
                }
                finally {
                    SetBusy(false);
                }
            }
        }

        internal void J(int hop, string address, int time) {
            // Starts at most one lookup per hop, passing the hop index as the async state. The hop
            // is then reported with a 1-based number.
            if (resolveNames && address.Length > 0 && (pendingResolves[hop]) == null) {
                pendingResolves[hop] = Dns.BeginResolve(address, resolveCallback, (object)hop);
            }
            M(hop + 1, address, time);
        }

        private void OnHostResolved(System.IAsyncResult result) {
            // A result that does not match the stored one leaves the entry alone but still counts.
            // A failed lookup stores a message in place of the host name, and E still gets code 0.
            int hop = (int)(result.AsyncState);
            if (pendingResolves[hop] == result) {
                HlZ entry;
                entry = (HlZ)hops.NB(hop);
                try {
                    IPHostEntry hostEntry = Dns.EndResolve(result);
                    entry.cd(hostEntry.HostName);
                } catch (System.Exception error) {
                    entry.cd("Address could not be resolved. " + error.Message);
                }
                E(hop + 1, 0, entry.M());
            }
            lock (((HoX)this).J) {
                // The count changes under the lock that G's final wait holds.
                completedCount++;
                HoA.R(((HoX)this).J);
            }
        }

        /// <summary>
        /// With neither base.f nor base.q, replies are matched by probeId and the hop byte echoed
        /// from the probe. Otherwise the id check is skipped, error replies use currentHop, and a
        /// positive reportedTime replaces the measured time.
        /// </summary>
        public override void d(int type, int code, byte[] packet, bool flag, string address, long reportedTime) {
            long now = GetTimestamp();
            int hop = 0;
            int id = 0;
            switch (type) {
                // Type 8 is accepted only when base.f or base.q holds, and then uses hop 0.
                case 8:
                    if (!(base.f() || base.q())) {
                        return;
                    }
                    break;
                // Echo replies (ICMPv4 0, ICMPv6 129) carry the probe back, so byte 0 is the hop
                // and bytes 1 to 3 are the id.
                case 0:
                case 129:
                    if (!(base.f() || base.q())) {
                        if (packet.Length < 4) return;
                        id = ((int)packet[1]) | (((int)packet[2]) << 8) | (((int)packet[3]) << 16);
                        if (!(id == probeId)) return;
                    }
                    hop = packet[0];
                    hopStates[hop] = 1;
                    break;
                case 1:
                case 3:
                case 11:
                    if (!(base.f() || base.q())) {
                        // Error messages embed the original probe. The id sits at offset 29, or at
                        // 49 when xqp is set, with the hop byte just before it, so 32 or 52 bytes
                        // are needed.
                        if (packet.Length < (xqp ? 52 : 32)) {
                            return;
                        }
                        int offset = 29 + (xqp ? 20 : 0);
                        id = packet[offset] | (packet[offset + 1] << 8) + (packet[offset + 2] << 16);
                        if (id != probeId) {
                            return;
                        }
                        hop = packet[offset - 1];
                    } else {
                        hop = currentHop;
                    }
                    // Destination unreachable is type 1 in ICMPv6 and type 3 in ICMPv4; any other
                    // type here becomes state 3.
                    if (xqp) {
                        hopStates[hop] = (type == 1 ? 2 : 3);
                    } else {
                        hopStates[hop] = (type == 3 ? 2 : 3);
                    }
                    break;
                default:
                    return;
            }
            HlZ entry = (HlZ)hops.NB(hop);
            // For TickCount values, masking to 32 bits keeps the difference correct across
            // wraparound. A start of 3000 and now of 5000 give 2000.
            int elapsed = (int) ((now - entry.xsj) & 0xffffffff);
            if (reportedTime > 0L && (base.f() || base.q())) {
                elapsed = (int) reportedTime;
            }
            // A reply later than the hop timeout counts as a timeout, and no address or time is
            // recorded.
            if (elapsed < hopTimeout * timeoutScale) {
                entry.cS(address);
                entry.cU(elapsed);
            } else {
                hopStates[hop] = 4;
            }
            // Only a reply from the target, state 1, calls oB(false).
            if (hopStates[hop] == 1) {
                oB(false);
            }
            HoA.R(((HoX)this).J);
        }

        public override void pF(int code, string description) {
            // Without an HXV owner, errors are dropped.
            if (owner != null) {
                owner.FireError(code, description);
            }
        }

        public void M(int hopNumber, string address, int time) {
            // Hop and lookup events fire only with an owner and while xxq is null.
            if (owner != null && xxq == null) {
                owner.FireHop(hopNumber, address, time);
            }
        }

        public void E(int hopNumber, int errorCode, string hostName) {
            if (owner != null && xxq == null) {
                owner.FireHopResolved(hopNumber, errorCode, hostName);
            }
        }
    }
}
