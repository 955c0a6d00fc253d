/*
 * Resolves the mail exchanger (MX) records of a domain over DNS, using the inherited datagram
 * channel. Initialization targets port 53 and, on Windows, a DNS server taken from the system
 * configuration. LookupAsync builds and sends a query, then waits until the reply path clears
 * pendingRequestId or the timeout passes. OnDatagramReceivedAsync parses each reply, reports every
 * MX record through FireResponseAsync to an owner that implements IDnsResponseListener, and keeps
 * the lowest-preference host as the result. pendingRequestId is the state the send and receive
 * paths share: 0 means idle, and both error callbacks also reset it to 0.
 */
#pragma warning disable CS1591
using System;
using Common;

namespace TlsHandshake {
    using System.Threading;
    using System.Threading.Tasks;

    internal class DnsMxClient : AsyncDataChannel {
        public const int BusyErrorCode = 530;
        /// <summary>
        /// Holds the id of the outstanding query. 0 means idle and -1 means a matching reply is
        /// still being parsed. LookupAsync and IsIdle read it, and the reply and error paths clear
        /// it.
        /// </summary>
        int pendingRequestId = 0;
        IDnsResponseListener listener = null;
        string resultHost = "";
        string queryName = "";
        /// <summary>
        /// Id for the next query, kept in 1..32767. It is advanced after each query is built, and
        /// SetNextRequestId enforces the same range.
        /// </summary>
        protected internal int NextRequestId = 1;
        string statusText = "";
        private const int DnsPort = 53;

        /// <summary>
        /// The owner becomes the listener only if it implements IDnsResponseListener; otherwise
        /// results update only resultHost and statusText.
        /// </summary>
        public DnsMxClient(object owner, object context) : base(owner, context) {
            if (owner is IDnsResponseListener) {
                this.listener = (IDnsResponseListener)owner;
            }
            this.Initialize();
        }

        public override async Task PrepareAsync() { Initialize();  await Task.CompletedTask.ConfigureAwait(false); }

        /// <summary>
        /// Resets all query state and searches for a DNS server. A MailException while setting the
        /// port or server is swallowed, so construction never fails on server discovery.
        /// </summary>
        void Initialize() {
            resultHost = "";
            queryName = "";
            NextRequestId = 1;
            pendingRequestId = 0;
            statusText = "";
            SetTimeout8(60);
            try {
                this.SetPort(DnsPort);
                // Server discovery is skipped on Mono. The API lookup is tried first, then the
                // Tcpip parameters key, then the MSTCP key, and the search stops at the first
                // source that sets a server.
                if (System.Type.GetType("Mono.Runtime") == null) {
                    if (!TryServerFromSystem()) {
                        if (!TryServerFromRegistry(@"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters")) {
                            TryServerFromRegistry(@"System\CurrentControlSet\Services\VxD\MSTCP");
                        }
                    }
                }
            } catch (MailException) {
            }
        }

        bool TryServerFromRegistry(string keyPath) {
            if (LicenseChecker.IsWindows()) {
                string servers = CertificateTools.DnsHelper.ReadDnsFromRegistry(keyPath);
                if (servers.Length > 0) {
                    // The registry value may list several servers separated by spaces or commas;
                    // only the first one is used.
                    string[] parts = servers.Split(new char[] {' ', ','});
                    this.SetServer(parts[0]);
                    return true;
                }
            }
            return false;
        }

        bool TryServerFromSystem() {
            if (LicenseChecker.IsWindows()) {
                string server = CertificateTools.DnsHelper.GetDnsServer();
                if (server != null) {
                    this.SetServer(server);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null or empty domain cancels instead of querying: state is cleared and the channel is
        /// deactivated. Any other domain sends one MX query and, when a timeout is set, waits for
        /// the reply.
        /// </summary>
        public async Task LookupAsync(string domain) {
            if (domain == null || domain.Length == 0) {
                this.resultHost = "";
                this.statusText = "";
                this.pendingRequestId = 0;
                try {
                    await this.SetActiveAsync(false).ConfigureAwait(false);
                } catch (MailException) {
                }
            } else {
                // Only one query may be outstanding at a time, so a second lookup during a wait
                // fails at once.
                if (this.pendingRequestId != 0) {
                    throw new MailException(BusyErrorCode, "Busy performing current action.");
                }
                // With a timeout of 0 or less, pendingRequestId stays 0, the wait loop below ends
                // immediately, and results arrive only through the callbacks.
                if (this.Timeout > 0) {
                    this.pendingRequestId = this.NextRequestId;
                }
                this.resultHost = "";
                this.statusText = "";
                this.queryName = domain;
                byte[] domainBytes = StringUtil.ToBytes(domain);
                int labelStart = domain.LastIndexOf('@') + 1;
                // The size is the 12-byte header, plus the encoded name (its length plus 2), plus
                // 4 bytes of type and class. For "example.com" this gives 13 + 11 + 5 = 29.
                byte[] query = new byte[13 + domain.Length - labelStart + 5];
                int pos;
                pos = 0;
                // The header holds the 16-bit id in big-endian order, then flags with only
                // recursion desired set, then a question count of 1 and zero for the other three
                // counts.
                query[pos++] = (byte) (this.NextRequestId >> 8);
                query[pos++] = (byte) (this.NextRequestId & 0xFF);
                query[pos++] = 1;
                query[pos++] = 0;
                query[pos++] = 0;
                query[pos++] = 1;
                query[pos++] = 0;
                query[pos++] = 0;
                query[pos++] = 0;
                query[pos++] = 0;
                query[pos++] = 0;
                query[pos++] = 0;
                int dot, labelLength;
                // Each dot-separated label is written as a length byte followed by its bytes.
                // "example.com" becomes 7 "example" 3 "com", and the zero byte after the loop ends
                // the name.
                do {
                    dot = domain.IndexOf('.', labelStart);
                    if (dot == -1) {
                        labelLength = domain.Length - labelStart;
                    } else {
                        labelLength = dot - labelStart;
                    }
                    query[pos++] = (byte) labelLength;
                    Array.Copy(domainBytes, labelStart, query, pos, labelLength);
                    pos += labelLength;
                    labelStart = dot + 1;
                } while (dot != -1);
                query[pos++] = 0;
                // QTYPE 15 (MX) and QCLASS 1 (IN), each stored as two big-endian bytes.
                query[pos++] = 0;
                query[pos++] = 15;
                query[pos++] = 0;
                query[pos++] = 1;
                this.NextRequestId = this.NextRequestId + 1;
                // The id wraps within 15 bits and skips 0, because 0 means no pending request. For
                // example, 32767 becomes 32768, masks to 0, and is bumped to 1.
                this.NextRequestId = this.NextRequestId & 0x7FFF;
                if (this.NextRequestId == 0) {
                    this.NextRequestId = this.NextRequestId + 1;
                }
                long start;
                try {
                    start = Clock.CurrentMillis();
                    if (!this.IsActive()) {
                        await this.SetActiveAsync(true).ConfigureAwait(false);
                    }
                    await this.SendEncodedAsync(query).ConfigureAwait(false);
                    while (this.IsActive() && this.pendingRequestId != 0) {
                        // Time left is measured from before the channel is activated and the query
                        // sent. Once it drops to 0 or below, the lookup throws a timeout.
                        int remaining = (int) (start + this.Timeout * this.TimeoutInMilliseconds - Clock.CurrentMillis());
                        if (remaining <= 0) {
                            throw new MailException(201, "Timeout.");
                        }
                        await this.DelayAsync(remaining).ConfigureAwait(false);
                    }
                } finally {
                    // The finally block always leaves the client idle, even after a timeout or a
                    // send failure, so the next lookup is not rejected as busy.
                    lock (this.SyncRoot) {
                        this.pendingRequestId = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Interrupting runs the same path as a lookup with a null domain.
        /// </summary>
        internal override async Task InterruptInternalAsync() { await LookupAsync(null).ConfigureAwait(false);  await Task.CompletedTask.ConfigureAwait(false); }

        public int GetPort() {
            return this.GetRemotePort();
        }

        public void SetPort(int port) {
            this.SetRemotePort(port);
        }

        public string GetServer() {
            return this.GetRemoteHostName();
        }

        public virtual void SetServer(string server) {
            this.SetRemoteHost(server);
        }

        public string GetQueryName() {
            return this.queryName;
        }

        /// <summary>
        /// The client also reports idle while a lookup runs without a timeout, because
        /// pendingRequestId is never set in that case.
        /// </summary>
        public bool IsIdle() {
            return this.pendingRequestId == 0;
        }

        public string GetResultHost() {
            return this.resultHost;
        }

        public int GetNextRequestId() {
            lock (this.SyncRoot) { return this.NextRequestId; }
        }

        public void SetNextRequestId(int requestId) {
            lock (this.SyncRoot) {
                if (requestId < 1 || requestId > 0x7FFF) {
                    throw new MailException(202, "RequestId out of range.");
                }
                this.NextRequestId = requestId;
            }
        }

        public virtual string GetStatusText() {
            return this.statusText;
        }

        /// <summary>
        /// Appends the dotted name found at offset and returns the offset just past it. After a
        /// compression pointer, the result is the position after the first pointer rather than
        /// after the target it jumps to. Truncated input returns data.Length, which makes later
        /// bounds checks fail.
        /// </summary>
        int ReadName(byte[] data, int offset, TextBuilder name) {
            if (offset >= data.Length) return data.Length;
            int resumeAt = 0;
            int jumps = 0;
            while (offset < data.Length && data[offset] != 0) {
                // Any length byte with either of its top two bits set is treated as a two-byte
                // pointer whose low 14 bits give an absolute offset.
                if ((data[offset] & 0xC0) > 0) {
                    // The jump count is capped at half the packet length, so pointers that loop
                    // back on each other cannot make this method run forever.
                    if (offset + 2 > data.Length || ++jumps > data.Length / 2) {
                        return data.Length;
                    }
                    if (resumeAt == 0) {
                        resumeAt = offset + 2;
                    }
                    offset = StringUtil.ReadInt(data, offset, 2) & 0x3FFF;
                } else {
                    int labelLength = data[offset];
                    if (offset + 1 + labelLength > data.Length) {
                        return data.Length;
                    }
                    if (name.Length > 0) {
                        name.AppendChar('.');
                    }
                    name.AppendString(StringUtil.GetString(data, offset + 1, labelLength));
                    offset += labelLength + 1;
                }
            }
            // Reaching the end without a zero terminator is treated as truncation.
            if (offset >= data.Length) return data.Length;
            if (resumeAt > 0) return resumeAt;
            return offset + 1;
        }

        /// <summary>
        /// Replies shorter than the 12-byte header are ignored. A nonzero RCODE (the low four bits
        /// of byte 3) is reported once with the matching text. An empty answer section is reported
        /// with code 100.
        /// </summary>
        public override async Task OnDatagramReceivedAsync(byte[] data, string host, int port, CancellationToken token) {
            TextBuilder domain = new TextBuilder();
            if (data.Length < 12) {
                return;
            }
            int requestId = StringUtil.ReadInt(data, 0, 2);
            int responseCode = data[3] & 0x0F;
            int offset = 12;
            bool flagged = false;
            if (responseCode != 0) {
                switch (responseCode) {
                    case 1:
                        this.statusText = "Format error";
                        break;
                    case 2:
                        this.statusText = "Server failure";
                        break;
                    case 3:
                        this.statusText = "Name error";
                        break;
                    case 4:
                        this.statusText = "Not implemented";
                        break;
                    case 5:
                        this.statusText = "Refused";
                        break;
                    default:
                        this.statusText = "Unknown Error";
                        break;
                }
                // On error, the name in the first question is read only so that the report carries
                // the queried domain.
                this.ReadName(data, offset, domain);
                await this.FireResponseAsync(requestId, domain.ToText(), "", 0, 0, responseCode, this.statusText, flagged).ConfigureAwait(false);
            } else {
                int questionCount = StringUtil.ReadInt(data, 4, 2);
                int answerCount = StringUtil.ReadInt(data, 6, 2);
                int authorityCount = StringUtil.ReadInt(data, 8, 2);
                int additionalCount = StringUtil.ReadInt(data, 10, 2);
                if (answerCount == 0) {
                    this.statusText = "No mail servers were found.";
                    await this.FireResponseAsync(requestId, domain.ToText(), "", 0, 0, 100, this.statusText, flagged).ConfigureAwait(false);
                } else {
                    int i;
                    // Each question entry is skipped as its name plus 4 bytes of type and class,
                    // and the last question's name is kept in domain.
                    for (i = 0; i < questionCount; i++) {
                        offset = this.ReadName(data, offset, domain) + 4;
                    }
                    string bestHost = "";
                    int bestPreference = 65535;
                    // While the reply to the outstanding query is parsed, pendingRequestId is set
                    // to -1. FireResponseAsync then cannot release the waiting lookup after the
                    // first MX record, and completion is signalled only after every answer has
                    // been reported.
                    bool deferSignal = (requestId != 0 && requestId == this.pendingRequestId);
                    if (deferSignal) {
                        this.pendingRequestId = -1;
                    }
                    int answer = 0;
                    while (answer < answerCount) {
                        TextBuilder name = new TextBuilder();
                        offset = this.ReadName(data, offset, name);
                        // Each answer has 10 fixed bytes after its name (type, class, 32-bit TTL
                        // and data length). If they do not fit, parsing stops.
                        if (offset + 10 > data.Length) {
                            break;
                        }
                        int recordType = StringUtil.ReadInt(data, offset, 2);
                        offset = offset + 2;
                        int recordClass = StringUtil.ReadInt(data, offset, 2);
                        offset = offset + 2;
                        int ttl = StringUtil.ReadInt(data, offset, 4);
                        offset = offset + 4;
                        int dataLength = StringUtil.ReadInt(data, offset, 2);
                        offset = offset + 2;
                        // Only MX records of class IN are reported. Their data is a 2-byte
                        // preference followed by the exchange host name.
                        if (recordType == 15 && recordClass == 1 && offset + 2 <= data.Length) {
                            int preference = StringUtil.ReadInt(data, offset, 2);
                            name = new TextBuilder();
                            this.ReadName(data, offset + 2, name);
                            // A lower preference wins, and on a tie the first record is kept. With
                            // records at 20 and then 10, resultHost becomes the host at 10.
                            if (preference < bestPreference) {
                                bestPreference = preference;
                                bestHost = name.ToText();
                            }
                            await this.FireResponseAsync(requestId, domain.ToText(), name.ToText(), preference, ttl, responseCode, "OK", flagged).ConfigureAwait(false);
                        }
                        // The data length is used to advance for every record, so records of other
                        // types are skipped whole.
                        offset = offset + dataLength;
                        answer++;
                    }
                    this.resultHost = bestHost;
                    this.statusText = "OK";
                    // Releases the waiting lookup only if nothing else has reset pendingRequestId
                    // in the meantime.
                    if (deferSignal && this.pendingRequestId == -1) {
                        this.pendingRequestId = 0;
                        NetworkHelpers.ResetHandle(this.SyncRoot);
                    }
                }
            }
        }

        public virtual int GetRetryCount() {
            return 0;
        }

        /// <summary>
        /// A response that carries the pending id completes the lookup before the listener is
        /// notified.
        /// </summary>
        public virtual async Task FireResponseAsync(int requestId, string domain, string host, int preference, int ttl, int responseCode, string status, bool flagged) {
            if (requestId == this.pendingRequestId) {
                this.pendingRequestId = 0;
                NetworkHelpers.ResetHandle(this.SyncRoot);
            }
            if (this.listener != null) {
                await this.listener.FireResponse(requestId, domain, host, preference, ttl, responseCode, status, flagged, this.GetCancellationToken()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Any reported error ends the pending wait, so LookupAsync returns without waiting for the
        /// timeout.
        /// </summary>
        public override async Task RaiseErrorAsync(int code, string message, CancellationToken token) {
            this.pendingRequestId = 0;
            if (this.listener != null) {
                await this.listener.FireError(code, message, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Synchronous form of RaiseErrorAsync that blocks until the listener finishes handling the
        /// error.
        /// </summary>
        public override void OnError(int code, string message) {
            this.pendingRequestId = 0;
            if (this.listener != null) {
                SyncExtensions.WaitSync(this.listener.FireError(code, message, this.GetCancellationToken()));
            }
        }
    }
}
