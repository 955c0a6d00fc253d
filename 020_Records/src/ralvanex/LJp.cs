/*
 * Implements an SNMP engine over the LJX transport: outgoing messages are built in packet i, each
 * received datagram is decoded into packet w, and SNMPv3 engines and users are cached in the 100
 * slots of giu. Every outgoing action goes through nC, which takes ffu, refuses to start while ghr
 * is non-zero, checks the role in ghs, stamps an engine id, logs through sT, sends through nU and,
 * for role 1 with a positive timeout, waits until c is cleared. Received data flows from pp or the
 * ProcessPacket setting through ProcessIncoming, ProcessSecurity and CheckEngineAndTime to
 * DispatchPacket, which calls the empty virtual hooks and sends any reply they ask for.
 */
using System;
using nsoftware.DraviNix;
namespace ralvanex
{
#pragma warning disable CS0108, CS0162, CS1591, CS1572, CS1573
    /// <summary>
    /// Handles one remote target at a time: when HB or h changes the remote host or port, the
    /// discovered remote engine id (gin) goes back to LfJ.X and the remote engine time (gio) goes
    /// back to 0.
    /// </summary>
    internal class LJp : LJX
    {
        /// <summary>
        /// Internal version codes stored in Lnb.gkm. P, Cm and SnmpVersionNumber translate between
        /// these codes and the caller-facing numbers 1, 2 and 3, so v2c is stored as 1 while v3 is
        /// stored as 3.
        /// </summary>
        private const int SnmpV1 = 0;
        private const int SnmpV2c = 1;
        private const int SnmpV3 = 3;
        /// <summary>
        /// PDU type codes compared against Lnb.gko. CheckEngineAndTime, nh and DispatchPacket
        /// branch on them.
        /// </summary>
        private const int PduGetRequest = 160;
        private const int PduGetNextRequest = 161;
        private const int PduResponse = 162;
        private const int PduSetRequest = 163;
        private const int PduTrap = 164;
        private const int PduGetBulkRequest = 165;
        private const int PduInformRequest = 166;
        private const int PduTrapV2 = 167;
        private const int PduReport = 168;
        /// <summary>
        /// Bits of the v3 message flags in Lnb.gkn. ProcessSecurity reads FlagAuth and FlagPriv,
        /// and DispatchPacket uses FlagReportable as the starting value of sendReport.
        /// </summary>
        private const int FlagAuth = 1;
        private const int FlagPriv = 2;
        private const int FlagReportable = 4;
        /// <summary>
        /// Direction value passed to the sT logging hook for received and sent packets.
        /// </summary>
        private const int DirectionIncoming = 1;
        private const int DirectionOutgoing = 2;

        /// <summary>
        /// i is the packet that outgoing actions are built from (community, credentials, error
        /// fields, trap fields). w is reused for every received packet. The constructor calls
        /// L(this) on both.
        /// </summary>
        protected internal Lnb i;
        protected internal Lnb w;
        /// <summary>
        /// ghr holds the action code nC is currently running, with 0 meaning idle. ghs is the role
        /// that CheckActionRole and nh enforce. ght is the offset that makes J() return an up-time.
        /// </summary>
        protected internal int ghr;
        protected internal int ghs;
        protected internal long ght;
        /// <summary>
        /// Flags backed by MF settings: ghu is ForceLocalPort, ghv IgnorePortMismatch, ghw
        /// CheckMessageOrigin, ghx AllowEmptyLocalEngineId, ghy AllowCounterOverflow and ghz
        /// InterruptOnSocketError.
        /// </summary>
        protected internal bool ghu;
        protected internal bool ghv;
        protected internal bool ghw;
        protected internal bool ghx;
        protected internal bool ghy;
        protected internal bool ghz;
        /// <summary>
        /// j is the TrapPort that x sends to. gia is the LocalSendPort that nU checks, with -1
        /// meaning none.
        /// </summary>
        protected internal int j;
        protected internal int gia;
        /// <summary>
        /// N, gib and gid count v3 packets that ProcessSecurity rejects. Each count is published
        /// through v as the only entry of the object list.
        /// </summary>
        protected internal int N;
        protected internal int X;
        protected internal int gib;
        protected internal int gic;
        protected internal int gid;
        protected internal int V;
        /// <summary>
        /// Variable-binding list exposed by A(). Traps, lookups by OID and the error counters
        /// written by v all read or replace it.
        /// </summary>
        LnZ objects;
        /// <summary>
        /// c is true while nC waits for a reply, and ProcessIncoming and sV clear it. gif is the
        /// StorePasswords switch.
        /// </summary>
        internal bool c;
        internal bool gif;
        bool processOffline;
        bool getEmptyUserSecurityLevel;
        bool checkDiscoverResponseMessageType;
        bool checkSnmpVersion;
        bool ignoreDiscoveryRequestType;
        /// <summary>
        /// gik and gil are the message id and request id that an incoming reply must match in
        /// ProcessIncoming. gim is the highest request id accepted while IgnoreDuplicateResponse is
        /// on; it starts at -1.
        /// </summary>
        public long gik;
        public long gil;
        public long gim;
        /// <summary>
        /// s is the local engine id and gin the remote one. gio is the remote engine time, with 0
        /// meaning not yet known, so every assignment that could store 0 bumps it to 1.
        /// </summary>
        internal byte[] s, gin;
        internal long gio;
        /// <summary>
        /// gip is the TimeWindow used by CheckEngineAndTime (150 by default). F is the
        /// AllowSingleStepDiscovery switch.
        /// </summary>
        internal int gip;
        internal bool F;
        /// <summary>
        /// Values of the ResponseEngineBoots and ResponseEngineTime settings; both are -1 until
        /// set.
        /// </summary>
        internal int gis;
        internal int git;
        /// <summary>
        /// Fixed cache of 100 engine/user slots. A slot counts as free when its W is empty, and giv
        /// is the cursor that h uses to evict an entry when no slot is free.
        /// </summary>
        internal LnV[] giu;
        internal int giv;
        /// <summary>
        /// Level taken from the last v3 packet's flags alone: 0, 1 or 2, or -1 for an unknown user.
        /// It is read back through the PacketSecurityLevel setting.
        /// </summary>
        int packetSecurityLevel;
        /// <summary>
        /// AuthenticationKey and EncryptionKey from MF. ProcessSecurity accepts each one in place
        /// of a missing password, and reset (action 0) sets both to LfJ.X.
        /// </summary>
        public byte[] giz;
        public byte[] B;
        /// <summary>
        /// giq is IgnoreDuplicateResponse. gir is DecryptLogPackets, which makes sT log the decoded
        /// form of a packet instead of its raw bytes.
        /// </summary>
        internal bool giq = false;
        internal bool gir = false;
        int defaultMaxPacketSize = 65536;
        /// <summary>
        /// Bit value 1 of CompatibilityMode is reported by Cy. Bit value 2 is passed to w.c after
        /// each incoming packet passes security.
        /// </summary>
        int compatibilityMode = 0;
        protected internal LJK gix = null;
        /// <summary>
        /// Created by nf when EnableTCP is set and null otherwise. The TCP accessors at the end of
        /// the class forward to it.
        /// </summary>
        Lni tcpTransport = null;
        bool enableTcp = false;
        object owner = null;

        /// <summary>
        /// The order of steps matters. Both packets exist before J(0), g(1) and h(161) write into
        /// them, nC(0) runs the reset path, and all cache slots are filled before any lookup walks
        /// giu. The up-time starts at 0, the trap port at 162 and the remote port at 161.
        /// </summary>
        public LJp(object owner, object syncRoot) : base(owner, syncRoot)
        {
            this.owner = owner;
            giu = new LnV[100];
            objects = new LnZ();
            ghr = 0;
            c = processOffline = getEmptyUserSecurityLevel = false;
            gif = true;
            gik = gil = 0;
            gim = -1;
            ghs = 0;
            i = new Lnb();
            if (i != null)
            {
                i.L(this);
            }
            this.w = new Lnb();
            if (this.w != null)
            {
                this.w.L(this);
            }
            gio = 0;
            gip = 150;
            F = false;
            J(0);
            j = 162;
            gia = -1;
            ghu = true;
            ghv = false;
            ghw = true;
            ghy = false;
            ghz = true;
            giv = 0;
            gis = -1;
            git = -1;
            g(1);
            nC(0);
            h(161);
            for (int index = 0; index < 100; index++)
            {
                giu[index] = new LXd();
                giu[index].glt = this;
            }
            N = 0;
            X = 0;
            gib = 0;
            gic = 0;
            gid = 0;
            V = 0;
            packetSecurityLevel = 0;
            gix = new LJK(this, syncRoot);
            base.h(true);
            checkDiscoverResponseMessageType = false;
            checkSnmpVersion = true;
            ignoreDiscoveryRequestType = false;
            compatibilityMode = 0;
        }
        public static byte[] Y = LfC.LX("public");

        /// <summary>
        /// Maps a PDU error-status number to its name. Values outside 0 to 18, negatives included,
        /// give "&lt;unknown error&gt;". DispatchPacket passes the name to the hooks, and CX
        /// applies it to the last incoming packet.
        /// </summary>
        string ErrorStatusName(int errorStatus)
        {
            switch (errorStatus)
            {
                case 0:
                    return "noError";
                case 1:
                    return "tooBig";
                case 2:
                    return "noSuchName";
                case 3:
                    return "badValue";
                case 4:
                    return "readOnly";
                case 5:
                    return "genError";
                case 6:
                    return "noAccess";
                case 7:
                    return "wrongType";
                case 8:
                    return "wrongLength";
                case 9:
                    return "wrongEncoding";
                case 10:
                    return "wrongValue";
                case 11:
                    return "noCreation";
                case 12:
                    return "inconsistentValue";
                case 13:
                    return "resourceUnavailable";
                case 14:
                    return "commitFailed";
                case 15:
                    return "undoFailed";
                case 16:
                    return "authorizationError";
                case 17:
                    return "notWritable";
                case 18:
                    return "inconsistentName";
                default:
                    return "<unknown error>";
            }
        }

        public bool k()
        {
            return ghy;
        }

        public int W()
        {
            return V;
        }

        public void t(int value)
        {
            this.V = value;
        }

        /// <summary>
        /// Whether the engine is active depends on the transport: Cz asks the TCP transport when it
        /// is enabled, otherwise the base.
        /// </summary>
        public override bool HV()
        {
            return Cz();
        }

        /// <summary>
        /// When activating while inactive in role 1, Hu(0) is called first unless ForceLocalPort
        /// (ghu) is set.
        /// </summary>
        public override void He(bool active)
        {
            if (active && !this.HV() && ghs == 1)
            {
                if (!ghu)
                {
                    this.Hu(0);
                }
            }
            nQ(active);
        }

        public LnZ A()
        {
            return objects;
        }

        /// <summary>
        /// Compares td() before and after base.HB. Setting the same host again keeps the discovered
        /// remote engine id and time; a different host resets gin to LfJ.X and gio to 0.
        /// </summary>
        public override void HB(string host)
        {
            string previousHost = td();
            base.HB(host);
            if (!previousHost.Equals(td()))
            {
                gin = LfJ.X;
                gio = 0;
            }
        }

        /// <summary>
        /// Applies the same reset rule as HB to the remote port. When the port is unchanged,
        /// nothing is called, not even Tp.
        /// </summary>
        public void h(int port)
        {
            if (port != tS())
            {
                gin = LfJ.X;
                gio = 0;
                this.Tp(port);
            }
        }

        /// <summary>
        /// Stores an offset so that J() later returns upTime plus the growth of Lny.m()/10 since
        /// this call. For example, J(500) at Lny.m()=20000 stores -1500, and when Lny.m() reaches
        /// 25000, J() returns 1000.
        /// </summary>
        public void J(long upTime)
        {
            ght = upTime - Lny.m() / 10L;
        }

        public long J()
        {
            return ght + Lny.m() / 10L;
        }

        public byte[] P()
        {
            return this.s;
        }

        /// <summary>
        /// The local (s) and remote (gin) engine-id setters keep whatever LfC.r returns for the
        /// argument.
        /// </summary>
        public void m(byte[] engineId)
        {
            this.s = LfC.r(engineId);
        }

        public byte[] Q()
        {
            return gin;
        }

        public void f(byte[] engineId)
        {
            gin = LfC.r(engineId);
        }

        public int m()
        {
            return gis;
        }

        public int n()
        {
            return git;
        }

        /// <summary>
        /// Each branch matches one name with setting.L. When setting.r() is true the branch returns
        /// the current value as text; otherwise it applies the value and the method returns "".
        /// Names that match no branch go to the TCP transport when it is enabled, else to base.MF.
        /// Writing SourceAddress, SourcePort or DerivedKeyCacheStatus, or reading ShowCacheForUser
        /// or DataToSend, also reaches that fallback. The other one-way names (TrapTimeStamp64,
        /// PacketSecurityLevel, ProcessPacket, AuthenticationKey, EncryptionKey) just return "" in
        /// the unsupported direction.
        /// </summary>
        protected internal override string MF(Lfn setting)
        {
            if (setting.L("TimeWindow"))
            {
                if (!setting.r())
                {
                    this.gip = setting.n();
                }
                else
                {
                    return this.gip.ToString();
                }
            }
            else if (setting.L("TrapPort"))
            {
                if (!setting.r())
                {
                    this.j = setting.n();
                }
                else
                {
                    return this.j.ToString();
                }
            }
            else if (setting.L("TrapAgentAddress"))
            {
                if (!setting.r())
                {
                    // E accepts only an empty value or an IPv4 literal and throws 303 otherwise.
                    this.E(setting.m());
                }
                else
                {
                    return this.Cf() ?? "";
                }
            }
            else if (setting.L("TrapCommunity"))
            {
                if (!setting.r())
                {
                    this.k(setting.m());
                }
                else
                {
                    return this.CR() ?? "";
                }
            }
            else if (setting.L("TrapEnterprise"))
            {
                if (!setting.r())
                {
                    this.v(setting.m());
                }
                else
                {
                    return this.Cb() ?? "";
                }
            }
            else if (setting.L("ForceLocalPort"))
            {
                if (!setting.r())
                {
                    this.ghu = setting.J();
                }
                else
                {
                    return this.ghu.ToString();
                }
            }
            else if (setting.L("IgnorePortMismatch"))
            {
                if (!setting.r())
                {
                    this.ghv = setting.J();
                }
                else
                {
                    return this.ghv.ToString();
                }
            }
            else if (setting.L("CheckMessageOrigin"))
            {
                if (!setting.r())
                {
                    this.ghw = setting.J();
                }
                else
                {
                    return this.ghw.ToString();
                }
            }
            else if (setting.L("AllowCounterOverflow"))
            {
                if (!setting.r())
                {
                    this.ghy = setting.J();
                }
                else
                {
                    return this.ghy.ToString();
                }
            }
            else if (setting.L("ContextName"))
            {
                if (!setting.r())
                {
                    // The context name and engine id are converted with LfC.LX and set on the
                    // outgoing packet i. The Incoming variants write the same fields on w.
                    this.o(LfC.LX(setting.m()));
                }
                else
                {
                    return LfC.Lu(this.CP());
                }
            }
            else if (setting.L("ContextEngineId"))
            {
                if (!setting.r())
                {
                    this.I(LfC.LX(setting.m()));
                }
                else
                {
                    return LfC.Lu(this.CQ());
                }
            }
            else if (setting.L("IncomingContextName"))
            {
                if (!setting.r())
                {
                    this.w.gkk = LfC.LX(setting.m());
                }
                else
                {
                    return LfC.Lu(this.w.gkk);
                }
            }
            else if (setting.L("IncomingContextEngineId"))
            {
                if (!setting.r())
                {
                    this.w.gkl = LfC.LX(setting.m());
                }
                else
                {
                    return LfC.Lu(this.w.gkl);
                }
            }
            else if (setting.L("TrapTimeStamp64"))
            {
                // Read-only: the timestamp of the last received trap, taken from w.
                if (setting.r())
                {
                    return this.Cg().ToString();
                }
            }
            else if (setting.L("SysUpTime64"))
            {
                if (!setting.r())
                {
                    // setting.g() gives the new up-time, and J() counts on from it.
                    J(setting.g());
                }
                else
                {
                    return J().ToString();
                }
            }
            else if (setting.L("AllowEmptyLocalEngineId"))
            {
                if (!setting.r())
                {
                    this.ghx = setting.J();
                }
                else
                {
                    return ghx.ToString();
                }
            }
            else if (setting.L("ProcessOffline"))
            {
                if (!setting.r())
                {
                    processOffline = setting.J();
                }
                else
                {
                    return processOffline.ToString();
                }
            }
            else if (setting.L("GetEmptyUserSecurityLevel"))
            {
                if (!setting.r())
                {
                    getEmptyUserSecurityLevel = setting.J();
                }
                else
                {
                    return getEmptyUserSecurityLevel.ToString();
                }
            }
            else if (setting.L("ProcessPacket"))
            {
                if (!setting.r())
                {
                    // The value has three comma-separated tokens: source address, source port,
                    // then data decoded by LfC.LC and LfC.t. int.Parse throws on a non-numeric
                    // port.
                    LXf tokens = new LXf(setting.E(), ",");
                    string sourceAddress = tokens.k();
                    int sourcePort = int.Parse(tokens.k());
                    System.Byte[] data = LfC.t(8, LfC.LC(tokens.k()));
                    // Held under ffu, the same lock nC takes while building and sending an action.
                    lock (ffu)
                    {
                        // The data may hold several packets back to back. Each pass reads the
                        // length that the LbX reader reports after hh(1), treats that many bytes
                        // as one packet, keeps the rest, and stops when nothing is left.
                        while (data.Length != 0)
                        {
                            LbX reader = new LbX(data);
                            reader.hh(1);
                            System.Byte[] packet = new Lfy(data, 0, reader.ht()).W();
                            data = new Lfy(data, packet.Length, data.Length - packet.Length).W();
                            ProcessIncoming(packet, sourceAddress, sourcePort);
                        }
                    }
                }
            }
            else if (setting.L("PacketSecurityLevel"))
            {
                if (setting.r())
                {
                    return packetSecurityLevel.ToString();
                }
            }
            else if (setting.L("ResponseEngineBoots"))
            {
                if (!setting.r())
                {
                    gis = setting.n();
                }
                else
                {
                    return gis.ToString();
                }
            }
            else if (setting.L("ResponseEngineTime"))
            {
                if (!setting.r())
                {
                    git = setting.n();
                }
                else
                {
                    return git.ToString();
                }
            }
            else if (setting.L("AuthenticationKey"))
            {
                if (!setting.r())
                {
                    // Keys are decoded by LfC.LC and LfC.t, the same way as ProcessPacket data.
                    // There is no read branch, so reading returns "".
                    giz = LfC.t(8, LfC.LC(setting.m()));
                }
            }
            else if (setting.L("EncryptionKey"))
            {
                if (!setting.r())
                {
                    B = LfC.t(8, LfC.LC(setting.m()));
                }
            }
            else if (setting.L("StorePasswords"))
            {
                if (setting.r())
                {
                    return Ch().ToString();
                }
                else
                {
                    // Turning StorePasswords off also scrubs the cached passwords (see nn).
                    this.nn(setting.J());
                }
            }
            else if (setting.L("CheckDiscoverResponseMessageType"))
            {
                if (!setting.r())
                {
                    checkDiscoverResponseMessageType = setting.J();
                }
                else
                {
                    return checkDiscoverResponseMessageType.ToString();
                }
            }
            else if (setting.L("CheckSNMPVersion"))
            {
                if (!setting.r())
                {
                    checkSnmpVersion = setting.J();
                }
                else
                {
                    return checkSnmpVersion.ToString();
                }
            }
            else if (setting.L("IgnoreDiscoveryRequestType"))
            {
                if (!setting.r())
                {
                    ignoreDiscoveryRequestType = setting.J();
                }
                else
                {
                    return ignoreDiscoveryRequestType.ToString();
                }
            }
            else
            {
                if (setting.L("SourceAddress") && setting.r())
                {
                    return this.w.X;
                }
                if (setting.L("SourcePort") && setting.r())
                {
                    return this.w.O.ToString();
                }
                if (setting.L("MsgMaxSize"))
                {
                    if (!setting.r())
                    {
                        // b also calls HC when the new size exceeds Z().
                        this.b(setting.n());
                    }
                    else
                    {
                        return this.CW().ToString();
                    }
                }
                else if (setting.L("ShowCacheForUser") && !setting.r())
                {
                    // Reports every cached slot whose user name equals the given text through hook
                    // T.
                    this.ReportCachedEngines(setting.m());
                }
                else if (setting.L("LocalSendPort"))
                {
                    if (!setting.r())
                    {
                        // Applies to one send only, because nr resets gia to -1 after using it.
                        gia = setting.n();
                    }
                    else
                    {
                        return gia.ToString();
                    }
                }
                else if (setting.L("CompatibilityMode"))
                {
                    if (setting.r())
                    {
                        return compatibilityMode.ToString();
                    }
                    else
                    {
                        compatibilityMode = setting.n();
                    }
                }
                else if (setting.L("EnableTCP"))
                {
                    if (setting.r())
                    {
                        return CV().ToString();
                    }
                    else
                    {
                        // nf throws while the engine is active, so EnableTCP must be changed
                        // before activation.
                        nf(setting.J());
                    }
                }
                else if (setting.L("AllowSingleStepDiscovery"))
                {
                    if (setting.r())
                    {
                        return F.ToString();
                    }
                    else
                    {
                        F = setting.J();
                    }
                }
                else if (setting.L("DataToSend") && !setting.r())
                {
                    // Sends raw bytes decoded by LfC.Lq through nU, without building a packet or
                    // calling sT.
                    nU(LfC.Lq(setting.m()));
                }
                else if (setting.L("IgnoreDuplicateResponse"))
                {
                    if (setting.r())
                        return giq.ToString();
                    else
                        giq = setting.J();
                }
                else if (setting.L("DecryptLogPackets"))
                {
                    if (setting.r())
                        return gir.ToString();
                    else
                        gir = setting.J();
                }
                else if (setting.L("DerivedKeyCacheSize"))
                {
                    // Acts on the static LnV.gls, so the size is shared by every instance in the
                    // process.
                    if (setting.r())
                        return LnV.gls.f().ToString();
                    else
                        LnV.gls.I(setting.n());
                }
                else
                {
                    if (setting.L("DerivedKeyCacheStatus") && setting.r())
                    {
                        return LnV.gls.d();
                    }
                    if (setting.L("InterruptOnSocketError"))
                    {
                        if (!setting.r())
                        {
                            this.ghz = setting.J();
                        }
                        else
                        {
                            return ghz.ToString();
                        }
                    }
                    else
                    {
                        return this.enableTcp ? tcpTransport.S(setting) : base.MF(setting);
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// HX and d both run the reset path nC(0). The short methods that follow start actions 2,
        /// 1, 7 and 3 with whatever i already holds.
        /// </summary>
        public override void HX()
        {
            nC(0);
        }

        public void f()
        {
            nC(2);
        }

        public void y()
        {
            nC(1);
        }

        public void b()
        {
            nC(7);
        }

        public void g()
        {
            nC(3);
        }

        /// <summary>
        /// Sends a v3 trap as the given user. Auth protocol must be 0 to 4 and privacy 0 to 5, and
        /// a local engine id is required unless AllowEmptyLocalEngineId is set. The credentials go
        /// onto i, then into the cache slot for local engine and user. If no such slot exists and
        /// the local engine is not cached, engine and user are added; a cached engine without this
        /// user gets nothing. After x, user and both passwords on i are cleared, but the version
        /// stays 3 and protocols stay set.
        /// </summary>
        public void U(string host, string trapOid, string user, int authProtocol, string authPassword, int privProtocol, string privPassword)
        {
            lock (ffu)
            {
                if (authProtocol < 0 || authProtocol > 4)
                {
                    throw new Lfg(331, "Unknown authentication protocol.");
                }
                if (privProtocol < 0 || privProtocol > 5)
                {
                    throw new Lfg(332, "Unknown encryption algorithm.");
                }
                if (this.s.Length == 0 && !ghx)
                {
                    throw new Lfg(324, "LocalEngineId must be set before sending a secure trap.");
                }
                this.P(3);
                this.y(user);
                this.HD(authProtocol);
                this.HM(authPassword);
                this.Ha(privProtocol);
                this.HN(privPassword);
                int userIndex = I(this.s, LfC.LX(user));
                if (userIndex > -1)
                {
                    giu[userIndex].L(this.s, authProtocol, LfC.LX(authPassword), privProtocol, LfC.LX(privPassword));
                }
                else
                {
                    if (this.s.Length != 0 && r(this.s) < 0)
                    {
                        k(this.s, -1, -1);
                        O(user, this.s, authProtocol, authPassword, privProtocol, privPassword);
                    }
                }
                x(host, trapOid);
                this.y("");
                this.HM("");
                this.HN("");
            }
        }

        public string Q(string oid)
        {
            return U(oid, false);
        }

        /// <summary>
        /// Walks the object list for an exact OID string match and returns the first match's value
        /// through LfC.Lu. With no match, allowMissing gives "", otherwise error 322 is thrown.
        /// </summary>
        public string U(string oid, bool allowMissing)
        {
            for (int index = 0; index < A().Count; index++)
            {
                string itemOid = ((Lnr)A()[index]).Hu();
                if (oid == itemOid)
                {
                    return LfC.Lu(((Lnr)A()[index]).TY());
                }
            }
            if (allowMissing)
            {
                return "";
            }
            else
            {
                throw new Lfg(322, "OID does not exist.");
            }
        }

        /// <summary>
        /// Sends a response (action 4). The base is pointed at host and port through HB and h,
        /// which reset the discovered remote engine when either changes, and request id, community
        /// and error fields are loaded into i.
        /// </summary>
        public void g(string host, int port, int requestId, string community, int errorStatus, int errorIndex)
        {
            HB(host);
            h(port);
            g(requestId);
            k(community);
            this.i.S = errorStatus;
            this.i.u = errorIndex;
            this.nC(4);
        }

        /// <summary>
        /// v3 variant of the response: it loads credentials and message id into i and sends with an
        /// empty community through g. The finally block clears user, passwords and protocols even
        /// when sending throws; the version is left at 3.
        /// </summary>
        public void R(string host, int port, int requestId, int messageId, int errorStatus, int errorIndex, string user, int authProtocol, string authPassword, int privProtocol, string privPassword)
        {
            lock (ffu)
            {
                P(3);
                y(user);
                HM(authPassword);
                HD(authProtocol);
                HN(privPassword);
                Ha(privProtocol);
                this.i.a = messageId;
                try
                {
                    g(host, port, requestId, "", errorStatus, errorIndex);
                }
                finally
                {
                    y("");
                    HM("");
                    HD(0);
                    HN("");
                    Ha(0);
                }
            }
        }

        public void d()
        {
            HX();
        }

        /// <summary>
        /// Returns the first slot whose engine id matches, skipping free slots, or -1. An engine
        /// with several users has several slots, so this finds only the first one.
        /// </summary>
        internal int r(byte[] engineId)
        {
            int index = 0;
            while (index < 100)
            {
                if (giu[index].W.Length == 0)
                {
                }
                else
                {
                    if (LfC.P(giu[index].W, engineId))
                    {
                        return index;
                    }
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Returns the slot for an engine/user pair, or -1. Free slots are skipped.
        /// </summary>
        internal int I(byte[] engineId, byte[] user)
        {
            int index = 0;
            while (index < 100)
            {
                if (giu[index].W.Length == 0)
                {
                }
                else
                {
                    if (LfC.P(giu[index].W, engineId))
                    {
                        if (LfC.P(giu[index].Q, user))
                        {
                            return index;
                        }
                    }
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Returns the lowest free slot. When all 100 are in use, it advances giv and clears that
        /// slot, so eviction is round-robin starting at slot 1 and can drop any entry, including an
        /// engine's first slot.
        /// </summary>
        internal int h()
        {
            int index = 0;
            while (index < 100)
            {
                if (giu[index].W.Length == 0)
                {
                    return index;
                }
                index++;
            }
            giv = (giv + 1) % 100;
            giu[giv].f();
            return giv;
        }

        /// <summary>
        /// Adds an engine and fails with 324 if any slot already holds this id. The slot comes from
        /// h, so adding to a full cache evicts an entry.
        /// </summary>
        public void k(byte[] engineId, int engineBoots, int engineTime)
        {
            int slot;
            for (int index = 0; index < 100; index++)
            {
                if (LfC.P(giu[index].W, engineId))
                {
                    throw new Lfg(324, "Engine already exists.");
                }
            }
            slot = h();
            giu[slot].k(engineId, engineBoots, engineTime);
        }

        /// <summary>
        /// Adds a user to an engine that must already be cached. If the engine's first slot has no
        /// user yet, that slot takes the user. Otherwise a new slot is taken and given the engine
        /// slot's gli value, so the new entry shares the engine's clock.
        /// </summary>
        public void O(string user, byte[] engineId, int authProtocol, string authPassword, int privProtocol, string privPassword)
        {
            int engineIndex, slot;
            if (authProtocol < 0 || authProtocol > 4)
            {
                throw new Lfg(331, "Unknown authentication protocol.");
            }
            if (privProtocol < 0 || privProtocol > 5)
            {
                throw new Lfg(332, "Unknown encryption algorithm.");
            }
            if (!(-1 == I(engineId, LfC.LX(user))))
            {
                throw new Lfg(326, "User already exists.");
            }
            engineIndex = r(engineId);
            if (engineIndex == -1)
            {
                throw new Lfg(324, "Engine does not exist.");
            }
            if (giu[engineIndex].Q.Length == 0)
            {
                giu[engineIndex].Q = LfC.r(LfC.LX(user));
                giu[engineIndex].L(engineId, authProtocol, LfC.LX(authPassword), privProtocol, LfC.LX(privPassword));
            }
            else
            {
                long engineTime = giu[engineIndex].gli;
                slot = h();
                giu[slot].gli = engineTime;
                giu[slot].Q = LfC.r(LfC.LX(user));
                giu[slot].L(engineId, authProtocol, LfC.LX(authPassword), privProtocol, LfC.LX(privPassword));
            }
        }

        /// <summary>
        /// Frees every slot of the engine, whatever its user.
        /// </summary>
        public void U(byte[] engineId)
        {
            int index = 0;
            while (index < 100)
            {
                if (LfC.P(giu[index].W, engineId))
                {
                    giu[index].f();
                }
                index++;
            }
        }

        /// <summary>
        /// Frees only the slots that match both the engine and the user.
        /// </summary>
        public void k(string user, byte[] engineId)
        {
            int index = 0;
            while (index < 100)
            {
                if (LfC.P(giu[index].W, engineId) && LfC.P(giu[index].Q, LfC.LX(user)))
                {
                    giu[index].f();
                }
                index++;
            }
        }

        /// <summary>
        /// Reports every cached slot through hook T.
        /// </summary>
        public void I()
        {
            ReportCachedEngines(null);
        }

        public void Ck()
        {
            int index = 0;
            while (index < 100)
            {
                giu[index].f();
                index++;
            }
        }

        /// <summary>
        /// Calls n(true) on every slot; the result is always 0.
        /// </summary>
        public int CC()
        {
            int index = 0;
            while (index < 100)
            {
                giu[index].n(true);
                index++;
            }
            return 0;
        }

        public void k(string community)
        {
            i.f = LfC.LX(community);
        }

        public string CR()
        {
            return LfC.Lu(i.f);
        }

        /// <summary>
        /// When the new size exceeds Z(), HC is called with it as well.
        /// </summary>
        public void b(int size)
        {
            i.V = size;
            if (size > Z())
            {
                HC(size);
            }
        }

        public int CW()
        {
            return i.V;
        }

        public string Ce()
        {
            return LfC.Lu(i.gks.Q);
        }

        /// <summary>
        /// The user name and passwords are stored on i.gks as bytes through LfC.LX, and the getters
        /// convert them back with LfC.Lu.
        /// </summary>
        public void y(string user)
        {
            i.gks.Q = LfC.LX(user);
        }

        public string Cu()
        {
            return LfC.Lu(i.gks.gle);
        }

        public virtual void HM(string password)
        {
            i.gks.gle = LfC.LX(password);
        }

        public string Cl()
        {
            return LfC.Lu(i.gks.X);
        }

        public virtual void HN(string password)
        {
            i.gks.X = LfC.LX(password);
        }

        /// <summary>
        /// An auth protocol of 0 reads back as 1, so an unset protocol and protocol 1 look the same
        /// to callers, including the default sq.
        /// </summary>
        public int CA()
        {
            if (i.gks.i == 0)
                return 0x1;
            else
                return i.gks.i;
        }

        public virtual void HD(int protocol)
        {
            i.gks.i = protocol;
        }

        public int CJ()
        {
            return i.gks.glf;
        }

        public virtual void Ha(int protocol)
        {
            i.gks.glf = protocol;
        }

        internal System.Byte[] CP()
        {
            return i.gkk;
        }

        internal void o(System.Byte[] contextName)
        {
            i.gkk = contextName;
        }

        internal System.Byte[] CQ()
        {
            return i.gkl;
        }

        internal void I(System.Byte[] contextEngineId)
        {
            i.gkl = contextEngineId;
        }

        /// <summary>
        /// Any version other than 1, 2 and 3 silently becomes v1.
        /// </summary>
        public void P(int version)
        {
            switch (version)
            {
                case 1:
                    this.i.gkm = SnmpV1;
                    break;
                case 2:
                    this.i.gkm = SnmpV2c;
                    break;
                case 3:
                    this.i.gkm = SnmpV3;
                    break;
                default:
                    this.i.gkm = SnmpV1;
                    break;
            }
        }

        /// <summary>
        /// Reverse of P. An unexpected stored code reads back as 0.
        /// </summary>
        public int Cm()
        {
            switch (this.i.gkm)
            {
                case SnmpV1:
                    return 1;
                case SnmpV2c:
                    return 2;
                case SnmpV3:
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// These getters read the error fields of the last incoming packet w, not of i.
        /// </summary>
        public int Cs()
        {
            return this.w.u;
        }

        public int CO()
        {
            return this.w.S;
        }

        public string CX()
        {
            return ErrorStatusName(this.w.S);
        }

        /// <summary>
        /// The request id is set on i through r, and Cn reads it back through d.
        /// </summary>
        public void g(int requestId)
        {
            this.i.r(requestId);
        }

        public int Cn()
        {
            return this.i.d();
        }

        /// <summary>
        /// After trimming with LfC.L, an empty value is stored as is. Otherwise only an IPv4
        /// literal is accepted and stored in the form IPAddress.ToString gives; an IPv6 literal or
        /// host name throws 303. Parse exceptions are caught only so that they reach the same
        /// throw.
        /// </summary>
        public void E(string address)
        {
            string trimmed = LfC.L(address);
            if (trimmed.Length == 0)
            {
                i.l = trimmed;
            }
            else
            {
                try
                {
                    System.Net.IPAddress parsed = System.Net.IPAddress.Parse(trimmed);
                    if (parsed.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        i.l = parsed.ToString();
                        return;
                    }
                }
                catch (System.Exception)
                {
                }
                throw new Lfg(303, "Value must be an IPv4 address.");
            }
        }

        public string Cf()
        {
            return i.l;
        }

        public bool Cy()
        {
            return (this.compatibilityMode & 1) == 1;
        }

        internal void v(string enterprise)
        {
            i.gkh = enterprise;
        }

        internal string Cb()
        {
            return i.gkh;
        }

        /// <summary>
        /// Sets the v1 trap timestamp on i; x passes J() at send time.
        /// </summary>
        internal void nl(long timeStamp)
        {
            this.i.i = timeStamp;
        }

        internal long Cg()
        {
            return this.w.W();
        }

        internal int Cd()
        {
            return defaultMaxPacketSize;
        }

        internal bool Ch()
        {
            return gif;
        }

        /// <summary>
        /// Turning storage off replaces each non-empty cached password with a one-byte array rather
        /// than emptying it, so the Length != 0 tests in ProcessSecurity still see the slot as
        /// having auth or privacy. Turning it back on restores nothing. Passing the current value
        /// returns at once.
        /// </summary>
        internal void nn(bool store)
        {
            if (gif == store) return;
            this.gif = store;
            if (!this.gif)
            {
                for (int index = 0; index < 100; index++)
                {
                    if (giu[index].gle.Length != 0)
                        giu[index].gle = new byte[1];
                    if (giu[index].X.Length != 0)
                        giu[index].X = new byte[1];
                }
            }
        }

        /// <summary>
        /// Replaces the whole object list with a single item of type 65 at the given OID, holding
        /// count as text through LfC.LC. ProcessSecurity and DispatchPacket use it to place an
        /// error counter in the next reply.
        /// </summary>
        internal void v(string oid, int count)
        {
            A().Clear();
            Lnr item = new Lnr();
            item.W(65);
            item.k(oid);
            item.A(LfC.LC(count.ToString() ?? ""));
            A().Add(item);
        }

        /// <summary>
        /// Starts v3 discovery: action 9 when an auth password is set on i, else action 8.
        /// </summary>
        public void CI()
        {
            P(3);
            if (i.gks.gle.Length != 0)
            {
                this.nC(9);
            }
            else
            {
                this.nC(8);
            }
        }

        /// <summary>
        /// Loads the bulk fields that DispatchPacket later passes to hooks as nonRepeaters and
        /// maxRepetitions, then runs action 6.
        /// </summary>
        public void g(int nonRepeaters, int maxRepetitions)
        {
            i.N = nonRepeaters;
            i.j = maxRepetitions;
            this.nC(6);
        }

        /// <summary>
        /// Sends a trap to host on the TrapPort. Symbolic names matched through LfC.Z are replaced
        /// by OIDs under 1.3.6.1.6.3.1.1.5. clearAfterSend records whether the object list started
        /// empty; only then is it cleared after sending, so objects the caller supplied are kept.
        /// </summary>
        public void x(string host, string trapOid)
        {
            bool clearAfterSend = A().Count == 0;
            if (trapOid.Length == 0)
            {
                throw new Lfg(322, "Invalid Trap OID.");
            }
            if (LfC.Z(trapOid, "coldstart"))
            {
                trapOid = "1.3.6.1.6.3.1.1.5.1";
            }
            else if (LfC.Z(trapOid, "warmstart"))
            {
                trapOid = "1.3.6.1.6.3.1.1.5.2";
            }
            else if (LfC.Z(trapOid, "linkdown"))
            {
                trapOid = "1.3.6.1.6.3.1.1.5.3";
            }
            else if (LfC.Z(trapOid, "linkup"))
            {
                trapOid = "1.3.6.1.6.3.1.1.5.4";
            }
            else if (LfC.Z(trapOid, "authenticationfailure"))
            {
                trapOid = "1.3.6.1.6.3.1.1.5.5";
            }
            else if (LfC.Z(trapOid, "egpneighborloss"))
            {
                trapOid = "1.3.6.1.6.3.1.1.5.6";
            }
            else if (LfC.Z(trapOid, "enterprisespecific"))
            {
                trapOid = "1.3.6.1.6.3.1.1.5.7";
            }
            // v1 traps carry an enterprise and generic and specific numbers instead of a trap OID.
            // For "linkup" → "1.3.6.1.6.3.1.1.5.4", start is 17+1=18 and the text after it is "4",
            // so generic is 3 and specific 0. Any other OID text is read as generic.specific, so
            // "6.12" gives 6 and 12; int.Parse throws if either part is not a number.
            if (this.Cm() == 1)
            {
                if (trapOid.StartsWith("1.3.6.1.6.3.1.1.5", System.StringComparison.Ordinal))
                {
                    this.v("1.3.6.1.6.3.1.1.5");
                    int start = "1.3.6.1.6.3.1.1.5".Length + 1;
                    int end = trapOid.IndexOf('.', start);
                    string genericTrap = end == -1 ? LfC.I(trapOid, start) : LfC.SO(trapOid, start, end);
                    this.i.q = int.Parse(genericTrap) - 1;
                    this.i.gki = 0;
                }
                else
                {
                    int dot = trapOid.IndexOf(".", System.StringComparison.Ordinal);
                    this.i.q = int.Parse(dot >= 0 ? LfC.SO(trapOid, 0, dot) : trapOid);
                    this.i.gki = dot >= 0 ? int.Parse(LfC.I(trapOid, (dot + 1))) : 0;
                }
                nl(J());
            }
            else
            {
                // For v2c and v3, sysUpTime and the trap OID are added only when the caller
                // supplied no objects; otherwise the objects are sent as given.
                if (A().Count == 0)
                {
                    Lnr upTime = new Lnr();
                    upTime.W(67);
                    upTime.k("1.3.6.1.2.1.1.3.0");
                    upTime.A(LfC.LX(J().ToString() ?? ""));
                    A().Add(upTime);
                    Lnr trap = new Lnr();
                    trap.W(6);
                    trap.k("1.3.6.1.6.3.1.1.4.1.0");
                    trap.A(LfC.LX(trapOid));
                    A().Add(trap);
                }
            }
            // base.HB and Tp bypass HB and h, so a trap does not reset the discovered remote
            // engine id or time. It does leave the remote port set to the trap port.
            base.HB(host);
            Tp(j);
            this.nC(5);
            if (clearAfterSend)
            {
                A().Clear();
            }
        }

        /// <summary>
        /// Runs one action under ffu. Starting a new action while ghr is non-zero fails with 307,
        /// except reset (0), which may run at any time.
        /// </summary>
        internal void nC(int action)
        {
            lock (ffu)
            {
                if (this.ghr != 0 && action != 0)
                {
                    throw new Lfg(307, "Busy performing current action.");
                }
                // Secure discovery with an auth password and no remote engine id needs a positive
                // timeout. It first runs plain discovery (8) in a nested call; ghr is still 0, so
                // the busy check passes. gio is zeroed beforehand, so if the nested discovery set
                // it (single-step discovery) the action ends there; otherwise it continues as
                // action 9.
                if (action == 9 && this.i.gks.gle.Length != 0 && this.gin.Length == 0)
                {
                    if (((Lrm)this).n() == 0)
                    {
                        throw new Lfg(312, "Timeout must be positive for the requested operation.");
                    }
                    this.gio = 0;
                    nC(8);
                    if (this.gio != 0) return;
                }
                CheckActionRole(action);
                try
                {
                    // ghr is set before activation. The finally block returns it to 0 on every
                    // exit, including the invalid-code throw.
                    this.ghr = action;
                    if (action != 0 && !this.HV())
                    {
                        He(true);
                    }
                    System.Byte[] packet = LfJ.X;
                    System.Byte[] logged;
                    switch (action)
                    {
                        // Reset deactivates, empties the objects, clears the waiting flag, resets
                        // both packets and drops the AuthenticationKey and EncryptionKey. Its
                        // return still runs the finally block.
                        case 0:
                            if (this.HV())
                            {
                                He(false);
                            }
                            A().Clear();
                            this.c = false;
                            i.y(true);
                            w.y(true);
                            giz = LfJ.X;
                            B = LfJ.X;
                            return;
                        // Request-type actions are stamped with the remote engine id gin.
                        // Responses, traps and reports (4, 5, 10, 11) are stamped with the local
                        // id s.
                        case 1:
                        case 2:
                        case 3:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                            i.gks.J(this.gin);
                            packet = this.i.g(action);
                            break;
                        case 4:
                        case 5:
                        case 10:
                        case 11:
                            i.gks.J(this.s);
                            packet = this.i.g(action);
                            break;
                        default:
                            this.ghr = 0;
                            throw new Lfg(702, "Invalid Action code");
                    }
                    // With DecryptLogPackets on, the log gets i.g(), the decoded form, instead of
                    // the bytes actually sent.
                    logged = this.gir ? this.i.g() : packet;
                    sT(logged, DirectionOutgoing, td(), tS());
                    // For role 1 with a positive timeout, c is raised and NY is called before nU.
                    // A reply handled while sending therefore already sees the waiting flag.
                    if (((Lrm)this).n() > 0 && this.ghs == 1)
                    {
                        this.c = true;
                        NY();
                    }
                    // ProcessOffline builds and logs the packet but does not send it; the wait
                    // below still runs.
                    if (!this.processOffline)
                    {
                        nU(packet);
                    }
                    if (((Lrm)this).n() > 0 && this.ghs == 1)
                    {
                        // Loops on Lrm.Ck until c is cleared, either by ProcessIncoming after a
                        // matching reply or by sV on a socket error.
                        while (this.c)
                        {
                            ((Lrm)this).Ck();
                        }
                    }
                }
                finally
                {
                    // However the action ended, the waiting flag and ghr are cleared, and then Mz
                    // and LfJ.A are called.
                    if (((Lrm)this).n() > 0 && this.ghs == 1)
                    {
                        this.c = false;
                    }
                    this.ghr = 0;
                    Mz();
                    ((LfJ)this).A();
                }
            }
        }

        /// <summary>
        /// Role 0 permits everything, and reset is always permitted. Role 1 permits codes 1 to 11
        /// except 4 and 5. Role 2 permits only 4, 5, 10 and 11. Any other role value permits only
        /// reset.
        /// </summary>
        private void CheckActionRole(int action)
        {
            if (this.ghs == 0)
                return;
            if (action == 0)
                return;
            switch (this.ghs)
            {
                case 1:
                    switch (action)
                    {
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
                    break;
                case 2:
                    switch (action)
                    {
                        case 4:
                        case 5:
                        case 10:
                        case 11:
                            return;
                    }
                    break;
            }
            throw new Lfg(319, "Operation not permitted in current role.");
        }

        /// <summary>
        /// The same check for received PDU types. Role 1 accepts GetRequest, Response, Trap,
        /// InformRequest, TrapV2 and Report; role 2 accepts GetRequest, GetNextRequest, SetRequest,
        /// GetBulkRequest and Report. A refusal throws 319, which ProcessIncoming only records with
        /// f.
        /// </summary>
        internal void nh(int pduType)
        {
            if (ghs == 0)
                return;
            switch (this.ghs)
            {
                case 1:
                    switch (pduType)
                    {
                        case PduGetRequest:
                        case PduResponse:
                        case PduTrap:
                        case PduInformRequest:
                        case PduTrapV2:
                        case PduReport:
                            return;
                    }
                    break;
                case 2:
                    switch (pduType)
                    {
                        case PduGetRequest:
                        case PduGetNextRequest:
                        case PduSetRequest:
                        case PduGetBulkRequest:
                        case PduReport:
                            return;
                    }
                    break;
            }
            throw new Lfg(319, "Operation not permitted in current role.");
        }

        /// <summary>
        /// A null user reports every cached slot; otherwise only slots whose user text equals it.
        /// Adding LfC.L() to the slot's gli gives a value with boots above bit 31 and time in the
        /// low 31 bits. For example, (2&lt;&lt;31)+100 yields boots 2 and time 100.
        /// </summary>
        private void ReportCachedEngines(string user)
        {
            int index = 0;
            while (index < 100)
            {
                if (giu[index].W.Length != 0 && (user == null || user.Equals(LfC.Lu(giu[index].Q))))
                {
                    long engineState = giu[index].gli + LfC.L();
                    int engineBoots = (int)(engineState >> 31);
                    int engineTime = (int)(engineState & 2147483647);
                    T(giu[index].W, engineBoots, engineTime, LfC.Lu(giu[index].Q), LnV.r(giu[index].i), LfC.Lu(giu[index].gle), LnV.b(giu[index].glf), LfC.Lu(giu[index].X));
                }
                index++;
            }
        }

        /// <summary>
        /// Returns true to reject a v3 packet, setting gkp to 4 for an engine-id problem or 2 for a
        /// timing problem; v1 and v2c always pass. Responses, traps and reports are checked against
        /// the remote engine (gin, gio). Requests and informs are checked against the local engine
        /// s with a local time of 0. Any other PDU type leaves the expected id null and so fails
        /// with 4.
        /// </summary>
        private bool CheckEngineAndTime(Lnb packet)
        {
            if (!(packet.gkm == SnmpV3))
            {
                return false;
            }
            else
            {
                long localTime = 0;
                System.Byte[] expectedEngineId = null;
                switch (packet.gko)
                {
                    case PduResponse:
                    case PduTrap:
                    case PduTrapV2:
                    case PduReport:
                        expectedEngineId = LfC.r(gin);
                        localTime = gio;
                        break;
                    case PduGetRequest:
                    case PduGetNextRequest:
                    case PduSetRequest:
                    case PduGetBulkRequest:
                    case PduInformRequest:
                        expectedEngineId = LfC.r(s);
                        localTime = 0;
                        break;
                }
                // An empty packet engine id, an empty expected id and a mismatch all count as an
                // unknown engine.
                if (!(packet.gks.W.Length != 0 && expectedEngineId != null && expectedEngineId.Length != 0) || !LfC.P(packet.gks.W, expectedEngineId))
                {
                    packet.gkp = 4;
                    return true;
                }
                else
                {
                    if ((packet.gkn & FlagAuth) != 0)
                    {
                        // Only authenticated packets are time-checked. With TimeWindow 150 and gio
                        // 1000, a packet time of 1100 passes, 1200 fails (1000+150 < 1200), 840
                        // fails (840+150 < 1000), and 0 always fails. For requests the local time
                        // is 0, so any packet time above 150 fails.
                        if (!(packet.gks.gli != 0 && packet.gks.gli + gip >= localTime) || localTime + gip < packet.gks.gli)
                        {
                            packet.gkp = 2;
                            return true;
                        }
                        // On success gio takes the packet's time, with 0 bumped to 1 so that 0
                        // keeps meaning unknown.
                        if (LfC.P(packet.gks.W, expectedEngineId))
                        {
                            gio = packet.gks.gli;
                            if (gio == 0)
                                gio++;
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Sets packet.G, the security level applied to w: 0 for none, 1 for authenticated, 2 for
        /// authenticated and private, -1 for an unknown user; v1 and v2c stay at 0. Hooks pe and sq
        /// may change the level and supply passwords, and the signature check runs last. Every
        /// rejection throws Lfg, and ProcessIncoming records it and still dispatches the packet.
        /// </summary>
        private void ProcessSecurity(Lnb packet, byte[] data, string address, int port)
        {
            packet.G = 0;
            if (packet.gkm < SnmpV3)
            {
            }
            else
            {
                bool signed = (packet.gkn & FlagAuth) != 0;
                bool encrypted = (packet.gkn & FlagPriv) != 0;
                // Flag consistency: a signed packet must carry a signature, an encrypted one a
                // privacy parameter, and encryption without authentication is refused.
                if (signed && packet.gku.Length == 0)
                {
                    throw new Lfg(310, "User authentication failed (incoming packet claims to be signed but it is missing the signature).");
                }
                if (encrypted && packet.gkv.Length == 0)
                {
                    throw new Lfg(323, "User authentication failed (incoming packet claims to be encrypted but it is missing the privacy parameter).");
                }
                if (encrypted && !signed)
                {
                    throw new Lfg(320, "Bad packet. Encryption can only be used on authenticated packets.");
                }
                // B and gkw start as the engine/user slot. For an unknown user, gkw is changed
                // below to the engine's first slot.
                packet.B = I(packet.gks.W, packet.gks.Q);
                packet.gkw = packet.B;
                // For a known user, the cached credentials replace the packet's, but the packet's
                // own engine time is kept. The level follows what is cached: 1 with an auth
                // password, 2 with a privacy password as well. An unencrypted packet during action
                // 9 stays at 1.
                if (packet.B > -1)
                {
                    long engineTime = packet.gks.gli;
                    packet.gks.f(giu[packet.B]);
                    packet.gks.gli = engineTime;
                    if (giu[packet.B].gle.Length != 0)
                    {
                        packet.G++;
                        if (giu[packet.B].X.Length != 0)
                        {
                            if (!encrypted && ghr == 9)
                            {
                            }
                            else
                            {
                                packet.G++;
                            }
                        }
                    }
                }
                else
                {
                    // For an unknown user, a non-empty name other than "initial" (compared through
                    // LfC.LJ) gets level -1 unless the role is 1. Otherwise the level follows the
                    // packet flags.
                    if (packet.gks.Q.Length != 0 && !LfC.LJ(packet.gks.Q).Equals("initial") && !(ghs == 1))
                    {
                        packet.G = -1;
                    }
                    else if (signed)
                    {
                        packet.G++;
                        if (encrypted)
                        {
                            packet.G++;
                        }
                    }
                    packet.gkw = r(packet.gks.W);
                }
                // packetSecurityLevel follows the same rule but always uses the flags, even for a
                // cached user.
                if (packet.gks.Q.Length != 0 && !LfC.LJ(packet.gks.Q).Equals("initial") && !(ghs == 1))
                {
                    packetSecurityLevel = -1;
                }
                else
                {
                    packetSecurityLevel = 0;
                    if (signed)
                    {
                        packetSecurityLevel++;
                        if (encrypted)
                        {
                            packetSecurityLevel++;
                        }
                    }
                }
                int[] securityLevel = { packet.G };
                string userName = LfC.Lu(packet.gks.Q);
                // Hook pe may raise or lower the level through the one-element array. It is called
                // for an empty user name only when GetEmptyUserSecurityLevel is on.
                if (userName.Length > 0 || this.getEmptyUserSecurityLevel)
                {
                    pe(userName, packet.gks.W, securityLevel);
                    packet.G = securityLevel[0];
                }
                if (!(packet.G < 1))
                {
                    // At level 1 or more, sq is asked for the auth password and protocol; a
                    // returned protocol is used only if it is 0, 1 or 2. A password that differs
                    // from the packet's is set on the packet with g and copied into the cached
                    // slot when there is one.
                    string[] password = new string[] { LfC.Lu(packet.gks.gle) };
                    int[] protocol = new int[] { packet.gks.i };
                    sq(1, LfC.Lu(packet.gks.Q), packet.gks.W, password, protocol);
                    if (protocol[0] == 0 || protocol[0] == 1 || protocol[0] == 2)
                    {
                        packet.gks.i = protocol[0];
                    }
                    if (!LfC.Lu(packet.gks.gle).Equals(password[0]))
                    {
                        packet.gks.g(LfC.LX(password[0]));
                        if (packet.B > -1)
                        {
                            giu[packet.B].f(packet.gks);
                        }
                    }
                    if (!(packet.G < 2))
                    {
                        // Same steps for the privacy password at level 2, accepting protocols 1 to
                        // 5.
                        password = new string[] { LfC.Lu(packet.gks.X) };
                        protocol = new int[] { packet.gks.glf };
                        sq(2, LfC.Lu(packet.gks.Q), packet.gks.W, password, protocol);
                        if (protocol[0] >= 1 && protocol[0] <= 5)
                        {
                            packet.gks.glf = protocol[0];
                        }
                        if (!LfC.Lu(packet.gks.X).Equals(password[0]))
                        {
                            packet.gks.d(LfC.LX(password[0]));
                            if (packet.B > -1)
                            {
                                giu[packet.B].f(packet.gks);
                            }
                        }
                    }
                }
                // For an unknown user, gib is incremented and published in the object list before
                // the throw. A level outside -1 to 2, which only pe can produce, is refused as
                // well.
                if (packet.G == -1)
                {
                    gib++;
                    v("1.3.6.1.6.3.15.1.1.3.0", gib);
                    throw new Lfg(308, "Unknown user and engine. Packet discarded");
                }
                else if (packet.G != 0 && packet.G != 1 && packet.G != 2)
                {
                    throw new Lfg(308, "Unknown security level. Packet discarded");
                }
                if (packet.G > 0)
                {
                    // Level 2 needs a privacy password or EncryptionKey and an encrypted packet.
                    // Any positive level needs an auth password or AuthenticationKey and a signed
                    // packet. Both failures increment N.
                    if (packet.G == 2 && (!(packet.gks.X.Length != 0 || this.B.Length != 0) || !encrypted))
                    {
                        N++;
                        v("1.3.6.1.6.3.15.1.1.1.0", N);
                        throw new Lfg(327, "Security level is set to 2 but no encryption password was provided.");
                    }
                    if (!(packet.gks.gle.Length != 0 || this.giz.Length != 0) || !signed)
                    {
                        N++;
                        v("1.3.6.1.6.3.15.1.1.1.0", N);
                        throw new Lfg(309, "User authentication failed (incoming packet claims to be signed but local user credentials do not provide an authentication password).");
                    }
                    if (!signed && packet.gks.gle.Length != 0 && !(ghr == 8))
                    {
                        throw new Lfg(321, "An authenticated message was expected, but the received message is not signed.");
                    }
                    // The signature is verified over the whole received data using gku. On failure
                    // the level drops to 0, gid is incremented and published, and the packet is
                    // refused.
                    if (!packet.gks.b(data, packet.gku))
                    {
                        packet.G = 0;
                        gid++;
                        v("1.3.6.1.6.3.15.1.1.5.0", gid);
                        throw new Lfg(308, "User authentication failed (signature of incoming packet could not be verified with the local user credentials).");
                    }
                    packet.gkt = packet.gks.y();
                    packet.gks.glg = packet.gks.y();
                }
            }
        }

        /// <summary>
        /// After the base handles a socket error, an action waiting in nC is released and the error
        /// is recorded through f, but only when InterruptOnSocketError (ghz) is on. Otherwise the
        /// wait continues.
        /// </summary>
        public override void sV(int code, string description)
        {
            base.sV(code, description);
            if (this.c && ghz)
            {
                this.c = false;
                f(new Lfg(code, description));
            }
        }

        /// <summary>
        /// Entry point for received datagrams. Any exception is recorded through f instead of
        /// reaching the caller.
        /// </summary>
        public override void pp(byte[] data, string address, int port)
        {
            try
            {
                ProcessIncoming(data, address, port);
            }
            catch (System.Exception ex)
            {
                f(ex);
            }
        }

        /// <summary>
        /// w is reset and refilled for each packet, so its fields always describe the latest one.
        /// Raw bytes are logged first unless DecryptLogPackets is on; in that case the decoded form
        /// is logged only after security succeeds.
        /// </summary>
        private void ProcessIncoming(byte[] data, string address, int port)
        {
            bool[] accept = new bool[1];
            if (!gir) sT(data, DirectionIncoming, address, port);
            w.gkz = giq;
            w.y(true);
            w.X = address;
            w.O = port;
            // A parse or security failure is recorded and the packet still goes to DispatchPacket,
            // which acts on whatever gkp the parse left (10 leads to the malformed-message
            // branch). Nothing after this block runs for that packet.
            try
            {
                w.h(data);
                ProcessSecurity(w, data, address, port);
                lock (ffu)
                {
                    this.w.c((this.compatibilityMode & 2) == 2);
                }
            }
            catch (System.Exception ex)
            {
                f(ex);
                w = DispatchPacket(w, data, address, port);
                return;
            }
            if (gir) sT(w.g(), DirectionIncoming, address, port);
            // With IgnoreDuplicateResponse, a request id not above gim is dropped: with gim 7, ids
            // 5 and 7 are ignored and 8 is taken. An accepted packet replaces the object list with
            // w.gla, and gim advances only when the id equals gil.
            if (giq)
            {
                if (!(w.gkq > gim))
                {
                    sM(320, "Ignore the invalid response. RequestID: " + w.gkq.ToString());
                    return;
                }
                A().Clear();
                A().AddRange(w.gla);
                if (w.gkq == gil)
                {
                    gim = w.gkq;
                }
            }
            // v3 engine handling. Acceptance starts from whether the engine is cached, and the
            // remote engine id and time are loaded from that slot. An authenticated packet also
            // sets gin from the packet and is accepted. A failed engine/time check rejects it, and
            // hook e gets the final say through accept.
            if (w.gkm == SnmpV3)
            {
                accept[0] = w.gkw != -1;
                if (!(w.gkw < 0))
                {
                    gin = LfC.r(giu[w.gkw].W);
                    gio = giu[w.gkw].gli;
                }
                if (w.G > 0)
                {
                    gin = LfC.r(w.gks.W);
                    accept[0] = true;
                }
                if (CheckEngineAndTime(w))
                {
                    accept[0] = false;
                }
                e(w.gks.W, (int)w.gks.Z(), (int)w.gks.Li(), LfC.Lu(w.gks.Q), w.G, address, port, w.gkw == -1, accept);
                // Accepting clears gkp, which skips the unknown-engine and timing branches in
                // DispatchPacket even when CheckEngineAndTime set it. The cached engine time is
                // updated or the engine is added, and an authenticated user not yet cached is
                // added with the packet's credentials.
                if (accept[0])
                {
                    w.gkp = 0;
                    if (!(w.gkw < 0))
                    {
                        giu[w.gkw].gli = w.gks.gli;
                    }
                    else
                    {
                        k(w.gks.W, (int)w.gks.Z(), (int)w.gks.Li());
                    }
                    if (w.G > 0)
                    {
                        if (w.B == -1)
                        {
                            O(LfC.Lu(w.gks.Q), w.gks.W, w.gks.i, LfC.Lu(w.gks.gle), w.gks.glf, LfC.Lu(w.gks.X));
                        }
                    }
                }
            }
            // Only while an action waits, and never for traps, the reply must fit the request. The
            // address must match tg() via SameAddress unless CheckMessageOrigin is off, and the
            // port must equal tS() unless IgnorePortMismatch is on. The version must match when
            // CheckSNMPVersion is on. v1 and v2c need request id gil; v3 needs message id gik, and
            // user and engine id must match when both sides have them. A rejected packet may get a
            // report but does not end the wait.
            if (c && w.gko != PduTrap && !(w.gko == PduTrapV2))
            {
                if ((ghw && !SameAddress(address, tg())) || (port != tS() && !ghv))
                {
                    ReportBadPacket(data, address, port, 318, "Message origin unknown.");
                    return;
                }
                if (checkSnmpVersion)
                {
                    if (!(i.gkm == w.gkm))
                    {
                        ReportBadPacket(data, address, port, 318, "SNMP Version mismatch.");
                        return;
                    }
                }
                if (i.gkm < SnmpV3)
                {
                    if (!(gil == w.gkq))
                    {
                        ReportBadPacket(data, address, port, 318, "SNMP RequestId mismatch.");
                        return;
                    }
                }
                else
                {
                    if (!(gik == w.a))
                    {
                        ReportBadPacket(data, address, port, 318, "SNMP V3 MessageId mismatch.");
                        return;
                    }
                    if (i.gks.Q.Length != 0 && w.gks.Q.Length != 0)
                    {
                        if (!LfC.P(i.gks.Q, w.gks.Q))
                        {
                            ReportBadPacket(data, address, port, 318, "SNMP V3 User mismatch.");
                            return;
                        }
                    }
                    if (i.gks.W.Length != 0 && w.gks.W.Length != 0)
                    {
                        if (!LfC.P(i.gks.W, w.gks.W))
                        {
                            ReportBadPacket(data, address, port, 318, "SNMP V3 EngineId mismatch.");
                            return;
                        }
                    }
                }
            }
            // A role violation is only recorded through f. DispatchPacket then runs, and its
            // pending-error branch can turn the violation into a report.
            try
            {
                nh(w.gko);
            }
            catch (System.Exception ex)
            {
                f(ex);
            }
            w = DispatchPacket(w, data, address, port);
            // A dispatched non-trap packet ends any wait in nC, and ffu is signalled through
            // LfT.k.
            if (c && w.gko != PduTrap && !(w.gko == PduTrapV2))
            {
                c = false;
                LfT.k(ffu);
            }
        }

        /// <summary>
        /// Hook H decides through sendReport, which starts false, whether to answer. The answer is
        /// built from w with code 11 and sent back to the packet's source, which also moves the
        /// base's remote host and port there. A send failure is only passed to sM.
        /// </summary>
        private void ReportBadPacket(byte[] data, string address, int port, int code, string description)
        {
            bool[] sendReport = new bool[1];
            H(data, address, port, code, description, sendReport);
            if (sendReport[0])
            {
                lock (ffu)
                {
                    System.Byte[] outgoing = this.w.g(11);
                    base.HB(address);
                    Tp(port);
                    System.Byte[] logged = this.gir ? this.w.g() : outgoing;
                    sT(logged, DirectionOutgoing, address, port);
                    try
                    {
                        nU(outgoing);
                    }
                    catch (Lfg ex)
                    {
                        sM(ex.P(), "Error sending response packet.");
                    }
                }
            }
        }

        /// <summary>
        /// Handles gkp 10 (malformed), 4 (unknown engine) and 2 (outside the time window) first,
        /// then hands the PDU to its hook. reply is the code given to packet.g to build an answer:
        /// 11 for error reports, 10 for engine or timing reports, 4 for a normal response, and 0
        /// sends nothing. Every answer goes to the sender's address and port.
        /// </summary>
        private Lnb DispatchPacket(Lnb packet, byte[] data, string address, int port)
        {
            int reply = 0;
            int[] errorIndex, errorStatus;
            bool[] respond;
            // For a malformed packet, only a GetRequest can be answered, and only if hook H leaves
            // sendReport true; it starts from the reportable flag. Any other PDU is dropped with a
            // note to sM.
            if (packet.gkp == 10)
            {
                if (packet.gko == PduGetRequest)
                {
                    bool[] sendReport = new bool[1] { (packet.gkn & FlagReportable) != 0 };
                    this.H(data, address, port, 10, "Malformed message.", sendReport);
                    if (sendReport[0]) reply = 11;
                }
                else
                {
                    sM(320, "Malformed packet. Ignored.");
                    return packet;
                }
                if (reply != 0)
                {
                    lock (ffu)
                    {
                        System.Byte[] outgoing = packet.g(reply);
                        base.HB(address);
                        Tp(port);
                        System.Byte[] logged = this.gir ? packet.g() : outgoing;
                        sT(logged, DirectionOutgoing, address, port);
                        nU(outgoing);
                    }
                }
                return packet;
            }
            else
            {
                if (packet.gkp == 4)
                {
                    // An unknown engine on a GetRequest (and, with IgnoreDiscoveryRequestType, on
                    // GetNext or GetBulk) marks a discovery request. Hook a decides whether to
                    // answer, and the answer carries the unknown-engine counter with the value 0.
                    if (packet.gko == PduGetRequest || (ignoreDiscoveryRequestType && (packet.gko == PduGetNextRequest || packet.gko == PduGetBulkRequest)))
                    {
                        bool[] sendReport = new bool[1] { (packet.gkn & FlagReportable) != 0 };
                        this.a(packet.gks.W, (int)packet.gks.Z(), (int)packet.gks.Li(), LfC.Lu(packet.gks.Q), packet.G, address, port, sendReport);
                        if (sendReport[0])
                        {
                            reply = 10;
                            v("1.3.6.1.6.3.15.1.1.4.0", 0);
                        }
                        if (reply != 0)
                        {
                            lock (ffu)
                            {
                                System.Byte[] outgoing = packet.g(reply);
                                base.HB(address);
                                Tp(port);
                                System.Byte[] logged = this.gir ? packet.g() : outgoing;
                                sT(logged, DirectionOutgoing, address, port);
                                nU(outgoing);
                            }
                        }
                        return packet;
                    }
                    else if (packet.gko == PduReport)
                    {
                        bool[] discovering = new bool[1] { this.ghr == 8 };
                        this.O(packet.gks.W, (int)packet.gks.Z(), (int)packet.gks.Li(), LfC.Lu(packet.gks.Q), packet.G, address, port);
                        if (discovering[0])
                        {
                            this.gin = LfC.r(packet.gks.W);
                            if (this.F && packet.gks.glh > 0)
                            {
                                this.gio = packet.gks.gli;
                                if (this.gio == 0)
                                    this.gio++;
                            }
                        }
                    }
                    else
                    {
                        sM(320, "Invalid or unknown EngineId in packet. Packet ignored.");
                        return packet;
                    }
                }
                // Outside the time window, GetRequest, GetNextRequest and SetRequest may get a
                // report carrying the not-in-time counter. A Report, or a Response during action 9
                // while CheckDiscoverResponseMessageType is off, goes to hook K and during action
                // 9 supplies the remote time. Anything else is dropped.
                if (packet.gkp == 2)
                {
                    bool secureDiscoveryResponse = ghr == 9 && packet.gko == PduResponse;
                    if (!(packet.gko != PduGetRequest && packet.gko != PduGetNextRequest) || packet.gko == PduSetRequest)
                    {
                        bool[] sendReport = new bool[1] { (packet.gkn & FlagReportable) != 0 };
                        this.H(packet.gks.W, (int)packet.gks.Z(), (int)packet.gks.Li(), LfC.Lu(packet.gks.Q), packet.G, address, port, sendReport);
                        if (sendReport[0])
                        {
                            reply = 10;
                            v("1.3.6.1.6.3.15.1.1.2.0", 0);
                        }
                        if (reply != 0)
                        {
                            lock (ffu)
                            {
                                System.Byte[] outgoing = packet.g(reply);
                                base.HB(address);
                                Tp(port);
                                System.Byte[] logged = this.gir ? packet.g() : outgoing;
                                sT(logged, DirectionOutgoing, address, port);
                                nU(outgoing);
                            }
                        }
                        return packet;
                    }
                    else if (packet.gko == PduReport || (!checkDiscoverResponseMessageType & secureDiscoveryResponse))
                    {
                        bool[] synchronizing = new bool[] { ghr == 9 };
                        this.K(packet.gks.W, (int)packet.gks.Z(), (int)packet.gks.Li(), LfC.Lu(packet.gks.Q), packet.G, address, port);
                        if (synchronizing[0])
                        {
                            this.gio = packet.gks.gli;
                            if (this.gio == 0)
                                this.gio++;
                        }
                    }
                    else
                    {
                        sM(320, "Invalid packet timing parameters. Packet ignored.");
                        return packet;
                    }
                }
                // Hooks receive errorIndex, errorStatus and respond as one-element arrays they may
                // change. The error name passed is the name of the status before the hook runs.
                errorIndex = new int[] { packet.u };
                errorStatus = new int[] { packet.S };
                respond = new bool[1];
                switch (packet.gko)
                {
                    case PduGetRequest:
                        this.a(packet.gkq, packet.a, SnmpVersionNumber(packet.gkm), LfC.Lu(packet.f), LfC.Lu(packet.gks.Q), packet.G, address, port, errorIndex, errorStatus, ErrorStatusName(errorStatus[0]), respond);
                        break;
                    case PduGetNextRequest:
                        this.D(packet.gkq, packet.a, SnmpVersionNumber(packet.gkm), LfC.Lu(packet.f), LfC.Lu(packet.gks.Q), packet.G, address, port, errorIndex, errorStatus, ErrorStatusName(errorStatus[0]), respond);
                        break;
                    case PduResponse:
                        T(packet.gkq, SnmpVersionNumber(packet.gkm), LfC.Lu(packet.f), LfC.Lu(packet.gks.Q), packet.G, address, port, errorIndex[0], errorStatus[0], ErrorStatusName(errorStatus[0]));
                        break;
                    case PduInformRequest:
                        M(packet.gkq, SnmpVersionNumber(packet.gkm), LfC.Lu(packet.f), LfC.Lu(packet.gks.Q), packet.G, address, port, errorIndex, errorStatus, ErrorStatusName(errorStatus[0]), respond);
                        break;
                    case PduSetRequest:
                        this.H(packet.gkq, packet.a, SnmpVersionNumber(packet.gkm), LfC.Lu(packet.f), LfC.Lu(packet.gks.Q), packet.G, address, port, errorIndex, errorStatus, ErrorStatusName(errorStatus[0]), respond);
                        break;
                    case PduGetBulkRequest:
                        this.p(packet.gkq, packet.a, SnmpVersionNumber(packet.gkm), LfC.Lu(packet.f), LfC.Lu(packet.gks.Q), packet.G, address, port, packet.N, packet.j, errorIndex, errorStatus, ErrorStatusName(errorStatus[0]), respond);
                        break;
                    // For a Report, the first object's OID decides. Wrong digest and decryption
                    // error always throw; during action 9, unsupported level, unknown user and
                    // unknown engine throw as discovery failures. The exception propagates out of
                    // DispatchPacket.
                    case PduReport:
                        this.H(packet.gkq, SnmpVersionNumber(packet.gkm), LfC.Lu(packet.f), LfC.Lu(packet.gks.Q), packet.G, address, port, errorIndex[0], errorStatus[0], ErrorStatusName(errorStatus[0]));
                        if (A().Count > 0)
                        {
                            if (((Lnr)A()[0]).Hu() == "1.3.6.1.6.3.15.1.1.5.0")
                            {
                                throw new Lfg(328, "Bad digest (invalid password).");
                            }
                            else if (((Lnr)A()[0]).Hu() == "1.3.6.1.6.3.15.1.1.6.0")
                            {
                                throw new Lfg(313, "Decryption error.");
                            }
                        }
                        if (this.ghr == 9 && A().Count > 0)
                        {
                            if (((Lnr)A()[0]).Hu() == "1.3.6.1.6.3.15.1.1.1.0")
                            {
                                throw new Lfg(328, "Discovery failed: unsupported security level.");
                            }
                            else if (((Lnr)A()[0]).Hu() == "1.3.6.1.6.3.15.1.1.3.0")
                            {
                                throw new Lfg(328, "Discovery failed: unknown user.");
                            }
                            else if (((Lnr)A()[0]).Hu() == "1.3.6.1.6.3.15.1.1.4.0")
                            {
                                throw new Lfg(328, "Discovery failed: unknown Engine Id.");
                            }
                        }
                        break;
                    case PduTrap:
                    case PduTrapV2:
                        G(packet.d(), SnmpVersionNumber(packet.gkm), LfC.Lu(packet.f), LfC.Lu(packet.gks.Q), packet.G, packet.k(), packet.W(), packet.b(), address, port);
                        break;
                }
                // Hook changes are written back to the packet before any answer is built.
                packet.S = errorStatus[0];
                packet.u = errorIndex[0];
                // A pending error from LfJ.d() takes precedence. Its code and description go to
                // hook H after f is called with null, and a true respond sends a report (11)
                // instead of a response.
                if (((LfJ)this).d() != null)
                {
                    int errorCode = ((LfJ)this).d().P();
                    string errorDescription = ((LfJ)this).d().n();
                    f((System.Exception)null);
                    this.H(data, address, port, errorCode, errorDescription, respond);
                    if (respond[0])
                    {
                        reply = 11;
                    }
                }
                else if (respond[0])
                {
                    reply = 4;
                }
                if (reply != 0)
                {
                    lock (ffu)
                    {
                        System.Byte[] outgoing = packet.g(reply);
                        base.HB(address);
                        Tp(port);
                        System.Byte[] logged = this.gir ? packet.g() : outgoing;
                        sT(logged, DirectionOutgoing, address, port);
                        nU(outgoing);
                    }
                }
                return packet;
            }
        }
        private int SnmpVersionNumber(int version)
        {
            switch (version)
            {
                case SnmpV1:
                    return 1;
                case SnmpV2c:
                    return 2;
                case SnmpV3:
                    return 3;
                default:
                    return 0;
            }
        }

        private bool SameAddress(string first, string second)
        {
            if (first == second)
                return true;
            else
            {
                int firstScope = first.IndexOf("%", System.StringComparison.Ordinal);
                int secondScope = second.IndexOf("%", System.StringComparison.Ordinal);
                if (firstScope > 0)
                    first = LfC.SO(first, 0, firstScope);
                if (secondScope > 0)
                    second = LfC.SO(second, 0, secondScope);
                if ((firstScope > 0 || secondScope > 0) && first == second)
                    return true;
                else
                {
                    LXn firstNormalized = new LXn();
                    LXn secondNormalized = new LXn();
                    NormalizeAddress(first, firstNormalized); NormalizeAddress(second, secondNormalized);
                    return firstNormalized.m().Equals(secondNormalized.m());
                }
            }
        }

        /// <summary>
        /// A state machine over the text. State 0 skips spaces and tabs before a part. State 1
        /// drops leading zeros, and a part of only zeros becomes "0." when a dot follows. State 2
        /// copies characters up to and including the dot and also writes the first whitespace it
        /// meets. State 3 collects that whitespace and any that follows in pendingSpace, writing it
        /// only before a non-dot character. A state change re-reads the same character by stepping
        /// position back, and a trailing part of only zeros writes nothing.
        /// </summary>
        private void NormalizeAddress(string address, LXn result)
        {
            LXn pendingSpace = new LXn();
            int state = 0;
            int position = 0;
            while (position < address.Length)
            {
                char current = address[position];
                switch (state)
                {
                    case 0:
                        if (current == ' ' || current == '\t')
                        {
                            break;
                        }
                        state = 1;
                        position--;
                        break;
                    case 1:
                        if (current == '0')
                        {
                            break;
                        }
                        if (current == '.')
                        {
                            result.HT("0.");
                            state = 0;
                            break;
                        }
                        state = 2;
                        position--;
                        break;
                    case 2:
                        result.HT(current);
                        if (current == '.')
                            state = 0;
                        if (current == ' ' || current == '\t')
                        {
                            state = 3;
                            pendingSpace.f(0);
                            position--;
                        }
                        break;
                    case 3:
                        if (current == ' ' || current == '\t')
                        {
                            pendingSpace.HT(current);
                            break;
                        }
                        if (current == '.')
                        {
                            result.HT(current);
                            state = 0;
                            break;
                        }
                        result.HT(pendingSpace.m());
                        result.HT(current);
                        state = 2;
                        break;
                }
                position++;
            }
        }

        /// <summary>
        /// Signals ffu through LfT.k, then waits on it in steps of 20 through LfT.y until ffr is
        /// set or gix.d() is true.
        /// </summary>
        internal void CT()
        {
            LfT.k(ffu);
            while (ffr == null && !gix.d())
            {
                LfT.y(ffu, 20);
            }
        }
        /// <summary>
        /// Runs nk. Afterwards, whether or not nk threw, gix.h() is called when LfT.m() is fgq and
        /// gix.d() is false.
        /// </summary>
        internal override void NY(int timeout)
        {
            try
            {
                nk(timeout);
            }
            finally
            {
                if (object.ReferenceEquals(LfT.m(), fgq) && !gix.d())
                {
                    gix.h();
                }
            }
        }

        public bool CV()
        {
            return enableTcp;
        }

        /// <summary>
        /// Changing the transport is refused while active. Enabling creates a fresh Lni each time,
        /// and disabling drops it.
        /// </summary>
        public void nf(bool enable)
        {
            if (this.HV())
                throw new Lfg(307, "You cannot change the enable TCP when control is Active.");
            enableTcp = enable;
            if (enableTcp)
            {
                tcpTransport = new Lni(owner, ffu, this);
            }
            else
            {
                tcpTransport = null;
            }
        }

        public bool Cz()
        {
            return enableTcp ? tcpTransport.t() : base.HV();
        }

        public void nQ(bool active)
        {
            if (enableTcp)
            {
                tcpTransport.d(active);
            }
            else
            {
                base.He(active);
            }
        }

        public void nr(byte[] data)
        {
            if (enableTcp)
                throw new Lfg(702, "Config LocalSendPort is not supported for TCP");
            LJX sender = new LJp(null, ffu);
            if ("localhost".Equals(base.td().ToLower(System.Globalization.CultureInfo.InvariantCulture)) || "127.0.0.1".Equals(base.tg()))
            {
                sender.Hl("127.0.0.1");
            }
            else
            {
                sender.Hl(base.tm());
            }
            sender.Hu(gia);
            sender.HB(base.td());
            sender.Tp(base.tS());
            sender.He(true);
            try
            {
                sender.HK(data);
            }
            finally
            {
                sender.He(false);
                gia = -1;
            }
        }

        /// <summary>
        /// Picks the send path in this order: one-shot LocalSendPort, then TCP, then the base
        /// transport.
        /// </summary>
        public void nU(byte[] data)
        {
            if (gia >= 0 && !(gia == base.tL()))
            {
                nr(data);
            }
            else if (enableTcp)
            {
                tcpTransport.g(data);
            }
            else
            {
                base.HK(data);
            }
        }

        /// <summary>
        /// With TCP on, the base wait runs first and then the TCP transport's wait.
        /// </summary>
        public void nk(int timeout)
        {
            if (enableTcp)
            {
                base.NY(timeout);
                tcpTransport.o(timeout);
            }
            else
                base.NY(timeout);
        }

        /// <summary>
        /// These accessors forward to tcpTransport, which exists only while EnableTCP is on.
        /// </summary>
        public bool Rk()
        {
            return tcpTransport.S();
        }

        public void nD(bool value)
        {
            tcpTransport.y(value);
        }

        public LbT RC()
        {
            return tcpTransport.Q();
        }
        public void nb(LbT value)
        {
            tcpTransport.L(value);
        }

        public bool RR()
        {
            return tcpTransport.b();
        }

        public void ns(bool value)
        {
            tcpTransport.m(value);
        }

        public LbT RW()
        {
            return tcpTransport.v();
        }

        public void ny(LbT value)
        {
            tcpTransport.t(value);
        }

        public LbT Re()
        {
            return tcpTransport.k();
        }

        /// <summary>
        /// Event hooks with empty bodies, called by DispatchPacket, ProcessSecurity and the
        /// reporting paths. Array parameters carry results back to the caller.
        /// </summary>
        public virtual void a(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort, bool[] sendReport) { }
        public virtual void H(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort, bool[] sendReport) { }
        public virtual void H(byte[] packet, string remoteAddress, int remotePort, int errorCode, string errorDescription, bool[] sendReport) { }
        public virtual void T(byte[] engineId, int engineBoots, int engineTime, string user, string authProtocol, string authPassword, string privProtocol, string privPassword) { }
        public virtual void e(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort, bool isNew, bool[] accept) { }
        /// <summary>
        /// Overrides sM with an empty body, so notes such as "Packet ignored" go nowhere unless a
        /// subclass overrides it again.
        /// </summary>
        public override void sM(int code, string description) { }
        public virtual void p(int requestId, int messageId, int version, string community, string user, int securityLevel, string remoteAddress, int remotePort, int nonRepeaters, int maxRepetitions, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) { }
        public virtual void D(int requestId, int messageId, int version, string community, string user, int securityLevel, string remoteAddress, int remotePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) { }
        public virtual void a(int requestId, int messageId, int version, string community, string user, int securityLevel, string remoteAddress, int remotePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) { }
        /// <summary>
        /// The default pe leaves the security level as ProcessSecurity computed it.
        /// </summary>
        public virtual void pe(string user, byte[] engineId, int[] securityLevel) { }
        /// <summary>
        /// The default lookup answers only for the user configured on i (Ce). Type 1 gives the auth
        /// password and, when the protocol is still 0, the value of CA (1 when unset). Type 2 gives
        /// the privacy password and always overwrites the protocol with CJ. For other users or
        /// types both arrays are left unchanged.
        /// </summary>
        public virtual void sq(int passwordType, string user, byte[] engineId, string[] password, int[] protocol)
        {
            if (!(user == Ce()))
            {
            }
            else
            {
                switch (passwordType)
                {
                    case 1:
                        password[0] = Cu();
                        if (protocol[0] == 0)
                        {
                            protocol[0] = CA();
                        }
                        return;
                    case 2:
                        {
                            break;
                        }
                    default:
                        return;
                }
                password[0] = Cl();
                protocol[0] = CJ();
            }
        }
        public virtual void pB(string name, int type, string[] value) { }
        public virtual void M(int requestId, int version, string community, string user, int securityLevel, string remoteAddress, int remotePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) { }
        /// <summary>
        /// Logging hook called for each packet sent or received, with a Direction value and the
        /// remote endpoint.
        /// </summary>
        public virtual void sT(byte[] packet, int direction, string remoteAddress, int remotePort) { }
        public virtual void H(int requestId, int version, string community, string user, int securityLevel, string remoteAddress, int remotePort, int errorIndex, int errorStatus, string errorDescription) { }
        public virtual void O(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort) { }
        public virtual void K(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort) { }
        public virtual void T(int requestId, int version, string community, string user, int securityLevel, string remoteAddress, int remotePort, int errorIndex, int errorStatus, string errorDescription) { }
        public virtual void H(int requestId, int messageId, int version, string community, string user, int securityLevel, string remoteAddress, int remotePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond) { }
        public virtual void G(int requestId, int version, string community, string user, int securityLevel, string trapOid, long timeStamp, string agentAddress, string remoteAddress, int remotePort) { }
    }
#pragma warning restore CS0108, CS0162, CS1591, CS1572, CS1573
}
