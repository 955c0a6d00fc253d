using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace MibParsing
{
    /// <summary>
    /// SNMP engine base over UDP: the current objects (variable bindings), the user/engine cache
    /// (USM), the local and remote engine ids and clocks, and the receive path that parses a
    /// message, checks its USM security and hands it to Dispatch. The trap manager's engine
    /// (SnmpEventDispatcher) and the agent's engine (SnmpEngine) build on it.
    /// </summary>
    internal class IKeyProvider : UdpChannel
    {
        internal static readonly byte[] Y = Encoding.ASCII.GetBytes("public");

        private readonly NodeList objects = new NodeList();
        /// <summary>The message the engine decodes into and encodes from.</summary>
        internal SnmpMessage msg;
        /// <summary>Cached users/engines (engine id in Salt, user in Iv).</summary>
        internal List<CipherBase> lq = new List<CipherBase>();
        private readonly Hashtable keyCache = new Hashtable();

        internal byte[] lm = FipsSettings.N;   // remote (authoritative) engine id
        internal long ln = 0;                  // remote engine boots/time (packed) minus the local clock
        internal byte[] ll = FipsSettings.N;   // local engine id
        internal byte[] lv = FipsSettings.N;   // preset localized authentication key
        internal byte[] lw = FipsSettings.N;   // preset localized privacy key
        internal int lk;                       // last message id sent
        internal int A = 1;                    // request id
        internal int ld;                       // usmStatsDecryptionErrors
        internal bool kw = false;              // read counters/gauges as unsigned
        internal int K;                        // role
        internal int bootsOverride = -1, timeOverride = -1;
        internal int msgMaxSize = 16384;
        internal bool storePasswords = true;

        /// <summary>Thread that pumps events with DoEvents; other threads queue theirs in lt.</summary>
        internal Thread ey;
        internal EventRelay lt;

        internal IKeyProvider(object owner, object context) : base(context)
        {
            lt = new EventRelay(owner as ISnmpComponent2);
            msg = new SnmpMessage();
            msg.Attach(this);
        }

        internal NodeList D() { return objects; }
        internal NodeList GetObjects() { return objects; }
        internal int DC() { return int.MaxValue; }
        internal int gg() { return msgMaxSize; }
        internal int w() { return bootsOverride; }
        internal int M() { return timeOverride; }
        internal bool Di() { return storePasswords; }
        internal void fI(string address) { msg.AgentAddress = address; }

        /// <summary>Local IPv4 address to report as the agent address.</summary>
        internal string gc()
        {
            string local = IsActive() ? GetLocalAddressString() : "";
            if (local.Length > 0 && local != "0.0.0.0") return local;
            try
            {
                foreach (System.Net.IPAddress a in System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()))
                    if (a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) return a.ToString();
            }
            catch (Exception) { }
            return "0.0.0.0";
        }

        /// <summary>Value text of the object with this OID; "" (optional) or error 322 when absent.</summary>
        internal string E(string oid, bool optional)
        {
            foreach (SnmpObjectCore o in objects)
                if (o.v().Equals(oid)) return EngineIdBuilder.E(o.X());
            if (optional) return "";
            throw new SnmpException(322, "OID does not exist.");
        }
        internal string GetValue(string oid) { return E(oid, false); }

        /// <summary>Makes the objects a single usmStats counter, as a report carries it.</summary>
        internal void X(string oid, int value)
        {
            objects.Clear();
            objects.Add(new SnmpObjectCore(oid, EngineIdBuilder.D("" + value), 0x41));
        }

        /// <summary>Unlocalized password digests: a lookup when hash[0] is empty, else a store.</summary>
        internal void N(string password, int algorithm, string[] hash)
        {
            string key = algorithm + "\n" + password;
            if (hash[0].Length == 0) hash[0] = keyCache.ContainsKey(key) ? (string)keyCache[key] : "";
            else keyCache[key] = hash[0];
        }

        // ---- request id and engine id ----
        internal int GetRequestId() { return A; }
        internal void SetRequestId(int value) { A = value; }
        internal byte[] GetLocalEngineId() { return ll; }
        internal void SetLocalEngineId(byte[] value) { ll = value ?? FipsSettings.N; }
        internal void SetListening(bool value) { SetActive(value); }

        // ---- user cache ----
        internal int t(byte[] engineId, byte[] user)
        {
            for (int k = 0; k < lq.Count; k++)
                if (EngineIdBuilder.b(lq[k].Salt, engineId) && EngineIdBuilder.b(lq[k].Iv, user)) return k;
            return -1;
        }

        private CipherBase Entry(byte[] engineId, byte[] user)
        {
            int k = t(engineId, user);
            if (k > -1) return lq[k];
            CipherBase c = new DefaultCipher();
            c.Reset();
            c.SetProvider(this);
            c.Salt = EngineIdBuilder.J(engineId);
            c.Iv = user;
            lq.Add(c);
            return c;
        }

        internal void AddUser(string user, byte[] engineId, int authProtocol, string authPassword, int encryptionAlgorithm, string encryptionPassword)
        {
            CipherBase c = Entry(engineId, EngineIdBuilder.D(user));
            c.Configure(EngineIdBuilder.J(engineId), authProtocol, EngineIdBuilder.D(authPassword ?? ""), encryptionAlgorithm, EngineIdBuilder.D(encryptionPassword ?? ""));
        }

        internal void AddEngine(byte[] engineId, int engineBoots, int engineTime)
        {
            CipherBase c = Entry(engineId, FipsSettings.N);
            c.SetCounter(engineBoots, engineTime);
        }

        internal void RemoveUser(string user, byte[] engineId)
        {
            int k = t(engineId, EngineIdBuilder.D(user));
            if (k > -1) lq.RemoveAt(k);
        }

        internal void RemoveEngine(byte[] engineId)
        {
            lq.RemoveAll(c => EngineIdBuilder.b(c.Salt, engineId));
        }

        internal void ClearCache() { lq.Clear(); }

        internal void ShowCache()
        {
            foreach (CipherBase c in lq.ToArray())
                ForwardCacheEntry(c.Salt, (int)c.GetCounterHigh(), (int)c.GetCounterLow(), EngineIdBuilder.s(c.Iv), CipherBase.HashName(c.Algorithm),
                    EngineIdBuilder.s(c.Password), CipherBase.CipherName(c.CipherKind), EngineIdBuilder.s(c.KeyMaterial));
        }

        /// <summary>Computes the password digests of the cached users and reports each one.</summary>
        internal void HashPasswords()
        {
            foreach (CipherBase c in lq) if (c.Password.Length > 0 || c.KeyMaterial.Length > 0) c.Refresh(false);
            foreach (DictionaryEntry e in new Hashtable(keyCache))
            {
                string key = (string)e.Key;
                int cut = key.IndexOf('\n');
                ForwardHashPassword(key.Substring(cut + 1), int.Parse(key.Substring(0, cut)), new string[] { (string)e.Value });
            }
        }

        internal virtual void Reset()
        {
            SetActive(false);
            objects.Clear();
            lq.Clear();
            lm = FipsSettings.N;
            ln = 0;
            A = 1;
            msg.Reset(true);
        }

        // ---- events: queued for the pumping thread, or forwarded at once ----
        internal void HandleError(SnmpException ex) { KeepHandlerException(ex); }

        /// <summary>Runs the events other threads queued; the calling thread becomes the pumping thread.</summary>
        internal void DoEvents()
        {
            lock (er)
            {
                ey = Thread.CurrentThread;
                lt.Run();
                DictionaryHelper.c(er);
            }
            ThrowHandlerException();
        }

        /// <summary>Waits (up to Timeout) until the pumping thread ran the queued events.</summary>
        internal void De()
        {
            DateTime end = DateTime.Now.AddSeconds(X());
            lock (er)
            {
                while (lt.Count() > 0 && DateTime.Now < end) DictionaryHelper.MonitorWait(er, 10);
            }
        }

        public virtual void ForwardCacheEntry(byte[] engineId, int engineBoots, int engineTime, string user, string authProtocol, string authPassword, string privacyProtocol, string privacyPassword) { }
        public virtual void ForwardPacketTrace(byte[] packet, int direction, string remoteAddress, int remotePort) { }
        public virtual void ForwardSecurityLevel(string user, byte[] engineId, int[] securityLevel) { }
        public virtual void ForwardPassword(int passwordType, string user, byte[] engineId, string[] password, int[] algorithm) { }
        public virtual void ForwardCheckEngine(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort, bool isNew, bool[] accept) { }
        public virtual void ForwardTrap(int requestId, int snmpVersion, string community, string user, int securityLevel, string trapOid, long timeStamp, string sourceAddress, string remoteAddress, int remotePort) { }
        public virtual void ForwardInformRequest(int requestId, int snmpVersion, string community, string user, int securityLevel, string remoteAddress, int remotePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] sendResponse) { }
        public virtual void ForwardError(int errorCode, string description) { }
        public virtual void ForwardBadPacket(byte[] packet, string remoteAddress, int remotePort, int errorCode, string errorDescription, bool[] report) { }
        public virtual void ForwardDiscoveryRequest(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort, bool[] respond) { }
        public virtual void ForwardDiscoveryMessage(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort, bool[] respond) { }
        public virtual void ForwardHashPassword(string password, int algorithm, string[] hash) { }

        public override void NotifyError(int errorCode, string description) { ForwardError(errorCode, description); }

        // ---- receiving ----
        public override void OnDataReceived(byte[] data, string host, int port)
        {
            ForwardPacketTrace(data, 1, host, port);
            int level;
            try
            {
                msg.ParseMessage(data);
                level = msg.SnmpVersion == 3 ? CheckSecurity(data, host, port) : 0;
                if (level < 0) return;
                msg.DecodeMessage();
            }
            catch (SnmpException e)
            {
                bool[] report = { false };
                ForwardBadPacket(data, host, port, e.GetErrorCode(), e.GetDescription(), report);
                return;
            }
            try
            {
                Dispatch(level, host, port);
            }
            catch (SnmpException e)
            {
                ForwardError(e.GetErrorCode(), e.GetDescription());
            }
        }

        /// <summary>
        /// USM checks of a v3 message: takes the user's keys from the cache or from the password
        /// events, verifies the digest and marks the message for decryption. Returns the security
        /// level, or -1 when the message was answered here (discovery) and needs no dispatch.
        /// </summary>
        protected virtual int CheckSecurity(byte[] data, string host, int port)
        {
            CipherBase c = msg.Cipher;
            byte[] engineId = c.Salt, userBytes = c.Iv;
            string user = EngineIdBuilder.s(userBytes);
            int flags = msg.SecurityFlags;
            int[] level = { (flags & 1) == 0 ? 0 : (flags & 2) == 0 ? 1 : 2 };
            if ((flags & 2) != 0 && (flags & 1) == 0)
                throw new SnmpException(320, "Bad packet. Encryption can only be used on authenticated packets.");
            int index = t(engineId, userBytes);
            bool[] accept = { true };
            ForwardCheckEngine(engineId, msg.AuthoritativeBoots, msg.AuthoritativeTime, user, level[0], host, port, index < 0, accept);
            if (!accept[0]) return -1;
            if (level[0] == 0) return 0;
            if (index > -1)
            {
                long counter = c.PackedCounter;
                c.CopyFrom(lq[index]);
                c.PackedCounter = counter;
            }
            else
            {
                ForwardSecurityLevel(user, engineId, level);
                string[] password = { "" };
                int[] algorithm = { 0 };
                ForwardPassword(1, user, engineId, password, algorithm);
                string[] privacy = { "" };
                int[] cipher = { 0 };
                if (level[0] > 1) ForwardPassword(2, user, engineId, privacy, cipher);
                c.Configure(engineId, algorithm[0], EngineIdBuilder.D(password[0]), cipher[0], EngineIdBuilder.D(privacy[0]));
                c.Iv = userBytes;
            }
            if (c.Password.Length == 0)
                throw new SnmpException(309, "User authentication failed (incoming packet claims to be signed but local user credentials do not provide an authentication password).");
            if (!c.VerifyHash((byte[])data.Clone(), msg.AuthDigest))
                throw new SnmpException(308, "User authentication failed (signature of incoming packet could not be verified with the local user credentials).");
            msg.AuthState = (flags & 2) != 0 ? 2 : 1;
            return level[0];
        }

        /// <summary>SNMP version as the components number it (1, 2 or 3) from the message's code.</summary>
        internal static int VersionOf(int code) { return code == 0 ? 1 : code == 1 ? 2 : 3; }

        /// <summary>Handles a decoded message: traps and informs here; the agent adds requests.</summary>
        protected virtual void Dispatch(int level, string host, int port)
        {
            int version = VersionOf(msg.SnmpVersion);
            string community = EngineIdBuilder.s(msg.Community), user = EngineIdBuilder.s(msg.Cipher.Iv);
            switch (msg.PduType)
            {
                case 0xa4:
                case 0xa7:
                    ForwardTrap(msg.RequestId, version, community, user, level, msg.GetTrapOid(), msg.GetTimeStamp(),
                        msg.SnmpVersion == 0 ? msg.GetAgentAddress() : host, host, port);
                    break;
                case 0xa6:
                    int[] errorIndex = { msg.ErrorIndex }, errorStatus = { msg.ErrorStatus };
                    bool[] respond = { true };
                    ForwardInformRequest(msg.RequestId, version, community, user, level, host, port, errorIndex, errorStatus, "", respond);
                    if (respond[0])
                    {
                        msg.ErrorIndex = errorIndex[0];
                        msg.ErrorStatus = errorStatus[0];
                        msg.SetRequestId(msg.RequestId);
                        SendTo(msg.EncodeMessage(4), host, port);
                    }
                    break;
            }
        }

        /// <summary>Sends a packet to host:port, opening the channel first when needed.</summary>
        internal void SendTo(byte[] packet, string host, int port)
        {
            if (!IsActive()) SetActive(true);
            SetRemoteHost(host);
            SetRemotePort(port);
            ForwardPacketTrace(packet, 2, host, port);
            SendAll(packet);
        }
    }

    /// <summary>Events queued for the thread that pumps them (DoEvents).</summary>
    internal sealed class EventRelay
    {
        private readonly ISnmpComponent2 c;
        private readonly Queue<Action> queue = new Queue<Action>();
        internal EventRelay(ISnmpComponent2 component) { c = component; }

        private void Post(Action a) { if (c != null) lock (queue) queue.Enqueue(a); }
        internal int Count() { lock (queue) return queue.Count; }
        internal void Run()
        {
            while (true)
            {
                Action a;
                lock (queue) { if (queue.Count == 0) return; a = queue.Peek(); }
                try { a(); } finally { lock (queue) queue.Dequeue(); }
            }
        }

        internal void S(byte[] p0, int p1, int p2, string p3, string p4, string p5, string p6, string p7) { Post(() => c.FireCacheEntry(p0, p1, p2, p3, p4, p5, p6, p7)); }
        internal void T(byte[] p0, int p1, string p2, int p3) { Post(() => c.FirePacketTrace(p0, p1, p2, p3)); }
        internal void h(string p0, byte[] p1, int[] p2) { Post(() => c.FireGetUserSecurityLevel(p0, p1, p2)); }
        internal void O(int p0, string p1, byte[] p2, string[] p3, int[] p4) { Post(() => c.FireGetUserPassword(p0, p1, p2, p3, p4)); }
        internal void W(byte[] p0, int p1, int p2, string p3, int p4, string p5, int p6, bool p7, bool[] p8) { Post(() => c.FireCheckEngine(p0, p1, p2, p3, p4, p5, p6, p7, p8)); }
        internal void M(int p0, int p1, string p2, string p3, int p4, string p5, long p6, string p7, string p8, int p9) { Post(() => c.FireTrap(p0, p1, p2, p3, p4, p5, p6, p7, p8, p9)); }
        internal void l(int p0, int p1, string p2, string p3, int p4, string p5, int p6, int[] p7, int[] p8, string p9, bool[] p10) { Post(() => c.FireInformRequest(p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10)); }
        internal void v(int p0, string p1) { Post(() => c.FireError(p0, p1)); }
        internal void O(byte[] p0, string p1, int p2, int p3, string p4, bool[] p5) { Post(() => c.FireBadPacket(p0, p1, p2, p3, p4, p5)); }
        internal void O(byte[] p0, int p1, int p2, string p3, int p4, string p5, int p6, bool[] p7) { Post(() => c.FireDiscoveryRequest(p0, p1, p2, p3, p4, p5, p6, p7)); }
        internal void U(byte[] p0, int p1, int p2, string p3, int p4, string p5, int p6, bool[] p7) { Post(() => c.FireDiscoveryRequest(p0, p1, p2, p3, p4, p5, p6, p7)); }
        internal void J(string p0, int p1, string[] p2) { Post(() => c.FireHashPassword(p0, p1, p2)); }
    }
}
