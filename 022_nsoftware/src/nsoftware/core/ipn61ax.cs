/*
 * Implements an SNMP engine layer. It keeps a list of engines, each with its users and a packed
 * boots/time clock, and builds and sends requests and traps through the shared query object hh.
 * Public operations funnel into n(), which picks the local engine (index 0) or the remote engine
 * (index 1), defaults the port and calls PerformOperation. PerformOperation sends through f() and,
 * when a timeout is set, waits on the query's response queue and applies SNMPv3 report checks.
 * Received datagrams enter ac(), and e() scores pending queries against an incoming packet. Engine
 * and user add/remove, n() and f() take the lock base.s, and the empty virtual methods at the end
 * are hooks for subclasses.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
    /*
     * A protocol component.
     *
     * Methods in this class are to be implemented by protocol descendants.
     */
    internal class ipn61ax : ipn61i {

        /// <summary>
        /// Offset that makes engineTimeBase plus the clock reading divided by 10 equal the current
        /// engine time; e(int) sets it and d() reads it.
        /// </summary>
        private long engineTimeBase;

        /// <summary>
        /// Engine list holding ipn61an objects. The accessors below read index 0 as the local
        /// engine and index 1 as the remote engine without checking that either exists.
        /// </summary>
        internal nsoftware.core.j2cs.ipn61f hg;
        /// <summary>
        /// Shared query packet reused by every operation; n() resets it, fills it and passes it to
        /// PerformOperation.
        /// </summary>
        internal ipn61ag hh;

        internal int hn;
        internal int ho;
        internal int hp;
        internal int hq;
        internal int hr;
        /// <summary>
        /// Created in the constructor with its h field pointing back to this component; r() feeds
        /// it one packet per engine user.
        /// </summary>
        internal ipn61ay hs;
        /// <summary>
        /// Destination port used by the trap methods through a(ha) before n(5).
        /// </summary>
        internal int ha = 162;
        /// <summary>
        /// Time window value, read and written through the "TimeWindow" setting in aa().
        /// </summary>
        internal int hb = 150;
        /// <summary>
        /// When true, a failed activation in a(bool) is rethrown instead of being retried after
        /// ac(0).
        /// </summary>
        private bool noPortFallback = true;
        internal int he = 2;
        /// <summary>
        /// Queries that are waiting for a reply; PerformOperation adds and removes them, and
        /// e(ipn61ag) scans them.
        /// </summary>
        private nsoftware.core.j2cs.ipn61f pendingQueries = new nsoftware.core.j2cs.ipn61f();
        /// <summary>
        /// Code of the operation now running, or 0 when idle; n() rejects new operations while it
        /// is nonzero.
        /// </summary>
        internal int hi = 0;
        /// <summary>
        /// Role value checked by CheckOperationAllowed: 0 allows everything, 1 and 2 each allow a
        /// fixed set of operation codes.
        /// </summary>
        internal int hj = 0;
        /// <summary>
        /// When true, ac() drops packets whose host or port differs from au() and a1().
        /// </summary>
        internal bool hk = false;
        internal int hl = 100;
        /// <summary>
        /// Size limit for hg; h(byte[]) and b(host) evict an entry once the count exceeds it.
        /// </summary>
        internal int hm = 100;

        ///<summary>
        /// Creates an instance of ipn61ax.
        ///</summary>
        public ipn61ax(Object owner, Object runtime) : base(owner, runtime) {
            // The helper gets a back-reference to this component before it is used in r().
            hs = new ipn61e();
            hs.h = this;
            // Builds the engine list so that indexes 0 and 1 exist before any accessor reads them.
            this.ResetEngines();
            hh = new ipn61ag(this);
            // Engine time starts at zero when the component is created.
            e(0);
            // A failure to select version 3 is swallowed, so construction still completes.
            try {
                v(3);
            }
            catch (ipn61at) {
            }
            // Sets authentication protocol 1 on the first user of engines 0 and 1; c(int) maps 1
            // to "md5".
            j(1);
        }

        /// <summary>
        /// Replaces the engine list. b(ipn61p) on the empty list creates the local engine with kind
        /// 1, i() then sets its id, and a(ipn61p) adds a user to the engine matching the packet's g
        /// value, creating a kind-2 engine when none matches.
        /// </summary>
        private void ResetEngines() {
            hg = new nsoftware.core.j2cs.ipn61f();
            try {
                // Failure while creating the local engine is ignored, so the reset continues with
                // the id assignment.
                this.b(new ipn61p());
            }
            catch (ipn61at) {
            }
            i(ipn61h.a(nsoftware.core.j2cs.ipn61i.a("default ipworks engine")));
            this.a(new ipn61p());
        }

        /*
         * Adds an authoritative engine with the given boots and time values.
         */
        public void c(byte[] engineId, int boots, int time) {
            // Engines added through this public method get kind 2.
            a(engineId, boots, time, 2);
        }

        /// <summary>
        /// Adds an engine whose clock starts at the given boots and time. Throws 333 when the id is
        /// empty or already listed.
        /// </summary>
        internal void a(byte[] engineId, int boots, int time, int kind) {
            lock(base.s) {
                engineId = ipn61h.d(engineId);
                if (engineId.Length == 0) {
                    throw new ipn61g(333, nsoftware.core.j2cs.ipn61i.a("EngineId cannot be empty."));
                }
                if (g(engineId) != (-1)) {
                    throw new ipn61g(333, nsoftware.core.j2cs.ipn61i.a("Engine already exists."));
                }
                ipn61an engine = h(engineId);
                // Packs boots into bits 31 and up and the low 31 bits of time below them, then
                // subtracts the clock reading divided by 1000. Example: boots 2 and time 100 pack
                // to 4294967396; adding the clock/1000 reading back later yields that value plus
                // the units elapsed, so time carries into boots after 0x7fffffff.
                engine.d = ((long) boots << 31 | (long) time & 0x7fffffff) - ((long) nsoftware.core.j2cs.ipn61j.a() / 1000L);
                // Zero is read elsewhere as "clock not set" (h() and aj() return 0), so an exact
                // zero is shifted to 1, one unit off.
                if (engine.d == 0) {
                    engine.d = engine.d + 1;
                }
                engine.e = kind;
                // Gives the new engine an empty first user entry in engine.f.
                engine.f.c(new ipn61j());
            }
        }

        public void a(byte[] engineId) {
            a(engineId, 2);
        }

        /// <summary>
        /// Removes the engine with the given id; throws 333 when it is absent. Only kind 2 protects
        /// index 0, so other kinds can remove the local engine.
        /// </summary>
        internal void a(byte[] engineId, int kind) {
            lock(base.s) {
                int index = g(engineId);
                if (index == (-1)) {
                    throw new ipn61g(333, nsoftware.core.j2cs.ipn61i.a("Engine does not exist."));
                }
                if (kind == 2 && index == 0) {
                    throw new ipn61g(333, nsoftware.core.j2cs.ipn61i.a("Local engine cannot be removed."));
                }
                hg.a(index);
            }
        }

        /// <summary>
        /// Adds a user to an existing engine. Throws 333 for an unknown engine and 325 for a name
        /// already present. The name and both passwords pass through ipn61h.g and then ipn61h.a
        /// before storage.
        /// </summary>
        public void a(nsoftware.core.j2cs.ipn61i userName, byte[] engineId, nsoftware.core.j2cs.ipn61i authPassword, nsoftware.core.j2cs.ipn61i privPassword)
        {
            lock (base.s)
            {
                ipn61an engineObject = this.b(engineId);
                if (engineObject == null)
                {
                    throw new ipn61g(333, nsoftware.core.j2cs.ipn61i.a("Engine could not be found."));
                }
                byte[] bytes = ipn61h.a(ipn61h.g(userName));
                if (engineObject.c(bytes) != -1)
                {
                    throw new ipn61g(325, nsoftware.core.j2cs.ipn61i.a("User already exists."));
                }
                ipn61j user = new ipn61j()
                {
                    it = bytes,
                    c = ipn61h.a(ipn61h.g(authPassword)),
                    d = ipn61h.a(ipn61h.g(privPassword))
                };
                engineObject.a(user);
            }
        }

        /*
         * Removes the specified user from the specified engine's user list.
         */
        public void a(nsoftware.core.j2cs.ipn61i userName, byte[] engineId) {
            lock(base.s)
            {
                ipn61an engine = b(engineId);
                if (engine == null)
                {
                    throw new ipn61g(333, nsoftware.core.j2cs.ipn61i.a("Engine does not exist."));
                }
                // The lookup passes the name through ipn61h.a only, while the add method also
                // applies ipn61h.g first.
                int userIndex = engine.c(ipn61h.a(userName));
                if (userIndex == (-1))
                {
                    throw new ipn61g(325, nsoftware.core.j2cs.ipn61i.a("User does not exist."));
                }
                engine.f.a(userIndex);
            }
        }

        /// <summary>
        /// Walks every user of every engine and hands each to hs inside a two-pass loop, with hs.i
        /// raised for the duration.
        /// </summary>
        public void r()
        {
            lock (base.s)
            {
                this.hs.i = true;
                for (int engineIndex = 0; engineIndex < this.hg.a(); engineIndex++)
                {
                    ipn61an engine = (ipn61an)this.hg.b(engineIndex);
                    for (int userIndex = 0; userIndex < engine.f.a(); userIndex++)
                    {
                        // Each packet carries the engine id in g and the user taken from the
                        // engine's user list.
                        ipn61p packet = new ipn61p();
                        packet.g = engine.iw;
                        packet.a((ipn61j)engine.f.b(userIndex));
                        this.hs.a(packet);
                        // hs.fl counts the passes down from 2, so hs.b() and hs.a() can each run
                        // twice per user.
                        this.hs.fl = 2;
                        while (this.hs.fl > 0)
                        {
                            // hs.b() runs only when the packet's e value is non-empty, and hs.a()
                            // only when its f value is non-empty.
                            if (packet.e.Length != 0)
                            {
                                this.hs.b();
                            }
                            if (packet.f.Length != 0)
                            {
                                this.hs.a();
                            }
                            this.hs.fl = this.hs.fl - 1;
                        }
                    }
                }
                this.hs.i = false;
            }
        }

        /// <summary>
        /// Reports the current state of every engine user through the j hook, one call per user.
        /// </summary>
        public void ad()
        {
            lock (base.s)
            {
                for (int engineIndex = 0; engineIndex < this.hg.a(); engineIndex++)
                {
                    ipn61an engine = (ipn61an)this.hg.b(engineIndex);
                    // Unpacks the engine clock the same way as h() and aj(): boots from bits 31
                    // and up, time from the low 31 bits.
                    long engineTime = (long)engine.d + (long)nsoftware.core.j2cs.ipn61j.a() / 1000L;
                    int engBoots = (int)(engineTime >> 31);
                    int engTime = (int)(engineTime & 0x7fffffff);
                    for (int userIndex = 0; userIndex < engine.f.a(); userIndex++)
                    {
                        ipn61j user = (ipn61j)engine.f.b(userIndex);
                        // The privacy flag passed to the hook is 1 when the user has a non-empty
                        // priv password and 0 otherwise.
                        int tEncLen = user.d.Length > 0 ? 1 : 0;
                        this.j(engine.iw, engBoots, engTime, ipn61h.b(user.it), user.b, user.c, tEncLen, user.d);
                    }
                }
            }
        }

        /*
         * Resets the engine list to its defaults.
         */
        public void e()
        {
            // Takes the lock so that operations in progress never see a half-built list.
            lock(base.s)
            {
                this.ResetEngines();
            }
        }

        /// <summary>
        /// Attaches a user to the engine named by user.g, first creating that engine with kind 2
        /// when none matches.
        /// </summary>
        internal void a(ipn61p user) {
            ipn61an engine = b(user.g);
            if (engine == null) {
                engine = h(user.g);
                engine.e = 2;
            }
            engine.a(user);
        }

        /// <summary>
        /// With an empty list, creates the local engine (kind 1) and sets user.h to 1. Otherwise
        /// the engine must already exist, or 333 is thrown.
        /// </summary>
        internal void b(ipn61p user) {
            ipn61an engine = null;
            if (hg.a() == 0) {
                engine = h(user.g);
                user.h = 1L;
                engine.e = 1;
            }
            else {
                engine = b(user.g);
                if (engine == null) {
                    throw new ipn61g(333, nsoftware.core.j2cs.ipn61i.a("Could not add user to the localEngine"));
                }
            }
            engine.a(user);
        }

        /// <summary>
        /// Configuration get/set. Each recognized name uses config.a() to choose: false stores
        /// config.f() and returns ipn61ae.d, any other result returns the current value as text.
        /// Unknown names go to the base class.
        /// </summary>
        protected internal override nsoftware.core.j2cs.ipn61i aa(ipn61a config) {
            nsoftware.core.j2cs.ipn61i result;
            if (config.a(nsoftware.core.j2cs.ipn61i.a("TimeWindow"))) {
                if (config.a() == false) {
                    i(ipn61h.e(config.f()));
                    result = ipn61ae.d;
                }
                else {
                    result = nsoftware.core.j2cs.ipn61i.a(nsoftware.core.j2cs.ipn61i.a(ipn61ae.d) + af());
                }
            }
            else if (config.a(nsoftware.core.j2cs.ipn61i.a("ContextEngineId"))) {
                if (config.a() == false) {
                    // The context engine id and context name are stored on hh, so they apply to
                    // the next operation built from it.
                    f(ipn61h.a(config.f()));
                    result = ipn61ae.d;
                }
                else {

                    result = nsoftware.core.j2cs.ipn61i.a(ipn61ae.d, ipn61h.b(u()));
                }
            }
            else if (config.a(nsoftware.core.j2cs.ipn61i.a("ContextName"))) {
                if (config.a() == false) {
                    this.c(ipn61h.a(config.f()));
                    result = ipn61ae.d;
                }
                else {
                    result = nsoftware.core.j2cs.ipn61i.a(ipn61ae.d, ipn61h.b(ag()));
                }
            }
            else if (config.a(nsoftware.core.j2cs.ipn61i.a("MaxPacketSize")) || config.a(nsoftware.core.j2cs.ipn61i.a("MsgMaxSize"))) {
                if (config.a() == false) {
                    h(config.b());
                    result = ipn61ae.d;
                }
                else {
                    result = nsoftware.core.j2cs.ipn61i.a(nsoftware.core.j2cs.ipn61i.a(ipn61ae.d) + ac());
                }
            }
            else {
                result = base.aa(config);
            }
            return result;
        }

        /// <summary>
        /// Each of these wrappers only chooses an operation code for n(); code 0 resets hh instead
        /// of sending.
        /// </summary>
        public void p() {
            n(0);
        }

        /// <summary>
        /// Stores non-repeaters and max-repetitions on hh before operation 6 uses them.
        /// </summary>
        public void a(int nonRepeaters, int maxRepetitions) {
            f(nonRepeaters);
            l(maxRepetitions);
            n(6);
        }

        public void i() {
            n(2);
        }

        public void b() {
            n(1);
        }

        public void aa() {
            n(7);
        }

        public void ai() {
            n(3);
        }

        /// <summary>
        /// Sends a version 3 trap with the given credentials. The finally block sets all three back
        /// to empty, even when sending fails, so they do not carry over to later operations. n()
        /// takes base.s again, which works because C# locks are reentrant.
        /// </summary>
        public void a(nsoftware.core.j2cs.ipn61i host, nsoftware.core.j2cs.ipn61i trapOid, nsoftware.core.j2cs.ipn61i userName, nsoftware.core.j2cs.ipn61i authPassword, nsoftware.core.j2cs.ipn61i privPassword) {
            lock(base.s) {
                v(3);
                e(userName);
                j(authPassword);
                f(privPassword);
                try {
                    this.a(host, trapOid);
                }
                finally {
                    e(nsoftware.core.j2cs.ipn61i.a(""));
                    j(nsoftware.core.j2cs.ipn61i.a(""));
                    f(nsoftware.core.j2cs.ipn61i.a(""));
                }
            }
        }

        /// <summary>
        /// Accepts a trap name or an OID. The seven names map to 1.3.6.1.6.3.1.1.5.1 through .7,
        /// and any other text is used as given.
        /// </summary>
        public void a(nsoftware.core.j2cs.ipn61i host, nsoftware.core.j2cs.ipn61i trapOid) {
            if (trapOid.e("coldStart")) {
                trapOid = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.1.1.5.1");
            }
            else if (trapOid.e("warmStart")) {
                trapOid = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.1.1.5.2");
            }
            else if (trapOid.e("linkDown")) {
                trapOid = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.1.1.5.3");
            }
            else if (trapOid.e("linkUp")) {
                trapOid = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.1.1.5.4");
            }
            else if (trapOid.e("authenticationFailure")) {
                trapOid = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.1.1.5.5");
            }
            else if (trapOid.e("egpNeighborLoss")) {
                trapOid = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.1.1.5.6");
            }
            else if (trapOid.e("enterpriseSpecific")) {
                trapOid = nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.1.1.5.7");
            }
            // When x() returns 1, the trap becomes enterprise, generic and specific numbers
            // instead of variable bindings.
            if (x() == 1) {
                if (trapOid.g("1.3.6.1.6.3.1.1.5")) {
                    this.c(nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.1.1.5"));
                    // "1.3.6.1.6.3.1.1.5" has 17 characters, so the trap number starts at index 18
                    // and runs to the next dot or to the end. Example: linkUp gives "…5.4", number
                    // 4, so m(3) and q(0).
                    int numberStart = "1.3.6.1.6.3.1.1.5".Length + 1;
                    int numberEnd = trapOid.a('.', numberStart);
                    nsoftware.core.j2cs.ipn61i trapNumber = nsoftware.core.j2cs.ipn61i.a(numberEnd == -1 ? trapOid.a(numberStart) : trapOid.a(numberStart, numberEnd));
                    this.m(int.Parse(nsoftware.core.j2cs.ipn61i.a(trapNumber)) - 1);
                    this.q(0);
                }
                else {
                    // For other OIDs the text before the first dot is the generic trap and the
                    // rest is the specific trap. Example: "6.12" gives m(6) and q(12), and "3"
                    // gives m(3) and q(0). Non-numeric text makes int.Parse throw FormatException.
                    int dot = trapOid.f(".");
                    this.m(int.Parse(dot >= 0 ? trapOid.a(0, dot) : nsoftware.core.j2cs.ipn61i.a(trapOid)));
                    this.q(dot >= 0 ? int.Parse(trapOid.a(dot + 1)) : 0);
                }
                // The trap timestamp is the current engine time from d().
                this.k(this.d());
            }
            else {
                // Default bindings are built only when the caller has not set any. Binding 1
                // carries the d() time as text with type 0x43, and binding 2 carries the trap OID
                // with type 0x06.
                if (ah() == 0) {
                    u(2);
                    this.b(1, 0x43);
                    this.b(1, nsoftware.core.j2cs.ipn61i.a("1.3.6.1.2.1.1.3.0"));
                    this.a(1, ipn61h.b(nsoftware.core.j2cs.ipn61i.a("" + this.d())));
                    this.b(2, 0x06);
                    this.b(2, nsoftware.core.j2cs.ipn61i.a("1.3.6.1.6.3.1.1.4.1.0"));
                    this.a(2, ipn61h.b(trapOid));
                }
            }
            this.b(host);
            // Traps go to port ha; n() also defaults an unset remote engine port to 162 for
            // operation 5.
            this.a(ha);
            try {
                n(5);
            }
            finally {
                // u(0) runs whether or not sending succeeds, including when the bindings came from
                // the caller.
                u(0);
            }
        }

        /// <summary>
        /// Scans bindings 1 through ah() in order and returns the value of the first whose OID
        /// matches; throws 301 when none does.
        /// </summary>
        public nsoftware.core.j2cs.ipn61i g(nsoftware.core.j2cs.ipn61i oid) {
            for (int index = 1; index <= ah(); ++index) {
                if (s(index).c(nsoftware.core.j2cs.ipn61i.a(oid))) {
                    return ipn61h.c(o(index));
                }
            }
            throw new ipn61g(301);
        }

        public void ae() {
            // Picks operation 9 when w() has any length and 8 otherwise; PerformOperation may run
            // 8 first for code 9.
            n(w().b() > 0 ? 9: 8);
        }

        public void j() {
            n(0);
        }

        public override void ab(int value) {
            // Applies the value to both the base object and the query hh.
            base.ab(value);
            hh.ab(value);
        }

        public void i(int timeWindow) {
            hb = timeWindow;
        }

        public int af() {
            return hb;
        }

        public void c(bool value) {
            noPortFallback = value;
        }

        public Boolean s() {
            return noPortFallback;
        }

        /// <summary>
        /// If activation fails and fallback is enabled (noPortFallback false), calls ac(0) and
        /// retries once; the retry's failure propagates. Deactivation errors are always rethrown.
        /// </summary>
        public void a(bool active) {
            try {
                base.a(active);
            }
            catch (ipn61at error) {
                if (!active || noPortFallback) {
                    throw error;
                }
                ac(0);
                base.a(true);
            }
        }

        public int x() {
            return hh.q();
        }

        public void v(int version) {
            hh.g(version);
        }

        public void i(byte[] engineId) {
            ((ipn61an) hg.b(0)).iw = ipn61h.d(engineId);
        }

        public void b(byte[] buffer, int offset, int length) {
            ((ipn61an) hg.b(0)).iw = ipn61h.e(buffer, offset, length);
        }

        public byte[] g() {
            return ipn61h.d(((ipn61an) hg.b(0)).iw);
        }

        /// <summary>
        /// Sets the remote engine id. A matching entry beyond index 1 is removed first so the id is
        /// not listed twice; a match at index 0 or 1 stays in place.
        /// </summary>
        public void k(byte[] engineId) {
            int index = g(engineId);
            if (index > 1) {
                hg.a(index);
            }
            ((ipn61an) hg.b(1)).iw = ipn61h.d(engineId);
        }

        public void a(byte[] buffer, int offset, int length) {
            ((ipn61an) hg.b(1)).iw = ipn61h.e(buffer, offset, length);
        }

        public byte[] q() {
            return ipn61h.d(((ipn61an) hg.b(1)).iw);
        }

        /// <summary>
        /// Replaces the boots part of the remote engine clock and keeps its current time part.
        /// Unset clock with boots 0 is left unset.
        /// </summary>
        public void p(int boots) {
            ipn61an engine;
            engine = (ipn61an) hg.b(1);
            if ((long) engine.d == 0 && boots == 0) {
            }
            else {
                long current;
                long updated;
                current = (long) engine.d + ((long) nsoftware.core.j2cs.ipn61j.a() / 1000L);
                // Keeps the low 31 bits of the running clock and puts the new boots above them.
                // Example: current time part 500 with boots 3 gives 3<<31 + 500.
                updated = ((long) boots << 31) + (current & 0x7fffffff);
                engine.d = updated - ((long) nsoftware.core.j2cs.ipn61j.a() / 1000L);
                if (engine.d == 0) {
                    engine.d = engine.d + 1;
                }
            }
        }

        /// <summary>
        /// Boots of the remote engine, or 0 while its clock is unset (d is 0).
        /// </summary>
        public int h() {
            int boots;
            ipn61an engine;
            engine = (ipn61an) hg.b(1);
            if ((long) engine.d == 0) {
                boots = 0;
            }
            else {
                long current;
                current = (long) engine.d + ((long) nsoftware.core.j2cs.ipn61j.a() / 1000L);
                boots = (int)(current >> 31);
            }
            return boots;
        }

        /// <summary>
        /// Replaces the time part and keeps the boots. The mask -2147483648L clears the low 31
        /// bits, and time is added without masking, so a time above 0x7fffffff would carry into
        /// boots.
        /// </summary>
        public void r(int time) {
            ipn61an engine;
            engine = (ipn61an) hg.b(1);
            if ((long) engine.d == 0 && time == 0) {
            }
            else {
                long current;
                long updated;
                current = (long) engine.d + ((long) nsoftware.core.j2cs.ipn61j.a() / 1000L);
                updated = (current & -2147483648L) + time;
                engine.d = updated - ((long) nsoftware.core.j2cs.ipn61j.a() / 1000L);
                if (engine.d == 0) {
                    engine.d = engine.d + 1;
                }
            }
        }

        /// <summary>
        /// Time part of the remote engine clock, or 0 while unset.
        /// </summary>
        public int aj() {
            long current;
            int time;
            ipn61an engine;
            engine = (ipn61an) hg.b(1);
            if ((long) engine.d == 0) {
                time = 0;
            }
            else {
                current = (long) engine.d + ((long) nsoftware.core.j2cs.ipn61j.a() / 1000L);
                time = (int)(current & 0x7fffffff);
            }
            return time;
        }

        /// <summary>
        /// Renames the first user of engines 0 and 1. Any later entry with the same name is removed
        /// first, so the current user is only ever at position 0 of each list.
        /// </summary>
        internal void d(byte[] userName) {
            userName = ipn61h.d(userName);
            ipn61an engine;
            engine = (ipn61an) hg.b(0);
            int index;
            index = engine.c(userName);
            if (index > 0) {
                engine.f.a(index);
            }
            ((ipn61j) engine.f.b(0)).it = userName;
            engine = (ipn61an) hg.b(1);
            index = engine.c(userName);
            if (index > 0) {
                engine.f.a(index);
            }
            ((ipn61j) engine.f.b(0)).it = userName;
        }

        public void e(nsoftware.core.j2cs.ipn61i userName) {
            d(ipn61h.f(userName));
        }

        public nsoftware.core.j2cs.ipn61i v() {
            return ipn61h.c(((ipn61j) ((ipn61an) hg.b(0)).f.b(0)).it);
        }

        /// <summary>
        /// Authentication protocol and both passwords are written to the first user of both
        /// engines, so local and remote sends use the same credentials.
        /// </summary>
        public void j(int authProtocol) {
            ((ipn61j) ((ipn61an) hg.b(0)).f.b(0)).b = authProtocol;
            ((ipn61j) ((ipn61an) hg.b(1)).f.b(0)).b = authProtocol;
        }

        public int l() {
            return ((ipn61j) ((ipn61an) hg.b(0)).f.b(0)).b;
        }

        internal void j(byte[] authPassword) {
            authPassword = ipn61h.d(authPassword);
            ((ipn61j) ((ipn61an) hg.b(0)).f.b(0)).c = authPassword;
            ((ipn61j) ((ipn61an) hg.b(1)).f.b(0)).c = authPassword;
        }

        public void j(nsoftware.core.j2cs.ipn61i authPassword) {
            j(ipn61h.f(authPassword));
        }

        public nsoftware.core.j2cs.ipn61i w() {
            return ipn61h.c(((ipn61j) ((ipn61an) hg.b(0)).f.b(0)).c);
        }

        internal void e(byte[] privPassword) {
            privPassword = ipn61h.d(privPassword);
            ((ipn61j) ((ipn61an) hg.b(0)).f.b(0)).d = privPassword;
            ((ipn61j) ((ipn61an) hg.b(1)).f.b(0)).d = privPassword;
        }

        public void f(nsoftware.core.j2cs.ipn61i privPassword) {
            e(ipn61h.f(privPassword));
        }

        public nsoftware.core.j2cs.ipn61i n() {
            return ipn61h.c(((ipn61j) ((ipn61an) hg.b(0)).f.b(0)).d);
        }

        /// sets the engine's current time in hundredths of second
        public void e(int time) {
            // Example: e(500) followed by d() after the clock has advanced by 2000 units returns
            // 700.
            engineTimeBase = (long) time - ((long) nsoftware.core.j2cs.ipn61j.a() / 10L);
        }

        /// returns the value of the last value set with setEngineTime added to the elapsed time since then.
        public int d() {
            long current;
            current = engineTimeBase + ((long) nsoftware.core.j2cs.ipn61j.a() / 10L);
            // The long is truncated to int, so very large times wrap.
            return (int)(current);
        }

        public void f(byte[] contextEngineId) {
            hh.il = ipn61h.d(contextEngineId);
        }

        public byte[] u() {
            return hh.il;
        }

        public void c(byte[] contextName) {
            hh.im = ipn61h.d(contextName);
        }

        public byte[] ag() {
            return hh.im;
        }

        public void b(bool value) {
            hh.an = value;
        }

        public void l(int maxRepetitions) {
            // Negative max-repetitions values are stored as 0.
            hh.ah = maxRepetitions > 0 ? maxRepetitions : 0;
        }

        public void f(int nonRepeaters) {
            hh.ag = nonRepeaters;
        }

        public void d(nsoftware.core.j2cs.ipn61i value) {
            hh.ac = ipn61h.g(value);
        }

        public nsoftware.core.j2cs.ipn61i z() {
            return hh.ac;
        }

        public int f() {
            return hh.ab;
        }

        public int k() {
            return hh.aa;
        }

        public nsoftware.core.j2cs.ipn61i t() {
            return d(hh.aa);
        }

        /// <summary>
        /// Maps error-status codes 0 through 18 to their names; any other value gives "&lt;unknown
        /// error&gt;". t() applies it to hh.aa.
        /// </summary>
        internal static nsoftware.core.j2cs.ipn61i d(int errorStatus) {
            nsoftware.core.j2cs.ipn61i description;
            switch (errorStatus) {
                case 0: {
                    description = nsoftware.core.j2cs.ipn61i.a("noError");
                    break;
                }
                case 1: {
                    description = nsoftware.core.j2cs.ipn61i.a("tooBig");
                    break;
                }
                case 2: {
                    description = nsoftware.core.j2cs.ipn61i.a("noSuchName");
                    break;
                }
                case 3: {
                    description = nsoftware.core.j2cs.ipn61i.a("badValue");
                    break;
                }
                case 4: {
                    description = nsoftware.core.j2cs.ipn61i.a("readOnly");
                    break;
                }
                case 5: {
                    description = nsoftware.core.j2cs.ipn61i.a("genError");
                    break;
                }
                case 6: {
                    description = nsoftware.core.j2cs.ipn61i.a("noAccess");
                    break;
                }
                case 7: {
                    description = nsoftware.core.j2cs.ipn61i.a("wrongType");
                    break;
                }
                case 8: {
                    description = nsoftware.core.j2cs.ipn61i.a("wrongLength");
                    break;
                }
                case 9: {
                    description = nsoftware.core.j2cs.ipn61i.a("wrongEncoding");
                    break;
                }
                case 10: {
                    description = nsoftware.core.j2cs.ipn61i.a("wrongValue");
                    break;
                }
                case 11: {
                    description = nsoftware.core.j2cs.ipn61i.a("noCreation");
                    break;
                }
                case 12: {
                    description = nsoftware.core.j2cs.ipn61i.a("inconsistentValue");
                    break;
                }
                case 13: {
                    description = nsoftware.core.j2cs.ipn61i.a("resourceUnavailable");
                    break;
                }
                case 14: {
                    description = nsoftware.core.j2cs.ipn61i.a("commitFailed");
                    break;
                }
                case 15: {
                    description = nsoftware.core.j2cs.ipn61i.a("undoFailed");
                    break;
                }
                case 16: {
                    description = nsoftware.core.j2cs.ipn61i.a("authorizationError");
                    break;
                }
                case 17: {
                    description = nsoftware.core.j2cs.ipn61i.a("notWritable");
                    break;
                }
                case 18: {
                    description = nsoftware.core.j2cs.ipn61i.a("inconsistentName");
                    break;
                }
                default: {
                    description = nsoftware.core.j2cs.ipn61i.a("<unknown error>");
                    break;
                }
            }
            return description;
        }

        public void g(int requestId) {
            hh.z = requestId;
        }

        public int m() {
            return hh.z;
        }

        public nsoftware.core.j2cs.ipn61i c() {
            return hh.ai;
        }

        public void k(nsoftware.core.j2cs.ipn61i value) {
            hh.ai = ipn61h.g(value);
        }

        public nsoftware.core.j2cs.ipn61i ab() {
            return hh.aj;
        }

        public void c(nsoftware.core.j2cs.ipn61i enterprise) {
            // A null enterprise is stored as ipn61ae.d.
            hh.aj = enterprise != null ? enterprise : ipn61ae.d;
        }

        public void m(int genericTrap) {
            hh.ak = genericTrap;
        }

        public void q(int specificTrap) {
            hh.al = specificTrap;
        }

        public void k(int timeStamp) {
            hh.am = timeStamp;
        }

        public void h(int maxPacketSize) {
            // The packet size limit is kept both on the base object, where ac() reads it back via
            // av(), and on hh.
            base.w(maxPacketSize);
            hh.ig = maxPacketSize;
        }

        public int ac() {
            return av();
        }

        public void u(int count) {
            hh.d(count);
        }

        public int ah() {
            return hh.v();
        }

        public void b(int index, nsoftware.core.j2cs.ipn61i oid) {
            hh.a(index, oid);
        }

        public nsoftware.core.j2cs.ipn61i s(int index) {
            return hh.c(index);
        }

        public void b(int index, int type) {
            hh.a(index, type);
        }

        public int t(int index) {
            return hh.e(index);
        }

        public void a(int index, byte[] value) {
            hh.a(index, value);
        }

        public byte[] o(int index) {
            return hh.f(index);
        }

        /// <summary>
        /// Makes host the target. A host equal to aw() after ipn61h.g changes nothing. Otherwise
        /// any matching engine beyond index 1 is removed, the local engine takes the host, and the
        /// remote slot is either filled in or pushed down by a new engine that copies its port and
        /// first user.
        /// </summary>
        public void b(nsoftware.core.j2cs.ipn61i host) {
            if (ipn61h.g(host).c(aw())) {
            }
            else {
                base.b(host);
                int index = h(host);
                if (index > 1) {
                    hg.a(index);
                }
                ((ipn61an) hg.b(0)).iu = host;
                ipn61an remote = (ipn61an) hg.b(1);
                if (remote.iu.b() == 0) {
                    remote.iu = host;
                }
                else {
                    ipn61an added = new ipn61an(hl);
                    added.e = 2;
                    added.iu = host;
                    added.iv = remote.iv;
                    added.a((ipn61j) remote.f.b(0));
                    // When the list exceeds hm, its last entry is dropped before the new remote
                    // engine is inserted at index 1.
                    if (hg.a() > hm) {
                        hg.a(hg.a() - 1);
                    }
                    hg.a((object) added, 1);
                }
            }
        }

        /// <summary>
        /// The port is applied to the base object and to both engines 0 and 1.
        /// </summary>
        public void a(int port) {
            base.a(port);
            ((ipn61an) hg.b(0)).iv = port;
            ((ipn61an) hg.b(1)).iv = port;
        }

        /// <summary>
        /// Throws 319 unless role hj allows the operation: hj 0 allows all, hj 1 allows 1–3 and
        /// 6–11, hj 2 allows 4, 5, 7, 10 and 11, and any other hj allows none.
        /// </summary>
        private void CheckOperationAllowed(int operation, nsoftware.core.j2cs.ipn61i reason) {
            /*
             * Check if operation is allowed
             */
            if (hj == 0) {
                return;
            }
            if (hj == 1) {
                switch (operation) {
                    case 1:
                    case 2:
                    case 3:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                        return;
                }
            }
            else if (hj == 2) {
                switch (operation) {
                    case 4:
                    case 5:
                    case 7:
                    case 10:
                    case 11:
                        return;
                }
            }
            throw new ipn61g(319, nsoftware.core.j2cs.ipn61i.a("Operation not permited in curent role."));
        }

        /// <summary>
        /// Runs one operation under base.s. Code 0 clears hh's bindings, error fields and trap
        /// fields, and if another operation is running it is interrupted with error 301. Any other
        /// code fails with 307 while hi is nonzero.
        /// </summary>
        public void n(int operation) {
            lock(base.s) {
                if (operation == 0) {
                    hh.d(0);
                    hh.ab = hh.aa = 0;
                    hh.ai = nsoftware.core.j2cs.ipn61i.a("");
                    hh.aj = nsoftware.core.j2cs.ipn61i.a("");
                    hh.ak = hh.al = 0;
                    hh.am = 0;
                    if (hi != 0) {
                        ((ipn61k) this).a(new ipn61at(301, nsoftware.core.j2cs.ipn61i.a("Interrupted.")));
                    }
                    return;
                }
                if (hi != 0) {
                    throw new ipn61g(307, nsoftware.core.j2cs.ipn61i.a("Busy performing current action."));
                }
                /**
                 *  Use the correct engine depending on the operation.
                 */
                switch (operation) {
                    // Codes 1–3 and 6–9 use the remote engine (index 1); codes 4, 5, 10 and 11 use
                    // the local engine (index 0). Other codes leave hh.hz unchanged.
                    case 3:
                    case 8:
                    case 9: {
                        hh.hz.a((ipn61an) hg.b(1));
                        break;
                    }
                    case 5:
                    case 11: {
                        hh.hz.a((ipn61an) hg.b(0));
                        break;
                    }
                    case 1:
                    case 2:
                    case 6:
                    case 7: {
                        hh.hz.a((ipn61an) hg.b(1));
                        break;
                    }
                    case 4:
                    case 10: {
                        hh.hz.a((ipn61an) hg.b(0));
                        break;
                    }
                }
                /*
                 * Default the remote port: traps go to 162, everything else to 161.
                 */
                int defaultPort = hh.hz.b;
                // The default port applies only for this call; the saved value is restored in
                // finally, so an unset engine port stays 0.
                if (hh.hz.b == 0) {
                    hh.hz.b = operation == 5 ? 162: 161;
                }
                try {
                    y();

                    PerformOperation(operation, hh);
                }
                finally {
                    hh.hz.b = defaultPort;
                    // Request id hh.z and message id hh.ie advance by one after every nonzero
                    // operation, even a failed one, so replies are matched against fresh ids.
                    hh.z = hh.z + 1;
                    hh.ie = hh.ie + 1;
                }
            }
        }

        /// <summary>
        /// Sends query and, when its timeout is nonzero, waits for a matching reply and copies its
        /// results into query. With a zero timeout the query is not queued, and the call returns
        /// after sending.
        /// </summary>
        private void PerformOperation(int operation, ipn61ag query) {
            /*
             * SNMPv3 discovery
             */
            if (operation == 9 && query.hz.e.Length > 0 && (long) query.hz.g.Length == 0L) {
                if (((ipn61k) this).c == 0) {
                    throw new ipn61g(312, nsoftware.core.j2cs.ipn61i.a("Timeout must be positive for the requested operation."));
                }
                this.PerformOperation(8, query);
            }
            // Security level: 0 when hz.e is empty, 1 when hz.e is set but hz.f is empty, 2 when
            // both are set. Replies are compared against it below.
            hh.at = hh.hz.e.Length == 0 ? 0: hh.hz.f.Length == 0 ? 1: 2;
            this.CheckOperationAllowed(operation, (nsoftware.core.j2cs.ipn61i) null);
            int queueIndex = -1;
            try {
                ipn61ag response;
                ipn61at error;
                nsoftware.core.j2cs.ipn61i reportOid;
                query.hw = operation;
                this.hi = operation;
                if (((ipn61k) query).c != 0) {
                    // The query's position is recorded so the finally block can remove that same
                    // entry from pendingQueries.
                    queueIndex = pendingQueries.a();
                    pendingQueries.c(query);
                }
                // Opens the socket on demand with a(true), which may fall back as described there.
                if (ax() == false) {
                    a(true);
                }
                query.y();
                f(query);
                if (queueIndex != -1) {
                    // hw is cleared only when an accepted reply is copied in; replies with a
                    // non-null dn are skipped and the wait goes on.
                    while (query.hw != 0) {
                        query.bb();
                        if (query.hv.a() != 0) {
                            response = (ipn61ag) query.hv.b(0);
                            query.hv.a(0);
                            response.j();
                            if ((object) response.dn == null) {
                                if (query.id == 3) {
                                    /*
                                     * SNMPv3 error checking
                                     */
                                    error = null;
                                    // For @as 168, the first OID in ap names the failure and is
                                    // mapped to errors 326, 325, 333, 308 or 313, or to 328 with
                                    // the OID and value. It is not an error during operation 8, or
                                    // during 9 when the reply's level is above 0.
                                    switch (response.@as) {
                                        case 168: {
                                            if (query.hw == 8 || (query.hw == 9 && response.at > 0)) {
                                                break;
                                            }
                                            reportOid = response.ap[0];
                                            if (reportOid.c(nsoftware.core.j2cs.ipn61i.a(ipn61aq.c))) {
                                                error = new ipn61g(326, nsoftware.core.j2cs.ipn61i.a("Operation failed: unsupported security level."));
                                            }
                                            else if (reportOid.c(nsoftware.core.j2cs.ipn61i.a(ipn61aq.e))) {
                                                error = new ipn61g(325, nsoftware.core.j2cs.ipn61i.a("Operation failed: unknown user."));
                                            }
                                            else if (reportOid.c(nsoftware.core.j2cs.ipn61i.a(ipn61aq.f))) {
                                                error = new ipn61g(333, nsoftware.core.j2cs.ipn61i.a("Operation failed: unknown Engine Id."));
                                            }
                                            else if (reportOid.c(nsoftware.core.j2cs.ipn61i.a(ipn61aq.g))) {
                                                error = new ipn61g(308, nsoftware.core.j2cs.ipn61i.a("Operation failed: bad digest (invalid password)."));
                                            }
                                            else if (reportOid.c(nsoftware.core.j2cs.ipn61i.a(ipn61aq.h))) {
                                                error = new ipn61g(313, nsoftware.core.j2cs.ipn61i.a("Operation failed: decryption error."));
                                            }
                                            else {
                                                error = new ipn61g(328, nsoftware.core.j2cs.ipn61i.a(nsoftware.core.j2cs.ipn61i.a(nsoftware.core.j2cs.ipn61i.a(nsoftware.core.j2cs.ipn61i.a(nsoftware.core.j2cs.ipn61i.a("Operation failed: ["), reportOid), nsoftware.core.j2cs.ipn61i.a("=")), ipn61h.a(response.ar[0])), nsoftware.core.j2cs.ipn61i.a("].")));
                                            }
                                            break;
                                        }
                                        case 162: {
                                            // A reply of type 162 must carry the same security
                                            // level as the request, or 326 is thrown.
                                            if ((long) query.at != (long) response.at) {
                                                error = new ipn61g(326, nsoftware.core.j2cs.ipn61i.a("Operation failed: response packet\'s security level [" + response.at + "] is different from request packet\'s security level [" + query.at + "]."));
                                            }
                                            break;
                                        }
                                    }
                                    if ((object) error != null) {
                                        throw error;
                                    }
                                }
                                /*
                                 * Loads the results into the operation query's packet.
                                 */
                                query.hw = 0;
                                query.ao = response.ao;
                                query.ap = response.ap;
                                query.aq = response.aq;
                                query.ar = response.ar;
                                query.ab = response.ab;
                                query.aa = response.aa;
                            }
                        }
                    }
                }
            }
            finally {
                // hi returns to 0 and the queue entry is removed whether the wait ends normally or
                // throws.
                hi = 0;
                if (queueIndex != -1) {
                    pendingQueries.a(queueIndex);
                }
            }
        }

        /// <summary>
        /// Sends query to its own engine host and port, then restores the previous remote host and
        /// port. The q hook sees the raw bytes with direction 2 before base.l sends them.
        /// </summary>
        internal void f(ipn61ag query) {
            lock(base.s) {
                nsoftware.core.j2cs.ipn61i savedHost;
                int savedPort;
                /*
                 * Save the current remote host and port.
                 */
                savedHost = nsoftware.core.j2cs.ipn61i.a(aw());
                savedPort = a1();
                try {
                    /*
                     * Point the socket at the query's destination.
                     */
                    base.b(query.hz.ix);
                    base.a(query.hz.b);
                    byte[] data = query.p();
                    q(data, 2, query.hz.ix, query.hz.b);
                    base.l(data);
                }
                finally {
                    // Each restore swallows its own error, so the port is still restored when the
                    // host restore fails, and the send's own exception is not masked.
                    try {
                        base.b(savedHost);
                    }
                    catch (ipn61at) {
                    }
                    try {
                        base.a(savedPort);
                    }
                    catch (ipn61at) {
                    }
                }
            }
        }

        /// Add engine to Engines List
        internal ipn61an h(byte[] engineId) {
            // When the count exceeds hm, index 2 is evicted, so the local and remote engines at 0
            // and 1 survive. Example: with hm 100, a list of 101 drops to 100 and then grows back
            // to 101.
            if (hg.a() > hm) {
                try {
                    hg.a(2);
                }
                catch (System.Exception) {
                }
            }
            ipn61an engine = new ipn61an(hl);
            engine.iw = engineId;
            hg.c(engine);
            return engine;
        }

        /// <summary>
        /// Linear search by engine id with ipn61ai.a; an empty id never matches and gives -1.
        /// </summary>
        internal int g(byte[] engineId) {
            if (engineId.Length != 0) {
                for (int index = 0; index < hg.a(); ++index) {
                    ipn61an engine = (ipn61an) hg.b(index);
                    if (ipn61ai.a(engine.iw, engineId)) {
                        return index;
                    }
                }
            }
            return -1;
        }

        internal ipn61an b(byte[] engineId) {
            int index = g(engineId);
            return index != (-1) ? (ipn61an) hg.b(index) : null;
        }

        /// <summary>
        /// Searches by host starting at index 1, so the local engine never matches.
        /// </summary>
        internal int h(nsoftware.core.j2cs.ipn61i host) {
            for (int index = 1; index < hg.a(); ++index) {
                ipn61an engine = (ipn61an) hg.b(index);
                if (engine.iu.c(nsoftware.core.j2cs.ipn61i.a(host))) {
                    return index;
                }
            }
            return -1;
        }

        internal ipn61an i(nsoftware.core.j2cs.ipn61i host) {
            int index = h(host);
            return index != (-1) ? (ipn61an) hg.b(index) : null;
        }

        /// <summary>
        /// Scores each pending query of the same version against incoming and keeps the best in hu
        /// with its level in av. Versions 0 and 1 need an equal request id (level 1). Version 3
        /// needs an equal message id (1), then an equal engine id (2), then an equal user name (3).
        /// At each level the earliest query wins, and scanning stops at level 3.
        /// </summary>
        internal void e(ipn61ag incoming) {
            incoming.hu = null;
            incoming.av = 0;
            int version = incoming.id;
            int requestId = incoming.z;
            int messageId = incoming.ie;
            byte[] userName = incoming.hz.c;
            byte[] engineId = incoming.hz.g;
            for (int index = 0; index < pendingQueries.a() && incoming.av != 3; ++index) {
                ipn61ag pending = (ipn61ag) pendingQueries.b(index);
                if (pending.id != version) {
                    continue;
                }
                switch (version) {
                    case 0:
                    case 1: {
                        if (pending.z != requestId) {
                            continue;
                        }
                        if (incoming.av == 0) {
                            incoming.hu = pending;
                            incoming.av = 1;
                        }
                        continue;
                    }
                    case 3: {
                        if (pending.ie != messageId) {
                            continue;
                        }
                        if (incoming.av == 0) {
                            incoming.hu = pending;
                            incoming.av = 1;
                        }
                        if (ipn61ai.a(pending.hz.g, engineId) == false) {
                            continue;
                        }
                        if (incoming.av == 1) {
                            incoming.hu = pending;
                            incoming.av = 2;
                        }
                        if (ipn61ai.a(pending.hz.c, userName) == false) {
                            continue;
                        }
                        if (incoming.av == 2) {
                            incoming.hu = pending;
                            incoming.av = 3;
                        }
                        continue;
                    }
                }
            }
        }

        /// Auth protocol to name: 1->"md5" ; 2->"sha1" ; * ->""
        internal static nsoftware.core.j2cs.ipn61i c(int authProtocol) {
            string name;
            switch (authProtocol) {
                case 1: {
                    name = "md5";
                    break;
                }
                case 2: {
                    name = "sha1";
                    break;
                }
                default: {
                    name = "";
                    break;
                }
            }
            return nsoftware.core.j2cs.ipn61i.a(name);
        }

        /// <summary>
        /// Inverse of c(int): "md5" gives 1, "sha1" gives 2, and anything else gives 0.
        /// </summary>
        internal static int a(nsoftware.core.j2cs.ipn61i authName) {
            authName = nsoftware.core.j2cs.ipn61i.a(ipn61h.g(authName).c());
            int authProtocol = authName.c("md5") ? 1: authName.c("sha1") ? 2: 0;
            return authProtocol;
        }

        /// Privacy protocol to name: 1->"des" ; * ->""
        internal static nsoftware.core.j2cs.ipn61i b(int privProtocol) {
            return nsoftware.core.j2cs.ipn61i.a(privProtocol == 1 ? "des": "");
        }

        /// <summary>
        /// Handles a received datagram. Nothing happens when dn is set. The q hook sees the data
        /// with direction 1, and when hk is set, packets not from au() and a1() are reported with
        /// 318 and dropped.
        /// </summary>
        public override void ac(byte[] data, nsoftware.core.j2cs.ipn61i host, int port) {
            if ((object) dn != null) {
                return;
            }
            q(data, 1, host, port);
            if (hk) {
                if (!host.c(au()) || port != a1()) {
                    ad(318, nsoftware.core.j2cs.ipn61i.a("Discarding incoming packet as it is not from the connected point."));
                    return;
                }
            }
            ipn61ag packet = new ipn61ag(this, host, port, data);
            packet.k();
            // A packet matched to a pending query is handed to that query, and ipn61h.a is called
            // on base.s; an unmatched packet is handled alone through j().
            if (packet.hu != null) {
                packet.hu.e(packet);
                nsoftware.core.j2cs.ipn61h.a(base.s);
            }
            else {
                packet.j();
            }
        }

        /// <summary>
        /// Empty hooks for subclasses. In this class ad() calls j once per engine user, f() and
        /// ac() call q, and ac() calls ad(int, message).
        /// </summary>
        public virtual void j(byte[] engineId, int boots, int time, nsoftware.core.j2cs.ipn61i userName, int authProtocol, byte[] authKey, int privProtocol, byte[] privKey) { }

        public virtual void q(byte[] data, int direction, nsoftware.core.j2cs.ipn61i host, int port) { }

        public virtual void k(ipn61p user, int[] result) { }

        public virtual void l(ipn61p user, int value) { }

        public virtual void m(ipn61ag packet, bool value, bool[] result) { }

        public virtual void u(ipn61ag packet) { }

        public virtual void a(ipn61ag packet) { }

        public virtual void c(ipn61ag packet) { }

        public virtual void b(ipn61ag packet) { }

        public virtual void v(ipn61ag packet) { }

        public virtual void d(ipn61ag packet) { }

        public virtual void w(ipn61ag packet) { }

        public override void ad(int code, nsoftware.core.j2cs.ipn61i message) { }

        public virtual void g(ipn61ag packet) { }

        public virtual void t(ipn61ag packet, bool[] result) { }

        public virtual void x(ipn61ag packet, bool[] result) { }

        public virtual void s(ipn61ag packet, bool[] result) { }

        public virtual void y(ipn61ag packet, bool[] result) { }

        public virtual void r(ipn61ag packet, bool[] result) { }

        public virtual void z(nsoftware.core.j2cs.ipn61i oid, int count, nsoftware.core.j2cs.ipn61i[] values) { }
    }
}
