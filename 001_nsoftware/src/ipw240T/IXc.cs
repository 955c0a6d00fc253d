/*
 * Sends syslog messages and decodes received ones over either datagrams or a stream connection. F
 * builds an outgoing packet from the fields set through the name/value handler L(IKL), sends it,
 * then clears those fields. e takes in raw received bytes, detects the version 1 header or matches
 * the legacy pattern, fills the received fields, passes the result to d, and clears the fields
 * again. The flag set by E(bool) decides whether opening, closing and settings go to the IXP
 * helper or to the base class; the SSL accessors require E(true) first.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

namespace ipw240T
{
    /// <summary>
    /// Holds the outgoing header fields and structured-data elements, a matching set for the last
    /// received packet, and the transport choice; one instance serves both sending and receiving.
    /// </summary>
    internal sealed class IXc : Nt
    {
        // Variables specific to Syslog communication.
        private int version = 0;

        /// <summary>
        /// Outgoing version 1 header fields. They stay empty until set through L(IKL), F puts "-"
        /// in any that are empty, and ClearOutgoing empties them again after each send.
        /// </summary>
        private string appName;
        private string procId;
        private string msgId;
        private string structData;
        private int sdElementIndex;
        /// <summary>
        /// Outgoing structured-data elements; sdElementIndex picks which one the SDElementId and
        /// SDParam settings read or write.
        /// </summary>
        private List<IXK> sdElements = new List<IXK>();

        /// <summary>
        /// Fields of the packet being decoded by e. They are filled before d runs and cleared by
        /// ClearReceived once it returns, so they hold values only during that call.
        /// </summary>
        private string receivedAppName;
        private string receivedProcId;
        private string receivedMsgId;
        private string receivedStructData;
        private int receivedSDElementIndex;
        private List<IXK> receivedSDElements = new List<IXK>();

        /// <summary>
        /// Passed to the stream helper with every packet sent over TCP; the datagram path ignores
        /// it.
        /// </summary>
        private int tcpMessageDelimiter = 0;

        /// <summary>
        /// When true, F formats the timestamp with now.T instead of now.y and uses now itself when
        /// picking the day-width format.
        /// </summary>
        private bool useLocalTime = false;
        /// <summary>
        /// When true, F takes the hostname from Ig.C(); when false it uses RG() and falls back to
        /// Ig.N().
        /// </summary>
        private bool useHostname = true;

        /// <summary>
        /// Receives FirePacketIn from d; stays null when the base object is not an IvK, and then
        /// received packets raise nothing.
        /// </summary>
        private IvK component = null;

        // Support for TCP functionality
        private bool useTcp = false;
        /// <summary>
        /// Stream helper, created by E(true) and dropped by E(false); every TCP branch in this
        /// class runs only while useTcp is set, which is also when this is non-null.
        /// </summary>
        private IXP tcp = null;

        /// <summary>
        /// Legacy pattern: a 1 to 3 digit priority in angle brackets, an optional timestamp (month
        /// name, day, optional 4 digit year, time, optional extra 2 or 3 digit part), an optional
        /// hostname, then the rest as the message. Groups 1 to 7 are priority, whole timestamp,
        /// day, year, extra time part, hostname and message.
        /// </summary>
        private static IEa legacyPacketRegex = new IEa("<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? ([^ ]+)? (.*)",
              5);
        /// <summary>
        /// Indexed by facility code. There are 24 names, so decoded facilities 24 to 31 get the
        /// unknown text in d.
        /// </summary>
        private static string[] facilityNames = {
              "Kernel", "User-level", "Mail System", "System Daemons", "Security/authorization", "Internal", "Line Printer Subsystem",
              "Network News Subsystem", "UUCP Subsystem", "Clock Daemon", "Security/Authorization", "FTP", "NTP Subsystem", "Log Audit",
              "Log Alert", "Clock Daemon", "Local Use 0", "Local Use 1", "Local Use 2", "Local Use 3", "Local Use 4", "Local Use 5", "Local Use 6", "Local Use 7"
        };
        /// <summary>
        /// Indexed by severity code 0 to 7; the 3 bit mask on decoding keeps every severity inside
        /// this array.
        /// </summary>
        private static string[] severityNames = { "Emergency: System Is Unusable", "Alert: Action Must Be Taken Immediately", "Critical Condition",
              "Error Condition", "Warning Condition", "Notice: Normal But Significant Condition", "Informational Message", "Debug-level Messages"
        };

#region Constructor
        /// <summary>
        /// Creates a new instance of Syslog.
        /// </summary>
        public IXc(object _baseobj, object _parentcontrol) : base(_baseobj, _parentcontrol)
        {
            // Any other base object leaves component null, which makes d a no-op.
            if (_baseobj is IvK) component = (IvK)_baseobj;
            ResetConfig();
        }
#endregion
#region Methods
        /// <summary>
        /// Stream mode closes the helper before the base class, so both transports receive the
        /// closing flag.
        /// </summary>
        public override void j(bool closing)
        {
            if (useTcp) tcp.d(closing);
            base.j(closing);
        }

        public override async Task L()
        {
            // Puts back the defaults without touching useTcp, the tcp helper or
            // tcpMessageDelimiter, so the transport choice survives a reset.
            ResetConfig();
        }

        /// <summary>
        /// Sets the instance defaults: hostname lookup on, UTC-style timestamps, legacy format, and
        /// empty outgoing and received fields.
        /// </summary>
        private void ResetConfig() {
            useHostname = true;
            useLocalTime = false;
            version = 0;

            // Facility fields
            ClearOutgoing();
            ClearReceived();

            // Any IKZ thrown while applying these base defaults is ignored, so the constructor and
            // L() still finish.
            try
            {
                tf(0);
                yy(514);
                yg(514);
                f("255.255.255.255");
            }
            catch (IKZ) {  }
        }

        /// <summary>
        /// In stream mode the answer comes from the helper alone; the base class is asked only in
        /// datagram mode.
        /// </summary>
        public override bool tW() => useTcp ? tcp.T() : base.tW();

        /// <summary>
        /// Exactly one transport handles this call, chosen by useTcp.
        /// </summary>
        public override async Task n(bool af)
        {
            if (useTcp) await tcp.y(af);
            else await base.n(af);
        }

        override internal async Task tO(int af)
        {
            // In stream mode the base class runs first and the helper second; datagram mode calls
            // only the base class.
            if (useTcp) {
                await base.tO(af);
                await tcp.l(af);
            } else {
                await base.tO(af);
            }
        }

        #region SettingsGeneration

        /// <summary>
        /// Name/value settings handler. For each known name, a true _val.F() returns the current
        /// value as text; otherwise the value from _val is stored and "" is returned. Names not
        /// listed here go to the helper in stream mode or to the base class otherwise.
        /// </summary>
        protected internal override async Task<string> L(IKL _val)
        {
            string retval;
            if (_val.y("UseHostname")) {
                if (_val.F()) {
                    retval = useHostname.ToString() ?? "";
                } else {
                    useHostname = _val.x();
                    retval = "";
                }
            } else if (_val.y("UseLocalTime")) {
                if (_val.F()) {
                    retval = useLocalTime.ToString() ?? "";
                } else {
                    useLocalTime = _val.x();
                    retval = "";
                }
            } else if (_val.y("Version")) {
                if (_val.F()) {
                    retval = version.ToString() ?? "";
                } else {
                    version = _val.C();
                    retval = "";
                }
            } else if (_val.y("AppName")) {
                if (_val.F()) {
                    retval = appName;
                } else {
                    appName = _val.r();
                    retval = "";
                }
            } else if (_val.y("ProcId")) {
                if (_val.F()) {
                    retval = procId;
                } else {
                    procId = _val.r();
                    retval = "";
                }
            } else if (_val.y("MsgId")) {
                if (_val.F()) {
                    retval = msgId;
                } else {
                    msgId = _val.r();
                    retval = "";
                }
            } else if (_val.y("StructData")) {
                if (_val.F()) {
                    retval = structData;
                } else {
                    structData = _val.r();
                    retval = "";
                }
            } else if (_val.y("SDElementCount")) {
                if (_val.F()) {
                    retval = sdElements.Count.ToString() ?? "";
                } else {
                    // Grows or shrinks the element list without changing sdElementIndex; if the
                    // list shrinks to the index or below it, later element settings throw 202
                    // until the index is set again.
                    ResizeList(sdElements, _val.C());
                    retval = "";
                }
            } else if (_val.y("SDElementIndex")) {
                if (_val.F()) {
                    retval = sdElementIndex.ToString() ?? "";
                } else {
                    sdElementIndex = _val.C();
                    // An index at or above the element count is reset to 0 before the 202 error is
                    // thrown, so the stored index is never left at the rejected value. For
                    // example, with 2 elements, setting 2 leaves 0.
                    if (sdElementIndex >= sdElements.Count) { sdElementIndex = 0; throw new IKZ(202, "Invalid Index (SDElementIndex)."); }
                    retval = "";
                }
            } else if (_val.y("SDElementId")) {
                // Each element setting checks the index again because SDElementCount may have
                // shrunk the list after the index was set.
                if (sdElementIndex >= sdElements.Count) throw new IKZ(202, "Invalid Index (SDElementIndex).");
                if (_val.F()) {
                    retval = sdElements[sdElementIndex].F();
                } else {
                    sdElements[sdElementIndex].x(_val.r());
                    retval = "";
                }
            } else if (_val.y("SDParamCount")) {
                if (sdElementIndex >= sdElements.Count) throw new IKZ(202, "Invalid Index (SDElementIndex).");
                if (_val.F()) {
                    retval = sdElements[sdElementIndex].E().ToString() ?? "";
                } else {
                    sdElements[sdElementIndex].o(_val.C());
                    retval = "";
                }
            } else if (_val.y("SDParamName")) {
                if (sdElementIndex >= sdElements.Count) throw new IKZ(202, "Invalid Index (SDElementIndex).");
                IXK element;
                element = sdElements[sdElementIndex];
                int paramIndex;
                // The parameter index comes from _val itself rather than from a stored field, and
                // is checked against the selected element's parameter count before any read or
                // write.
                paramIndex = _val.b();
                if (paramIndex >= element.E()) throw new IKZ(202, "Invalid Index (SDParamIndex).");
                if (_val.F()) {
                    retval = element.h(paramIndex);
                } else {
                    sdElements[sdElementIndex].h(_val.r(), paramIndex);
                    retval = "";
                }
            } else if (_val.y("SDParamValue")) {
                if (sdElementIndex >= sdElements.Count) throw new IKZ(202, "Invalid Index (SDElementIndex).");
                IXK element;
                element = sdElements[sdElementIndex];
                int paramIndex;
                paramIndex = _val.b();
                if (paramIndex >= element.E()) throw new IKZ(202, "Invalid Index (SDParamIndex).");
                if (_val.F()) {
                    retval = element.d(paramIndex);
                } else {
                    sdElements[sdElementIndex].S(_val.r(), paramIndex);
                    retval = "";
                }
            }
            #region ReceivedPacket-Properties
            else if (_val.y("ReceivedAppName")) {
                if (_val.F()) {
                    retval = receivedAppName;
                } else {
                    receivedAppName = _val.r();
                    retval = "";
                }
            } else if (_val.y("ReceivedProcId")) {
                if (_val.F()) {
                    retval = receivedProcId;
                } else {
                    receivedProcId = _val.r();
                    retval = "";
                }
            } else if (_val.y("ReceivedMsgId")) {
                if (_val.F()) {
                    retval = receivedMsgId;
                } else {
                    receivedMsgId = _val.r();
                    retval = "";
                }
            } else if (_val.y("ReceivedStructData")) {
                if (_val.F()) {
                    retval = receivedStructData;
                } else {
                    receivedStructData = _val.r();
                    retval = "";
                }
            } else if (_val.y("ReceivedSDElementCount")) {
                if (_val.F()) {
                    retval = receivedSDElements.Count.ToString() ?? "";
                } else {
                    // Same resize rules as SDElementCount, applied to the received elements;
                    // settable so code can change the decoded elements while a received packet is
                    // being handled.
                    ResizeList(receivedSDElements, _val.C());
                    retval = "";
                }
            } else if (_val.y("ReceivedSDElementIndex")) {
                if (_val.F()) {
                    retval = receivedSDElementIndex.ToString() ?? "";
                } else {
                    receivedSDElementIndex = _val.C();
                    // Same reset-then-throw rule as SDElementIndex: a rejected value leaves the
                    // received index at 0.
                    if (receivedSDElementIndex >= receivedSDElements.Count) { receivedSDElementIndex = 0; throw new IKZ(202, "Invalid Index (SDElementIndex)."); }
                    retval = "";
                }
            } else if (_val.y("ReceivedSDElementId")) {
                if (receivedSDElementIndex >= receivedSDElements.Count) throw new IKZ(202, "Invalid Index (SDElementIndex).");
                if (_val.F()) {
                    retval = receivedSDElements[receivedSDElementIndex].F();
                } else {
                    receivedSDElements[receivedSDElementIndex].x(_val.r());
                    retval = "";
                }
            } else if (_val.y("ReceivedSDParamCount")) {
                if (receivedSDElementIndex >= receivedSDElements.Count) throw new IKZ(202, "Invalid Index (SDElementIndex).");
                if (_val.F()) {
                    retval = receivedSDElements[receivedSDElementIndex].E().ToString() ?? "";
                } else {
                    receivedSDElements[receivedSDElementIndex].o(_val.C());
                    retval = "";
                }
            } else if (_val.y("ReceivedSDParamName")) {
                if (receivedSDElementIndex >= receivedSDElements.Count) throw new IKZ(202, "Invalid Index (SDElementIndex).");
                IXK element;
                element = receivedSDElements[receivedSDElementIndex];
                int paramIndex;
                paramIndex = _val.b();
                if (paramIndex >= element.E()) throw new IKZ(202, "Invalid Index (SDParamIndex).");
                if (_val.F()) {
                    retval = element.h(paramIndex);
                } else {
                    receivedSDElements[receivedSDElementIndex].h(_val.r(), paramIndex);
                    retval = "";
                }
            } else if (_val.y("ReceivedSDParamValue")) {
                if (receivedSDElementIndex >= receivedSDElements.Count) throw new IKZ(202, "Invalid Index (SDElementIndex).");
                IXK element;
                element = receivedSDElements[receivedSDElementIndex];
                int paramIndex;
                paramIndex = _val.b();
                if (paramIndex >= element.E()) throw new IKZ(202, "Invalid Index (SDParamIndex).");
                if (_val.F()) {
                    retval = element.d(paramIndex);
                } else {
                    receivedSDElements[receivedSDElementIndex].S(_val.r(), paramIndex);
                    retval = "";
                }
            }
            #endregion
            #region tcp
            else if (_val.y("TCPMessageDelimiter")) {
                if (_val.F()) {
                    retval = tcpMessageDelimiter.ToString() ?? "";
                } else {
                    tcpMessageDelimiter = _val.C();
                    retval = "";
                }
            }
            #endregion
            else if (_val.y("UseIPv6")) {
                if (_val.F()) {
                    retval = await base.L(_val);
                } else {
                    if (useTcp) await tcp.b(_val);
                    retval = await base.L(_val);
                }
            } else {
                // Unknown names reach only one transport: the helper in stream mode, the base
                // class otherwise.
                if (useTcp) retval = await tcp.b(_val);
                else retval = await base.L(_val);
            }

            return retval;
        }
        #endregion

        /// <summary>
        /// Builds a syslog packet and sends it.
        /// </summary>
        public async Task F(int facility, int severity, string message) {
            // Priority is facility times 8 plus severity, masked to 5 and 3 bits. For example,
            // facility 16 and severity 6 give (128 & 248) | 6 = 134, written as "<134>".
            int priority = facility << 3 & 248 | severity & 7;
            st now = new st();
            string format = "";
            if (version == 1) {
                format = "yyyy-MM-ddTHH:mm:ss.fffZ";
            } else {
                // Legacy timestamps pad a single-digit day with a space instead of a zero, so the
                // header keeps the same width; version 1 always uses the full ISO-style format.
                st day = useLocalTime ? now : now.h();
                if (day.S() < 10) {
                    format = "MMM  d HH:mm:ss";
                } else {
                    format = "MMM dd HH:mm:ss";
                }
            }
            string timestamp = "";
            if (useLocalTime) {
                timestamp = now.T(format);
            } else {
                timestamp = now.y(format);
            }
            string hostname = "";
            // Any exception while finding the hostname leaves it empty rather than stopping the
            // send.
            try {
                if (useHostname) {
                    hostname = Ig.C();
                } else {
                    hostname = RG();
                    if (hostname.Length == 0 || hostname.Equals("0.0.0.0"))
                        hostname = Ig.N();
                }
            }
            catch (System.Exception) {
                hostname = "";
            }
            string packet;
            if (version == 1) {
                // Empty version 1 fields are written as "-". With nothing set the result is
                // "<134>1 TIMESTAMP HOST - - - -", followed by a space and the message only when
                // the message is not empty.
                if (appName.Length == 0) appName = "-";
                if (procId.Length == 0) procId = "-";
                if (msgId.Length == 0) msgId = "-";
                // An explicit StructData string takes priority; only when it is empty are the
                // sdElements used.
                if (structData.Length == 0) structData = BuildStructData();
                packet = "<" + priority.ToString() + ">1 " + timestamp + " " + hostname + " " + appName + " " + procId + " " + msgId + " " + structData;
                if (message.Length > 0) packet += " " + message;
            } else {
                packet = "<" + priority.ToString() + ">" + timestamp + " " + hostname + " " + message;
            }

            // Opens the transport on demand when tW() returns false, so F can be called without
            // opening first.
            if (!tW()) await n(true);
            if (useTcp) {
                await tcp.d(IKq.PP(packet, bem.g()), tcpMessageDelimiter);
            } else {
                await tH(IKq.PP(packet, bem.g()));
            }
            // Outgoing fields apply to one message only and must be set again before the next call
            // to F.
            ClearOutgoing();
        }

        /// <summary>
        /// Accepts the version 1 nil value "-" or any of the listed formats. Only IKZ is turned
        /// into false; other exception types still propagate.
        /// </summary>
        private bool IsValidTimestamp(string value) {
            if ("-".Equals(value)) return true;
            string[] formats = { "yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:ss.ffZ", "yyyy-MM-ddTHH:mm:ss.fffZ", "yyyy-MM-ddTHH:mm:ss.ffffffZ", "yyyy-MM-ddTHH:mm:ss.fffffffffZ", "yyyy-MM-ddTHH:mm:ss zzz" };
            try {
                st.F(value, formats, false);
                return true;
            } catch (IKZ) {
                return false;
            }
        }

        /// <summary>
        /// Also resets sdElementIndex, so element settings after a send start at index 0 of an
        /// empty list and throw 202 until SDElementCount is set.
        /// </summary>
        private void ClearOutgoing() {
            appName = "";
            procId = "";
            msgId = "";
            structData = "";
            sdElements.Clear();
            sdElementIndex = 0;
        }

        private void ClearReceived() {
            receivedAppName = "";
            receivedProcId = "";
            receivedMsgId = "";
            receivedStructData = "";
            receivedSDElements.Clear();
            receivedSDElementIndex = 0;
        }

        /// <summary>
        /// Each piece from IKq.sV with "]" that is longer than one character becomes a new element
        /// filled through p; shorter pieces are skipped. Elements are added after any already in
        /// the list.
        /// </summary>
        private void ParseReceivedStructData() {
            string[] parts = IKq.sV(receivedStructData, "]");
            for (int i = 0; i < parts.Length; i++) {
                if (parts[i].Length > 1) {
                    IXK element = new IXK();
                    element.p(IKq.sJ(parts[i], 1));
                    receivedSDElements.Add(element);
                }
            }
        }

        /// <summary>
        /// Returns "-" with no elements, otherwise each element's ToString joined with no
        /// separator.
        /// </summary>
        private string BuildStructData() {
            if (sdElements.Count == 0) return "-";
            string result = "";
            for (int i = 0; i < sdElements.Count; i++) {
                result += sdElements[i].ToString();
            }
            return result;
        }

        /// <summary>
        /// Growing appends new empty elements after the existing ones. For example, 2 to 5 adds
        /// three, and 5 to 2 removes indexes 2 to 4. A negative count reaches RemoveRange with a
        /// negative index, which throws ArgumentOutOfRangeException.
        /// </summary>
        private void ResizeList(List<IXK> list, int count) {
            int current = list.Count;
            if (count >= current) {
                list.Capacity = count;
                for (int i = current; i < count; i++) {
                    list.Add(new IXK());
                }
            } else {
                list.RemoveRange(count, current - count);
            }
        }

        /// <summary>
        /// Decodes one received packet and reports it through d exactly once, whatever the outcome;
        /// malformed input is reported with zeros, empty strings and hasVersion false.
        /// </summary>
        public override async Task e(byte[] data, string remoteHost, int remotePort) {
            string s;
            s = IKq.PG(data, bem.U());

            bool hasVersionMarker;
            // Looks for '>' followed by '1' right after a 1, 2 or 3 digit priority: "<1>1" has it
            // at bytes 2 and 3, "<13>1" at 3 and 4, "<134>1" at 4 and 5. Six bytes are needed
            // because index 5 is read.
            if (data.Length > 5) {
                hasVersionMarker = (data[2] == '>' && data[3] == '1') || (data[3] == '>' && data[4] == '1') || (data[4] == '>' && data[5] == '1');
            } else {
                hasVersionMarker = false;
            }
            int recvVersion; // the received message's format; the configured version stays as set
            if (hasVersionMarker) {
                recvVersion = 1;
            } else {
                recvVersion = 0;
            }

            if (recvVersion == 1) {
                // At most 7 pieces: priority and version, timestamp, hostname, app name, process
                // id, message id, and the remainder, which keeps both structured data and message
                // with their spaces.
                string[] pieces = s.Split(new[] { ' ' }, 7);
                if (pieces.Length < 7) {
                    d(0, 0, "", "", "", false, data, remoteHost, remotePort);
                } else { // Parse the version 1 syslog message
                    int priority = 0;
                    bool fVer = false;
                    string piece;
                    piece = pieces[0];
                    // The priority is taken only when the first piece starts with '<' and ends
                    // with ">1"; otherwise fVer stays false and the packet is reported as
                    // malformed.
                    if (piece[0] == '<' && piece.EndsWith(">1", System.StringComparison.Ordinal)) {
                        priority = ((IL)this).T(IKq.sJ(piece, 1));
                        fVer = true;
                    }
                    // Reverses the packing done in F. For example, 134 gives facility 16 and
                    // severity 6, and 191 gives facility 23 and severity 7.
                    var facility = (priority >> 3) & 31;
                    var severity = priority & 7;
                    var timestamp = pieces[1];
                    // The nil value "-" is reported as an empty string for each header field.
                    var hostname = pieces[2].Equals("-") ? "" : pieces[2];
                    receivedAppName = pieces[3].Equals("-") ? "" : pieces[3];
                    receivedProcId = pieces[4].Equals("-") ? "" : pieces[4];
                    receivedMsgId = pieces[5].Equals("-") ? "" : pieces[5];
                    string message = "";
                    // "- " means no structured data. If nothing follows it, the remainder is
                    // exactly "- " and the packet counts as malformed.
                    if (pieces[6].StartsWith("- ", System.StringComparison.Ordinal)) {
                        receivedStructData = "";
                        if (pieces[6].Length < 3) {
                            fVer = false; // This error case handled below ...
                        } else
                            message = IKq.sJ(pieces[6], 2);
                    } else {
                        // The first "] " ends the structured data, and the message starts two
                        // characters later. A remainder that ends in "]" with no such pair is all
                        // structured data with no message; anything else is malformed.
                        var ndx = pieces[6].IndexOf("] ", System.StringComparison.Ordinal);
                        if (ndx > 0) {
                            receivedStructData = IKq.si(pieces[6], 0, ndx + 1);
                            ParseReceivedStructData();
                            if (pieces[6].Length > 2) message = IKq.sJ(pieces[6], ndx + 2);
                        } else if (pieces[6].EndsWith("]", System.StringComparison.Ordinal)) {
                            receivedStructData = pieces[6];
                            ParseReceivedStructData();
                        } else {
                            receivedStructData = "";
                            fVer = false; // This error case handled below ...
                        }
                    }
                    // Both the version marker and the timestamp must be valid, or every parsed
                    // value is dropped in favour of the zeroed report.
                    if (fVer && IsValidTimestamp(pieces[1]))
                        d(facility, severity, timestamp, hostname, message, true, data, remoteHost, remotePort);
                    else
                        d(0, 0, "", "", "", false, data, remoteHost, remotePort);
                }
            } else {
                IEI m = legacyPacketRegex.y(s);
                if (m.A()) {
                    int priority = int.Parse(m.K(1));
                    int facility = (priority >> 3) & 31;
                    int severity = priority & 7;
                    string timestamp = m.K(2);
                    // The hasVersion flag for legacy packets comes from the day, year and
                    // extra-time groups of the pattern and not from a version number.
                    bool hasVersion = !m.x(3) && m.x(4) && m.x(5);
                    string hostname = m.K(6);
                    string message = m.K(7);
                    // Optional groups that did not take part in the match are turned into empty
                    // strings before reporting.
                    if (timestamp == null) timestamp = "";
                    if (hostname == null) hostname = "";
                    if (message == null) message = "";
                    d(facility, severity, timestamp, hostname, message, hasVersion, data, remoteHost, remotePort);
                } else {
                    d(0, 0, "", "", "", false, data, remoteHost, remotePort);
                }
            }

            // Runs after d on every path, so received fields never carry over to the next packet.
            ClearReceived(); // clear receivedmsg-props
        }

        public void d(int facility, int severity, string timestamp, string hostname, string message,
              bool hasVersion, byte[] data, string remoteHost, int remotePort)
        {
            // Facility and severity codes outside the name tables are reported with "<unknown
            // facility>" or "<unknown severity>" next to the raw code.
            if (component != null) {
                string facilityDescription = "<unknown facility>";
                if (facility > -1 && facility < facilityNames.Length) {
                    facilityDescription = facilityNames[facility];
                }
                string severityDescription = "<unknown severity>";
                if (severity > -1 && severity < severityNames.Length) {
                    severityDescription = severityNames[severity];
                }
                component.FirePacketIn(facility, facilityDescription, severity, severityDescription,
                      timestamp, hostname, message, hasVersion, data, remoteHost, remotePort);
            }
        }
#region TCP helper methods

        /// <summary>
        /// Indicates whether the control operates in Stream (TCP/IP) mode.
        /// </summary>
        public bool m() {
            return this.useTcp;
        }

        /// <summary>
        /// Switches between Datagram (UDP/IP) mode and Stream (TCP/IP) mode.
        /// </summary>
        public void E(bool value) {
            // The mode can be changed only while tW() returns false. Each call with true creates a
            // fresh helper, so SSL settings made earlier are lost; false drops the helper.
            if (tW()) throw new IKZ(117, "You cannot change the enable TCP when control is Active.");
            this.useTcp = value;
            if (useTcp) tcp = new IXP(component, ber, this);
            else tcp = null;
        }

        public bool V() {
            // Reports false instead of throwing when stream mode is off.
            return tcp != null && tcp.F();
        }

        /// <summary>
        /// Enables or disables SSL for the connection.
        /// </summary>
        public void V(bool value) {
            if (tW()) throw new IKZ(117, "You cannot change the SSLEnabled when control is Active.");
            // Every SSL setter needs tW() to be false (error 117) and stream mode to be on (error
            // 702), checked in that order.
            if (tcp == null) throw new IKZ(702, "Please set UseTCP to true before using the feature.");
            tcp.V(value);
        }

        public Ea h() {
            // The SSL getters return null when stream mode is off instead of throwing.
            return tcp == null ? null : tcp.m();
        }

        public void b(Ea value) {
            if (tW()) throw new IKZ(117, "You cannot change the SSLAcceptServerCert when control is Active.");
            if (tcp == null) throw new IKZ(702, "Please set UseTCP to true before using the feature.");
            tcp.g(value);
        }

        public bool S() {
            return tcp != null && tcp.b();
        }

        /// <summary>
        /// Enables or disables client authentication.
        /// </summary>
        public void m(bool value) {
            if (tW()) throw new IKZ(117, "You cannot change the SSLAuthenticateClients when control is Active.");
            if (tcp == null) throw new IKZ(702, "Please set UseTCP to true before using the feature.");
            tcp.U(value);
        }

        public Ea U() {
            return tcp == null ? null : tcp.E();
        }

        public void T(Ea value) {
            if (tW()) throw new IKZ(117, "You cannot change the SSLCert when control is Active.");
            if (tcp == null) throw new IKZ(702, "Please set UseTCP to true before using the feature.");
            tcp.J(value);
        }

        public Ea E() {
            return tcp == null ? null : tcp.V();
        }
#endregion
#endregion

    }
}
