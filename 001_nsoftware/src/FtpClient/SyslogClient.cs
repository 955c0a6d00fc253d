/*
 * Sends and receives syslog messages in two layouts: the older BSD-style one (version 0) and the
 * structured one with version digit 1. It goes over UDP through the base connection, or over TCP
 * through a TcpTransport created by SetUseTcp. Settings and per-message fields are read and
 * written by name through GetConfigValueAsync; SendMessageAsync builds one packet from them, sends
 * it and then clears the outgoing fields, so they must be set again before each message.
 * ProcessPacketAsync picks the layout of each incoming packet from its bytes, fills the received
 * fields, reports through RaisePacketIn and clears the received fields after that call returns.
 * The version field is shared by both paths: parsing a packet overwrites it, which changes the
 * layout of the next message sent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace FtpClient {
    /// <summary>
    /// Connection calls are routed to tcpTransport whenever useTcp is set and to ConnectionBase
    /// otherwise; the TCP and SSL setters below refuse changes while IsActive reports true.
    /// </summary>
    class SyslogClient : ConnectionBase {
        private bool useLocalTime;
        private int tcpMessageDelimiter;
        /// <summary>
        /// Stays null when the parent does not implement ISyslogEvents, in which case every Raise
        /// method below does nothing.
        /// </summary>
        private ISyslogEvents eventSink;
        /// <summary>
        /// 0 selects the legacy layout and 1 the structured layout in SendMessageAsync;
        /// ProcessPacketAsync reassigns it for every packet received.
        /// </summary>
        private int version;
        //fields for structured syslog
        private int sdElementIndex;
        private string appName;
        private string procId;
        private string msgId;
        private string structData;
        /// <summary>
        /// When true SendMessageAsync takes the hostname from ArrayUtil._HOG(); when false it uses
        /// _CMF() with a fallback.
        /// </summary>
        private bool useHostname = true;
        private System.Collections.Generic.List<SdElement> sdElements = new System.Collections.Generic.List<SdElement>();
        /// <summary>
        /// Same cursor role as sdElementIndex, but for receivedSdElements and the ReceivedSD*
        /// config names.
        /// </summary>
        private int receivedSdElementIndex;
        private string receivedAppName;
        private string receivedProcId;
        private string receivedMsgId;
        private string receivedStructData;
        private System.Collections.Generic.List<SdElement> receivedSdElements = new System.Collections.Generic.List<SdElement>();
        private bool useTcp;
        /// <summary>
        /// Non-null only after SetUseTcp(true); every TCP branch in this class relies on useTcp and
        /// this field being set together.
        /// </summary>
        private TcpTransport tcpTransport;
        /// <summary>
        /// Only stored and returned by GetRetryCount and SetRetryCount; nothing else here reads it.
        /// </summary>
        private int retryCount;

        /// <summary>
        /// Legacy layout: group 1 is the 1 to 3 digit priority, group 2 the optional whole
        /// date-time, group 3 the possibly space-padded day, group 4 an optional four-digit year,
        /// group 5 an optional extra colon part of two or three digits, group 6 the hostname and
        /// group 7 the rest as message. For "&lt;13&gt;Oct  5 12:00:00 host1 hello" the groups give
        /// 13, "Oct  5 12:00:00", " 5", "host1" and "hello". A space must follow the date, or the
        /// "&gt;" when no date is present.
        /// </summary>
        private const string PacketPattern =
        "<(\\d{1,3})>" +  // priority
        "((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? " + // date time
        "([^ ]+)? " + // dest hostname
        "(.*)"; // message
        private static SyslogRegex packetRegex = new SyslogRegex(PacketPattern, 5);
        /// <summary>
        /// Indexed by facility code 0 to 23; RaisePacketIn uses "&lt;unknown facility&gt;" for
        /// codes 24 to 31, which the 5-bit mask in parsing can still produce.
        /// </summary>
        private static string[] FacilityNames = new string[] { // Facility code to string list

        "Kernel",                 //  0
		"User-level",                //  1
		"Mail System",               //  2
		"System Daemons",            //  3
		"Security/authorization",    //  4
		"Internal",                  //  5
		"Line Printer Subsystem",    //  6
		"Network News Subsystem",    //  7
		"UUCP Subsystem",            //  8
		"Clock Daemon",              //  9
		"Security/Authorization",    //  10
		"FTP",                       //  11
		"NTP Subsystem",             //  12
		"Log Audit",                 //  13
		"Log Alert",                 //  14
		"Clock Daemon",              //  15
		"Local Use 0",               //  16
		"Local Use 1",               //  17
		"Local Use 2",               //  18
		"Local Use 3",               //  19
		"Local Use 4",               //  20
		"Local Use 5",               //  21
		"Local Use 6",               //  22
		"Local Use 7"                //  23
};


        public const int FramingNone = 0;
        public const int FramingOctetCount = 1;
        public const int FramingDelimiter = 2;
        public const int FramingLength = 3;
        public const int FramingAuto = 4;
        public const int Off = 0;
        public const int On = 1;

        /// <summary>
        /// Indexed by severity 0 to 7, which covers every value that priority &amp; 7 can yield.
        /// </summary>
        private static string[] SeverityNames = new string[] { // Severity code to string list
    "Emergency: System Is Unusable",  // 0
		"Alert: Action Must Be Taken Immediately", // 1
		"Critical Condition",             // 2
		"Error Condition",                // 3
		"Warning Condition",              // 4
		"Notice: Normal But Significant Condition", // 5
		"Informational Message",          // 6
		"Debug-level Messages"                  // 7
};

        public SyslogClient(object parent, object context) : base(parent, context) {
            if (parent is ISyslogEvents) {
                eventSink = (ISyslogEvents)parent;
            }

            // ResetState runs both here and in InitializeAsync, so either one leaves the legacy
            // layout, UTC timestamps and empty outgoing and received fields.
            ResetState();
        }
        /// <summary>
        /// With TCP on, the flag is applied to the transport first and then to the base connection,
        /// so both layers see the same state.
        /// </summary>
        public override void ApplyTcpState(bool enable) {
            if (useTcp) {
                tcpTransport._XyG(enable);
            }
            base.ApplyTcpState(enable);
        }

        public async override Task InitializeAsync() {
            ResetState();
        }



        private void ResetState()  {
            useHostname = true;
            useLocalTime = false;
            version = 0; // default to RFC3164
            ClearOutgoing();
            ClearReceived();
            try {
                // These calls receive 0, 514 and the limited-broadcast address. An OAuthException
                // from any of them is swallowed so the reset itself never fails, but any calls
                // after the failing one are skipped.
                _TWi(0);
                _sBE(514);
                _7mD(514);
                _rje("255.255.255.255");
            } catch (OAuthException) {
            }
        }

        /// <summary>
        /// Under TCP the activity state comes only from the transport, and that is what the Set*
        /// guards further down check.
        /// </summary>
        public override bool IsActive() {
            if (useTcp) {
                return (tcpTransport._nMd());
            } else {
                return base.IsActive();
            }
        }

        /// <summary>
        /// Only one path connects: under TCP the base connection is not opened here.
        /// </summary>
        public async override Task ConnectAsync(bool enable) {
            if (useTcp) {
                await tcpTransport._f4g(enable);
            } else {
                await base.ConnectAsync(enable);
            }
        }


        /// <summary>
        /// Under TCP the base connection is closed first and the transport afterwards, both with
        /// the same timeout.
        /// </summary>
        internal async override Task CloseAsync(int timeout) {
            if (useTcp) {
                await base.CloseAsync(timeout);
                await tcpTransport._mRE(timeout);
            } else {
                await base.CloseAsync(timeout);
            }
        }


        /// <summary>
        /// Dispatches on the config name. For each name, when config._odf() is true the current
        /// value is returned as a string; otherwise the field is replaced from the config and an
        /// empty string is returned. Names not listed go to tcpTransport when TCP is on, or to the
        /// base class otherwise.
        /// </summary>
        protected internal async override Task<string> GetConfigValueAsync(ConfigLine config) {
            if (config._I0d("UseHostname")) {
                if (config._odf()) {
                    return useHostname.ToString();
                }
                useHostname = config._irB();
                return "";
            } else if (config._I0d("UseLocalTime")) {
                if (config._odf()) {
                    return useLocalTime.ToString();
                }
                useLocalTime = config._irB();
                return "";
            } else if (config._I0d("Version")) {
                if (config._odf()) {
                    return version.ToString();
                }
                version = config._TOg();
                return "";
            } else if (config._I0d("AppName")) {
                if (config._odf()) {
                    return appName;
                }
                appName = config._KzC();
                return "";
            } else if (config._I0d("ProcId")) {
                if (config._odf()) {
                    return procId;
                }
                procId = config._KzC();
                return "";
            } else if (config._I0d("MsgId")) {
                if (config._odf()) {
                    return msgId;
                }
                msgId = config._KzC();
                return "";
            } else if (config._I0d("StructData")) {
                if (config._odf()) {
                    return structData;
                }
                structData = config._KzC();
                return "";
            } else if (config._I0d("SDElementCount")) {
                if (config._odf()) {
                    return sdElements.Count.ToString();
                }
                // Resizing keeps existing elements (see ResizeList) but does not touch
                // sdElementIndex. After shrinking, the cursor may point past the end, and the
                // element-level names then throw code 202 until a new index is set.
                ResizeList(sdElements, config._TOg());
                return "";
            } else if (config._I0d("SDElementIndex")) {
                if (config._odf()) {
                    return sdElementIndex.ToString();
                }
                // With 2 elements, setting 1 is accepted, while setting 2 puts the cursor back to
                // 0 and throws code 202.
                sdElementIndex = config._TOg();
                if ((sdElementIndex < sdElements.Count)) {
                    return "";
                }
                sdElementIndex = 0;
                throw new OAuthException(202, "Invalid Index (SDElementIndex).");
            } else if (config._I0d("SDElementId")) {
                // Every element-level name checks the cursor first, so on an empty list it fails
                // with code 202, since 0 >= 0.
                if (sdElementIndex >= sdElements.Count) {
                    throw new OAuthException(202, "Invalid Index (SDElementIndex).");
                }
                if (config._odf()) {
                    return sdElements[sdElementIndex]._VFA();
                }
                sdElements[sdElementIndex]._Yif(config._KzC());
                return "";
            } else if (config._I0d("SDParamCount")) {
                if (sdElementIndex >= sdElements.Count) {
                    throw new OAuthException(202, "Invalid Index (SDElementIndex).");
                }
                if (config._odf()) {
                    return sdElements[sdElementIndex]._jCG().ToString();
                }
                sdElements[sdElementIndex]._rqB(config._TOg());
                return "";
            } else if (config._I0d("SDParamName")) {
                if (sdElementIndex >= sdElements.Count) {
                    throw new OAuthException(202, "Invalid Index (SDElementIndex).");
                }
                SdElement element = sdElements[sdElementIndex];
                // The parameter index from config._hpC() must be below the element's count from
                // _jCG(), or the SDParamIndex error with code 202 is thrown.
                int paramIndex = config._hpC();
                if ((paramIndex >= element._jCG())) {
                    throw new OAuthException(202, "Invalid Index (SDParamIndex).");
                }
                if (config._odf()) {
                    return element._UHH(paramIndex);
                }
                sdElements[sdElementIndex]._6th(config._KzC(), paramIndex);
                return "";
            } else if (config._I0d("SDParamValue")) {
                if (sdElementIndex >= sdElements.Count) {
                    throw new OAuthException(202, "Invalid Index (SDElementIndex).");
                }
                SdElement element = sdElements[sdElementIndex];
                int paramIndex = config._hpC();
                if ((paramIndex >= element._jCG())) {
                    throw new OAuthException(202, "Invalid Index (SDParamIndex).");
                }
                if (config._odf()) {
                    return element._SSE(paramIndex);
                }
                sdElements[sdElementIndex]._fHg(config._KzC(), paramIndex);
                return "";
            } else if (config._I0d("ReceivedAppName")) {
                if (config._odf()) {
                    return receivedAppName;
                }
                receivedAppName = config._KzC();
                return "";
            } else if (config._I0d("ReceivedProcId")) {
                if (config._odf()) {
                    return receivedProcId;
                }
                receivedProcId = config._KzC();
                return "";
            } else if (config._I0d("ReceivedMsgId")) {
                if (config._odf()) {
                    return receivedMsgId;
                }
                receivedMsgId = config._KzC();
                return "";
            } else if (config._I0d("ReceivedStructData")) {
                if (config._odf()) {
                    return receivedStructData;
                }
                receivedStructData = config._KzC();
                return "";
            } else if (config._I0d("ReceivedSDElementCount")) {
                if (config._odf()) {
                    return receivedSdElements.Count.ToString();
                }
                ResizeList(receivedSdElements, config._TOg());
                return "";
            } else if (config._I0d("ReceivedSDElementIndex")) {
                if (config._odf()) {
                    return receivedSdElementIndex.ToString();
                }
                receivedSdElementIndex = config._TOg();
                if ((receivedSdElementIndex < receivedSdElements.Count)) {
                    return "";
                }
                receivedSdElementIndex = 0;
                throw new OAuthException(202, "Invalid Index (SDElementIndex).");
            } else if (config._I0d("ReceivedSDElementId")) {
                if (receivedSdElementIndex >= receivedSdElements.Count) {
                    throw new OAuthException(202, "Invalid Index (SDElementIndex).");
                }
                if (config._odf()) {
                    return receivedSdElements[receivedSdElementIndex]._VFA();
                }
                receivedSdElements[receivedSdElementIndex]._Yif(config._KzC());
                return "";
            } else if (config._I0d("ReceivedSDParamCount")) {
                if (receivedSdElementIndex >= receivedSdElements.Count) {
                    throw new OAuthException(202, "Invalid Index (SDElementIndex).");
                }
                if (config._odf()) {
                    return receivedSdElements[receivedSdElementIndex]._jCG().ToString();
                }
                receivedSdElements[receivedSdElementIndex]._rqB(config._TOg());
                return "";
            } else if (config._I0d("ReceivedSDParamName")) {
                if (receivedSdElementIndex >= receivedSdElements.Count) {
                    throw new OAuthException(202, "Invalid Index (SDElementIndex).");
                }
                SdElement element = receivedSdElements[receivedSdElementIndex];
                int paramIndex = config._hpC();
                if ((paramIndex >= element._jCG())) {
                    throw new OAuthException(202, "Invalid Index (SDParamIndex).");
                }
                if (config._odf()) {
                    return element._UHH(paramIndex);
                }
                receivedSdElements[receivedSdElementIndex]._6th(config._KzC(), paramIndex);
                return "";
            } else if (config._I0d("ReceivedSDParamValue")) {
                if (receivedSdElementIndex >= receivedSdElements.Count) {
                    throw new OAuthException(202, "Invalid Index (SDElementIndex).");
                }
                SdElement element = receivedSdElements[receivedSdElementIndex];
                int paramIndex = config._hpC();
                if ((paramIndex >= element._jCG())) {
                    throw new OAuthException(202, "Invalid Index (SDParamIndex).");
                }
                if (config._odf()) {
                    return element._SSE(paramIndex);
                }
                receivedSdElements[receivedSdElementIndex]._fHg(config._KzC(), paramIndex);
                return "";
            } else if (config._I0d("TCPMessageDelimiter")) {
                if (config._odf()) {
                    return tcpMessageDelimiter.ToString();
                }
                tcpMessageDelimiter = config._TOg();
                return "";
            } else if (config._I0d("UseIPv6")) {
                if (config._odf()) {
                    return await base.GetConfigValueAsync(config);
                }
                if (useTcp) {
                    await tcpTransport._hph(config);
                }
                return await base.GetConfigValueAsync(config);
            } else {
                if (useTcp) {
                    return await tcpTransport._hph(config);
                } else {
                    return await base.GetConfigValueAsync(config);
                }
            }
        }

        public async Task SendMessageAsync(int facility, int severity, string message) {
            // Facility fills bits 3 to 7 and severity bits 0 to 2; by precedence this is
            // ((facility << 3) & 248) | (severity & 7). Facility 4 with severity 2 gives 32 | 2 =
            // 34. Out-of-range input is masked rather than rejected: facility 32 becomes 0 and
            // severity 9 becomes 1.
            int priority = facility << 3 & 248 | severity & 7;
            DateHelper date = new DateHelper();
            string format = "";
            // Version 1 uses an ISO-style pattern with milliseconds and Z. The legacy pattern
            // depends on _Q4h() of the local or converted date: under 10 it is "MMM  d" with two
            // spaces, otherwise "MMM dd", and both have the same width.
            if (version == 1) {
                format = "yyyy-MM-ddTHH:mm:ss.fffZ";
            } else if ((useLocalTime ? date : date._7uf())._Q4h() < 10) {
                format = "MMM  d HH:mm:ss";
            } else {
                format = "MMM dd HH:mm:ss";
            }
            string timestamp = "";
            // The same useLocalTime flag that chose the date for the check above chooses between
            // _KyG and _9Eb formatting.
            if (useLocalTime) {
                timestamp = date._KyG(format);
            } else {
                timestamp = date._9Eb(format);
            }
            string hostname = "";
            // Any exception during the lookup leaves the hostname empty instead of failing the
            // send; in the legacy layout this puts two spaces between timestamp and message.
            try {
                if (useHostname) {
                    hostname = ArrayUtil._HOG();
                } else {
                    hostname = _CMF();
                    if ((hostname.Length == 0 || hostname.Equals("0.0.0.0"))) {
                        hostname = ArrayUtil._qgi();
                    }
                }
            } catch (Exception) {
                hostname = "";
            }

            string packet = "";
            // Empty version-1 fields are set to "-" in the fields themselves, and BuildStructData
            // also yields "-" when no elements exist. With priority 34, nothing set and message
            // "hi", the packet is "<34>1 ", then timestamp and hostname, then "- - - - hi".
            if (version == 1) {
                if ((appName.Length == 0)) {
                    appName = "-";
                }
                if ((procId.Length == 0)) {
                    procId = "-";
                }
                if ((msgId.Length == 0)) {
                    msgId = "-";
                }
                if ((structData.Length == 0)) {
                    structData = BuildStructData();
                }
                packet = "<" + priority + ">1 " + timestamp + " " + hostname + " " + appName + " " + procId + " " + msgId + " " + structData;
                // An empty message adds no trailing space, so the packet then ends with the
                // structured data.
                if ((message.Length > 0)) {
                    packet = packet + " " + message;
                }
            } else {
                packet = "<" + priority + ">" + timestamp + " " + hostname + " " + message;
            }
            // Sending on an inactive client connects it first.
            if (!IsActive()) {
                await ConnectAsync(true);
            }
            // The text is encoded with StringUtil._qmG and _4sf._Vhi(). UDP sends go through _WPc;
            // TCP sends go through the transport together with tcpMessageDelimiter.
            if ((!useTcp)) {
                await _WPc(StringUtil._qmG(packet, _4sf._Vhi()));
            } else {
                await tcpTransport._VZG(StringUtil._qmG(packet, _4sf._Vhi()), this.tcpMessageDelimiter);
            }
            // Reached only when the send calls return without throwing; after a failure the
            // outgoing fields keep their values, including any "-" filled in above.
            ClearOutgoing();
        }

        /// <summary>
        /// Accepts "-", or a timestamp matching one of the listed patterns with "Z" or a zzz offset
        /// and 0, 2, 3, 6 or 9 fractional digits (offset forms stop at 6). The parse result is
        /// discarded; only whether the call throws OAuthException decides the answer.
        /// </summary>
        private bool IsValidTimestamp(string timestamp) {
            if ("-".Equals(timestamp)) {
                return true;
            }
            // checks that the timestamp is a valid RFC 3339 timestamp
            string[] formats = new string[] {"yyyy-MM-ddTHH:mm:ssZ",
                                        "yyyy-MM-ddTHH:mm:ss.ffZ",
                                        "yyyy-MM-ddTHH:mm:ss.fffZ",
                                        "yyyy-MM-ddTHH:mm:ss.ffffffZ",
                                        "yyyy-MM-ddTHH:mm:ss.fffffffffZ",
                                        "yyyy-MM-ddTHH:mm:sszzz",
                                        "yyyy-MM-ddTHH:mm:ss.ffzzz",
                                        "yyyy-MM-ddTHH:mm:ss.fffzzz",
                                        "yyyy-MM-ddTHH:mm:ss.ffffffzzz"};
            try {
                DateHelper._5M(timestamp, formats, false);
            } catch (OAuthException) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets every outgoing per-message field; called by ResetState and after each send.
        /// </summary>
        private void ClearOutgoing() {
            appName = "";
            procId = "";
            msgId = "";
            structData = "";
            sdElements.Clear();
            sdElementIndex = 0;
        }

        /// <summary>
        /// Resets every received field; ProcessPacketAsync calls it after each event, so one
        /// packet's values never carry into the next.
        /// </summary>
        private void ClearReceived() {
            receivedAppName = "";
            receivedProcId = "";
            receivedMsgId = "";
            receivedStructData = "";
            receivedSdElements.Clear();
            receivedSdElementIndex = 0;
        }

        /// <summary>
        /// Splits the received structured data on "]" and adds one SdElement per piece longer than
        /// one character, passing StringUtil._tvh(piece, 1) to _V8i. Elements are appended, so this
        /// relies on the list having been cleared after the previous packet.
        /// </summary>
        private void ParseReceivedStructData() {
            string[] parts = StringUtil._XEG(receivedStructData, "]");
            for (int i = 0; i < parts.Length; i++) {
                if (parts[i].Length > 1) {
                    SdElement element = new SdElement();
                    element._V8i(StringUtil._tvh(parts[i], 1));
                    receivedSdElements.Add(element);
                }
            }
        }

        /// <summary>
        /// Joins each element's ToString in list order with no separator; an empty list gives "-".
        /// </summary>
        private string BuildStructData() {
            if ((sdElements.Count == 0)) {
                return "-";
            }
            string result = "";
            for (int i = 0; i < sdElements.Count; i++) {
                result += sdElements[i].ToString();
            }
            return result;
        }
        // resize list keeping existing elements unmodified
        private void ResizeList(List<SdElement> list, int newCount) {
            // Growing appends fresh SdElements after the existing ones (count 2 to 5 adds 3);
            // shrinking removes from the end (5 to 1 removes indexes 1 to 4). A negative count
            // makes RemoveRange throw ArgumentOutOfRangeException.
            int count = list.Count;
            if ((newCount >= count)) {
                list.Capacity = newCount;
                for (int i = count; i < newCount; i++) {
                    list.Add(new SdElement());
                }
            } else {
                list.RemoveRange(newCount, count - newCount);
            }
        }


        /// <summary>
        /// The bytes are decoded with _4sf._SCf() before the layout is chosen.
        /// </summary>
        public async override Task ProcessPacketAsync(byte[] packet, string source, int port) {
            string text = StringUtil._k5g(packet, _4sf._SCf());
            // Version 1 is assumed when a '>' byte (62) followed by '1' (49) sits at index 2, 3 or
            // 4, which is right after a 1, 2 or 3 digit priority: in "<34>1" they sit at 3 and 4.
            // Packets of 5 bytes or fewer are always treated as legacy.
            if (packet.Length > 5&&((packet[2] == 62 && packet[3] == 49)||(packet[3] == 62 && packet[4] == 49)||(packet[4] == 62 && packet[5] == 49))) {
                version = 1;
            } else {
                version = 0;
            }

            if (version == 1) {
                // Splitting into at most 7 parts keeps structured data and message together in the
                // last part; fewer than 7 parts gives an invalid event with zero codes.
                string[] fields = text.Split( new char[] {' '},7);
                if (fields.Length < 7) {
                    RaisePacketIn(0, 0, "", "", "", false, packet, source, port);
                } else {
                    int priority = 0;
                    bool valid = false;

                    string header = fields[0];
                    // The header must start with '<' and end with ">1". Otherwise priority stays 0
                    // and the packet is reported invalid, though the fields below are still parsed
                    // into the received values, which the handler can read.
                    if (((header[0] == '<') && (header.EndsWith(">1", StringComparison.Ordinal)))) {
                        priority = _KUf(StringUtil._tvh(header, 1));
                        valid = true;
                    }

                    // The inverse of the packing in SendMessageAsync: 34 gives facility 4 and
                    // severity 2.
                    int facility = priority >> 3 & 31;
                    int severity = priority & 7;
                    
                    string timestamp = fields[1];
                    // "-" in hostname, app name, process id or message id becomes an empty string.
                    string hostname = fields[2].Equals("-") ? "" : fields[2];
                    receivedAppName = fields[3].Equals("-") ? "" : fields[3];
                    receivedProcId = fields[4].Equals("-") ? "" : fields[4];
                    receivedMsgId = fields[5].Equals("-") ? "" : fields[5];
                    string body = "";
                    // A last part starting with "- " has no structured data. If it is exactly "- "
                    // (shorter than 3) it has no message and is invalid; otherwise _tvh(fields[6],
                    // 2) becomes the message.
                    if (fields[6].StartsWith("- ", StringComparison.Ordinal)) {
                        receivedStructData = "";
                        if ((fields[6].Length < 3)) {
                            valid = false;
                        } else {
                            body = StringUtil._tvh(fields[6], 2);
                        }
                    } else {
                        // Otherwise the structured data ends at the first "] ". Without that, a
                        // part ending in "]" is all structured data with an empty message, and
                        // anything else is invalid. With it, the data is taken with bounds 0 and
                        // sdEnd + 1 and the body from sdEnd + 2, past the two-character delimiter.
                        // An sdEnd of 0 is handled like not found.
                        int sdEnd = fields[6].IndexOf(("] "), StringComparison.Ordinal);
                        if ((sdEnd <= 0)) {
                            if ((fields[6].EndsWith("]", StringComparison.Ordinal))) {
                                receivedStructData = fields[6];
                                ParseReceivedStructData();
                            } else {
                                receivedStructData = "";
                                valid = false;
                            }
                        } else {
                            receivedStructData = StringUtil._q0h(fields[6], 0, sdEnd + 1);
                            ParseReceivedStructData();
                            if ((fields[6].Length > 2)) {
                                body = StringUtil._tvh(fields[6], sdEnd + 2);
                            }
                        }
                    }
                    // Only this check looks at the timestamp, and it is passed on unchanged, so a
                    // valid event can carry "-" as its timestamp.
                    if ((valid && IsValidTimestamp(fields[1]))) {
                        RaisePacketIn(facility, severity, timestamp, hostname, body, true, packet, source, port);
                    } else {
                        RaisePacketIn(0, 0, "", "", "", false, packet, source, port);
                    }
                }
            } else {
                // Legacy packets are matched against PacketPattern, and any null group value is
                // replaced with an empty string below.
                AttributeMatcher match = SyslogClient.packetRegex._X2(text);
                if (match._d6C()) {
                    // The pattern allows priorities up to 999. Masking keeps facility in 0 to 31,
                    // so 999 gives facility 28 and severity 7, and 28 is then named "<unknown
                    // facility>".
                    int pri = int.Parse(match._aHB(1));
                    int legacyFacility = pri >> 3 & 31;
                    int legacySeverity = pri & 7;
                    string legacyTimestamp = match._aHB(2);
                    // Validity combines _KfD results for groups 3, 4 and 5 as written; hostname
                    // and message play no part in it.
                    bool legacyValid = (!(match._KfD(3)) && match._KfD(4) && match._KfD(5));
                    string legacyHostname = match._aHB(6);
                    string legacyBody = match._aHB(7);

                    if ((legacyTimestamp == null)) {
                        legacyTimestamp = "";
                    }
                    if ((legacyHostname == null)) {
                        legacyHostname = "";
                    }
                    if ((legacyBody == null)) {
                        legacyBody = "";
                    }
                    RaisePacketIn(legacyFacility, legacySeverity, legacyTimestamp, legacyHostname, legacyBody, legacyValid, packet, source, port);
                } else {
                    RaisePacketIn(0, 0, "", "", "", false, packet, source, port);
                }
            }
            // Runs on every path, including invalid and legacy packets, after the event has
            // returned.
            ClearReceived();
        }

        /// <summary>
        /// Maps both codes to names with bounds checks, falling back to the unknown labels, then
        /// forwards everything to the sink.
        /// </summary>
        public void RaisePacketIn(
        int facility,
        int severity,
        string timestamp,
        string hostname,
        string message,
        bool valid,
        byte[] packet,
        string source,
        int port) {
            if ((eventSink != null)) {
                string facilityName = "<unknown facility>";
                if ((facility > -1) && (facility < FacilityNames.Length)) {
                    facilityName = FacilityNames[facility];
                }
                string severityName = "<unknown severity>";
                if ((severity > -1) && (severity < SeverityNames.Length)) {
                    severityName = SeverityNames[severity];
                }
                eventSink.FirePacketIn(facility, facilityName, severity, severityName, timestamp, hostname, message, valid, packet, source, port);
            }
        }

        public bool IsTcpEnabled() {
            return useTcp;
        }
        /// <summary>
        /// Each enable builds a new TcpTransport, so SSL settings made on an earlier transport are
        /// lost; disabling discards it. Refused with code 117 while active.
        /// </summary>
        public void SetUseTcp(bool enable) {
            if ((IsActive())) {
                throw new OAuthException(117, "You cannot change the enable TCP when control is Active.");
            }
            useTcp = enable;
            if ((useTcp)) {
                tcpTransport = new TcpTransport(eventSink, _tFf, this);
            } else {
                tcpTransport = null;
            }
        }
        /// <summary>
        /// SSL getters return false or null when TCP is off, instead of throwing.
        /// </summary>
        public bool IsSslEnabled() {
            if ((tcpTransport == null)) {
                return false;
            }
            return tcpTransport._qsh();
        }
        /// <summary>
        /// SSL setters need an inactive client (code 117) and an existing transport, so
        /// SetUseTcp(true) must come first.
        /// </summary>
        public void SetSslEnabled(bool enable) {
            if ((IsActive())) {
                throw new OAuthException(117, "You cannot change the SSLEnabled when control is Active.");
            }
            if ((tcpTransport == null)) {
                throw new OAuthException(_a3C, "Please set UseTCP to true before using the feature.");
            }
            tcpTransport._J6c(enable);
        }
        public StoredCertificate GetSslAcceptServerCert() {
            if ((tcpTransport == null)) {
                return null;
            }
            return tcpTransport._9ID();
        }
        public void SetSslAcceptServerCert(StoredCertificate certificate) {
            if ((IsActive())) {
                throw new OAuthException(117, "You cannot change the SSLAcceptServerCert when control is Active.");
            }
            if ((tcpTransport == null)) {
                throw new OAuthException(_a3C, "Please set UseTCP to true before using the feature.");
            }
            tcpTransport._O4G(certificate);
        }
        public bool IsSslAuthenticateClients() {
            if ((tcpTransport == null)) {
                return false;
            }
            return tcpTransport._uXE();
        }
        public void SetSslAuthenticateClients(bool enable) {
            if ((IsActive())) {
                throw new OAuthException(117, "You cannot change the SSLAuthenticateClients when control is Active.");
            }
            if ((tcpTransport == null)) {
                throw new OAuthException(_a3C, "Please set UseTCP to true before using the feature.");
            }
            tcpTransport._aeG(enable);
        }
        public StoredCertificate GetSslCert() {
            if ((tcpTransport == null)) {
                return null;
            }
            return tcpTransport._xLf();
        }
        public void SetSslCert(StoredCertificate certificate) {
            if ((IsActive())) {
                throw new OAuthException(117, "You cannot change the SSLCert when control is Active.");
            }
            if ((tcpTransport == null)) {
                throw new OAuthException(_a3C, "Please set UseTCP to true before using the feature.");
            }
            tcpTransport._lFE(certificate);
        }
        /// <summary>
        /// The peer certificate has no setter here; it is null when TCP is off.
        /// </summary>
        public StoredCertificate GetSslPeerCert() {
            if ((tcpTransport == null)) {
                return null;
            }
            return tcpTransport._4mE();
        }
        public int GetRetryCount() {
            return retryCount;
        }
        public void SetRetryCount(int value) {
            retryCount = value;
        }

        // Fires the Connected Event
        public void RaiseConnected(string host, int port, int statusCode, string description) {
            if ((eventSink != null)) {
                eventSink.FireConnected(host, port, statusCode, description);
            }
        }
        // Fires the Disconnected Event
        public void RaiseDisconnected(string host, int port, int statusCode, string description) {
            if ((eventSink != null)) {
                eventSink.FireDisconnected(host, port, statusCode, description);
            }
        }
        // Fires the ConnectionStatus Event
        public void RaiseConnectionStatus(string connectionEvent, int statusCode, string description) {
            if ((eventSink != null)) {
                eventSink.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }
        // Fires the SSLClientAuthentication Event
        public void RaiseSslClientAuthentication(string host, int port, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            // The same accept array is passed on, so any change a handler makes to it is visible
            // to the caller.
            if ((eventSink != null)) {
                eventSink.FireSSLClientAuthentication(host, port, certEncoded, certSubject, certIssuer, status, accept);
            }
        }
        // Fires the SSLServerAuthentication Event
        public void RaiseSslServerAuthentication(string host, int port, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if ((eventSink != null)) {
                eventSink.FireSSLServerAuthentication(host, port, certEncoded, certSubject, certIssuer, status, accept);
            }
        }
        // Fires the SSLStatus Event
        public void RaiseSslStatus(string host, int port, string message) {
            if ((eventSink != null)) {
                eventSink.FireSSLStatus(host, port, message);
            }
        }
    }
}
