/*
 * Sends DNS queries and sorts each reply's records into three lists: answers, authority and
 * additional. DnsQueryClient builds a query packet in the standard DNS wire format. It sends the
 * packet one of several ways: through the inherited connection members when no transport object is
 * set, through PlainDnsTransport, through DohTransport over HTTPS, or through TcpDnsChannel with a
 * two-byte length prefix when TCP is chosen. Every reply comes back to ProcessResponse. That
 * method reads either the binary message or a JSON answer, fills the lists, writes a readable dump
 * to the log and raises the response event. The lock on the shared lock object and the inCallback
 * flag keep queries in order: a new query waits while a response callback is running.
 */
namespace XmlEncryption {
    using System;
    using System.Collections;
    using System.Globalization;
    /// <summary>
    /// Holds the state of one query at a time. This state is the name and type asked, the reply
    /// code and text, and the three record lists. ClearResults empties all of it before every send.
    /// </summary>
    internal sealed class DnsQueryClient : MxResolver {
        private string queryName = "";
        /// <summary>
        /// Record type code for the question; TypeName maps 1 to A. The value 100 is never sent as
        /// is: SendQuery turns it into a PTR query (type 12) for the reversed address.
        /// </summary>
        private int queryType = 1;
        private bool recursive = true;
        private int requestState = 1;
        /// <summary>
        /// Index into sections that GetCurrentSection uses: 0 is answers, 1 is authority records, 2
        /// is additional records.
        /// </summary>
        private int currentSection = 0;
        /// <summary>
        /// The DNS rcode of the last reply (0 to 5 have names in ReplyCodeName), or 100 when no
        /// records were found. GetRetryCount returns this value.
        /// </summary>
        private int replyCode = 0;
        /// <summary>
        /// Empty while a query is pending and set once a reply has been handled. The wait loop at
        /// the end of SendQuery stops only when this is non-empty.
        /// </summary>
        private string replyText = "";
        /// <summary>
        /// Copied from the truncation bit of the last binary reply. It can be read through the
        /// ResponseTruncated setting.
        /// </summary>
        private bool responseTruncated = false;
        /// <summary>
        /// Holds the whole reply, so that ReadName can follow compression pointers to any earlier
        /// offset in the message.
        /// </summary>
        private ByteBuffer responseBuffer = new ByteBuffer();
        private AttributeList[] sections = new AttributeList[3];
        /// <summary>
        /// True while RaiseResponse runs. SendQuery pumps events until this is false again before
        /// it starts a new query.
        /// </summary>
        private bool inCallback = false;
        private bool protocolLogEnabled = false;
        private DnsProtocolLog protocolLog = new DnsProtocolLog();
        private IDnsEventSink eventSink = null;
        private TcpDnsChannel tcpChannel = null;
        /// <summary>
        /// Chosen again for each query by StartQuery. In connection mode 0 it is also set from the
        /// truncation bit of each reply.
        /// </summary>
        private bool useTcp = false;
        /// <summary>
        /// Connection mode 2 always uses TCP. Mode 0 starts without TCP and, when a reply comes
        /// back truncated, sends the query again over TCP. Any other value leaves useTcp false.
        /// </summary>
        private int connectionMode = 1;
        /// <summary>
        /// Set only by SetPort. Mode 0 means no transport object, mode 3 means DohTransport, and
        /// any other value means PlainDnsTransport.
        /// </summary>
        private int transportMode = 0;
        private IDnsTransport transport;
        /// <summary>
        /// Filled by SetServerHost when it is given an https URL. DohTransport sends its requests
        /// to this address.
        /// </summary>
        private string dohUrl = "";
        /// <summary>
        /// Mode 0 sends the packet as the request body. Mode 1 puts the packet, passed through f,
        /// into a dns= query parameter. Mode 2 asks for a JSON answer by name and type.
        /// </summary>
        private int dohMethod = 0;
        /// <summary>
        /// When set, SendQuery skips the packet path entirely. It calls
        /// DnsServerLookup.QueryDnsRecords, which returns its records through AddRecord.
        /// </summary>
        private bool useDnsApi = false;
        private bool useIdns = false;
        /// <summary>
        /// The owner is kept as the event sink only if it implements IDnsEventSink. Without a sink,
        /// the Raise and Fire methods do nothing.
        /// </summary>
        public DnsQueryClient(object owner, object lockObject): base(owner, lockObject) {
                                            if (owner is IDnsEventSink) {
                                                eventSink = (IDnsEventSink)owner;
                                            }

                                            // Runs after eventSink is set, because SetPort inside
                                            // ResetFields passes eventSink on to any transport it
                                            // creates.
                                            ResetFields();
                                        }

        public override void ResetState() {
            ResetFields();
        }

        /// <summary>
        /// Restores every default. The sections array is filled with new lists before ClearResults
        /// runs, because ClearResults calls Clear on every element and would fail on a null slot.
        /// </summary>
        private void ResetFields() {
            queryName = "";
            queryType = 1;
            this.recursive = true;
            this.requestState = 1;
            currentSection = 0;
            replyCode = 0;
            replyText = "";
            responseBuffer = new ByteBuffer();
            sections = new AttributeList[3];
            inCallback = false;
            this.protocolLogEnabled = false;
            protocolLog = new DnsProtocolLog();
            tcpChannel = null;
            useTcp = false;
            connectionMode = 1;
            // Mode 0 leaves transport null, so after a reset all traffic goes through the
            // inherited connection members.
            SetPort(0);
            this.Cs(60);
            dohUrl = "";
            dohMethod = 0;
            useIdns = false;
            // Creates a new TCP channel, so no partial frame from an earlier query is kept.
            tcpChannel = new TcpDnsChannel(this.g, this);
            for (int i = 0; i < sections.Length; i++) {
                sections[i] = new AttributeList();
            }

            SetRecursion(true);
            ClearResults();
            // An EngineException from U(true) is caught and ignored, so a reset always reaches its
            // end.
            try {
                U(true);
            } catch (EngineException) {
            }
        }

        /// <summary>
        /// Resets only the per-query results and leaves the settings alone. Setting replyText back
        /// to empty is what makes the wait loop in SendQuery block until the next reply.
        /// </summary>
        private void ClearResults() {
            replyCode = 0;
            replyText = "";
            this.requestState = 1;
            this.responseTruncated = false;
            for (int i = 0; i < sections.Length; i++) {
                sections[i].Clear();
            }

            // The protocol log text is cleared only while logging is enabled. Otherwise it keeps
            // its last contents.
            if (this.protocolLogEnabled) {
                protocolLog.k(0);
            }
        }

        public override void SetServerHost(string host) {
            if (((ConnectionBase2)this).Q()) {
                G(false);
            }

            if (!ByteArrayHelper.kk(host) && host.ToLower(CultureInfo.InvariantCulture).StartsWith("https://", StringComparison.Ordinal)) {
                dohUrl = host;
            } else {
                base.SetServerHost(host);
            }
        }

        public AttributeList GetCurrentSection() {
            return sections[currentSection];
        }

        /// <summary>
        /// Writes connectionMode, the TCP choice, and not transportMode, which only SetPort
        /// changes.
        /// </summary>
        public void SetTransportModeValue(int mode) {
            connectionMode = mode;
        }

        public void SetQueryType(int type) {
            queryType = type;
        }

        public int GetQueryType() {
            return queryType;
        }

        public string GetQueryName() {
            return queryName;
        }

        public void SetRecursion(bool value) {
            this.recursive = value;
        }

        public override int GetRetryCount() {
            return replyCode;
        }

        public override string GetLastError() {
            return replyText;
        }

        /// <summary>
        /// The mode is stored before the transport is built because the PlainDnsTransport
        /// constructor reads TransportMode() and calls PX(true) when it is 2. Each call replaces
        /// the old transport object.
        /// </summary>
        public void SetPort(int mode) {
            transportMode = mode;
            switch (mode) {
                case 0:
                    transport = null;
                    break;
                case 3:
                    transport = new DohTransport(this.eventSink, this.g, this);
                    break;
                default:
                    transport = new PlainDnsTransport(this.eventSink, this.g, this);
                    ((PlainDnsTransport)transport).Cs(this.U());
                    break;
            }
        }

        public int TransportMode() {
            return transportMode;
        }

        public string DohUrl() {
            return dohUrl;
        }

        public int DohMethod() {
            return dohMethod;
        }

        /// <summary>
        /// Polls whichever path carries the query. The TCP channel is serviced as well while a TCP
        /// query is in progress and ON() reports true.
        /// </summary>
        public override void Pump() {
            PollConnection();
            if (useTcp && tcpChannel.ON()) {
                tcpChannel.sj();
            }
        }

        /// <summary>
        /// The timeout is also passed to the TCP channel, so TCP queries use the same value.
        /// </summary>
        internal override void ApplyTimeout(int timeout) {
            base.ApplyTimeout(timeout);
            tcpChannel.CO(timeout);
        }

        /// <summary>
        /// This helper and the five after it follow one pattern. When a transport object exists
        /// (modes other than 0) the call goes to that object. When it does not (mode 0) the call
        /// goes to the matching inherited member.
        /// </summary>
        private bool IsTransportActive() {
            if (transport != null) {
                return transport.IsActive();
            }			

            return ((ConnectionBase2)this).Q();
        }

        private void SetTransportActive(bool active) {
            if (transport != null) {
                transport.SetActive(active);
            } else {
                G(active);
            }
        }

        private void SendRaw(byte[] data) {
            if (transport != null) {
                transport.SendData(data);
            } else {
                S(data);
            }
        }

        /// <summary>
        /// Both branches end in an OK() call, either on the transport's base class or on this
        /// object. The wait loops in SendQuery call this over and over.
        /// </summary>
        private void ProcessEvents() {
            if (transport != null) {
                transport.ResetTransport();
            } else {
                OK();
            }
        }

        private void ClearTransport() {
            if (transport != null) {
                transport.CloseTransport();
            } else {
                p();
            }
        }

        private void PollConnection() {
            if (transport != null) {
                transport.PollTransport();
            } else {
                CancelLookup();
            }
        }

        /// <summary>
        /// With TCP, the channel takes its timeout, host and port from this client, and is opened
        /// only if ON() reports it is not yet open. Without TCP, the transport is activated only
        /// when it is inactive, because PlainDnsTransport and DohTransport throw error 104 on a
        /// second activation.
        /// </summary>
        private void Connect() {
            LogError("Connect to DNS Server: " + nj() + ":" + nA().ToString(), "Info");
            tcpChannel.v(null);
            if (useTcp) {
                LogInfo("UseTCP is enabled", "Info");
                if (!tcpChannel.ON()) {
                    tcpChannel.Cs(U());
                    tcpChannel.Yn(nj());
                    tcpChannel.YS(nA());
                    tcpChannel.v(true, true);
                } else {
                    LogInfo("Already connected", "Info");
                }
            } else {
                if (!IsTransportActive()) {
                    this.SetTransportActive(true);	
                } else {
                    LogInfo("Already connected", "Info");	
                }
            }
        }

        /// <summary>
        /// Deactivates the transport and also closes the TCP channel, so whichever path was used
        /// ends up closed.
        /// </summary>
        private void Disconnect() {
            this.SetTransportActive(false);	
            tcpChannel.v(false, true);
        }

        /// <summary>
        /// Builds one query and sends it. It runs entirely under the lock, including the final wait
        /// for the reply.
        /// </summary>
        private void SendQuery(string name) {
            lock (this.g) {
                // Waits for a response handler that is still running, so the results are not
                // cleared while that handler is reading them.
                while (inCallback) {
                    ProcessEvents();
                }

                ClearResults();
                queryName = ByteArrayHelper.n(name);
                // Takes the system lookup path, which never builds a packet. Type 100 is rejected
                // with error 223 because the reverse-name conversion exists only on the packet
                // path.
                if (useDnsApi) {
                    if (queryType == 100) {
                        throw new EngineException(223, "Invalid QueryType.");
                    }
                    try {
                        DnsServerLookup.QueryDnsRecords(name, queryType, new nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback(AddRecord));
                    } catch (Exception ex) {
                        // The record counts below then set the final code and text in either case.
                        replyCode = 100;
                        replyText = "Internal error: " + ex.Message;
                    }

                    // The result is OK if any of the three lists received a record. Otherwise it
                    // is code 100, "No records were found."
                    if (!(sections[0].Count <= 0 && sections[1].Count <= 0) || sections[2].Count > 0) {
                        replyCode = 0;
                        replyText = "OK";
                    } else {
                        replyCode = 100;
                        replyText = "No records were found.";
                    }

                    return;
                }

                // An empty name sends nothing. The connection is closed and replyText stays empty.
                if (queryName.Length == 0) {
                    Disconnect();
                    return;
                }

                if (GetServerHost().Length == 0) {
                    string message = "Could not determine DNS Server address. Please supply in DNSServer property.";
                    throw new EngineException(224, message);
                }

                Connect();
                int recordType = queryType;
                switch (recordType) {
                    case 100:
                        queryName = BuildReverseName(queryName);
                        recordType = 12;
                        break;
                }

                // In DoH mode the header ID is 0. The counter is still advanced after the packet
                // is built.
                if (transportMode == 3) 
                    queryId = 0;
                // Writes the 12-byte header. First the ID, big-endian: queryId 0x1234 gives 0x12
                // then 0x34. Then a flags byte that holds only the recursion-desired bit. Then a
                // zero flags byte, a question count of 1, and zero answer, authority and
                // additional counts.
                ByteBuffer packet = new ByteBuffer();
                packet.T((byte)((queryId & 65280) >> 8));
                packet.T((byte)(queryId & 255));
                packet.T((byte)(this.recursive ? 1 : 0));
                packet.T(0);
                packet.T(0);
                packet.T(1);
                packet.T(0);
                packet.T(0);
                packet.T(0);
                packet.T(0);
                packet.T(0);
                packet.T(0);
                LogInfo("Request: id = " + this.queryId.ToString() + ", recursive = " + this.recursive.ToString() + ", domain: " + name, "Info");
                // Encodes the name as labels split at '.' (byte 46). Each label is written as a
                // length byte followed by its bytes, and the whole name ends with a zero byte. For
                // example, mail.example.com becomes 4 mail 7 example 3 com 0.
                byte position = 0;
                byte[] nameBytes = ByteArrayHelper.nL(queryName);
                // When IDNs are enabled and kG rejects the name, the bytes are taken from the
                // name's nY form instead.
                if (useIdns && !ByteArrayHelper.kG(queryName)) {
                    nameBytes = ByteArrayHelper.nL(ByteArrayHelper.nY(queryName));
                }
                
                while (position < nameBytes.Length) {
                    byte labelStart = position;
                    while (position < nameBytes.Length && nameBytes[position] != 46) {
                        position++;
                    }

                    packet.T((byte)(position - labelStart));
                    packet.v(nameBytes, labelStart, position);
                    if (position < nameBytes.Length) position++;
                }

                // Writes the zero byte that ends the name, then the question type as two
                // big-endian bytes with a zero high byte, then class 1, which ClassName calls IN.
                packet.T(0);
                packet.T(0);
                packet.T((byte)recordType);
                packet.T(0);
                packet.T(1);
                // The ID stays within 15 bits: after 32767 the next query uses 0.
                queryId++;
                queryId = queryId & 32767;
                // Both paths are cleared before the new packet goes out, so the next reply read
                // belongs to this query.
                ClearTransport();
                ((TcpConnection)tcpChannel).p();
                SendPacket(packet.p());
                // When U() is positive the call blocks here. It pumps events until a reply sets
                // replyText and no handler is still running. Otherwise it returns at once and the
                // result arrives only through the event.
                if (this.U() > 0) {
                    while (replyText.Length == 0 || inCallback) {
                        ProcessEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Called by DnsServerLookup for each record it finds. The section name is matched with Ae.
        /// A name that matches none of the three goes to the additional list, index 2.
        /// </summary>
        public void AddRecord(string name, int ttl, int dataLength, int type, string section, string unused1, string unused2, ArrayList fields) {
            int index = 2;
            if (ByteArrayHelper.Ae("additional", section)) {
                index = 2;
            } else if (ByteArrayHelper.Ae("authority", section)) {
                index = 1;
            } else if (ByteArrayHelper.Ae("answer", section)) {
                index = 0;
            }
            
            sections[index].Add(new DnsRecord(fields, type, name, dataLength, ttl));
        }

        /// <summary>
        /// TCP frames carry a two-byte length prefix added by SendFramed. Every other path goes
        /// through SendRaw.
        /// </summary>
        private void SendPacket(byte[] data) {
            if (useTcp) {
                tcpChannel.SendFramed(data);
            } else {
                this.SendRaw(data);	
            }
        }

        /// <summary>
        /// Public entry point. useTcp is recomputed from connectionMode on each call, so a TCP
        /// switch caused by truncation in mode 0 lasts only for that one re-send.
        /// </summary>
        public void StartQuery(string name) {
            useTcp = false;
            if (connectionMode == 2) {
                useTcp = true;
            }

            SendQuery(name);
        }

        /// <summary>
        /// First tries IPv4: four dot-separated pieces, each passed through nn, are written in
        /// reverse order under in-addr.arpa. If anything throws, the result is reset to empty and
        /// IPv6 is tried next.
        /// </summary>
        private string BuildReverseName(string address) {
            DotSplitter splitter = new DotSplitter(address, ".");
            string result = "";
            try {
                for (int i = 0; i < 4; i++) {
                    result = ByteArrayHelper.nn(splitter.b()) + "." + result;
                }

                result += "in-addr.arpa";
            } catch (Exception) {
                result = "";
            }

            if (result.Length == 0) {
                string[] groups = ByteArrayHelper.r(address, ":", true, true);
                try {
                    int nonEmpty = 0;
                    for (int i = 0; i < groups.Length; i++) {
                        if (groups[i].Length > 0) nonEmpty++;
                    }

                    for (int i = 0; i < groups.Length; i++) {
                        string group = groups[i];
                        if (group.Length == 0) {
                            // An empty group adds zeros only when it is neither the first nor the
                            // last group.
                            if (i != 0 && i < groups.Length - 1) {
                                for (int k = 0; k < 8 - nonEmpty; k++) {
                                    result = "0.0.0.0." + result;
                                }
                            }
                        } else {
                            for (int k = 4 - group.Length; k > 0; k--) {
                                result = "0." + result;
                            }

                            for (int k = 0; k < group.Length; k++) {
                                result = group[k] + "." + result;
                            }
                        }
                    }

                    result += "ip6.arpa";
                } catch (Exception) {
                    result = "";
                }
            }
            // Error 225 is thrown only when both the IPv4 and the IPv6 attempts gave an empty
            // result.
            if (result.Length == 0) {
                throw new EngineException(225, "Could not parse address <" + address + ">.");
            }

            return result;
        }

        /// <summary>
        /// Returns true only when l accepts the path and U() then returns exactly "true". A missing
        /// path gives false.
        /// </summary>
        private bool GetJsonFlag(JsonDnsMessage message, string path) {
            if (message.l(path)) return message.U().Equals("true");
            return false;
        }

        /// <summary>
        /// A missing path gives a new empty JsonNode, so callers can count it without a null check.
        /// </summary>
        private JsonNode GetJsonNode(JsonDnsMessage message, string path) {
            if (message.l(path)) return message.o();
            return new JsonNode();
        }

        /// <summary>
        /// Turns each JSON record into a DnsRecord built from its TTL, type, name and data. The
        /// title picks the list, so it must be exactly one of the three strings that
        /// ProcessResponse passes in. Records are logged when the protocol log is on or C is at
        /// least 3.
        /// </summary>
        private void ParseJsonSection(JsonNode records, string title) {
            if (!(records.kS() > 0)) return;
            this.LogProtocol("\t" + title + ":");
            for (int i = 0; i < records.kS(); i++) {
                JsonNode item = records.p(i);
                int ttl = (int)ByteArrayHelper.nA(item.T("TTL").kx());
                int type = (int)ByteArrayHelper.nA(item.T("type").kx());
                DnsRecord record = new DnsRecord(ByteArrayHelper.AM(item.T("name").kx(), new char[] {'.'}), type, ttl, item.T("data").kx());
                if (title.Equals("ANSWERS")) sections[0].Add(record);
                else if (title.Equals("AUTHORITY RECORDS")) sections[1].Add(record);
                else if (title.Equals("ADDITIONAL RECORDS")) sections[2].Add(record);
                if (this.protocolLogEnabled || !(this.C < 3)) LogRecord(record);
            }
        }

        /// <summary>
        /// Handles one reply from any path. JSON answers are read only in DoH mode 3 with method 2.
        /// Every other reply is read as a binary DNS message.
        /// </summary>
        public override void ProcessResponse(byte[] data, string host, int port) {
            if (transportMode == 3 && dohMethod == 2) {
                JsonDnsMessage message = new JsonDnsMessage(this, this.g);
                message.Y(ByteArrayHelper.nT(data));
                message.H(true);
                message.c(1);
                message.S();
                message.b("/json/Status");
                // Status is parsed as the reply code.
                replyCode = int.Parse(message.U());
                this.LogProtocol("Go answer:");
                this.LogProtocol("\tHEADER:");
                this.LogProtocol("rcode = " + ReplyCodeName(replyCode));
                string line = "\t\theader flags: response";
                if (GetJsonFlag(message, "/json/AD")) line += ", answer was verified with DNSSEC";
                if (GetJsonFlag(message, "/json/TC")) line += ", response truncated";
                if (GetJsonFlag(message, "/json/RD")) line += ", recursion desired";
                if (GetJsonFlag(message, "/json/RA")) line += ", recursion available";
                this.LogProtocol(line + ".");
                JsonNode questions = GetJsonNode(message, "/json/Question");
                // When k() returns 0 after the Question lookup, the node is read as a single
                // question. Otherwise it is walked as a list. In both cases the last name read is
                // the domain passed to RaiseResponse.
                int questionKind = message.k();
                JsonNode answers = GetJsonNode(message, "/json/Answer");
                JsonNode additional = GetJsonNode(message, "/json/Additional");
                JsonNode authority = GetJsonNode(message, "/json/Authority");
                line = "\t\tquestions = " + questions.kS().ToString();
                line += ", answers = " + answers.kS().ToString();
                line += ", authority records = " + authority.kS().ToString();
                line += ", additional = " + additional.kS().ToString();
                var answerName = "";
                if (questionKind == 0) {
                    answerName = ByteArrayHelper.AM(questions.T("name").kx(), new char[] {'.'});
                    line += "\t\t" + answerName + ", type = " + questions.T("type").kx();
                    LogProtocol(line);
                    line = "";
                } else {
                    for (int i = 0; i < questions.kS(); i++) {
                        if (i == 0) {
                            LogProtocol(line + "\tQUESTIONS:");
                            line = "";
                        }

                        JsonNode question = questions.p(i);
                        answerName = ByteArrayHelper.AM(question.T("name").kx(), new char[] {'.'});
                        line += "\t\t" + answerName + ", type = " + question.T("type").kx();
                        LogProtocol(line);
                        line = "";
                    }
                }

                if (replyCode != 0) replyText = ReplyCodeName(replyCode);
                // On this path only answers and additional records are counted for the no-records
                // case.
                if (answers.kS() + additional.kS() == 0) {
                    replyCode = 100;
                    replyText = "No records were found.";
                }

                ParseJsonSection(answers, "ANSWERS");
                ParseJsonSection(authority, "AUTHORITY RECORDS");
                ParseJsonSection(additional, "ADDITIONAL RECORDS");
                if (message.l("/json/Comment")) {
                    this.LogProtocol("\tComment: " + message.U());
                }

                if (ByteArrayHelper.kk(replyText)) {
                    replyText = "OK";
                }

                // Raises the event with the sent queryId and with authoritative false, then
                // returns. None of the closing, TCP re-send or ThreadWaiter steps in the finally
                // block below run for JSON answers.
                inCallback = true;
                RaiseResponse(queryId, answerName, replyCode, replyText, false);
                inCallback = false;
                return;
            }

            try {
                ByteBuffer questionName = new ByteBuffer();
                int position = 0;
                // Replies shorter than the 12-byte header are ignored, but the finally block still
                // runs.
                if (data.Length < 12) {
                    return;
                }

                this.LogProtocol("Got answer:");
                this.LogProtocol("\tHEADER:");
                // Reads the header fields. Bit 10 (1024) is authoritative, bit 9 (512) is
                // truncated, the low four bits are the rcode, and bits 11 to 14 (mask 30720) are
                // the opcode. For example, flags 0x8580 read as response, authoritative, recursion
                // desired and available, rcode 0.
                int id = (data[position++] & 255) * 256 + (data[position++] & 255);
                int flags = (data[position++] & 255) * 256 + (data[position++] & 255);
                int authoritative = (flags & 1024) >> 10;
                replyCode = flags & 15;
                this.responseTruncated = (flags & 512) == 512;
                // Only connection mode 0 lets truncation pick the transport. A truncated reply
                // sets useTcp, and the finally block then sends the query again over TCP.
                if (connectionMode == 0) {
                    if ((flags & 512) != 0) {
                        useTcp = true;
                    } else {
                        useTcp = false;
                    }
                } 

                this.LogProtocol("\t\topcode = " + OpcodeName((flags & 30720) >> 11) + ", id = " + id.ToString() + ", rcode = " + ReplyCodeName(replyCode));
                this.LogProtocol("\t\theader flags: " + FlagsText(flags));
                int questionCount = (data[position++] & 255) * 256 + (data[position++] & 255);
                int answerCount = (data[position++] & 255) * 256 + (data[position++] & 255);
                int authorityCount = (data[position++] & 255) * 256 + (data[position++] & 255);
                int additionalCount = (data[position++] & 255) * 256 + (data[position++] & 255);
                this.LogProtocol("\t\tquestions = " + questionCount.ToString() + ", answers = " + answerCount.ToString() + ", authority records = " + authorityCount.ToString() + ", additional = " + additionalCount.ToString() + "\r\n");
                responseBuffer.c(data, data.Length);
                // Question names are read from responseBuffer because compression pointers refer
                // to offsets in the whole message. The same buffer is reused for each question, so
                // only the last name reaches RaiseResponse.
                for (int i = 0; i < questionCount; i++) {
                    position = this.ReadName(responseBuffer, position, questionName);
                    int questionType = (data[position++] & 255) * 256 + (data[position++] & 255);
                    int questionClass = (data[position++] & 255) * 256 + (data[position++] & 255);
                    if (i == 0) {
                        this.LogProtocol("\tQUESTIONS:");
                    }

                    this.LogProtocol("\t\t" + questionName.I() + ", type = " + TypeName(questionType) + ", class = " + ClassName(questionClass));
                }
                if (replyCode != 0) {
                    replyText = ReplyCodeName(replyCode);
                }

                if (answerCount + authorityCount == 0) {
                    replyCode = 100;
                    replyText = "No records were found.";
                }

                int section = 0;
                // At most 256 records are read. The index decides the list: with counts of 2
                // answers, 1 authority and 3 additional, records 0 and 1 are answers, record 2 is
                // authority, and records 3 to 5 are additional.
                for (int i = 0; i < answerCount + authorityCount + additionalCount; i++) {
                    if (!(i < 256)) {
                        break;
                    }

                    ByteBuffer recordName = new ByteBuffer();
                    position = this.ReadName(responseBuffer, position, recordName);
                    // After the name come the type, class, a 32-bit big-endian TTL and a 16-bit
                    // data length. The record keeps the offset of its data, and position then
                    // skips past that data.
                    int recordType = (data[position++] & 255) * 256 + (data[position++] & 255);
                    long recordClass = (data[position++] & 255) * 256 + (data[position++] & 255);
                    int ttl = (data[position++] & 255) * 256 * 256 * 256 + (data[position++] & 255) * 256 * 256 + (data[position++] & 255) * 256 + (data[position++] & 255);
                    int dataLength = (data[position++] & 255) * 256 + (data[position++] & 255);
                    if (i < answerCount) 
                        section = 0;
                    else if (i < answerCount + authorityCount) 
                        section = 1;
                    else if (i < answerCount + authorityCount + additionalCount) 
                        section = 2;
                    sections[section].Add(new DnsRecord(data, position, dataLength, recordName.I(), ttl, recordType));
                    position += dataLength;
                }

                int t = 0;
                // The logging condition does not change inside the loop, so either all non-empty
                // lists are dumped or none are.
                while (t < 3 && (protocolLogEnabled || !(C < 3))) {
                    if (sections[t].Count > 0) {
                        if (t == 0) {
                            LogProtocol("\tANSWERS:");
                        } else if (t == 1) {
                            LogProtocol("\tAUTHORITY RECORDS:");
                        } else if (t == 2) {
                            LogProtocol("\tADDITIONAL RECORDS:");
                        }

                        for (int i = 0; i < sections[t].Count; i++) {
                            LogRecord((DnsRecord)sections[t][i]);
                        }
                    }

                    t++;
                }

                if (ByteArrayHelper.kk(replyText)) {
                    replyText = "OK";
                }

                inCallback = true;
                RaiseResponse(id, questionName.I(), replyCode, replyText, authoritative != 0);
            } finally {
                // After the event, the connection is closed once a reply text exists and jly is
                // positive. Errors from closing are ignored.
                if (jly > 0 && replyText.Length > 0) {
                    try {
                        Disconnect();
                    } catch (EngineException) {
                    }
                }

                // inCallback is cleared before the TCP re-send because SendQuery would otherwise
                // wait forever for it. Errors from the re-send are passed to v instead of being
                // thrown.
                inCallback = false;
                if (connectionMode == 0 && useTcp) {
                    try {
                        SendQuery(queryName);
                    } catch (EngineException ex) {
                        v(ex);
                    }
                }

                ThreadWaiter.Y(this.g);
            }
        }

        /// <summary>
        /// Clears the output buffer first, so the name read replaces any earlier value.
        /// </summary>
        private int ReadName(ByteBuffer buffer, int offset, ByteBuffer name) {
            name.b();
            return AppendName(buffer, offset, name);
        }

        /// <summary>
        /// Returns the offset just after the name as it sits at the starting position. Once a
        /// pointer has been followed, that is the offset just after the first pointer (next).
        /// Labels are appended with '.' between them. Each pointer must lead strictly backwards,
        /// below both the current offset and the last jump target, so the walk always ends. Data
        /// that ends too early returns the data length.
        /// </summary>
        private int AppendName(ByteBuffer buffer, int offset, ByteBuffer name) {
            int length = buffer.l();
            byte[] bytes = buffer.p();
            int limit = length;
            int next = -1;
            while (true) {
                if (offset >= length) {
                    return next >= 0 ? next : length;
                }

                if (bytes[offset] == 0) {
                    return next >= 0 ? next : offset + 1;
                } else if ((bytes[offset] & 192) != 0) {
                    if (offset + 1 >= length) {
                        return next >= 0 ? next : length;
                    }

                    // A pointer's low 14 bits give its target offset. For example, 03 www C0 0C at
                    // offset 40 reads www, jumps to offset 12, which holds 07 example 03 com 00,
                    // and returns 46.
                    int pointer = 256 * (bytes[offset] & 63) + (bytes[offset + 1] & 255);
                    if (next < 0) {
                        next = offset + 2;
                    }

                    if (pointer >= limit || pointer >= offset) {
                        return next;
                    }

                    limit = pointer;
                    offset = pointer;
                } else {
                    int end = offset + 1 + (bytes[offset] & 255);
                    if (end > length) {
                        return next >= 0 ? next : length;
                    }

                    if (name.l() > 0) {
                        name.T(46);
                    }

                    name.v(bytes, offset + 1, end);
                    offset = end;
                }
            }
        }

        /// <summary>
        /// The three methods below only forward to the event sink. When there is no sink, the event
        /// is dropped.
        /// </summary>
        public void RaiseResponse(int id, string domain, int code, string description, bool authoritative) {
            if (eventSink != null) {
                eventSink.p(id, domain, code, description, authoritative);
            }
        }

        public override void FireError(int code, string description) {
            if (eventSink != null) {
                eventSink.P(code, description);
            }
        }

        public void RaiseLog(int level, string message, string logType) {
            if (eventSink != null) {
                eventSink.Y(level, message, logType);
            }
        }

        /// <summary>
        /// For each known setting: if b() returns true, the current value is returned; otherwise
        /// the value is stored and "" is returned. ResponseTruncated can only be read, so a write
        /// to it goes on to the base class, as do unknown names. Turning on UseDNSAPIDLL throws
        /// error 702 when W() returns false.
        /// </summary>
        protected internal override string ConfigValue(ConfigReader setting) {
            if (setting.S("DNSProtocolLog")) {
                if (setting.b()) {
                    return protocolLog.d();
                }
                
                this.protocolLogEnabled = setting.l();
            } else if (setting.S("ConnectionMode")) {
                if (setting.b()) {
                    return this.connectionMode.ToString();
                }

                connectionMode = setting.n();
            } else if (setting.S("DoHMethod")) {
                if (setting.b()) {
                    return this.dohMethod.ToString();
                }

                this.dohMethod = setting.n();
            }
            else if (setting.S("ResponseTruncated") && setting.b()) {
                return this.responseTruncated.ToString();
            } else {
                if (setting.S("UseIDNs")) {
                    if (setting.b()) {
                        return this.useIdns.ToString();
                    }
                
                    useIdns = setting.l();
                } else if (setting.S("UseDNSAPIDLL")) {
                    if (setting.b()) {
                        return this.useDnsApi.ToString();
                    }

                    if (!CharsetProvider.W() && setting.l()) throw new EngineException(702, "UseDNSAPIDLL is not supported on this operating system.");
                    this.useDnsApi = setting.l();
                } else {
                    return base.ConfigValue(setting);
                }
            }
            return "";
        }

        /// <summary>
        /// Appends the line with CRLF to the protocol log only when logging is enabled, but always
        /// passes it to LogInfo at level 3.
        /// </summary>
        private void LogProtocol(string line) {
            if (this.protocolLogEnabled) {
                protocolLog.hq(line + "\r\n");
            }

            this.LogInfo(line, "Info");
        }

        /// <summary>
        /// Drops any message whose level is greater than C. LogError uses level 1 and LogInfo uses
        /// level 3.
        /// </summary>
        public void LogAtLevel(int level, string message, string logType) {
            if (level > this.C) {
                return;
            }

            this.RaiseLog(level, message, logType);
        }

        public void LogError(string message, string logType) {
            this.LogAtLevel(1, message, logType);
        }

        public void LogInfo(string message, string logType) {
            this.LogAtLevel(3, message, logType);
        }

        /// <summary>
        /// Each field is selected with SetFieldIndex before its name and text are read, so the
        /// order of those calls matters. Returns this so calls can be chained.
        /// </summary>
        private DnsQueryClient LogRecord(DnsRecord record) {
            this.LogProtocol("\t->\t" + record.GetName());
            this.LogProtocol("\t\ttype\t= " + record.GetTypeName());
            this.LogProtocol("\t\tttl\t= " + record.GetDataLength().ToString());
            for (int i = 0; i < record.GetFieldCount(); i++) {
                record.SetFieldIndex(i);
                this.LogProtocol("\t\t" + record.GetFieldName() + "\t= " + record.GetFieldText());
            }

            return this;
        }

        private static string OpcodeName(int opcode) {
            switch (opcode) {
                case 0:
                    return "QUERY";
                case 1:
                    return "IQUERY";
                case 2:
                    return "STATUS";
                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Only rcodes 0 to 5 have names. This class's own code 100 shows as "Unknown Error".
        /// </summary>
        private static string ReplyCodeName(int code) {
            switch (code) {
                case 0:
                    return "No error";
                case 1:
                    return "Format error";
                case 2:
                    return "Server failure";
                case 3:
                    return "Name error";
                case 4:
                    return "Not implemented";
                case 5:
                    return "Refused";
                default:
                    return "Unknown Error";
            }
        }

        /// <summary>
        /// Reads bit 15 (32768) as response or query, then bits 1024, 512, 256 and 128 as
        /// authoritative, truncated, recursion desired and recursion available. For example, 0x8100
        /// gives "response, recursion desired."
        /// </summary>
        private static string FlagsText(int flags) {
            string text = (flags & 32768) != 0 ? "response" : "query";
            if ((flags & 1024) != 0) {
                text += ", authoritative answer";
            }

            if ((flags & 512) != 0) {
                text += ", response truncated";
            }

            if ((flags & 256) != 0) {
                text += ", recursion desired";
            }

            if ((flags & 128) != 0) {
                text += ", recursion available";
            }

            return text + ".";
        }

        /// <summary>
        /// Type codes that are not listed, including 100, give UNKNOWN.
        /// </summary>
        private static string TypeName(int type) {
            switch (type) {
                case 1:
                    return "A";
                case 2:
                    return "NS";
                case 3:
                    return "MD";
                case 4:
                    return "MF";
                case 5:
                    return "CNAME";
                case 6:
                    return "SOA";
                case 7:
                    return "MB";
                case 8:
                    return "MG";
                case 9:
                    return "MR";
                case 10:
                    return "NULL";
                case 11:
                    return "WKS";
                case 12:
                    return "PTR";
                case 13:
                    return "HINFO";
                case 14:
                    return "MINFO";
                case 15:
                    return "MX";
                case 16:
                    return "TXT";
                case 17:
                    return "RP";
                case 18:
                    return "AFSDB";
                case 19:
                    return "X25";
                case 20:
                    return "ISDN";
                case 21:
                    return "RT";
                case 28:
                    return "AAAA";
                case 33:
                    return "SRV";
                case 35:
                    return "NAPTR";
                case 37:
                    return "CERT";
                case 38:
                    return "A6";
                case 39:
                    return "DNAME";
                case 252:
                    return "AXFR";
                case 253:
                    return "MAILB";
                case 254:
                    return "MAILA";
                case 255:
                    return "*";
            }

            return "UNKNOWN";
        }

        private static string ClassName(int recordClass) {
            switch (recordClass) {
                case 1:
                    return "IN";
                case 2:
                    return "CS";
                case 3:
                    return "CH";
                case 4:
                    return "HS";
                case 255:
                    return "*";
            }

            return "UNKNOWN";
        }
    }

    /// <summary>
    /// Carries DNS over TCP, where every message has a two-byte big-endian length in front of it. A
    /// reply can arrive in several chunks, and it is passed to the client only once all of it has
    /// arrived.
    /// </summary>
    internal sealed class TcpDnsChannel : ChannelBase {
        private DnsQueryClient client;
        /// <summary>
        /// Bytes of the current reply still expected. It starts as the value of the length prefix
        /// and is lowered as chunks arrive.
        /// </summary>
        private int remainingLength;
        /// <summary>
        /// How many of the two prefix bytes have been read so far, from 0 to 2. This lets the
        /// prefix itself be split across chunks.
        /// </summary>
        private int lengthBytesRead;
        private ByteBuffer pendingData = new ByteBuffer();
        public TcpDnsChannel(object lockObject, DnsQueryClient owner): base(null, lockObject) {
                                          client = owner;
                                          remainingLength = 0;
                                          this.lengthBytesRead = 0;
                                      }

        /// <summary>
        /// Resets the receive state, so the next reply is read as a new frame. A 29-byte query goes
        /// out with the prefix 0x00 0x1D.
        /// </summary>
        public void SendFramed(byte[] data) {
            remainingLength = 0;
            this.lengthBytesRead = 0;
            pendingData.b();
            ByteBuffer framed = new ByteBuffer();
            framed.T((byte)(data.Length >> 8 & 255));
            framed.T((byte)(data.Length & 255));
            framed.J(data);
            this.YJ(framed.p());
        }

        public override void OnStatus(int code, string description) {
        }

        public override void OnText(string text) {
        }

        public override void OnRecordData(byte[] data, string first, string second, string third, bool[] flags) {
        }

        /// <summary>
        /// The first prefix byte is shifted left by 8 and the second by 0, so 0x01 0x2C means 300
        /// bytes. The bytes after the prefix are collected. When no bytes are still expected, the
        /// whole message goes to ProcessResponse and the channel is closed, ignoring any close
        /// error. A chunk that holds only prefix bytes adds nothing.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool flag) {
            int offset = 0;
            while (this.lengthBytesRead < 2 && offset < data.Length) {
                this.lengthBytesRead++;
                remainingLength |= (255 & data[offset]) << 8 * (2 - this.lengthBytesRead);
                offset++;
            }

            if (this.lengthBytesRead == 2 && offset < data.Length) {
                if (offset > 0) {
                    byte[] payload = new byte[data.Length - offset];
                    ThreadWaiter.c(data, offset, payload, 0, payload.Length);
                    data = payload;
                }

                pendingData.J(data);
                remainingLength -= data.Length;
                if (!(remainingLength > 0)) {
                    byte[] message = pendingData.p();
                    pendingData.b();
                    client.ProcessResponse(message, BW(), BZ());
                    try {
                        v(false, false);
                    } catch (EngineException) {
                    }
                }
            }
        }

        public override void OnCode(int code, string description) {
        }

        public override void FireError(int code, string description) {
            client.FireError(code, description);
        }

        public override void OnClosed() {
        }
    }

    /// <summary>
    /// Sends each packet with a two-byte length in front over a connection that it reopens whenever
    /// the client's host or port changes. Replies are collected per host and port until a full
    /// message has arrived.
    /// </summary>
    internal sealed class PlainDnsTransport : ChannelBase, IDnsTransport {
        private DnsQueryClient client;
        private IDnsEventSink eventSink;
        private Hashtable buffers = new Hashtable();
        private bool active;
        public PlainDnsTransport(object owner, object lockObject, DnsQueryClient queryClient): base(null, lockObject) {
                                                      client = queryClient;
                                                      eventSink = null;
                                                      if (owner is IDnsEventSink) {
                                                          eventSink = (IDnsEventSink)owner;
                                                      }

                                                      if (client.TransportMode() == 2) {
                                                          PX(true);
                                                      }

                                                      active = false;
                                                  }

        public bool IsActive() {
            return active;
        }

        /// <summary>
        /// Asking to activate while already active throws error 104. Deactivating is always
        /// allowed. Either way, any partly received replies are dropped.
        /// </summary>
        public void SetActive(bool value) {
            if (IsActive() & value) {
                throw new EngineException(104, "Control is already Active.");
            }
		
            this.Cs(client.U());
            active = value;
            buffers = new Hashtable();
        }

        /// <summary>
        /// Null or empty data sends nothing. Otherwise the data grows by a two-byte prefix built
        /// from its length. An open connection to another host or port is closed and reopened
        /// first.
        /// </summary>
        public void SendData(byte[] data) {
            if (data == null || data.Length == 0) return;
            int length = data.Length;
            string host = client.nj();
            int port = client.nA();
            byte[] prefix = ByteArrayHelper.Av(length, 2);
            data = ByteArrayHelper.AD(prefix, data);
            length += 2;
            CO(0);
            if (ON()) {
                if (!BW().Equals(host) || !(BZ() == port)) {
                    SetConnected(false);
                    Yn(host);
                    YS(port);
                    SetConnected(true);
                }
            } else {
                si(client.nO());
                sR(client.nP());
                Yn(host);
                YS(port);
                SetConnected(true);
            }

            this.k(data, 0, length);
        }

        /// <summary>
        /// Connects or disconnects with Cs(60) in effect, then sets Cs back to the client's U()
        /// value.
        /// </summary>
        private void SetConnected(bool connected) {
            this.Cs(60);
            CM(connected);
            this.Cs(client.U());
        }

        private void AccumulateData(byte[] data, string host, int port) {
            string key = host + ":" + port.ToString();
            ByteBuffer buffer = null;
            if (!buffers.ContainsKey(key)) {
                buffer = new ByteBuffer();
                ThreadWaiter.Q(buffers, key, buffer);
            } else {
                buffer = (ByteBuffer)ThreadWaiter.Y(buffers, key);
            }

            buffer.J(data);
            int messageLength = ByteArrayHelper.G(buffer.p(), 0, 2);
            if (buffer.l() >= messageLength) {
                client.ProcessResponse(buffer.f(2), host, port);
                buffer.Y(0, messageLength + 2);
                try {
                    v(false, false);
                } catch (EngineException) {
                }
            }
        }

        public override void OnDataReceived(byte[] data, bool flag) {
            AccumulateData(data, BW(), BZ());
        }

        public override void FireError(int code, string description) {
            if (eventSink != null) eventSink.P(code, description);
        }

        public override void OnText(string text) {
            if (eventSink != null) {
                eventSink.n(BQ(), BZ(), text);
            }
        }

        public override void OnRecordData(byte[] data, string first, string second, string third, bool[] flags) {
            if (eventSink != null) {
                eventSink.R(BW(), BZ(), data, first, second, third, flags);
            }
        }

        public void CloseTransport() {
            base.p();
        }

        public void PollTransport() {
            base.sz();
        }

        public void ResetTransport() {
            base.OK();
        }
    }

    /// <summary>
    /// Sends each query as an HTTPS request to the client's DoH URL and hands the reply body to the
    /// client within the same call.
    /// </summary>
    internal sealed class DohTransport : HttpTransportBase, IDnsTransport {
        private DnsQueryClient client;
        private IDnsEventSink eventSink;
        private Hashtable buffers = new Hashtable();
        private bool active;
        public DohTransport(object owner, object lockObject, DnsQueryClient queryClient): base(null, lockObject) {
                                                     PX(true);
                                                     client = queryClient;
                                                     if (owner is IDnsEventSink) {
                                                         eventSink = (IDnsEventSink)owner;
                                                     }

                                                     active = false;
                                                 }

        public bool IsActive() {
            return active;
        }

        public void SetActive(bool value) {
            if (IsActive() & value) {
                throw new EngineException(104, "Control is already Active.");
            }

            this.Cs(client.U());
            active = value;
            buffers = new Hashtable();
        }

        /// <summary>
        /// Method 2 sends the name and type as URL parameters instead of the packet, with type 100
        /// sent as 12. Since SendQuery has already reversed the name, a reverse query asks for the
        /// PTR of the in-addr.arpa name. The reply is taken from KM() and handled before SendData
        /// returns.
        /// </summary>
        public void SendData(byte[] data) {
            if (data == null || data.Length == 0) return;
            int length = data.Length;
            if (client.DohMethod() == 0) {
                Az(client.DohUrl());
                this.I(data, 0, length);
                KK("application/dns-message");
                Ke("application/dns-message");
                this.Ax(2);
            } else if (client.DohMethod() == 1) {
                Az(ByteArrayHelper.AM(client.DohUrl() + "?dns=" + ByteArrayHelper.f(data), new char[] {'='}));
                Ke("application/dns-message");
                this.Ax(1);
            } else if (client.DohMethod() == 2) {
                var url = client.DohUrl() + "?name=" + client.GetQueryName() + "&ct=application/dns-json&do=false&cd=1&type=" + (client.GetQueryType() == 100 ? 12 : client.GetQueryType()).ToString();
                Az(url);
                this.Ax(1);
            }
            
            HandleResponse(KM(), BW(), BZ());
        }

        /// <summary>
        /// Passes the whole collected body to the client, closes the connection ignoring any error,
        /// then empties the buffer so the next reply starts fresh.
        /// </summary>
        private void HandleResponse(byte[] data, string host, int port) {
            string key = host + ":" + port.ToString();
            ByteBuffer buffer = null;
            if (!buffers.ContainsKey(key)) {
                buffer = new ByteBuffer();
                ThreadWaiter.Q(buffers, key, buffer);
            } else {
                buffer = (ByteBuffer)ThreadWaiter.Y(buffers, key);
            }

            buffer.J(data);
            client.ProcessResponse(buffer.p(), host, port);
            try {
                v(false, false);
            } catch (EngineException) {
            }

            buffer.b();
        }

        public override void FireError(int code, string description) {
            if (eventSink != null) eventSink.P(code, description);
        }

        public override void OnText(string text) {
            if (eventSink != null) {
                eventSink.n(BW(), BZ(), text);
            }
        }

        public override void OnRecordData(byte[] data, string first, string second, string third, bool[] flags) {
            if (eventSink != null) {
                eventSink.R(BW(), BZ(), data, first, second, third, flags);
            }
        }

        public void CloseTransport() {
            base.p();
        }

        public void PollTransport() {
            base.sz();
        }

        public void ResetTransport() {
            base.OK();
        }
    }

    /// <summary>
    /// Holds a name together with its values. Count is copied from values.Length when the object is
    /// built, so a null array throws NullReferenceException.
    /// </summary>
    internal sealed class NameParts {
        public string Name = "";
        public int Count = 0;
        public string[] Values = new string[0];
        internal NameParts(string name, string[] values) {
            this.Name = name;
            this.Count = values.Length;
            this.Values = values;
        }
    }
}
