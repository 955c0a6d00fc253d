/*
 * Sends and receives syslog messages, over the UDP transport of eMS by default or over an MSa TCP
 * transport once e(true) is called. P composes a packet in the legacy format (version 0) or the
 * versioned format with structured data (version 1) and sends it. Bv tells the two formats apart
 * from each incoming header, parses the packet and passes the result to O, which fires PacketIn on
 * the owning Mgk. Outgoing header fields and structured-data elements are set through WB and
 * cleared after every send; their received counterparts are filled in Bv and cleared once its
 * event call returns.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace ipw240P {
    internal sealed class MSu : eMS {
        /// <summary>
        /// Legacy packet pattern. Group 1 is the 1–3 digit priority, 2 the whole optional
        /// timestamp, 3 the space-padded day, 4 an optional year, 5 an optional extra seconds
        /// field, 6 the host and 7 the message.
        /// </summary>
        private static euc LegacyPattern = new euc("<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? ([^ ]+)? (.*)", 5);

        /// <summary>
        /// Indexed by facility code 0–23. Codes 24–31, which the parser's 5-bit mask can also
        /// produce, show as "&lt;unknown facility&gt;" in O.
        /// </summary>
        private static string[] FacilityNames = new string[] {
            "Kernel",
            "User-level",
            "Mail System",
            "System Daemons",
            "Security/authorization",
            "Internal",
            "Line Printer Subsystem",
            "Network News Subsystem",
            "UUCP Subsystem",
            "Clock Daemon",
            "Security/Authorization",
            "FTP",
            "NTP Subsystem",
            "Log Audit",
            "Log Alert",
            "Clock Daemon",
            "Local Use 0",
            "Local Use 1",
            "Local Use 2",
            "Local Use 3",
            "Local Use 4",
            "Local Use 5",
            "Local Use 6",
            "Local Use 7"
        };

        /// <summary>
        /// Indexed by severity 0–7, the full range of the 3-bit mask, so every parsed severity has
        /// a name.
        /// </summary>
        private static string[] SeverityNames = new string[] {
            "Emergency: System Is Unusable",
            "Alert: Action Must Be Taken Immediately",
            "Critical Condition",
            "Error Condition",
            "Warning Condition",
            "Notice: Normal But Significant Condition",
            "Informational Message",
            "Debug-level Messages"
        };

        /// <summary>
        /// Selects the outgoing element that SDElementId and the SDParam settings address. It is
        /// checked against sdElements on each use, because resizing the list does not adjust it.
        /// </summary>
        private int sdElementIndex;

        private string appName;

        private string procId;

        private string msgId;

        private string structData;

        /// <summary>
        /// Same role as sdElementIndex, but for receivedSdElements.
        /// </summary>
        private int receivedSdElementIndex;

        private string receivedAppName;

        private string receivedProcId;

        private string receivedMsgId;

        private string receivedStructData;

        /// <summary>
        /// True takes the packet's host field from euI.V(); false takes it from SP().
        /// </summary>
        private bool useHostname = true;

        /// <summary>
        /// Chooses whether timestamps come from now.n(format) or now.c(format), and which clock the
        /// legacy day-padding test uses.
        /// </summary>
        private bool useLocalTime = false;

        /// <summary>
        /// Handed to the TCP transport with every message and exposed as TCPMessageDelimiter; UDP
        /// sends ignore it.
        /// </summary>
        private int tcpMessageDelimiter = 0;

        /// <summary>
        /// Set only when the constructor's first argument is an Mgk; while null, received packets
        /// raise no event.
        /// </summary>
        private Mgk owner = null;

        /// <summary>
        /// 0 selects the legacy format and 1 the versioned one. It affects only sending, since Bv
        /// detects the format of each packet separately.
        /// </summary>
        private int version = 0;

        /// <summary>
        /// Turned into structured data by BuildStructData when StructData is left empty.
        /// </summary>
        private System.Collections.Generic.List<MSH> sdElements = new System.Collections.Generic.List<MSH>();

        private System.Collections.Generic.List<MSH> receivedSdElements = new System.Collections.Generic.List<MSH>();

        private bool useTcp = false;

        /// <summary>
        /// Non-null exactly while useTcp is true, because e keeps the two in step.
        /// </summary>
        private MSa tcpTransport = null;

        public MSu(object p, object r) : base(p, r) {
            if (p is Mgk) {
                owner = (Mgk) p;
            }
            ResetDefaults();
        }

        /// <summary>
        /// When TCP is in use, the value goes to the TCP transport before the base.
        /// </summary>
        public override void WE(bool value) {
            if (useTcp) tcpTransport.b(value);
            base.WE(value);
        }

        public override void Tf() {
            ResetDefaults();
        }

        private void ResetDefaults() {
            useHostname = true;
            useLocalTime = false;
            version = 0;
            ResetOutgoing();
            ResetReceived();
            try {
                Wp(0);
                LK(514);
                this.La(514);
                rf("255.255.255.255");
            } catch (euS) {
            }
        }

        /// <summary>
        /// Reports the TCP transport's active state when TCP is in use, else the base's.
        /// </summary>
        public override bool OK() {
            return useTcp ? tcpTransport.s() : base.OK();
        }

        /// <summary>
        /// Activation goes to exactly one transport, the TCP one when it is enabled.
        /// </summary>
        public override void vv(bool value) {
            if (useTcp) {
                tcpTransport.g(value);
            } else {
                base.vv(value);
            }
        }

        /// <summary>
        /// The base always receives the value, and the TCP transport also gets it when enabled.
        /// </summary>
        internal override void WC(int value) {
            if (useTcp) {
                base.WC(value);
                tcpTransport.P(value);
            } else {
                base.WC(value);
            }
        }

        /// <summary>
        /// Reads or writes this class's settings by name. When setting.h() is true the current
        /// value is returned as text; otherwise the value is stored and "" is returned. Element and
        /// parameter settings refuse out-of-range indices with 202, taking the parameter index from
        /// setting.b(). Unknown names go to the TCP transport when enabled, else to the base.
        /// </summary>
        protected internal override string WB(euk setting) {
            if (setting.P("UseHostname")) {
                if (setting.h()) {
                    return useHostname.ToString() ?? "";
                }
                useHostname = setting.J();
            } else if (setting.P("UseLocalTime")) {
                if (setting.h()) {
                    return useLocalTime.ToString() ?? "";
                }
                useLocalTime = setting.J();
            } else if (setting.P("Version")) {
                if (setting.h()) {
                    return version.ToString() ?? "";
                }
                version = setting.P();
            } else if (setting.P("AppName")) {
                if (setting.h()) {
                    return appName;
                }
                appName = setting.g();
            } else if (setting.P("ProcId")) {
                if (setting.h()) {
                    return procId;
                }
                procId = setting.g();
            } else if (setting.P("MsgId")) {
                if (setting.h()) {
                    return msgId;
                }
                msgId = setting.g();
            } else if (setting.P("StructData")) {
                if (setting.h()) {
                    return structData;
                }
                structData = setting.g();
            } else if (setting.P("SDElementCount")) {
                if (setting.h()) return sdElements.Count.ToString() ?? "";
                ResizeElements(sdElements, setting.P());
            } else if (setting.P("SDElementIndex")) {
                if (setting.h()) {
                    return sdElementIndex.ToString() ?? "";
                }
                sdElementIndex = setting.P();
                // A bad index is reset to 0 before throwing, so it never stays beyond the list.
                if (!(sdElementIndex < sdElements.Count)) {
                    sdElementIndex = 0;
                    throw new euS(202, "Invalid Index (SDElementIndex).");
                }
            } else if (setting.P("SDElementId")) {
                if (!(sdElementIndex < sdElements.Count)) {
                    throw new euS(202, "Invalid Index (SDElementIndex).");
                }
                if (setting.h()) {
                    return sdElements[sdElementIndex].h();
                }
                sdElements[sdElementIndex].V(setting.g());
            } else if (setting.P("SDParamCount")) {
                if (!(sdElementIndex < sdElements.Count)) {
                    throw new euS(202, "Invalid Index (SDElementIndex).");
                }
                if (setting.h()) {
                    return sdElements[sdElementIndex].t().ToString() ?? "";
                }
                sdElements[sdElementIndex].X(setting.P());
            } else if (setting.P("SDParamName")) {
                if (!(sdElementIndex < sdElements.Count)) {
                    throw new euS(202, "Invalid Index (SDElementIndex).");
                }
                MSH element = (MSH) sdElements[sdElementIndex];
                int paramIndex = setting.b();
                // The parameter index must be below the selected element's parameter count t(),
                // for reads and writes alike.
                if (!(paramIndex < element.t())) {
                    throw new euS(202, "Invalid Index (SDParamIndex).");
                }
                if (setting.h()) {
                    return element.J(paramIndex);
                }
                sdElements[sdElementIndex].R(setting.g(), paramIndex);
            } else if (setting.P("SDParamValue")) {
                if (!(sdElementIndex < sdElements.Count)) {
                    throw new euS(202, "Invalid Index (SDElementIndex).");
                }
                MSH element = (MSH) sdElements[sdElementIndex];
                int paramIndex = setting.b();
                if (!(paramIndex < element.t())) {
                    throw new euS(202, "Invalid Index (SDParamIndex).");
                }
                if (setting.h()) {
                    return element.w(paramIndex);
                }
                sdElements[sdElementIndex].m(setting.g(), paramIndex);
            } else if (setting.P("ReceivedAppName")) {
                if (setting.h()) {
                    return receivedAppName;
                }
                receivedAppName = setting.g();
            } else if (setting.P("ReceivedProcId")) {
                if (setting.h()) {
                    return receivedProcId;
                }
                receivedProcId = setting.g();
            } else if (setting.P("ReceivedMsgId")) {
                if (setting.h()) {
                    return receivedMsgId;
                }
                receivedMsgId = setting.g();
            } else if (setting.P("ReceivedStructData")) {
                if (setting.h()) {
                    return receivedStructData;
                }
                receivedStructData = setting.g();
            } else if (setting.P("ReceivedSDElementCount")) {
                if (setting.h()) return receivedSdElements.Count.ToString() ?? "";
                ResizeElements(receivedSdElements, setting.P());
            } else if (setting.P("ReceivedSDElementIndex")) {
                if (setting.h()) {
                    return receivedSdElementIndex.ToString() ?? "";
                }
                receivedSdElementIndex = setting.P();
                if (!(receivedSdElementIndex < receivedSdElements.Count)) {
                    receivedSdElementIndex = 0;
                    throw new euS(202, "Invalid Index (SDElementIndex).");
                }
            } else if (setting.P("ReceivedSDElementId")) {
                if (!(receivedSdElementIndex < receivedSdElements.Count)) {
                    throw new euS(202, "Invalid Index (SDElementIndex).");
                }
                if (setting.h()) {
                    return (string) (receivedSdElements[receivedSdElementIndex].h());
                }
                receivedSdElements[receivedSdElementIndex].V(setting.g());
            } else if (setting.P("ReceivedSDParamCount")) {
                if (!(receivedSdElementIndex < receivedSdElements.Count)) {
                    throw new euS(202, "Invalid Index (SDElementIndex).");
                }
                if (setting.h()) {
                    return receivedSdElements[receivedSdElementIndex].t().ToString() ?? "";
                }
                receivedSdElements[receivedSdElementIndex].X(setting.P());
            } else if (setting.P("ReceivedSDParamName")) {
                if (!(receivedSdElementIndex < receivedSdElements.Count)) {
                    throw new euS(202, "Invalid Index (SDElementIndex).");
                }
                MSH element = (MSH) receivedSdElements[receivedSdElementIndex];
                int paramIndex = setting.b();
                if (!(paramIndex < element.t())) {
                    throw new euS(202, "Invalid Index (SDParamIndex).");
                }
                if (setting.h()) {
                    return element.J(paramIndex);
                }
                receivedSdElements[receivedSdElementIndex].R(setting.g(), paramIndex);
            } else if (setting.P("ReceivedSDParamValue")) {
                if (!(receivedSdElementIndex < receivedSdElements.Count)) {
                    throw new euS(202, "Invalid Index (SDElementIndex).");
                }
                MSH element = (MSH) receivedSdElements[receivedSdElementIndex];
                int paramIndex = setting.b();
                if (!(paramIndex < element.t())) {
                    throw new euS(202, "Invalid Index (SDParamIndex).");
                }
                if (setting.h()) {
                    return element.w(paramIndex);
                }
                receivedSdElements[receivedSdElementIndex].m(setting.g(), paramIndex);
            } else if (setting.P("TCPMessageDelimiter")) {
                if (setting.h()) {
                    return tcpMessageDelimiter.ToString() ?? "";
                }
                tcpMessageDelimiter = setting.P();
            } else {
                // Reads come from the base; writes go to the TCP transport when enabled and always
                // to the base as well.
                if (setting.P("UseIPv6")) {
                    if (setting.h()) {
                        return base.WB(setting);
                    }
                    if (useTcp) tcpTransport.J(setting);
                    return base.WB(setting);
                }
                return useTcp ? tcpTransport.J(setting) : base.WB(setting);
            }
            return "";
        }

        /// <summary>
        /// Composes one packet from the current settings, sends it on the active transport, then
        /// clears the per-message fields.
        /// </summary>
        public void P(int facility, int severity, string message) {
            // Priority = facility * 8 + severity, with the facility masked to 5 bits and the
            // severity to 3. Facility 4 with severity 2 gives 32 | 2 = 34, sent as "<34>";
            // facility 32 gives 256 & 248 = 0.
            int priority = facility << 3 & 248 | severity & 7;
            MHL now = new MHL();
            string format = "";
            string timestamp, hostname, packet;
            if (version == 1) {
                format = "yyyy-MM-ddTHH:mm:ss.fffZ";
            } else {
                MHL reference = useLocalTime ? now : now.n();
                // The legacy day is padded to two characters: day 5 uses "MMM  d", with two spaces
                // before the 5, and day 15 uses "MMM dd". The day is checked on the same clock
                // that formats the timestamp.
                if (reference.e() < 10) {
                    format = "MMM  d HH:mm:ss";
                } else {
                    format = "MMM dd HH:mm:ss";
                }
            }
            timestamp = "";
            if (useLocalTime) {
                timestamp = now.n(format);
            } else {
                timestamp = now.c(format);
            }
            hostname = "";
            try {
                if (useHostname) {
                    hostname = euI.V();
                } else {
                    hostname = this.SP();
                    if (hostname.Length == 0 || hostname.Equals("0.0.0.0")) hostname = euI.q();
                }
            } catch (System.Exception) {
                hostname = "";
            }
            if (version == 1) {
                // Each empty header field becomes "-", and an unset StructData comes from
                // BuildStructData. The shape is "<PRI>1 TIMESTAMP HOST APP PROCID MSGID SD", plus
                // " MESSAGE" only when a message is given.
                if (appName.Length == 0) appName = "-";
                if (procId.Length == 0) procId = "-";
                if (msgId.Length == 0) msgId = "-";
                if (structData.Length == 0) structData = this.BuildStructData();
                packet = "<" + priority.ToString() + ">1 " + timestamp + " " + hostname + " " + appName + " " + procId + " " + msgId + " " + structData;
                if (message.Length > 0) packet = packet + " " + message;
            } else {
                // Legacy shape: "<PRI>TIMESTAMP HOST MESSAGE", with no version digit.
                packet = "<" + priority.ToString() + ">" + timestamp + " " + hostname + " " + message;
            }
            // Under the shared lock xtx, an inactive component is activated first; the packet is
            // encoded with xts.i() and sent with the delimiter over TCP, or as one datagram
            // otherwise.
            lock (xtx) {
                if (!OK()) {
                    vv(true);
                }
                if (useTcp) tcpTransport.R(euT.Ja(packet, xts.i()), tcpMessageDelimiter); else q(euT.Ja(packet, xts.i()));
            }
            // Clearing after every send means fields must be set again for each message; this also
            // drops the "-" placeholders written above.
            ResetOutgoing();
        }

        /// <summary>
        /// "-" is accepted as the nil timestamp. Anything else must parse with one of the listed
        /// formats through MHL.g, and a euS from that call means invalid.
        /// </summary>
        private bool IsValidTimestamp(string timestamp) {
            if ("-".Equals(timestamp)) return true; else {
                string[] formats = new string[] {
                    "yyyy-MM-ddTHH:mm:ssZ",
                    "yyyy-MM-ddTHH:mm:ss.ffZ",
                    "yyyy-MM-ddTHH:mm:ss.fffZ",
                    "yyyy-MM-ddTHH:mm:ss.ffffffZ",
                    "yyyy-MM-ddTHH:mm:ss.fffffffffZ",
                    "yyyy-MM-ddTHH:mm:ss zzz"
                };
                try {
                    MHL.g(timestamp, formats, false);
                    return true;
                } catch (euS) {
                    return false;
                }
            }
        }

        private void ResetOutgoing() {
            appName = "";
            procId = "";
            msgId = "";
            structData = "";
            sdElements.Clear();
            sdElementIndex = 0;
        }

        private void ResetReceived() {
            receivedAppName = "";
            receivedProcId = "";
            receivedMsgId = "";
            receivedStructData = "";
            receivedSdElements.Clear();
            receivedSdElementIndex = 0;
        }

        /// <summary>
        /// Splits on "]" and drops each piece's leading "[" before MSH.b parses it, skipping pieces
        /// of 0 or 1 characters. For "[a x=\"1\"][b]" this yields elements from "a x=\"1\"" and
        /// "b".
        /// </summary>
        private void ParseReceivedStructData() {
            string[] parts = euT.Cm(receivedStructData, "]");
            for (int index = 0; index < parts.Length; index++) {
                if (!(parts[index].Length > 1)) {
                    continue;
                }
                MSH element = new MSH();
                element.b(euT.JC(parts[index], 1));
                receivedSdElements.Add(element);
            }
        }

        /// <summary>
        /// Concatenates each element's ToString(), or gives "-" when there are none.
        /// </summary>
        private string BuildStructData() {
            if (sdElements.Count == 0) return "-"; else {
                string result = "";
                for (int index = 0; index < sdElements.Count; index++) {
                    result += sdElements[index].ToString();
                }
                return result;
            }
        }

        /// <summary>
        /// Grows the list by appending empty MSH elements or shrinks it by removing from the end: 2
        /// to 5 adds three, and 5 to 2 removes indices 2–4.
        /// </summary>
        private void ResizeElements(System.Collections.Generic.List<MSH> elements, int count) {
            int current = elements.Count;
            if (!(count < current)) {
                elements.Capacity = count;
                for (int index = current; index < count; index++) {
                    elements.Add(new MSH());
                }
            } else {
                elements.RemoveRange(count, current - count);
            }
        }

        public override void Bv(byte[] data, string sourceAddress, int sourcePort) {
            string text = euT.JX(data, xts.g());
            int recvVersion; // the received message's format; the configured version stays as set
            // A packet is versioned when ">1" follows a 1-, 2- or 3-digit priority; "<34>1 " has
            // '>' at index 3 and '1' at index 4. Packets of 5 bytes or fewer are treated as
            // legacy.
            if ((data.Length > 5 && (data[2] == '>' && data[3] == '1' || data[3] == '>' && data[4] == '1' || data[4] == '>' && data[5] == '1'))) {
                recvVersion = 1;
            } else {
                recvVersion = 0;
            }
            if (recvVersion == 1) {
                // Splits into at most 7 fields, the seventh keeping the rest of the text with its
                // spaces. Fewer than 7 fields raise a non-conforming event with zeroed values and
                // the raw packet.
                string[] parts = text.Split(new char[] { ' ' }, 7);
                if (parts.Length < 7) {
                    O(0, 0, "", "", "", false, data, sourceAddress, sourcePort);
                } else {
                    int priority = 0;
                    bool valid = false;
                    string header = parts[0];
                    // The header must start with "<" and end with ">1"; the priority is then read
                    // by P from the text after "<". Otherwise the priority stays 0 and the packet
                    // is marked invalid, though parsing continues.
                    if (header[0] == '<' && header.EndsWith(">1", System.StringComparison.Ordinal)) {
                        priority = this.P(euT.JC(header, 1));
                        valid = true;
                    }
                    int facility = priority >> 3 & 31;
                    int severity = priority & 7;
                    string timestamp = parts[1];
                    // "-" is the nil value and is reported as "".
                    string hostname = parts[2].Equals("-") ? "" : parts[2];
                    receivedAppName = parts[3].Equals("-") ? "" : parts[3];
                    receivedProcId = parts[4].Equals("-") ? "" : parts[4];
                    receivedMsgId = parts[5].Equals("-") ? "" : parts[5];
                    string message = "";
                    // A leading "- " means there is no structured data and the message follows it;
                    // a bare "- " with nothing after marks the packet invalid.
                    if (parts[6].StartsWith("- ", System.StringComparison.Ordinal)) {
                        receivedStructData = "";
                        if (parts[6].Length < 3) valid = false; else message = euT.JC(parts[6], 2);
                    } else {
                        // Otherwise the structured data runs to the first "] ". In "[a b=\"c\"]
                        // hello", "] " is at 8, so the data is the first 9 characters and the
                        // message starts at 10 with "hello". Without "] ", the field counts as
                        // structured data only if it ends with "]".
                        int structEnd = parts[6].IndexOf("] ", System.StringComparison.Ordinal);
                        if (!(structEnd > 0)) {
                            if (parts[6].EndsWith("]", System.StringComparison.Ordinal)) {
                                receivedStructData = parts[6];
                                this.ParseReceivedStructData();
                            } else {
                                receivedStructData = "";
                                valid = false;
                            }
                        } else {
                            receivedStructData = euT.Sy(parts[6], 0, structEnd + 1);
                            this.ParseReceivedStructData();
                            if (parts[6].Length > 2) message = euT.JC(parts[6], structEnd + 2);
                        }
                    }
                    // An invalid header, bad structured data or an unparsable timestamp discards
                    // the parsed values and raises a zeroed, non-conforming event.
                    if (valid && IsValidTimestamp(parts[1])) {
                        O(facility, severity, timestamp, hostname, message, true, data, sourceAddress, sourcePort);
                    } else {
                        O(0, 0, "", "", "", false, data, sourceAddress, sourcePort);
                    }
                }
            } else {
                eug match = LegacyPattern.g(text);
                if (match.b()) {
                    // Uses the same masks as sending: "<34>" gives facility 4 and severity 2; at
                    // most 3 digits means the parse cannot overflow.
                    int priority = int.Parse(match.e(1));
                    int facility = priority >> 3 & 31;
                    int severity = priority & 7;
                    string timestamp = match.e(2);
                    // Conforming means match.k is false for the day group and true for both the
                    // year and the extra-seconds groups.
                    bool conforms = !match.k(3) && match.k(4) && match.k(5);
                    string hostname = match.e(6);
                    string message = match.e(7);
                    // Optional groups that did not match can come back null and are replaced with
                    // "".
                    if ((object)timestamp == null) timestamp = "";
                    if ((object)hostname == null) hostname = "";
                    if ((object)message == null) message = "";
                    O(facility, severity, timestamp, hostname, message, conforms, data, sourceAddress, sourcePort);
                } else {
                    O(0, 0, "", "", "", false, data, sourceAddress, sourcePort);
                }
            }
            // Received fields are cleared only after O returns, so WB can read them only during
            // the PacketIn call.
            ResetReceived();
        }

        /// <summary>
        /// Maps the codes to names, using placeholders outside the tables, and fires PacketIn;
        /// nothing happens without an owner.
        /// </summary>
        public void O(int facility, int severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort) {
            if (owner != null) {
                string facilityName = "<unknown facility>";
                if (facility > -1 && facility < FacilityNames.Length) {
                    facilityName = FacilityNames[facility];
                }
                string severityName = "<unknown severity>";
                if (severity > -1 && severity < SeverityNames.Length) {
                    severityName = SeverityNames[severity];
                }
                owner.FirePacketIn(facility, facilityName, severity, severityName, timestamp, hostname, message, conforms, packet, sourceAddress, sourcePort);
            }
        }

        public bool q() {
            return useTcp;
        }

        public void e(bool value) {
            // UseTCP can change only while inactive. Enabling creates a new MSa each time, sharing
            // the owner, the lock xtx and this instance, so SSL settings made on an earlier
            // transport are lost; disabling drops the transport.
            if (OK()) throw new euS(117, "You cannot change the enable TCP when control is Active.");
            useTcp = value;
            if (useTcp) {
                tcpTransport = new MSa(owner, xtx, this);
            } else {
                tcpTransport = null;
            }
        }

        public bool k() {
            return tcpTransport != null && tcpTransport.g();
        }

        public void V(bool value) {
            // SSL settings require an inactive component (117) and an enabled TCP transport (702),
            // checked in that order.
            if (OK()) throw new euS(117, "You cannot change the SSLEnabled when control is Active.");
            if (tcpTransport == null) throw new euS(702, "Please set UseTCP to true before using the feature.");
            tcpTransport.X(value);
        }

        public MQT X() {
            // Without a TCP transport the SSL getters return null or false instead of throwing.
            return tcpTransport == null ? null : tcpTransport.V();
        }

        public void q(MQT value) {
            if (OK()) throw new euS(117, "You cannot change the SSLAcceptServerCert when control is Active.");
            if (tcpTransport == null) throw new euS(702, "Please set UseTCP to true before using the feature.");
            tcpTransport.R(value);
        }

        public bool c() {
            return tcpTransport != null && tcpTransport.m();
        }

        public void w(bool value) {
            if (OK()) throw new euS(117, "You cannot change the SSLAuthenticateClients when control is Active.");
            if (tcpTransport == null) throw new euS(702, "Please set UseTCP to true before using the feature.");
            tcpTransport.m(value);
        }

        public MQT A() {
            return tcpTransport == null ? null : tcpTransport.X();
        }

        public void i(MQT value) {
            if (OK()) throw new euS(117, "You cannot change the SSLCert when control is Active.");
            if (tcpTransport == null) throw new euS(702, "Please set UseTCP to true before using the feature.");
            tcpTransport.h(value);
        }

        public MQT o() {
            return tcpTransport == null ? null : tcpTransport.Y();
        }
    }
}
