/*
 * Sends DNS queries and turns the replies into three record lists: answer, authority and
 * additional. Callers read these lists by index and field name. A lookup starts in LookupAsync2,
 * which picks TCP or not from connectionMode and calls SendQueryAsync. That method encodes the
 * header and question, sends them through UDP, the framed TCP session or a pluggable channel, and,
 * when a timeout is set, keeps calling ProcessEventsAsync until OnDatagramReceivedAsync has set
 * statusText. The receive handler decodes either wire-format bytes or, for the DoH JSON method, a
 * JSON body. It fills the section lists, writes the protocol log and fires the response event. In
 * connection mode 0 it may resend the same query over TCP.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
    /// <summary>
    /// Events reach a caller only when the listener passed to the constructor implements
    /// IDnsResponseEvents; otherwise events stays null and every Fire call below is skipped.
    /// </summary>
    internal class DnsQueryClient : DnsMxClient
    {

        #region Constants and Types

        /// <summary>
        /// Values for recordSource, which selects the list CurrentSection returns; the first three
        /// index the sections array directly, and SourceThird merges all three lists.
        /// </summary>
        public const int SourceDefault = 0;
        public const int SourceFirst = 1;
        public const int SourceSecond = 2;
        public const int SourceThird = 3;

        /// <summary>
        /// Named connection modes; the code below compares connectionMode against raw numbers,
        /// where 2 forces TCP in LookupAsync2 and 0 switches to TCP after a reply with the
        /// truncation bit set.
        /// </summary>
        public const int UdpOnly = 0;
        public const int TcpFirst = 1;
        public const int TcpOnly = 2;

        /// <summary>
        /// Codes carried by the MailException instances thrown below, for example ErrorParseAddress
        /// when ToReverseName can read the input neither as IPv4 nor as IPv6.
        /// </summary>
        protected internal const int ErrorNone = 0;
        protected internal const int ErrorRecordIndex = 220; // Invalid record index (out of range)
        protected internal const int ErrorInternal = 221;
        protected internal const int ErrorRecordSource = 222;
        protected internal const int ErrorQueryType = 223;
        protected internal const int ErrorNoServer = 224;
        protected internal const int ErrorParseAddress = 225;

        private const int ReservedCode = 280;
        /// <summary>
        /// Multiplier that joins two big-endian bytes into one 16-bit value, e.g. bytes 0x01 and
        /// 0x02 give 1 * 256 + 2 = 258; HeaderFlagsText also uses it as the 0x0100 bit mask.
        /// </summary>
        private const int ByteBase = 256;

        /// <summary>
        /// Indexes into the sections array, in the order records appear in a DNS reply.
        /// </summary>
        public const int SectionAnswer = 0;
        public const int SectionAuthority = 1;
        public const int SectionAdditional = 2;
        private const int SectionCount = 3;

        private const int ModeAuto = 0;
        public const int ModeTcp = 1;
        public const int ModeDoh = 2;

        #endregion


        #region Constructors

        public DnsQueryClient(object listener, object parent) : base(listener, parent)
        {
            if (listener is IDnsResponseEvents)
            {
                events = (IDnsResponseEvents)listener;
            }

            ResetState();
        }

        #endregion


        #region Fields

        private string queryName = "";
        /// <summary>
        /// Type 1 is "A" in TypeName; the value 100 is not sent on the wire but makes
        /// SendQueryAsync build a reverse name and send a PTR (12) query.
        /// </summary>
        private int queryType = 1;
        private bool recursive = true;
        private int queryClass = 1;

        /// <summary>
        /// Always in 0..3, because SetRecordSource rejects anything else; CurrentSection relies on
        /// this when it indexes sections.
        /// </summary>
        private int recordSource;
        private string statusText = "";
        /// <summary>
        /// Holds the rcode from the reply (0 to 15), or 100 when no records were found or the
        /// useDnsApiDll lookup failed.
        /// </summary>
        private int statusCode;

        /// <summary>
        /// Keeps the whole last reply so ReadName can follow compression pointers to any earlier
        /// offset in it.
        /// </summary>
        private ByteBuffer responseBuffer = new ByteBuffer();
        /// <summary>
        /// The array starts with null slots; ResetState fills each slot with a list before
        /// ClearResults or any parsing touches them.
        /// </summary>
        private Common.ObjectList[] sections = new Common.ObjectList[3];

        /// <summary>
        /// True while the response event is being raised; SendQueryAsync waits on it before
        /// clearing results, and its post-send loop does not end until it is false again.
        /// </summary>
        private bool processingResponse;
        private bool responseTruncated;
        /// <summary>
        /// When set, LogLineAsync also appends each line to protocolLogText, which the
        /// DNSProtocolLog option returns on read.
        /// </summary>
        private bool protocolLog;
        private IDnsResponseEvents events = null;
        private Common.TextBuilder protocolLogText = new Common.TextBuilder();
        private int connectionMode = 1;

        private FramedTlsSession tcpSession = null;
        /// <summary>
        /// Chosen anew on each lookup and possibly flipped by a truncated reply in mode 0; it
        /// decides whether ConnectServerAsync and SendMessageAsync use tcpSession or the plain
        /// transport.
        /// </summary>
        private bool useTcp = false;
        /// <summary>
        /// 0 keeps the base transport (channel null), 3 selects the DohClient channel, any other
        /// value an SslClient channel; see SetProvider.
        /// </summary>
        private int provider = 0;
        private IAsyncChannel channel;
        /// <summary>
        /// Set through the DoHMethod option; with provider 3, the value 2 makes the receive handler
        /// parse the reply as JSON instead of wire format.
        /// </summary>
        private int dohMethod;

        #endregion



        // //////////////////////////////////////////////////////////////
        // Sockets


        #region Sockets Private Methods


        private bool IsTransportConnected()
        {
            // Every transport helper below follows the same rule: use the channel when a provider
            // set one, otherwise fall back to the base class socket methods.
            if (channel != null)
            {
                return channel.IsReady();
            }
            return IsActive();
        }

        private async Task SetTransportActiveAsync(bool active)
        {
            if (channel != null)
            {
                channel.SetReady(active);
            }
            else
            {
                await SetActiveAsync(active).ConfigureAwait(false);
            }
        }

        private async Task SendTransportAsync(byte[] data)
        {
            if (channel != null)
            {
                await channel.WriteAsync(data).ConfigureAwait(false);
            }
            else
            {
                await SendEncodedAsync(data).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Called repeatedly by the wait loops in SendQueryAsync; each call hands control either to
        /// the channel or to the base StartAsync so that incoming data can be delivered to
        /// OnDatagramReceivedAsync.
        /// </summary>
        private async Task ProcessEventsAsync()
        {
            if (channel != null)
            {
                await channel.CloseAsync().ConfigureAwait(false);
            }
            else
            {
                await StartAsync().ConfigureAwait(false);
            }
        }

        private void ResetTransport()
        {
            if (channel != null)
            {
                channel.Reset();
            }
            else
            {
                RecordActivity();
            }
        }

        private async Task InterruptTransportAsync()
        {

            if (channel != null)
            {
                await channel.OpenAsync().ConfigureAwait(false);
            }
            else
            {
                await InterruptInternalAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// For TCP, timeout, host and port are pushed to the session only before a fresh connect; a
        /// session that is already connected is reused as it is and only logs "Already connected".
        /// </summary>
        private async Task ConnectServerAsync()
        {

            await LogDebugAsync("Connect to DNS Server: " + GetRemoteHostName() + ":" + GetRemotePort().ToString(), "Info").ConfigureAwait(false);



            tcpSession.OnError(null);

            if (useTcp)
            {

                await LogInfoAsync("UseTCP is enabled", "Info").ConfigureAwait(false);

                if (!tcpSession.IsConnected3()){
                    tcpSession.SetTimeout8(GetTimeout());
                    tcpSession.SetRemoteHost(GetRemoteHostName());
                    tcpSession.SetRemotePort(GetRemotePort());

                    await tcpSession.ConnectInternalAsync(true, true).ConfigureAwait(false);
                }
                else
                {
                    await LogInfoAsync("Already connected", "Info").ConfigureAwait(false);
                }
            }
            else
            {
                // Without TCP, the plain transport or channel is activated only when it is not
                // already ready, so repeated lookups reuse one open transport.
                if (!IsTransportConnected())
                {
                    await SetTransportActiveAsync(true).ConfigureAwait(false);
                }
                else {
                    await LogInfoAsync("Already connected", "Info").ConfigureAwait(false);
                }
            }
        }

        #endregion





        // //////////////////////////////////////////////////////////////
        // DNS


        #region DNS Private Methods


        private async Task CloseTransportAsync()
        {

            await SetTransportActiveAsync(false).ConfigureAwait(false);

            await tcpSession.ConnectInternalAsync(false, true).ConfigureAwait(false);
        }



        /// <summary>
        /// Encodes one DNS query for domain, sends it and, with a positive timeout, blocks until
        /// the reply has been handled. With a zero timeout it returns right after sending, and the
        /// result arrives later through OnDatagramReceivedAsync.
        /// </summary>
        private async Task SendQueryAsync(string domain)
        {
            // A query started while a previous reply is still being reported waits here, so
            // ClearResults does not empty lists the event handler may still be reading.
            while (processingResponse)
            {
                await ProcessEventsAsync().ConfigureAwait(false);
            }

            // Results are cleared first, so every early return below leaves empty lists and an
            // empty status.
            ClearResults();
            queryName = StringUtil.Clean(domain);

            // The useDnsApiDll path fills the sections through the AddRecord callback. The status
            // then depends only on whether any section got records. So an exception followed by
            // partial records still ends with code 0 "OK", and a clean call with no records ends
            // with 100.
            if (useDnsApiDll)
            {
                // Reverse lookups (type 100) are rejected on this path, since the reverse-name
                // conversion exists only in the network path below.
                if (queryType == 100)
                {
                    throw new MailException(ErrorQueryType, "Invalid QueryType.");
                }
                try
                {
                    DnsHelper.GetDnsRecords(domain, queryType, new nsoftware.Sys.Internal.Public.CDNSAPIDLL.DNSEntryCallback(AddRecord));
                }
                catch (Exception ex)
                {
                    statusCode = 100;
                    statusText = "Internal error: " + ex.Message;
                }
                if (sections[0].Count > 0 || sections[1].Count > 0 || sections[2].Count > 0)
                {
                    statusCode = 0;
                    statusText = "OK";
                }
                else
                {
                    statusCode = 100;
                    statusText = "No records were found.";
                }
                return;
            }

            // An empty name after cleaning sends nothing and only closes the transport.
            if (queryName.Length == 0)
            {
                await CloseTransportAsync().ConfigureAwait(false);
                return;
            }

            if (GetServer().Length == 0)
            {
                throw new MailException(ErrorNoServer, "Could not determine DNS Server address. Please supply in DNSServer property.");
            }

            await ConnectServerAsync().ConfigureAwait(false);

            int type = queryType;
            if (type == 100)
            {
                queryName = ToReverseName(queryName);
                type = 12;
            }

            // With the DoH channel, every request carries id 0, so the counter restarts from zero
            // each time.
            if (provider == 3)
            {
                NextRequestId = 0;
            }

            // The 12-byte DNS header. The id goes in as two big-endian bytes (id 0x1234 gives
            // 0x12, 0x34). The third byte is 0x01, the recursion-desired bit, only when recursive
            // is set. Then follow one question and zero answer, authority and additional counts.
            ByteBuffer message = new ByteBuffer();
            message.AppendByte((byte)((NextRequestId & 65280) >> 8));
            message.AppendByte((byte)(NextRequestId & 255));
            message.AppendByte((byte)(recursive ? 1 : 0));
            message.AppendByte(0);
            message.AppendByte(0);
            message.AppendByte(1);
            message.AppendByte(0);
            message.AppendByte(0);
            message.AppendByte(0);
            message.AppendByte(0);
            message.AppendByte(0);
            message.AppendByte(0);

            await LogInfoAsync("Request: id = " + NextRequestId.ToString() + ", recursive = " + recursive.ToString() + ", domain: " + domain, "Info").ConfigureAwait(false);

            // The name is written as length-prefixed labels split at '.' (byte 46), e.g.
            // "mail.example.com" becomes 4 "mail" 7 "example" 3 "com", followed by the zero byte
            // appended after the loop.
            byte pos = 0;
            byte[] labels = StringUtil.GetBytes(queryName);
            // With UseIDNs on, a non-ASCII name is converted to its ASCII form before encoding;
            // ASCII names are sent unchanged.
            if (useIdns && !StringUtil.IsAscii(queryName))
            {
                labels = StringUtil.GetBytes(StringUtil.ToAscii(queryName));
            }

            while (pos < labels.Length)
            {
                byte start = pos;
                for (; pos < labels.Length && labels[pos] != 46; pos++)
                {
                }
                message.AppendByte((byte)(pos - start));
                message.AppendRange(labels, start, pos);
                // Skips the dot itself, so a trailing dot as in "example.com." ends the loop
                // without adding an empty label.
                if (pos < labels.Length)
                {
                    pos++;
                }
            }

            // The root terminator, then the query type as two bytes with a zero high byte, then
            // class 1 (IN).
            message.AppendByte(0);
            message.AppendByte(0);
            message.AppendByte((byte)type);
            message.AppendByte(0);
            message.AppendByte(1);

            // Advances the id for the next request and keeps it within 15 bits, so 32767 wraps to
            // 0; the log line above already printed the id this request used.
            NextRequestId = (NextRequestId + 1) & 32767;

            ResetTransport();
            tcpSession.RecordActivity();

            await SendMessageAsync(message.ToArray()).ConfigureAwait(false);

            if (GetTimeout() > 0)
            {
                // Waits for either receive path to set statusText, and also for the response event
                // to finish, before returning to the caller.
                while (statusText.Length == 0 || processingResponse)
                {
                    await ProcessEventsAsync().ConfigureAwait(false);
                }
            }
        }

        private async Task SendMessageAsync(byte[] message)
        {
            // TCP messages go through the session's framed send; everything else goes through the
            // channel or the base transport.
            if (useTcp)
            {
                await tcpSession.SendFramedAsync(message).ConfigureAwait(false);
            }
            else
            {
                await SendTransportAsync(message).ConfigureAwait(false);
            }
        }





        #endregion

        #region DNS Event Methods

        /// <summary>
        /// Callback for the useDnsApiDll lookup; the section name is matched without regard to
        /// case, and any unrecognised name falls back to index 2, the additional list.
        /// </summary>
        public void AddRecord(string name, int classCode, int ttl, int type, string section, string typeName, string text, System.Collections.ArrayList fields)
        {



            int index = 2;
            if (StringUtil.EqualsIgnoreCase("additional", section))
                index = 2;
            else
                if (StringUtil.EqualsIgnoreCase("authority", section))
                    index = 1;
                else
                    if (StringUtil.EqualsIgnoreCase("answer", section))
                        index = 0;

            sections[index].Add(new ResourceRecord(fields, type, name, ttl, classCode));



        }


        #endregion





        /// <summary>
        /// Returns the client to its default settings: query type A, recursion on, no channel, 60
        /// as the timeout, and a fresh TCP session.
        /// </summary>
        public override async Task PrepareAsync()
        {
            ResetState();
        }

        /// <summary>
        /// Order matters here. The section array is replaced first and filled with lists before
        /// ClearResults calls Clear on each slot. SetProvider(0) drops any channel built for an
        /// earlier provider. Any MailException from SetConnectionInProgress is ignored, so the
        /// reset itself does not fail.
        /// </summary>
        private void ResetState()
        {
            queryName = "";
            queryType = 1;
            recursive = true;
            queryClass = 1;

            recordSource = 0;
            statusCode = 0;
            statusText = "";


            responseBuffer = new ByteBuffer();
            sections = new Common.ObjectList[3];

            processingResponse = false;
            protocolLog = false;
            protocolLogText = new Common.TextBuilder();


            tcpSession = null;
            useTcp = false;
            connectionMode = 1;

            SetProvider(0);
            SetTimeout8(60);
            serverUrl = "";

            dohMethod = 0;

            useIdns = false;


            tcpSession = new FramedTlsSession(component, this);

            for (int e = 0; e < sections.Length; e++)
            {
                sections[e] = new Common.ObjectList();
            }

            SetRecursive(true);


            ClearResults();
            try
            {
                SetConnectionInProgress(true);
            }
            catch (MailException) { }
        }

        /// <summary>
        /// Resets only the outcome of a query: status, class, truncation flag and records. The
        /// query name, type and transport settings stay. The protocol log is emptied only while
        /// logging is on, so text collected earlier stays readable after logging is turned off.
        /// </summary>
        private void ClearResults()
        {
            statusCode = 0;
            statusText = "";
            queryClass = 1;

            responseTruncated = false;
            for (int e = 0; e < sections.Length; e++)
            {
                sections[e].Clear();
            }

            if (protocolLog)
            {
                protocolLogText.SetLength(0);
            }
        }



        public async Task SetServerAsync(string server)
        {

            if (IsActive())
            {
                await SetActiveAsync(false).ConfigureAwait(false);
            }



            if (!StringUtil.IsEmpty(server) && (server.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("https://", StringComparison.Ordinal)))
            {
                serverUrl = server;
            }
            else
            {
                base.SetServer(server);
            }
        }
        /// <summary>
        /// Blocking twin of SetServerAsync with the same rules; SetServer routes through it so
        /// callers without async support get identical behaviour.
        /// </summary>
        public void ApplyServer(string server)
        {

            if (IsActive())
            {
                Common.SyncExtensions.WaitSync(SetActiveAsync(false));
            }



            if (!StringUtil.IsEmpty(server) && (server.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("https://", StringComparison.Ordinal)))
            {
                serverUrl = server;
            }
            else
            {
                base.SetServer(server);
            }
        }

        public override void SetServer(string server)
        {
            ApplyServer(server);
        }

        /// <summary>
        /// For SourceThird this returns a new list holding answers, then authority, then additional
        /// records; changes to that list do not reach sections. Any other source returns the live
        /// list itself.
        /// </summary>
        public Common.ObjectList CurrentSection()
        {
            if (recordSource == SourceThird)
            {
                Common.ObjectList all = new Common.ObjectList();
                for (int i = 0; i < sections.Length; i++)
                {
                    for (int k = 0; k < sections[i].Count; k++)
                    {
                        all.Add(sections[i][k]);
                    }
                }
                return all;
            }
            return sections[recordSource];
        }

        /// <summary>
        /// The index is checked against the list CurrentSection returns. With SourceThird it
        /// therefore runs across all sections: with 2 answers and 1 authority record, index 2 is
        /// the authority record and index 3 throws ErrorRecordIndex.
        /// </summary>
        public async Task<string> GetRecordAsync(int index, string field)
        {
            Common.ObjectList records = CurrentSection();
            if (index < 0 || index >= records.Count)
            {
                throw new MailException(ErrorRecordIndex, "Invalid record index (out of range).");
            }

            return StringUtil.GetString(((ResourceRecord)records[index]).GetFieldDataByName(field));
        }

        /// <summary>
        /// Synchronous form of GetRecordAsync with the same range check and lookup.
        /// </summary>
        public string GetRecord(int index, string field)
        {
            Common.ObjectList records = CurrentSection();
            if (index < 0 || index >= records.Count)
            {
                throw new MailException(ErrorRecordIndex, "Invalid record index (out of range).");
            }

            return StringUtil.GetString(((ResourceRecord)records[index]).GetFieldDataByName(field));
        }




        // ////////////////////////////////////////
        // Properties
        public void SetConnectionMode(int e)
        {
            connectionMode = e;
        }
        public void SetQueryType(int e)
        {
            queryType = e;
        }
        public int GetQueryType()
        {
            return queryType;
        }
        public string GetQueryName2()
        {
            return queryName;
        }
        public void SetRecursive(bool e)
        {
            recursive = e;
        }
        public bool IsRecursive()
        {
            return recursive;
        }


        public override int GetRetryCount()
        {
            return statusCode;
        }
        public override string GetStatusText()
        {
            return statusText;
        }
        public int GetQueryClass()
        {
            return queryClass;
        }
        public void SetQueryClass(int e)
        {
            queryClass = e;
        }


        /// <summary>
        /// Replaces any earlier channel. 0 leaves the base transport in charge, 3 builds a
        /// DohClient, and every other value an SslClient that receives the timeout current at this
        /// moment.
        /// </summary>
        public void SetProvider(int e)
        {
            provider = e;
            switch (e)
            {
                case 0:
                    channel = null;
                    break;
                case 3:
                    channel = new DohClient(events, component, this);
                    break;
                default:
                    channel = new SslClient(events, component, this);
                    ((SslClient)channel).SetTimeout8(GetTimeout());
                    break;
            }
        }
        public int GetProviderKind()
        {
            return provider;
        }



        private string serverUrl = "";

        public string GetServerUrl() { return serverUrl; }




        public int GetDohMethod()
        {
            return dohMethod;
        }



        public int GetRecordSource()
        {
            return recordSource;
        }

        /// <summary>
        /// Only 0 to 3 are accepted, which keeps the direct sections[recordSource] index in
        /// CurrentSection in range.
        /// </summary>
        public void SetRecordSource(int e)
        {
            if (e < 0 || e > 3)
            {
                throw new MailException(ErrorRecordSource, "Invalid record source.");
            }
            recordSource = e;
        }



        private bool useIdns = false;




        private bool useDnsApiDll = false;





        /// <summary>
        /// useTcp starts false on every lookup, and only mode 2 forces it on here. In mode 0 it is
        /// turned on later by the receive handler when a reply comes back truncated.
        /// </summary>
        public async Task LookupAsync2(string domain)
        {

            useTcp = false;

            if (connectionMode == 2)
            {
                useTcp = true;
            }

            await SendQueryAsync(domain).ConfigureAwait(false);


        }




		public void SetHandler(Certificate2 e) {}
		public void SetProxy(Certificate2 e) {}


		public Certificate2 GetLogger()
		{
			return null;

		}
		public Certificate2 GetHandler()
		{
			return null;

		}
		public Certificate2 GetProxy()
		{
			return null;

		}



        private string ToReverseName(string address)
		{
            Common.TokenReader tokens = new Common.TokenReader(address, ".");
            string result = "";
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    result = StringUtil.ParseInt(tokens.NextToken()).ToString() + "." + result;
                }
                result += "in-addr.arpa";
            }
            catch (Exception)
            {
                result = "";
            }

            if (result.Length == 0)
            {
                // IPv6 is reversed nibble by nibble. Each group is padded on the left to four hex
                // digits, and each digit is prepended, which reverses the order. An empty group in
                // the middle stands for the "::" gap and expands to 8 minus the non-empty groups
                // of four zero nibbles; empty groups at either end add nothing.
                string[] groups = StringUtil.Split(address, ":", true, true);
                try
                {
                    int filled = 0;
                    for (int i = 0; i < groups.Length; i++)
                    {
                        if (groups[i].Length > 0)
                        {
                            filled++;
                        }
                    }
                    // Example "2001:db8::1": filled is 3, so the gap adds 5 zero groups, "db8" is
                    // padded to "0db8", and the result ends "...8.b.d.0.1.0.0.2.ip6.arpa".
                    for (int i = 0; i < groups.Length; i++)
                    {
                        string group = groups[i];
                        if (group.Length == 0)
                        {
                            if (i != 0 && i < groups.Length - 1)
                            {
                                for (int k = 0; k < 8 - filled; k++)
                                {
                                    result = "0.0.0.0." + result;
                                }
                            }
                        }
                        else
                        {
                            for (int pad = 4 - group.Length; pad > 0; pad--)
                            {
                                result = "0." + result;
                            }
                            for (int c = 0; c < group.Length; c++)
                            {
                                result = group[c].ToString() + "." + result;
                            }
                        }
                    }
                    result += "ip6.arpa";
                }
                catch (Exception)
                {
                    result = "";
                }
            }

            if (result.Length == 0)
            {
                throw new MailException(ErrorParseAddress, "Could not parse address <" + address + ">.");
            }
            return result;
		}


        /// <summary>
        /// Interrupts the transport or channel first. The TCP session is interrupted too, but only
        /// when this lookup uses TCP and the session is connected.
        /// </summary>
        public override async Task InterruptAsync()
        {
            await InterruptTransportAsync().ConfigureAwait(false);

            if (useTcp && tcpSession.IsConnected3())
            {
                await tcpSession.InterruptAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Both the base transport and the TCP session wait, since either may be the one carrying
        /// traffic.
        /// </summary>
        internal override async Task DelayAsync(int milliseconds)
        {
            await base.DelayAsync(milliseconds).ConfigureAwait(false);
            await tcpSession.DelayAsync(milliseconds).ConfigureAwait(false);
        }

        /// <summary>
        /// True only when the path exists and its text is exactly "true"; a missing flag counts as
        /// false.
        /// </summary>
        private bool IsJsonTrue(DnsJsonResponse json, string path)
        {
            return json.HasXPath(path) && json.GetXText().Equals("true");
        }

        /// <summary>
        /// A missing path gives an empty node, so the counts computed from it read as zero instead
        /// of failing.
        /// </summary>
        private PathNode GetJsonNode(DnsJsonResponse json, string path)
        {
            if (json.HasXPath(path))
            {
                return json.GetCurrentNode();
            }
            return new PathNode();
        }

        /// <summary>
        /// Builds a record from each child's TTL, type, name and data, with trailing dots trimmed
        /// from the name. The title decides the target list, so it must match one of the three
        /// exact strings passed by the receive handler; any other title logs records without
        /// storing them.
        /// </summary>
        private async Task ReportSectionAsync(PathNode node, string title)
        {
            if (node.CountChildren() > 0)
            {
                await LogLineAsync("\t" + title + ":").ConfigureAwait(false);

                for (int i = 0; i < node.CountChildren(); i++)
                {
                    PathNode item = node.ChildAt(i);
                    int ttl = (int)StringUtil.ParseLong(item.FindChild("TTL").GetRawName());
                    int type = (int)StringUtil.ParseLong(item.FindChild("type").GetRawName());
                    ResourceRecord record = new ResourceRecord(StringUtil.TrimEnd(item.FindChild("name").GetRawName(), new char[] { '.' }), type, ttl, item.FindChild("data").GetRawName());

                    if (title.Equals("ANSWERS"))
                    {
                        sections[0].Add(record);
                    }
                    else if (title.Equals("AUTHORITY RECORDS"))
                    {
                        sections[1].Add(record);
                    }
                    else if (title.Equals("ADDITIONAL RECORDS"))
                    {
                        sections[2].Add(record);
                    }

                    if (protocolLog || logLevel >= 3)
                    {
                        await LogRecordAsync(record).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Handles one reply. The JSON form is used for provider 3 with DoH method 2; every other
        /// reply is read as wire-format bytes.
        /// </summary>
        public override async Task OnDatagramReceivedAsync(byte[] data, string host, int port, CancellationToken token)
        {
            if (provider == 3 && dohMethod == 2)
            {
                DnsJsonResponse json = new DnsJsonResponse(this, component);
                json.SetInput(StringUtil.GetString(data));
                json.SetBuildTree(true);
                json.SetFormat(1);
                await json.ParseAsync().ConfigureAwait(false);

                // Status becomes the status code directly; int.Parse throws when the text is not
                // numeric, before any section is filled.
                json.SetXPath("/json/Status");
                statusCode = int.Parse(json.GetXText());

                await LogLineAsync("Go answer:").ConfigureAwait(false);
                await LogLineAsync("\tHEADER:").ConfigureAwait(false);
                await LogLineAsync("rcode = " + RcodeText(statusCode)).ConfigureAwait(false);

                string line = "\t\theader flags: response";
                if (IsJsonTrue(json, "/json/AD"))
                {
                    line += ", answer was verified with DNSSEC";
                }
                if (IsJsonTrue(json, "/json/TC"))
                {
                    line += ", response truncated";
                }
                if (IsJsonTrue(json, "/json/RD"))
                {
                    line += ", recursion desired";
                }
                if (IsJsonTrue(json, "/json/RA"))
                {
                    line += ", recursion available";
                }
                await LogLineAsync(line + ".").ConfigureAwait(false);

                // questionArray is read right after the Question lookup. Zero means Question is
                // handled as a single object with name and type; otherwise each child is logged as
                // a separate question.
                PathNode questions = GetJsonNode(json, "/json/Question");
                int questionArray = json.GetArrayCount();
                PathNode answers = GetJsonNode(json, "/json/Answer");
                PathNode additional = GetJsonNode(json, "/json/Additional");
                PathNode authority = GetJsonNode(json, "/json/Authority");

                line = "\t\tquestions = " + questions.CountChildren().ToString();
                line = line + ", answers = " + answers.CountChildren().ToString();
                line = line + ", authority records = " + authority.CountChildren().ToString();
                line = line + ", additional = " + additional.CountChildren().ToString();

                string domain = "";
                if (questionArray == 0)
                {
                    domain = StringUtil.TrimEnd(questions.FindChild("name").GetRawName(), new char[] { '.' });
                    line = line + "\t\t" + domain + ", type = " + questions.FindChild("type").GetRawName();
                    await LogLineAsync(line).ConfigureAwait(false);
                }
                else
                {
                    for (int i = 0; i < questions.CountChildren(); i++)
                    {
                        if (i == 0)
                        {
                            await LogLineAsync(line + "\tQUESTIONS:").ConfigureAwait(false);
                            line = "";
                        }
                        PathNode question = questions.ChildAt(i);
                        domain = StringUtil.TrimEnd(question.FindChild("name").GetRawName(), new char[] { '.' });
                        line = line + "\t\t" + domain + ", type = " + question.FindChild("type").GetRawName();
                        await LogLineAsync(line).ConfigureAwait(false);
                        line = "";
                    }
                }

                // A nonzero rcode gets its text. If Answer and Additional are both empty, code 100
                // and "No records were found." replace it, even when the rcode was nonzero.
                if (statusCode != 0)
                {
                    statusText = RcodeText(statusCode);
                }
                if (answers.CountChildren() + additional.CountChildren() == 0)
                {
                    statusCode = 100;
                    statusText = "No records were found.";
                }

                await ReportSectionAsync(answers, "ANSWERS").ConfigureAwait(false);
                await ReportSectionAsync(authority, "AUTHORITY RECORDS").ConfigureAwait(false);
                await ReportSectionAsync(additional, "ADDITIONAL RECORDS").ConfigureAwait(false);

                if (await json.HasXPathAsync("/json/Comment").ConfigureAwait(false))
                {
                    await LogLineAsync("\tComment: " + json.GetXText()).ConfigureAwait(false);
                }

                if (StringUtil.IsEmpty(statusText))
                {
                    statusText = "OK";
                }
                // Raised with processingResponse set so that the wait loops in SendQueryAsync keep
                // waiting until the handler returns. The early return skips the wire-format code
                // and its finally block, so this path neither closes the transport nor retries
                // over TCP.
                processingResponse = true;
                await ReportResponseAsync(NextRequestId, domain, statusCode, statusText, false).ConfigureAwait(false);
                processingResponse = false;
                return;
            }

            try
            {
                ByteBuffer questionName = new ByteBuffer();
                int pos = 0;
                // Anything shorter than the 12-byte header is dropped, but the finally block below
                // still runs.
                if (data.Length < 12)
                {
                    return;
                }

                await LogLineAsync("Got answer:").ConfigureAwait(false);
                await LogLineAsync("\tHEADER:").ConfigureAwait(false);

                // Header fields are big-endian. The authoritative bit is bit 10 (1024), the rcode
                // is the low four bits, and truncation is bit 9 (512).
                int id = (data[pos++] & 255) * ByteBase + (data[pos++] & 255);
                int flags = (data[pos++] & 255) * ByteBase + (data[pos++] & 255);
                int authoritative = (flags & 1024) >> 10;
                statusCode = flags & 15;
                responseTruncated = (flags & 512) == 512;
                // In mode 0, the truncation bit alone decides whether the finally block resends
                // this query over TCP.
                if (connectionMode == 0)
                {
                    if ((flags & 512) != 0)
                    {
                        useTcp = true;
                    }
                    else
                    {
                        useTcp = false;
                    }
                }

                // The opcode sits in bits 11 to 14 (mask 30720); OpcodeName turns 0 to 2 into
                // text.
                await LogLineAsync("\t\topcode = " + OpcodeName((flags & 30720) >> 11) + ", id = " + id.ToString() + ", rcode = " + RcodeText(statusCode)).ConfigureAwait(false);
                await LogLineAsync("\t\theader flags: " + HeaderFlagsText(flags)).ConfigureAwait(false);

                int questionCount = (data[pos++] & 255) * ByteBase + (data[pos++] & 255);
                int answerCount = (data[pos++] & 255) * ByteBase + (data[pos++] & 255);
                int authorityCount = (data[pos++] & 255) * ByteBase + (data[pos++] & 255);
                int additionalCount = (data[pos++] & 255) * ByteBase + (data[pos++] & 255);

                await LogLineAsync("\t\tquestions = " + questionCount.ToString() + ", answers = " + answerCount.ToString() + ", authority records = " + authorityCount.ToString() + ", additional = " + additionalCount.ToString() + "\r\n").ConfigureAwait(false);

                // Copies the reply into responseBuffer so ReadName can resolve compression
                // pointers that refer back into it.
                responseBuffer.SetContentBytes(data, data.Length);

                // Each question is a name followed by two-byte type and class. questionName holds
                // only the last question's name, which is the domain passed to the response event.
                for (int i = 0; i < questionCount; i++)
                {
                    pos = ReadName(responseBuffer, pos, questionName);
                    int questionType = (data[pos++] & 255) * ByteBase + (data[pos++] & 255);
                    int questionClass = (data[pos++] & 255) * ByteBase + (data[pos++] & 255);
                    if (i == 0)
                    {
                        await LogLineAsync("\tQUESTIONS:").ConfigureAwait(false);
                    }
                    await LogLineAsync("\t\t" + questionName.ToStringDefault() + ", type = " + TypeName(questionType) + ", class = " + ClassName(questionClass)).ConfigureAwait(false);
                }

                if (statusCode != 0)
                {
                    statusText = RcodeText(statusCode);
                }
                // Here an empty result means no answers and no authority records. Code 100 then
                // overrides any rcode set just above.
                if (answerCount + authorityCount == 0)
                {
                    statusCode = 100;
                    statusText = "No records were found.";
                }

                int section = 0;
                for (int i = 0; i < answerCount + authorityCount + additionalCount; i++)
                {
                    // At most 256 records are read per reply; any further records are ignored.
                    if (i >= ByteBase)
                    {
                        break;
                    }
                    ByteBuffer name = new ByteBuffer();
                    pos = ReadName(responseBuffer, pos, name);
                    // After the type, the two class bytes are skipped. Then come a 32-bit
                    // big-endian TTL and the data length; bytes 00 00 0E 10 give a TTL of 3600.
                    int type = (data[pos++] & 255) * ByteBase + (data[pos++] & 255);
                    pos += 2;
                    int ttl = (data[pos++] & 255) << 24;
                    ttl = ttl | (data[pos++] & 255) << 16;
                    ttl = ttl | (data[pos++] & 255) << 8;
                    ttl = ttl | data[pos++] & 255;
                    int length = (data[pos++] & 255) * ByteBase + (data[pos++] & 255);

                    // The running index decides the section. With 2 answers and 1 authority
                    // record, indexes 0 and 1 go to answers, 2 to authority, and the rest to
                    // additional.
                    if (i < answerCount)
                    {
                        section = 0;
                    }
                    else if (i < answerCount + authorityCount)
                    {
                        section = 1;
                    }
                    else if (i < answerCount + authorityCount + additionalCount)
                    {
                        section = 2;
                    }
                    // The record is given the raw reply with the offset and length of its data;
                    // pos then moves past that data to the next record.
                    sections[section].Add(new ResourceRecord(data, pos, length, name.ToStringDefault(), ttl, type));
                    pos += length;
                }

                // Records are logged only when the protocol log is on or the log level is at least
                // 3.
                for (int s = 0; s < 3 && (protocolLog || logLevel >= 3); s++)
                {
                    if (sections[s].Count > 0)
                    {
                        if (s == 0)
                        {
                            await LogLineAsync("\tANSWERS:").ConfigureAwait(false);
                        }
                        else if (s == 1)
                        {
                            await LogLineAsync("\tAUTHORITY RECORDS:").ConfigureAwait(false);
                        }
                        else if (s == 2)
                        {
                            await LogLineAsync("\tADDITIONAL RECORDS:").ConfigureAwait(false);
                        }

                        for (int r = 0; r < sections[s].Count; r++)
                        {
                            await LogRecordAsync((ResourceRecord)sections[s][r]).ConfigureAwait(false);
                        }
                    }
                }

                if (StringUtil.IsEmpty(statusText))
                {
                    statusText = "OK";
                }
                processingResponse = true;
                await ReportResponseAsync(id, questionName.ToStringDefault(), statusCode, statusText, authoritative != 0).ConfigureAwait(false);
            }
            finally
            {
                // With a positive timeout and a status set, the transport is closed after each
                // reply; a MailException from closing is ignored so it cannot mask the result.
                if (Timeout > 0 && statusText.Length > 0)
                {
                    try
                    {
                        await CloseTransportAsync().ConfigureAwait(false);
                    }
                    catch (MailException)
                    {
                    }
                }

                // Cleared here, so a reply that was dropped, failed or fully reported still
                // releases the wait loops.
                processingResponse = false;

                // The TCP retry calls SendQueryAsync with the same name, which clears the records
                // just parsed. A MailException from the retry goes to HandleException instead of
                // leaving this handler.
                if (connectionMode == 0 && useTcp)
                {
                    try
                    {
                        await SendQueryAsync(queryName).ConfigureAwait(false);
                    }
                    catch (MailException ex)
                    {
                        HandleException(ex);
                    }
                }

                NetworkHelpers.ResetHandle(component);
            }
        }

        /// <summary>
        /// Returns the offset just past the name at its original position. When a compression
        /// pointer was followed, that is the position right after the two pointer bytes.
        /// </summary>
        private int ReadName(ByteBuffer message, int offset, ByteBuffer name)
        {
            name.ResetBuffer();
            return ReadNameInto(message, offset, name);
        }

        /// <summary>
        /// Walks the labels, joining them with '.'. A zero byte ends the name. A byte with either
        /// of its top two bits set starts a two-byte pointer whose low 14 bits give a new offset.
        /// end remembers where the caller resumes after the first pointer. limit shrinks to each
        /// pointer target, so a pointer that does not go strictly backward stops the walk, and a
        /// loop of pointers cannot repeat.
        /// </summary>
        private int ReadNameInto(ByteBuffer message, int offset, ByteBuffer name)
        {
            int length = message.GetLength();
            byte[] bytes = message.ToArray();
            int end = -1;
            int limit = offset;

            while (offset < length)
            {
                if (bytes[offset] == 0)
                {
                    return end < 0 ? offset + 1 : end;
                }

                if ((bytes[offset] & 192) != 0)
                {
                    // Example: bytes C0 0C at offset 40 give pointer 12, end becomes 42, and
                    // reading continues at offset 12.
                    int pointer = ByteBase * (bytes[offset] & 63) + (bytes[offset + 1] & 255);
                    if (end < 0)
                    {
                        end = offset + 2;
                    }
                    // compression pointers must refer to data before the current name
                    if (pointer >= limit)
                    {
                        return end;
                    }
                    limit = pointer;
                    offset = pointer;
                    continue;
                }

                if (name.GetLength() > 0)
                {
                    name.AppendByte(46);
                }
                name.AppendRange(bytes, offset + 1, offset + 1 + bytes[offset]);
                offset = offset + 1 + (bytes[offset] & 255);
            }

            // Running off the end of the message returns its length, or the saved position after a
            // pointer.
            return end < 0 ? length : end;
        }

        public async Task ReportResponseAsync(int requestId, string domain, int code, string description, bool authoritative)
        {
            if (events != null)
            {
                await events.FireResponse(requestId, domain, code, description, authoritative, GetCancellationToken()).ConfigureAwait(false);
            }
        }

        public override async Task RaiseErrorAsync(int code, string description, CancellationToken token)
        {
            if (events != null)
            {
                await events.FireError(code, description, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Blocks until the error event has been handled, for callers that are not async.
        /// </summary>
        public override void OnError(int code, string description)
        {
            if (events != null)
            {
                Common.SyncExtensions.WaitSync(events.FireError(code, description, GetCancellationToken()));
            }
        }

        public async Task RaiseLogAsync(int level, string message, string logType)
        {
            if (events != null)
            {
                await events.FireLog(level, message, logType, GetCancellationToken()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A flag-style entry reads the current value back as a string; any other entry sets it and
        /// returns an empty string. ResponseTruncated can only be read. Keys not handled here go to
        /// the base class.
        /// </summary>
        protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry)
        {
            if (entry.KeyEquals("DNSProtocolLog"))
            {
                if (entry.IsFlag())
                {
                    return protocolLogText.ToText();
                }
                protocolLog = entry.GetBool();
                return "";
            }
            if (entry.KeyEquals("ConnectionMode"))
            {
                if (entry.IsFlag())
                {
                    return connectionMode.ToString();
                }
                connectionMode = entry.GetInt();
                return "";
            }
            if (entry.KeyEquals("DoHMethod"))
            {
                if (entry.IsFlag())
                {
                    return dohMethod.ToString();
                }
                dohMethod = entry.GetInt();
                return "";
            }
            if (entry.KeyEquals("ResponseTruncated") && entry.IsFlag())
            {
                return responseTruncated.ToString();
            }
            if (entry.KeyEquals("UseIDNs"))
            {
                if (entry.IsFlag())
                {
                    return useIdns.ToString();
                }
                useIdns = entry.GetBool();
                return "";
            }
            if (entry.KeyEquals("UseDNSAPIDLL"))
            {
                if (entry.IsFlag())
                {
                    return useDnsApiDll.ToString();
                }
                // Turning UseDNSAPIDLL on is refused with error 702 on any other platform than
                // Windows; turning it off is always accepted.
                if (!LicenseChecker.IsWindows() && entry.GetBool())
                {
                    throw new MailException(702, "UseDNSAPIDLL is not supported on this operating system.");
                }
                useDnsApiDll = entry.GetBool();
                return "";
            }
            return await base.ProcessOptionAsync(entry).ConfigureAwait(false);
        }

        /// <summary>
        /// Lines go to the protocol log with CRLF whenever it is on, whatever the log level;
        /// LogInfoAsync then filters the event copy at level 3.
        /// </summary>
        private async Task LogLineAsync(string line)
        {
            if (protocolLog)
            {
                protocolLogText.AppendString(line + "\r\n");
            }
            await LogInfoAsync(line, "Info").ConfigureAwait(false);
        }

        /// <summary>
        /// An entry is raised only when its level does not exceed logLevel; debug entries use level
        /// 1 and info entries use level 3, so a logLevel of 2 shows only the former.
        /// </summary>
        public async Task LogEntryAsync(int level, string message, string logType)
        {
            if (level <= logLevel)
            {
                await RaiseLogAsync(level, message, logType).ConfigureAwait(false);
            }
        }

        public async Task LogDebugAsync(string message, string logType)
        {
            await LogEntryAsync(1, message, logType).ConfigureAwait(false);
        }

        public async Task LogInfoAsync(string message, string logType)
        {
            await LogEntryAsync(3, message, logType).ConfigureAwait(false);
        }

        private async Task<DnsQueryClient> LogRecordAsync(ResourceRecord record)
        {
            await LogLineAsync("\t->\t" + record.GetOwnerName()).ConfigureAwait(false);
            await LogLineAsync("\t\ttype\t= " + record.GetRecordTypeName()).ConfigureAwait(false);
            await LogLineAsync("\t\tttl\t= " + record.GetRecordClass().ToString()).ConfigureAwait(false);

            // Each field is selected by index before its name and string value are read, so the
            // select-then-read order must stay as it is.
            for (int i = 0; i < record.GetFieldCount(); i++)
            {
                record.SetFieldIndex(i);
                await LogLineAsync("\t\t" + record.GetFieldName() + "\t= " + record.GetFieldString()).ConfigureAwait(false);
            }
            return this;
        }

        private static string OpcodeName(int opcode)
        {
            switch (opcode)
            {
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
        /// Text for the standard rcodes 0 to 5; all other values, including the internal code 100,
        /// give "Unknown Error".
        /// </summary>
        private static string RcodeText(int rcode)
        {
            switch (rcode)
            {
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
        /// Bits checked: 32768 response, 1024 authoritative, 512 truncated, 256 recursion desired,
        /// 128 recursion available. Flags 0x8180 give "response, recursion desired, recursion
        /// available.".
        /// </summary>
        private static string HeaderFlagsText(int flags)
        {
            string text = (flags & 32768) != 0 ? "response" : "query";
            if ((flags & 1024) != 0)
            {
                text += ", authoritative answer";
            }
            if ((flags & 512) != 0)
            {
                text += ", response truncated";
            }
            if ((flags & ByteBase) != 0)
            {
                text += ", recursion desired";
            }
            if ((flags & 128) != 0)
            {
                text += ", recursion available";
            }
            return text + ".";
        }

        /// <summary>
        /// Types not listed here print as "UNKNOWN" in the question log; the mapping affects only
        /// log text, not parsing.
        /// </summary>
        private static string TypeName(int type)
        {
            switch (type)
            {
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
                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Used only for the question log; any class outside the listed values prints as "UNKNOWN".
        /// </summary>
        private static string ClassName(int recordClass)
        {
            switch (recordClass)
            {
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
                default:
                    return "UNKNOWN";
            }
        }

    }
}
