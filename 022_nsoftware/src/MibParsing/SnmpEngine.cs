using System;
using System.Text;

namespace MibParsing
{
    /// <summary>
    /// The agent's engine: listens on its local port, hands GET/GETNEXT/GETBULK/SET requests to the
    /// owner's events (the handler fills the objects and says whether to respond), answers with a
    /// response, answers v3 discovery with a report, and sends traps (v1, v2c, v3) and responses.
    /// </summary>
    internal class SnmpEngine : IKeyProvider
    {
        private readonly ISnmpAgentHost host;
        private int version = 2;
        private DateTime upBase = DateTime.Now;
        private int trapPort = 162;
        private string trapCommunity = "public";
        private string trapEnterprise = "";
        private int unknownEngineIds;

        private static readonly string[] ErrorNames = { "noError", "tooBig", "noSuchName", "badValue", "readOnly", "genError", "noAccess", "wrongType",
            "wrongLength", "wrongEncoding", "wrongValue", "noCreation", "inconsistentValue", "resourceUnavailable", "commitFailed", "undoFailed",
            "authorizationError", "notWritable", "inconsistentName" };

        internal SnmpEngine(object owner, object context) : base(owner, context)
        {
            host = owner as ISnmpAgentHost;
        }

        // ---- properties ----
        internal byte[] GetLocalEngineIdB() { return ll; }
        internal void SetLocalEngineIdB(byte[] value) { SetLocalEngineId(value); }
        internal int GetSNMPVersion() { return version; }
        internal void SetSNMPVersion(int value)
        {
            if (value < 1 || value > 3) throw new SnmpException(305, "Unsupported SNMP version (" + value + ").");
            version = value;
        }
        internal void DoSetActive(bool value) { SetActive(value); }
        internal int DoGetRequestId() { return A; }
        internal void DoSetRequestId(int value) { A = value; }
        /// <summary>SysUpTime in hundredths of a second.</summary>
        internal int GetSysUpTime() { return (int)((DateTime.Now - upBase).Ticks / 100000); }
        internal void SetSysUpTime(int value) { upBase = DateTime.Now.AddTicks(-(long)value * 100000); }

        private static int CodeOf(int ver) { return ver == 1 ? 0 : ver == 2 ? 1 : 3; }

        /// <summary>The local engine id, made from the host name the first time one is needed.</summary>
        private byte[] LocalId()
        {
            if (ll.Length == 0)
            {
                byte[] name = Encoding.ASCII.GetBytes(NodeIdProvider.N());
                byte[] id = new byte[5 + Math.Min(name.Length, 27)];
                id[0] = 0x80; id[4] = 4;
                Array.Copy(name, 0, id, 5, id.Length - 5);
                ll = id;
            }
            return ll;
        }

        protected internal override string GetOption(ISettings option)
        {
            if (option.E("TrapPort"))
            {
                if (option.g()) return "" + trapPort;
                trapPort = option.I();
                return "";
            }
            if (option.E("TrapCommunity"))
            {
                if (option.g()) return trapCommunity;
                trapCommunity = option.c();
                return "";
            }
            if (option.E("TrapEnterprise"))
            {
                if (option.g()) return trapEnterprise;
                trapEnterprise = option.c();
                return "";
            }
            return base.GetOption(option);
        }

        // ---- methods ----
        internal void AddUser(string user, int authProtocol, string authPassword, int encryptionAlgorithm, string encryptionPassword)
        {
            AddUser(user, LocalId(), authProtocol, authPassword, encryptionAlgorithm, encryptionPassword);
        }
        internal void RemoveUser(string user) { RemoveUser(user, LocalId()); }
        internal void DoClearCache() { ClearCache(); }
        internal void DoHashPasswords() { HashPasswords(); }
        internal void DoShowCache() { ShowCache(); }
        internal void PumpEvents() { DoEvents(); }
        internal void DoReset() { Reset(); }
        internal string Value(string oid) { return GetValue(oid); }

        /// <summary>Sets the credentials of a v3 message (user, keys over the local engine id).</summary>
        private void Secure(string user, int authProtocol, string authPassword, int encryptionAlgorithm, string encryptionPassword)
        {
            msg.SnmpVersion = 3;
            msg.Cipher.Reset();
            msg.Cipher.Configure(LocalId(), authProtocol, EngineIdBuilder.D(authPassword ?? ""), encryptionAlgorithm, EngineIdBuilder.D(encryptionPassword ?? ""));
            msg.Cipher.Iv = EngineIdBuilder.D(user ?? "");
        }

        /// <summary>SendResponse: answers a v1/v2c request with the current objects.</summary>
        internal void SendResponse(string remoteHost, int remotePort, int requestId, string community, int errorStatus, int errorIndex)
        {
            lock (er)
            {
                msg.SnmpVersion = CodeOf(version);
                msg.Community = EngineIdBuilder.D(community ?? "");
                SendResponse(remoteHost, remotePort, requestId, errorStatus, errorIndex);
            }
        }

        /// <summary>SendSecureResponse: answers a v3 request with the current objects.</summary>
        internal void SendSecureResponse(string remoteHost, int remotePort, int requestId, int messageId, int errorStatus, int errorIndex, string user, int authProtocol,
            string authPassword, int encryptionAlgorithm, string encryptionPassword)
        {
            lock (er)
            {
                try
                {
                    Secure(user, authProtocol, authPassword, encryptionAlgorithm, encryptionPassword);
                    msg.NextMessageId = messageId;
                    SendResponse(remoteHost, remotePort, requestId, errorStatus, errorIndex);
                }
                finally { msg.Cipher.Reset(); }
            }
        }

        private void SendResponse(string remoteHost, int remotePort, int requestId, int errorStatus, int errorIndex)
        {
            msg.SetRequestId(requestId);
            msg.ErrorStatus = errorStatus;
            msg.ErrorIndex = errorIndex;
            SendTo(msg.EncodeMessage(4), remoteHost, remotePort);
        }

        /// <summary>SendTrap: a trap of the current version to remoteHost's trap port.</summary>
        internal void DoSendTrap(string remoteHost, string trapOid)
        {
            lock (er)
            {
                msg.SnmpVersion = CodeOf(version);
                msg.Cipher.Reset();
                SendTrap(remoteHost, trapOid);
            }
        }

        /// <summary>SendSecureTrap: a v3 trap with the user's credentials.</summary>
        internal void SendSecureTrap(string remoteHost, string trapOid, string user, int authProtocol, string authPassword, int encryptionAlgorithm, string encryptionPassword)
        {
            lock (er)
            {
                try
                {
                    Secure(user, authProtocol, authPassword, encryptionAlgorithm, encryptionPassword);
                    SendTrap(remoteHost, trapOid);
                }
                finally { msg.Cipher.Reset(); }
            }
        }

        private static readonly string[] GenericTraps = { "coldstart", "warmstart", "linkdown", "linkup", "authenticationfailure", "egpneighborloss", "enterprisespecific" };

        private void SendTrap(string remoteHost, string trapOid)
        {
            if (trapOid == null || trapOid.Length == 0) throw new SnmpException(322, "Invalid Trap OID.");
            if (!IsActive()) SetActive(true);
            for (int k = 0; k < GenericTraps.Length; k++)
                if (EngineIdBuilder.g(trapOid, GenericTraps[k])) trapOid = "1.3.6.1.6.3.1.1.5." + (k + 1);
            msg.Community = EngineIdBuilder.D(trapCommunity);
            msg.ErrorStatus = msg.ErrorIndex = 0;
            msg.ContextEngineId = "";
            msg.UserName = "";
            bool added = false;
            if (msg.SnmpVersion == 0)
            {
                // v1: a generic trap (...1.1.5.n) gives generic n-1; otherwise enterprise.generic.specific.
                string[] parts = trapOid.Split('.');
                try
                {
                    if (trapOid.StartsWith("1.3.6.1.6.3.1.1.5.") && parts.Length == 10)
                    {
                        msg.Enterprise = "1.3.6.1.6.3.1.1.5";
                        msg.GenericTrap = int.Parse(parts[9]) - 1;
                        msg.SpecificTrap = 0;
                    }
                    else
                    {
                        int n = parts.Length;
                        msg.GenericTrap = int.Parse(parts[n > 1 ? n - 2 : 0]);
                        if (msg.GenericTrap == 0 && n > 2) msg.GenericTrap = 6; // enterprise.0.specific: enterpriseSpecific
                        msg.SpecificTrap = n > 1 ? int.Parse(parts[n - 1]) : 0;
                        msg.Enterprise = n > 2 ? string.Join(".", parts, 0, n - 2) : trapEnterprise;
                    }
                }
                catch (FormatException) { throw new SnmpException(322, "Invalid Trap OID."); }
                msg.TimeStamp = (uint)GetSysUpTime();
                msg.AgentAddress = "";
            }
            else if (D().Count == 0)
            {
                // v2c/v3 notifications start with sysUpTime.0 and snmpTrapOID.0.
                D().Add(new SnmpObjectCore("1.3.6.1.2.1.1.3.0", EngineIdBuilder.D("" + GetSysUpTime()), 0x43));
                D().Add(new SnmpObjectCore("1.3.6.1.6.3.1.1.4.1.0", EngineIdBuilder.D(trapOid), 0x06));
                added = true;
            }
            try
            {
                msg.SetRequestId(A++);
                SendTo(msg.EncodeMessage(5), remoteHost, trapPort);
            }
            finally
            {
                if (added) D().Clear();
            }
        }

        // ---- receiving ----
        /// <summary>A v3 request for another (or no) engine id is a discovery: it gets a report with ours.</summary>
        protected override int CheckSecurity(byte[] data, string address, int port)
        {
            if (!EngineIdBuilder.b(msg.Cipher.Salt, LocalId()))
            {
                bool[] respond = { (msg.SecurityFlags & 4) != 0 };
                int level = (msg.SecurityFlags & 1) == 0 ? 0 : (msg.SecurityFlags & 2) == 0 ? 1 : 2;
                ForwardDiscoveryRequest(msg.Cipher.Salt, msg.AuthoritativeBoots, msg.AuthoritativeTime, EngineIdBuilder.s(msg.Cipher.Iv), level, address, port, respond);
                if (respond[0] && level == 0)
                {
                    msg.DecodeMessage();
                    X("1.3.6.1.6.3.15.1.1.4.0", ++unknownEngineIds);
                    SendTo(msg.EncodeMessage(10), address, port);
                }
                return -1;
            }
            return base.CheckSecurity(data, address, port);
        }

        protected override void Dispatch(int level, string address, int port)
        {
            int ver = VersionOf(msg.SnmpVersion);
            string community = EngineIdBuilder.s(msg.Community), user = EngineIdBuilder.s(msg.Cipher.Iv);
            int[] errorIndex = { msg.ErrorIndex }, errorStatus = { msg.ErrorStatus };
            bool[] respond = { false };
            if (host == null) return;
            string text = ErrorText(errorStatus[0]);
            switch (msg.PduType)
            {
                case 0xa0:
                    host.FireGetRequest(msg.RequestId, msg.NextMessageId, ver, community, user, level, address, port, errorIndex, errorStatus, text, respond);
                    break;
                case 0xa1:
                    host.FireGetNextRequest(msg.RequestId, msg.NextMessageId, ver, community, user, level, address, port, errorIndex, errorStatus, text, respond);
                    break;
                case 0xa3:
                    host.FireSetRequest(msg.RequestId, msg.NextMessageId, ver, community, user, level, address, port, errorIndex, errorStatus, text, respond);
                    break;
                case 0xa5:
                    // GetBulk carries non-repeaters and max-repetitions where the others carry the error fields.
                    host.FireGetBulkRequest(msg.RequestId, msg.NextMessageId, ver, community, user, level, address, port, msg.EngineBoots, msg.EngineTime,
                        errorIndex, errorStatus, "", respond);
                    break;
                case 0xa8:
                    host.FireReport(msg.RequestId, ver, community, user, level, address, port, msg.ErrorIndex, msg.ErrorStatus, text);
                    return;
                default:
                    base.Dispatch(level, address, port);
                    return;
            }
            if (respond[0])
            {
                msg.ErrorIndex = errorIndex[0];
                msg.ErrorStatus = errorStatus[0];
                SendTo(msg.EncodeMessage(4), address, port);
            }
        }

        private static string ErrorText(int status) { return status >= 0 && status < ErrorNames.Length ? ErrorNames[status] : "" + status; }

        // ---- events to the agent component ----
        public override void ForwardCacheEntry(byte[] engineId, int engineBoots, int engineTime, string user, string authProtocol, string authPassword, string privacyProtocol, string privacyPassword)
        {
            if (host != null) host.FireCacheEntry(user, authProtocol, authPassword, privacyProtocol, privacyPassword);
        }
        public override void ForwardPacketTrace(byte[] packet, int direction, string remoteAddress, int remotePort)
        {
            if (host != null) host.FirePacketTrace(packet, direction, remoteAddress, remotePort);
        }
        public override void ForwardSecurityLevel(string user, byte[] engineId, int[] securityLevel)
        {
            if (host != null) host.FireGetUserSecurityLevel(user, engineId, securityLevel);
        }
        public override void ForwardPassword(int passwordType, string user, byte[] engineId, string[] password, int[] algorithm)
        {
            if (host != null) host.FireGetUserPassword(passwordType, user, password, algorithm);
        }
        public override void ForwardError(int errorCode, string description)
        {
            if (host != null) host.FireError(errorCode, description);
        }
        public override void ForwardBadPacket(byte[] packet, string remoteAddress, int remotePort, int errorCode, string errorDescription, bool[] report)
        {
            if (host != null) host.FireBadPacket(packet, remoteAddress, remotePort, errorCode, errorDescription, report);
        }
        public override void ForwardDiscoveryRequest(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort, bool[] respond)
        {
            if (host != null) host.FireDiscoveryRequest(engineId, engineBoots, engineTime, user, securityLevel, remoteAddress, remotePort, respond);
        }
        public override void ForwardHashPassword(string password, int algorithm, string[] hash)
        {
            if (host != null) host.FireHashPassword(password, algorithm, hash);
        }
        public override void OnWritable()
        {
            if (host != null) host.FireReadyToSend();
        }
    }
}
