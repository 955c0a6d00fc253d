/*
 * Looks up a domain's MX records. ResolveMx builds a DNS query packet, sends it, and, when jly is
 * positive, waits on g until a matching reply is handled or time runs out. ProcessResponse decodes
 * each reply, reports every MX record through OnMxRecord, and keeps the host with the lowest
 * preference in mxHost. pendingId links the two sides: ResolveMx sets it to the awaited ID,
 * OnMxRecord or FireError clears it, and while it is non-zero another ResolveMx is refused as
 * busy.
 */
using System;

namespace XmlEncryption {
    /**
     * Resolves the mail servers (MX records) of a domain by
     * querying a DNS server.
     **/
    internal class MxResolver : ConnectionBase {
        #region PublicMethods...
        private string mxHost = "";
        private string domain = "";
        /// <summary>
        /// Next query ID, kept within 1..0x7FFF so it never equals 0, the pendingId value meaning
        /// nothing is awaited.
        /// </summary>
        protected internal int queryId = 1;
        private int pendingId = 0;
        private string lastError = "";
        private IMxListener listener = null;

        public MxResolver(object owner, object context)
            : base(owner, context) {
            // listener is set only if owner implements IMxListener.
            listener = owner as IMxListener;

            Reset();
        }

        #region Action...
        /* This method will override the base method and reset all necessary
         * variables.
         * */
        public override void ResetState() {
            Reset();
        }

        private void Reset() {
            mxHost = "";
            domain = "";
            queryId = 1;
            pendingId = 0;
            lastError = "";

            // Defaults are applied in order: port 53, then, on runtimes other than Mono, the
            // system DNS server, falling back to two registry keys in turn. An EngineException
            // from any step is ignored.
            Cs(60);

            try {
                SetPort(53);

                // Type.GetType("Mono.Runtime") returns null when not running on Mono.
                if (System.Type.GetType("Mono.Runtime") == null &&
                        !LoadSystemDnsServer()) {
                    if (!LoadRegistryDnsServer("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters")) {
                        LoadRegistryDnsServer("System\\CurrentControlSet\\Services\\VxD\\MSTCP");
                    }
                }
            } catch (EngineException) {
            }
        }

        /* Retrieves the DNS settings in the registry.
         * */
        private bool LoadRegistryDnsServer(string keyPath) {
            if (CharsetProvider.W()) {
                string servers = DnsServerLookup.GetRegistryDnsServer(keyPath);

                if (servers.Length > 0) {
                    // Only the first entry is used: "ns1,ns2" or "ns1 ns2" gives "ns1".
                    string[] list = servers.Split(new char[] {' ', ','});

                    SetServerHost(list[0]);

                    return true;
                }
            }

            return false;
        }

        private bool LoadSystemDnsServer() {
            if (CharsetProvider.W()) {
                string server = DnsServerLookup.GetSystemDnsServer();

                if (server != null) {
                    SetServerHost(server);

                    return true;
                }
            }

            return false;
        }

        /**
         * Used to initialize resolution of domain names.
         * */
        public void ResolveMx(string domainName) {
            lock (g) {
                // A null or empty name cancels: state is cleared, G(false) is tried, and nothing
                // is sent. CancelLookup uses this path.
                if (domainName == null || domainName.Length == 0) {
                    mxHost = "";
                    lastError = "";
                    pendingId = 0;

                    try {
                        G(false);
                    } catch (EngineException) {
                    }

                    return;
                } else if (pendingId != 0) {
                    throw new EngineException(530, "Busy performing current action.");
                }

                // With jly at 0, pendingId stays 0, so the wait loop below never runs and the call
                // returns right after sending.
                if (jly > 0) {
                    pendingId = queryId;
                }
            }

            mxHost = "";
            lastError = "";

            domain = domainName;
            byte[] nameBytes = ByteArrayHelper.nL(domainName);
            int start = domainName.LastIndexOf('@') + 1;

            //construct byte array
            //12 bytes -- packet header
            //1 byte per label -- label length
            //1 byte -- terminating zero of the domain name
            //2 bytes -- QTYPE (15) == MX
            //2 bytes -- QCLASS (1) == INTERNET
            byte[] packet = new byte[13 + domainName.Length - start + 5];
            // The packet size for "example.com" (11 characters) is 13 + 11 + 5 = 29. That is 12
            // header bytes, 1+7 and 1+3 for the two labels, 1 terminating zero, and 4 for type and
            // class.
            int offset = 0;

            //query ID
            packet[offset++] = (byte) (queryId >> 8);
            packet[offset++] = (byte) (queryId & 0xFF);

            //QR --> 0	=	query, OPCODE --> 0 = QUERY, AA=0, TC=0, RD=1
            //thus, 0000 0001 = 1
            packet[offset++] = 1;

            //RA=0, Z=0, RCODE==0 thus 0000 0000 = 0
            packet[offset++] = 0;

            //QDCOUNT, number of entries in question section (1)
            packet[offset++] = 0;
            packet[offset++] = 1;

            //ANCOUNT, number of RRs in answer section (0)
            packet[offset++] = 0;
            packet[offset++] = 0;

            //NSCOUNT, number of name server RRs in authority records section (0)
            packet[offset++] = 0;
            packet[offset++] = 0;

            //ARCOUNT, number of RRs in addition RRs section (0)
            packet[offset++] = 0;
            packet[offset++] = 0;

            //domain name - append length in bytes followed by value to packet
            //
            //does not work for labels that are larger then 63 characters
            do {
                // When no '.' is left, dot is -1, so start becomes 0 and the loop ends after
                // writing the last label.
                int dot = domainName.IndexOf('.', start);
                int length;

                if (dot == -1) {
                    length = domainName.Length - start;
                } else {
                    length = dot - start;
                }

                packet[offset++] = (byte) length;
                ArrayHelper.H(nameBytes, start, packet, offset, length);
                offset += length;
                start = dot + 1;
            } while (start != 0);

            // Zero-length label that ends the name.
            packet[offset++] = 0;

            //QTYPE (MX)
            packet[offset++] = 0;
            packet[offset++] = 15;

            //QCLASS (INTERNET)
            packet[offset++] = 0;
            packet[offset++] = 1;


            // The mask keeps IDs in 15 bits: 0x7FFF rolls over to 0, which is then bumped to 1.
            queryId++;
            queryId &= 0x7FFF;

            if (queryId == 0) {
                queryId++;
            }

            try {
                long started = ArrayHelper.H();

                if (!Q()) {
                    G(true);
                }

                S(packet);

                lock (g) {
                    // The wait continues while Q() holds and pendingId is still set. The time left
                    // is started + jly * jlz minus the current ArrayHelper.H(), and at zero or
                    // below the method throws 201.
                    while (Q() && pendingId != 0) {
                        int remaining = (int) (started + jly * jlz - ArrayHelper.H());

                        if (remaining <= 0) {
                            throw new EngineException(201, "Timeout.");
                        }

                        CO(remaining);
                    }
                }
            } finally {
                lock (g) {
                    // pendingId is also cleared after a timeout or a failed send, so the next
                    // ResolveMx is not refused as busy.
                    pendingId = 0;
                }
            }
        }

        /**
         * Used to close any active connections.
         * */
        internal override void CancelLookup() {
            ResolveMx(null);
        }
        #endregion

        #region Set/Get...
        /**
         * Sets the port of the DNS server.
         **/
        public void SetPort(int port) {
            he(port);
        }

        /**
         * specifies the DNS servers to query.
         **/
        public virtual void SetServerHost(string host) {
            hR(host);
        }

        public string GetServerHost() {
            return nj();
        }
        #endregion

        #region Misc...
        /*
         *  Returns the Last Error that occurred when
         *  attempting a DNS operation.
         * */
        public virtual string GetLastError() {
            return lastError;
        }

        /// <summary>
        /// Reads a DNS name starting at offset into name, following compression pointers. Returns
        /// the offset just past the name as it sits in the reply, or response.Length when data runs
        /// out of range.
        /// </summary>
        private int ReadName(
            byte[] response,
            int offset,
            DnsProtocolLog name) {
            if (offset >= response.Length) {
                return response.Length;
            } else {
                int next = 0;
                int steps = 0;

                while (response[offset] != 0) {
                    // Allows no more steps than the reply has bytes, so a pointer loop cannot run
                    // forever.
                    if (++steps > response.Length) {
                        return response.Length;
                    }

                    // A length byte with either of its top two bits set is read as a pointer, and
                    // its low 14 bits give the new offset.
                    if ((response[offset] & (~0x3f)) > 0) {
                        if (offset + 2 > response.Length) {
                            return response.Length;
                        }

                        // Only the first pointer fixes the return point. A pointer at offset 30
                        // makes the result 32, wherever it leads.
                        if (next == 0)
                            next = offset + 2;

                        offset = ByteArrayHelper.G(response, offset, 2) & (~(3 << 14));
                    } else {
                        if (offset + 1 + response[offset] > response.Length) {
                            return response.Length;
                        }

                        if (name.S() > 0) {
                            name.hq('.');
                        }

                        name.hq(ByteArrayHelper.Z(response, offset + 1, response[offset]));
                        offset += response[offset] + 1;
                    }

                    if (offset >= response.Length) {
                        return response.Length;
                    }
                }

                // An uncompressed "a.b" at offset 12 (bytes 1 'a' 1 'b' 0) returns 17, just past
                // the zero byte.
                return (next > 0 ? next : offset + 1);
            }
        }

        /*
         * The onPacket occurs when a response to
         * the query is found.
         * */
        public override void ProcessResponse(
            byte[] response,
            string host,
            int port) {
            // Replies shorter than the 12-byte header are ignored.
            if (response.Length < 12) {
                return;
            }

            DnsProtocolLog name =
                new DnsProtocolLog();
            int id = ByteArrayHelper.G(response, 0, 2);
            // The RCODE is the low 4 bits of byte 3. A non-zero value is reported once, with the
            // question name and that code.
            int code = response[3] & 15;
            int offset = 12;
            bool extended = false;

            if (code != 0) {
                switch (code) {
                    case 1:
                        lastError = "Format error";
                        break;
                    case 2:
                        lastError = "Server failure";
                        break;
                    case 3:
                        lastError = "Name error";
                        break;
                    case 4:
                        lastError = "Not implemented";
                        break;
                    case 5:
                        lastError = "Refused";
                        break;
                    default:
                        lastError = "Unknown Error";
                        break;
                }

                ReadName(response, offset, name);
                OnMxRecord(id, name.d(), "", 0, 0, code, lastError, extended);
                return;
            }

            int questionCount = ByteArrayHelper.G(response, 4, 2);
            int answerCount = ByteArrayHelper.G(response, 6, 2);

            // A reply with no answers, or none that are MX records, is reported with code 100.
            if (answerCount == 0) {
                lastError = "No mail servers were found.";
                OnMxRecord(id, name.d(), "", 0, 0, 100, lastError, extended);
            } else {
                // Each question is skipped as its name plus 4 bytes for type and class.
                for (int question = 0; question < questionCount; question++) {
                    offset = ReadName(response, offset,
                        name) +
                        4;
                }

                string bestHost = "";
                int bestPreference = 65535;
                bool found = false;

                for (int answer = 0; answer < answerCount; answer++) {
                    DnsProtocolLog recordName =
                        new DnsProtocolLog();
                    offset = ReadName(response, offset,
                        recordName);

                    // Each answer needs 10 bytes after its name for type, class, TTL and data
                    // length. A truncated answer stops the loop.
                    if (offset + 10 > response.Length) {
                        break;
                    }

                    int type = ByteArrayHelper.G(response, offset, 2);
                    offset += 2;
                    int recordClass = ByteArrayHelper.G(response, offset, 2);
                    offset += 2;
                    int ttl = ByteArrayHelper.G(response, offset, 4);
                    offset += 4;
                    int dataLength = ByteArrayHelper.G(response, offset, 2);
                    offset += 2;

                    // Only class 1 MX records count: the first 2 data bytes are the preference,
                    // followed by the exchange name. A lower preference wins and a tie keeps the
                    // earlier host, so preferences 20, 10, 10 keep the first 10.
                    if ((type == 15) && (recordClass == 1)) {
                        if (offset + 2 > response.Length) {
                            break;
                        }

                        int preference = ByteArrayHelper.G(response, offset, 2);
                        found = true;
                        recordName =
                            new DnsProtocolLog();
                        ReadName(response, offset + 2, recordName);

                        if (preference < bestPreference) {
                            bestPreference = preference;
                            bestHost = recordName.d();
                        }

                        OnMxRecord(id, name.d(), recordName.d(), preference, ttl, code, "OK", extended);
                    }

                    // The data length moves offset past every record, MX or not.
                    offset += dataLength;
                }

                mxHost = bestHost;

                if (found) {
                    lastError = "OK";
                } else {
                    lastError = "No mail servers were found.";
                    OnMxRecord(id, name.d(), "", 0, 0, 100, lastError, extended);
                }
            }
        }

        public virtual int GetRetryCount() {
            return 0;
        }
        #endregion
        #endregion

        /*
         * This method will callback to the class that instantiates this
         * object with any appropriate results for a query.
         * */
        public virtual void OnMxRecord(int id, string domainName, string host, int preference, int ttl, int code, string status, bool extended) {
            // A reply with the awaited ID clears pendingId, which ends the wait in ResolveMx.
            // Replies with other IDs still reach the listener.
            if (id == pendingId) {
                pendingId = 0;
                ThreadWaiter.Y(g);
            }

            if (listener != null) {
                listener.p(id, domainName, host, preference, ttl, code, status, extended);
            }
        }

        /*
         * FireError will cause the class that instantiated this object to
         * call its internal FireError, notifying it of an error that has
         * occured.
         * */
        public override void FireError(int code, string message) {
            // Clearing pendingId makes a waiting ResolveMx stop the next time it checks.
            pendingId = 0;

            if (listener != null) {
                listener.R(code, message);
            }
        }
    }
}
