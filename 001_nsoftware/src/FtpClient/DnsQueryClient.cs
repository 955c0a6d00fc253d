/*
 * Builds DNS queries by hand and sends them over UDP, TCP or a DNS-over-HTTPS engine, or runs them
 * through a system DNS API callback. It then sorts the replies into three record lists: answers,
 * authority records and additional records. QueryAsync clears old results, encodes the header and
 * question, and sends them through SendQueryAsync. When a timeout is set, it then waits on the
 * engine until ParseResponseAsync has set a status text. ParseResponseAsync reads either a JSON
 * body or the binary wire format, fills the lists, writes the protocol log and raises the Response
 * event through the owner's IDnsEvents. The transport comes from SetTransport, while useTcp is
 * decided per query from connectionMode and, in auto mode, from the truncation flag of the
 * previous reply.
 */
using FtpLogging;
using nsoftware.Sys.Internal.Public;
using System.Runtime.ExceptionServices;

namespace FtpClient {
	internal class DnsQueryClient : MxQueryClient {
		/// <summary>
		/// Values for SetTransport: 0 leaves engine null so the base class's own connection is
		/// used, 3 builds a DohEngine, and every other value builds a PlainEngine.
		/// </summary>
		public const int TransportNone = 0;

		public const int TransportPlain = 1;

		public const int TransportTcp = 2;

		public const int TransportDoh = 3;

		/// <summary>
		/// Values for connectionMode: ResolveAsync forces TCP for 2, and ParseResponseAsync
		/// switches to TCP on a truncated reply only for 0.
		/// </summary>
		public const int ConnectionModeAuto = 0;

		public const int ConnectionModeUdp = 1;

		public const int ConnectionModeTcp = 2;

		/// <summary>
		/// Codes passed to OAuthException: 220 for a bad record index, 222 for a record source
		/// outside 0 to 3, 223 for query type 100 with the DNS API, 224 when no server is known and
		/// 225 when a reverse name cannot be built.
		/// </summary>
		protected internal const int ErrorNone = 0;

		protected internal const int ErrorInvalidRecordIndex = 220;

		protected internal const int ErrorReserved221 = 221;

		protected internal const int ErrorInvalidRecordSource = 222;

		protected internal const int ErrorInvalidQueryType = 223;

		protected internal const int ErrorNoDnsServer = 224;

		protected internal const int ErrorParseAddress = 225;

		private const int ReservedCode280 = 280;

		private const int ByteRange = 256;

		/// <summary>
		/// Values for dohMethod; ParseResponseAsync reads the body as JSON only when transport 3 is
		/// combined with method 2.
		/// </summary>
		public const int DohMethodAuto = 0;

		public const int DohMethodGet = 1;

		public const int DohMethodPost = 2;

		private const int DohMethodReserved = 3;

		private const int ProtocolFirst = 0;

		public const int ProtocolSecond = 1;

		public const int ProtocolThird = 2;

		private string domain = "";

		/// <summary>
		/// Written into the question as the type; the value 100 is turned into a reverse lookup
		/// sent as type 12.
		/// </summary>
		private int queryType = 1;

		private bool recursive = true;

		private int queryClass = 1;

		/// <summary>
		/// Selects what GetCurrentRecords returns: 0, 1 or 2 pick one list directly, and 3 merges
		/// all three.
		/// </summary>
		private int recordSource = 0;

		/// <summary>
		/// Response code of the last reply, or 100 when no records were found or the DNS API call
		/// failed; returned by GetDefaultPreference.
		/// </summary>
		private int statusCode = 0;

		private string statusText = "";

		private bool responseTruncated = false;

		/// <summary>
		/// True only while the Response event is being raised; QueryAsync waits while it is set
		/// before clearing results, and its post-send loop keeps waiting while it is set.
		/// </summary>
		private bool inResponse = false;

		private bool protocolLogEnabled = false;

		/// <summary>
		/// Copy of the last binary reply, kept so ReadName can resolve compression pointers against
		/// the whole message.
		/// </summary>
		private ByteCollector responseBuffer = new ByteCollector();

		/// <summary>
		/// Index 0 holds answers, 1 authority records and 2 additional records; the binary parser,
		/// the JSON parser and the DNS API callback all fill these lists.
		/// </summary>
		private ObjectList[] records = new ObjectList[3];

		private TextBuilder protocolLog = new TextBuilder();

		private IDnsEvents events;

		/// <summary>
		/// Separate TCP connection used instead of the engine whenever useTcp is true.
		/// </summary>
		private DnsTransport tcpTransport;

		private bool useTcp = false;

		private int connectionMode = 1;

		private int transportKind;

		/// <summary>
		/// Chosen by SetTransport; when it is null, the Engine helper methods fall back to the base
		/// class's own connect, send, wait and close calls.
		/// </summary>
		private IConnectionState engine;

		private string dohUrl = "";

		private int dohMethod = 0;

		/// <summary>
		/// Set through the UseDNSAPIDLL config entry; it makes QueryAsync call DnsApiLib instead of
		/// building packets.
		/// </summary>
		private bool useDnsApi = false;

		private bool useIdns = false;

		/// <summary>
		/// Events are raised only when the owner implements IDnsEvents; otherwise events stays null
		/// and the Raise methods do nothing.
		/// </summary>
		public DnsQueryClient(object owner, object runtime) : base(owner, runtime) {
			if (owner is IDnsEvents) {
				events = (IDnsEvents)owner;
			}
			Reset();
		}

		public override async System.Threading.Tasks.Task InitializeAsync() {
			Reset();
		}

		/// <summary>
		/// Restores every setting to its default and rebuilds both transports. The three record
		/// lists must exist before ClearResults runs, because it clears each one in place. A
		/// failure to load the system DNS server is swallowed, so construction still completes with
		/// no server set.
		/// </summary>
		private void Reset() {
			domain = "";
			queryType = 1;
			recursive = true;
			queryClass = 1;
			recordSource = 0;
			statusCode = 0;
			statusText = "";
			responseBuffer = new ByteCollector();
			records = new ObjectList[3];
			inResponse = false;
			protocolLogEnabled = false;
			protocolLog = new TextBuilder();
			tcpTransport = null;
			useTcp = false;
			connectionMode = 1;
			SetTransport(0);
			SetTimeout(60);
			dohUrl = "";
			dohMethod = 0;
			useIdns = false;
			tcpTransport = new DnsTransport(context, this);
			for (int i = 0; i < records.Length; i++) {
				records[i] = new ObjectList();
			}
			SetRecursive(true);
			ClearResults();
			try {
				LoadSystemDnsServer(true);
			}
			catch (OAuthException) {
			}
		}

		/// <summary>
		/// Empties the record lists in place, so a list handed out earlier by GetCurrentRecords for
		/// source 0, 1 or 2 becomes empty as well. The protocol log is truncated only while logging
		/// is on.
		/// </summary>
		private void ClearResults() {
			statusCode = 0;
			statusText = "";
			queryClass = 1;
			responseTruncated = false;
			for (int i = 0; i < records.Length; i++) {
				records[i].Clear();
			}
			if (protocolLogEnabled) {
				protocolLog.SetLength(0);
			}
		}

		public override void SetDnsServer(string server) {
			if (IsConnected()) {
				BackgroundTasks.Forget(SetConnectedAsync(false));
			}
			if (!StringUtil.IsBlank(server) && server.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("https://", System.StringComparison.Ordinal)) {
				dohUrl = server;
			}
			else {
				base.SetDnsServer(server);
			}
		}

		/// <summary>
		/// For source 3 a new list is built in answer, authority, additional order; for example, 2
		/// answers and 1 additional record give three items, with the additional record at index 2.
		/// Other sources return the live list itself.
		/// </summary>
		public ObjectList GetCurrentRecords() {
			if (recordSource == 3) {
				ObjectList all = new ObjectList();
				for (int i = 0; i < records.Length; i++) {
					for (int k = 0; k < records[i].Count; k++) {
						all.Add(records[i][k]);
					}
				}
				return all;
			}
			return records[recordSource];
		}

		/// <summary>
		/// The index is checked against the list chosen by recordSource, so the same index names a
		/// different record after SetRecordSource; the field's bytes are decoded to text.
		/// </summary>
		public async System.Threading.Tasks.Task<string> GetRecordDataAsync(int index, string field) {
			ObjectList list = GetCurrentRecords();
			if (index < 0 || index >= list.Count) {
				string message = "Invalid record index (out of range).";
				throw new OAuthException(220, message);
			}
			return StringUtil.DecodeBytes(((DnsRecord)list[index]).GetFieldValue(field));
		}

		public string GetRecordData(int index, string field) {
			ObjectList list = GetCurrentRecords();
			if (index < 0 || index >= list.Count) {
				string message = "Invalid record index (out of range).";
				throw new OAuthException(220, message);
			}
			return StringUtil.DecodeBytes(((DnsRecord)list[index]).GetFieldValue(field));
		}

		public void SetConnectionMode(int mode) {
			connectionMode = mode;
		}

		public void SetQueryType(int type) {
			queryType = type;
		}

		public int GetQueryType() {
			return queryType;
		}

		public string GetDomainName2() {
			return domain;
		}

		public void SetRecursive(bool value) {
			recursive = value;
		}

		public bool GetRecursive() {
			return recursive;
		}

		/// <summary>
		/// Returns the last status code, not a preference: 0 on success, the server's response
		/// code, or 100 when nothing was found.
		/// </summary>
		public override int GetDefaultPreference() {
			return statusCode;
		}

		public override string GetErrorText() {
			return statusText;
		}

		public int GetQueryClass() {
			return queryClass;
		}

		public void SetQueryClass(int value) {
			queryClass = value;
		}

		/// <summary>
		/// Every kind other than 0 and 3, including 1 and 2, gets a PlainEngine, which receives the
		/// current timeout when it is created.
		/// </summary>
		public void SetTransport(int kind) {
			transportKind = kind;
			switch (kind) {
				case 0:
					engine = null;
					break;
				case 3:
					engine = new DohEngine(events, context, this);
					break;
				default:
					engine = new PlainEngine(events, context, this);
					((PlainEngine)engine).SetTimeout(GetTimeout());
					break;
			}
		}

		public int GetTransportKind() {
			return transportKind;
		}

		public string GetDohUrl() {
			return dohUrl;
		}

		public int GetDohMethod() {
			return dohMethod;
		}

		public int GetRecordSource() {
			return recordSource;
		}

		public void SetRecordSource(int source) {
			if (source < 0 || source > 3) {
				string message = "Invalid record source.";
				throw new OAuthException(222, message);
			}
			recordSource = source;
		}

		/// <summary>
		/// Closes the engine, or the base resolver when there is none, and then the TCP transport,
		/// but only if the last query used TCP and it is still open.
		/// </summary>
		public override async System.Threading.Tasks.Task CloseAsync() {
			await CloseEngineAsync();
			if (useTcp && tcpTransport.IsConnected()) {
				await tcpTransport.CloseAsync();
			}
		}

		/// <summary>
		/// Gives the same mode to the base connection and to the TCP transport so that either path
		/// can carry a query.
		/// </summary>
		internal override async System.Threading.Tasks.Task StartTransportAsync(int mode) {
			await base.StartTransportAsync(mode);
			await tcpTransport.StartTransportAsync(mode);
		}

		/// <summary>
		/// Each Engine helper below routes to the engine when one is set and otherwise to the
		/// matching base call, so QueryAsync need not know which transport is active.
		/// </summary>
		private bool IsEngineConnected() {
			if (engine != null) {
				return engine.IsOpen();
			}
			return IsConnected();
		}

		private async System.Threading.Tasks.Task SetEngineConnectedAsync(bool connected) {
			if (engine != null) {
				engine.SetOpen(connected);
			}
			else {
				await SetConnectedAsync(connected);
			}
		}

		private async System.Threading.Tasks.Task SendEngineAsync(byte[] data) {
			if (engine != null) {
				await engine.SendAsync(data);
			}
			else {
				await SendDataAsync(data);
			}
		}

		private async System.Threading.Tasks.Task WaitEngineAsync() {
			if (engine != null) {
				await engine.FlushAsync();
			}
			else {
				await DoEventsAsync();
			}
		}

		private void ClearEngine() {
			if (engine != null) {
				engine.Close();
			}
			else {
				ClearBuffer();
			}
		}

		private async System.Threading.Tasks.Task CloseEngineAsync() {
			if (engine != null) {
				await engine.CloseAsync();
			}
			else {
				await ResolveDefaultAsync();
			}
		}

		/// <summary>
		/// Clears the TCP transport's last error before connecting. With useTcp set, host, port and
		/// timeout are copied into the TCP transport only when it is not yet connected; otherwise
		/// the engine or base connection is opened if it is closed.
		/// </summary>
		private async System.Threading.Tasks.Task ConnectAsync() {
			LogBrief("Connect to DNS Server: " + GetServerAddress() + ":" + GetServerPort().ToString(), "Info");
			tcpTransport.SetLastError(null);
			if (useTcp) {
				LogDetailed("UseTCP is enabled", "Info");
				if (!tcpTransport.IsConnected()) {
					tcpTransport.SetTimeout(GetTimeout());
					tcpTransport.SetRemoteHost(GetServerAddress());
					tcpTransport.SetRemotePort(GetServerPort());
					await tcpTransport.SetConnectedAsync(true, true);
				}
				else {
					LogDetailed("Already connected", "Info");
				}
			}
			else if (!IsEngineConnected()) {
				await SetEngineConnectedAsync(true);
			}
			else {
				LogDetailed("Already connected", "Info");
			}
		}

		/// <summary>
		/// Closes both paths, whichever one the last query used.
		/// </summary>
		private async System.Threading.Tasks.Task DisconnectAsync() {
			await SetEngineConnectedAsync(false);
			await tcpTransport.SetConnectedAsync(false, true);
		}

		/// <summary>
		/// When the timeout is positive, returns only after a reply has set statusText; with a zero
		/// timeout it returns right after sending. A name that trims to empty only disconnects.
		/// </summary>
		private async System.Threading.Tasks.Task QueryAsync(string name) {
			while (inResponse) {
				await WaitEngineAsync();
			}
			ClearResults();
			domain = StringUtil.Trim(name);
			// The DNS API path fills the lists synchronously through AddRecordFromCallback. Any
			// exception sets status 100, but the final status depends only on whether any list got
			// records, so it is 0 with OK whenever a record arrived.
			if (useDnsApi) {
				if (queryType == 100) {
					string value = "Invalid QueryType.";
					throw new OAuthException(223, value);
				}
				try {
					DnsApiLib.Query(name, queryType, AddRecordFromCallback);
				}
				catch (System.Exception ex) {
					statusCode = 100;
					statusText = "Internal error: " + ex.Message;
				}
				if (records[0].Count > 0 || records[1].Count > 0 || records[2].Count > 0) {
					statusCode = 0;
					statusText = "OK";
				}
				else {
					statusCode = 100;
					statusText = "No records were found.";
				}
			}
			else {
				if (domain.Length == 0) {
					await DisconnectAsync();
					return;
				}
				else if (GetDnsServer().Length == 0) {
					string value2 = "Could not determine DNS Server address. Please supply in DNSServer property.";
					throw new OAuthException(224, value2);
				}
				else {
					await ConnectAsync();
				}
				int type = queryType;
				if (type == 100) {
					domain = ToReverseName(domain);
					type = 12;
				}
				// DoH requests always carry id 0.
				if (transportKind == 3) {
					requestId = 0;
				}
				// The 12-byte header: the id high byte first, a flags byte of 1 (recursion
				// desired) or 0, a zero flags byte, a question count of 1, and zero answer,
				// authority and additional counts.
				ByteCollector packet = new ByteCollector();
				packet.Append((byte)((requestId & 0xFF00) >> 8));
				packet.Append((byte)(requestId & 0xFF));
				packet.Append(recursive ? ((byte)1) : ((byte)0));
				packet.Append(0);
				packet.Append(0);
				packet.Append(1);
				packet.Append(0);
				packet.Append(0);
				packet.Append(0);
				packet.Append(0);
				packet.Append(0);
				packet.Append(0);
				LogDetailed("Request: id = " + requestId + ", recursive = " + recursive + ", domain: " + name, "Info");
				byte pos = 0;
				byte[] array = StringUtil.GetBytes(domain);
				// With UseIDNs on, a non-ASCII name is converted to punycode before encoding.
				bool flag = useIdns && !StringUtil.IsAscii(domain);
				if (flag) {
					array = StringUtil.GetBytes(StringUtil.ToPunycode(domain));
				}
				while (pos < array.Length) {
					int start = pos;
					for (; pos < array.Length && array[pos] != 46; pos = (byte)(pos + 1)) {
					}
					packet.Append((byte)(pos - start));
					packet.AppendRange(array, start, pos);
					if (pos < array.Length) {
						pos = (byte)(pos + 1);
					}
				}
				// The zero ends the name; the type is then written as a zero byte and the type's
				// low byte, followed by class 1, which is always sent here.
				packet.Append(0);
				packet.Append(0);
				packet.Append((byte)type);
				packet.Append(0);
				packet.Append(1);
				// The id advances after each send and wraps within 15 bits, so 32767 becomes 0.
				requestId++;
				requestId &= 32767;
				// Buffered data on both paths is discarded before the new request goes out.
				ClearEngine();
				tcpTransport.ClearBuffer();
				await SendQueryAsync(packet.ToArray());
				// Only reply parsing sets statusText after ClearResults, so this loop waits for a
				// reply and for its event handlers to finish.
				if (GetTimeout() > 0) {
					while (statusText.Length == 0 || inResponse) {
						await WaitEngineAsync();
					}
				}
			}
		}

		/// <summary>
		/// Maps the section name, ignoring case, to a list index; any name other than answer or
		/// authority, including unknown ones, goes to the additional list.
		/// </summary>
		public void AddRecordFromCallback(string name, int ttl, int type, int dataLength, string section, string reserved1, string reserved2, System.Collections.ArrayList fields) {
			int index = 2;
			if (StringUtil.EqualsIgnoreCase("additional", section)) {
				index = 2;
			}
			else if (StringUtil.EqualsIgnoreCase("authority", section)) {
				index = 1;
			}
			else if (StringUtil.EqualsIgnoreCase("answer", section)) {
				index = 0;
			}
			records[index].Add(new DnsRecord(fields, dataLength, name, type, ttl));
		}

		private async System.Threading.Tasks.Task SendQueryAsync(byte[] data) {
			if (useTcp) {
				await tcpTransport.SendAsync(data);
			}
			else {
				await SendEngineAsync(data);
			}
		}

		/// <summary>
		/// useTcp starts false on every call and is forced true only in mode 2; in mode 0 a
		/// truncated reply may turn it on later.
		/// </summary>
		public async System.Threading.Tasks.Task ResolveAsync(string name) {
			useTcp = false;
			if (connectionMode == 2) {
				useTcp = true;
			}
			await QueryAsync(name);
		}

		/// <summary>
		/// First tries four dot-separated decimal parts, reversing them and appending in-addr.arpa.
		/// If parsing fails, it builds an ip6.arpa name: each colon group is left-padded to four
		/// digits and its digits are prepended one by one, which reverses the order. An empty group
		/// that is neither first nor last expands to eight minus the number of nonempty groups of
		/// zero groups.
		/// </summary>
		private string ToReverseName(string address) {
			DotSplitter splitter = new DotSplitter(address, ".");
			string text = "";
			try {
				for (int i = 0; i < 4; i++) {
					text = StringUtil.ParseInt(splitter.NextToken()).ToString() + "." + text;
				}
				text += "in-addr.arpa";
			}
			catch (System.Exception) {
				text = "";
			}
			if (text.Length == 0) {
				string[] groups = StringUtil.Split(address, ":", true, true);
				try {
					int count = 0;
					for (int j = 0; j < groups.Length; j++) {
						if (groups[j].Length > 0) {
							count++;
						}
					}
					for (int k = 0; k < groups.Length; k++) {
						string group = groups[k];
						if (group.Length == 0) {
							if (k != 0 && k < groups.Length - 1) {
								for (int m = 0; m < 8 - count; m++) {
									text = "0.0.0.0." + text;
								}
							}
							continue;
						}
						for (int pad = 4 - group.Length; pad > 0; pad--) {
							text = "0." + text;
						}
						for (int l = 0; l < group.Length; l++) {
							text = group[l].ToString() + "." + text;
						}
					}
					text += "ip6.arpa";
				}
				catch (System.Exception) {
					text = "";
				}
			}
			// When neither form produced text, error 225 reports the input as given.
			if (text.Length == 0) {
				throw new OAuthException(225, "Could not parse address <" + address + ">.");
			}
			return text;
		}

		public StoredCertificate GetProxy() {
			return null;
		}

		public void SetProxy(StoredCertificate value) {
		}

		public StoredCertificate GetFirewall() {
			return null;
		}

		public void SetFirewall(StoredCertificate value) {
		}

		public StoredCertificate GetSocksProxy() {
			return null;
		}

		/// <summary>
		/// Compares the text exactly with lowercase true; a missing path counts as false.
		/// </summary>
		private bool IsJsonTrue(JsonHttpClient json, string path) {
			if (json.HasXPath(path)) {
				return json.GetXText().Equals("true");
			}
			return false;
		}

		/// <summary>
		/// A missing path yields a new empty node whose count is 0, so absent sections are treated
		/// as empty.
		/// </summary>
		private JsonNode GetJsonNode(JsonHttpClient json, string path) {
			if (json.HasXPath(path)) {
				return json.GetXNode();
			}
			return new JsonNode();
		}

		/// <summary>
		/// Builds each record from the item's TTL, type, name (trailing dots removed) and data, and
		/// files it by the label passed in. The labels must match the three strings used by
		/// ParseResponseAsync exactly; an unmatched label still logs but stores nothing.
		/// </summary>
		private void AddJsonRecords(JsonNode node, string section) {
			if (node.GetCount() <= 0) {
				return;
			}
			LogProtocol("\t" + section + ":");
			for (int i = 0; i < node.GetCount(); i++) {
				JsonNode item = node.GetItem(i);
				int ttl = (int)StringUtil.ParseLong(item.GetProperty("TTL").GetValue());
				int type = (int)StringUtil.ParseLong(item.GetProperty("type").GetValue());
				DnsRecord record = new DnsRecord(StringUtil.TrimEnd(item.GetProperty("name").GetValue(), new char[1] { '.' }), type, ttl, item.GetProperty("data").GetValue());
				if (section.Equals("ANSWERS")) {
					records[0].Add(record);
				}
				else if (section.Equals("AUTHORITY RECORDS")) {
					records[1].Add(record);
				}
				else if (section.Equals("ADDITIONAL RECORDS")) {
					records[2].Add(record);
				}
				if (protocolLogEnabled || logLevel >= 3) {
					LogRecord(record);
				}
			}
		}

		/// <summary>
		/// Handles one reply: a JSON body for transport 3 with method 2, otherwise the binary wire
		/// format.
		/// </summary>
		public override async System.Threading.Tasks.Task ParseResponseAsync(byte[] data, string source, int length) {
			if (transportKind == 3 && dohMethod == 2) {
				JsonHttpClient json = new JsonHttpClient(this, context);
				json.SetInputText(StringUtil.DecodeBytes(data));
				json.SetBuildDom(true);
				json.SetFormat(DNSResponseFormat.JSON);
				await json.ParseAsync();
				json.SetXPath("/json/Status");
				// Status is read with int.Parse, so a missing or non-numeric Status throws out of
				// this method.
				statusCode = int.Parse(json.GetXText());
				LogProtocol("Go answer:");
				LogProtocol("\tHEADER:");
				LogProtocol("rcode = " + GetRcodeName(statusCode));
				string text = "\t\theader flags: response";
				if (IsJsonTrue(json, "/json/AD")) {
					text += ", answer was verified with DNSSEC";
				}
				if (IsJsonTrue(json, "/json/TC")) {
					text += ", response truncated";
				}
				if (IsJsonTrue(json, "/json/RD")) {
					text += ", recursion desired";
				}
				if (IsJsonTrue(json, "/json/RA")) {
					text += ", recursion available";
				}
				LogProtocol(text + ".");
				JsonNode questions = GetJsonNode(json, "/json/Question");
				int questionChildren = json.GetXChildCount();
				JsonNode answers = GetJsonNode(json, "/json/Answer");
				JsonNode additional = GetJsonNode(json, "/json/Additional");
				JsonNode authority = GetJsonNode(json, "/json/Authority");
				text = "\t\tquestions = " + questions.GetCount() + ", answers = " + answers.GetCount() + ", authority records = " + authority.GetCount() + ", additional = " + additional.GetCount();
				string questionName = "";
				if (questionChildren == 0) {
					questionName = StringUtil.TrimEnd(questions.GetProperty("name").GetValue(), new char[1] { '.' });
					text = text + "\t\t" + questionName + ", type = " + questions.GetProperty("type").GetValue();
					LogProtocol(text);
					text = "";
				}
				else {
					for (int i = 0; i < questions.GetCount(); i++) {
						if (i == 0) {
							LogProtocol(text + "\tQUESTIONS:");
							text = "";
						}
						JsonNode question = questions.GetItem(i);
						questionName = StringUtil.TrimEnd(question.GetProperty("name").GetValue(), new char[1] { '.' });
						text = text + "\t\t" + questionName + ", type = " + question.GetProperty("type").GetValue();
						LogProtocol(text);
						text = "";
					}
				}
				if (statusCode != 0) {
					statusText = GetRcodeName(statusCode);
				}
				// This check counts answers plus additional records, while the binary branch
				// counts answers plus authority records.
				if (answers.GetCount() + additional.GetCount() == 0) {
					statusCode = 100;
					statusText = "No records were found.";
				}
				AddJsonRecords(answers, "ANSWERS");
				AddJsonRecords(authority, "AUTHORITY RECORDS");
				AddJsonRecords(additional, "ADDITIONAL RECORDS");
				if (await json.TryXPathAsync("/json/Comment")) {
					LogProtocol("\tComment: " + json.GetXText());
				}
				if (StringUtil.IsBlank(statusText)) {
					statusText = "OK";
				}
				// inResponse is true only while the event runs; this branch returns without the
				// disconnect, retry and signal steps of the binary branch.
				inResponse = true;
				RaiseResponse(requestId, questionName, statusCode, statusText, false);
				inResponse = false;
				return;
			}
			// Parse errors are captured and rethrown at the end with their original stack trace,
			// so the disconnect, retry and signal steps still run first.
			System.Exception error = null;
			try {
				ByteCollector questionName = new ByteCollector();
				int pos = 0;
				// A reply shorter than the 12-byte header is not parsed, but the closing steps
				// below still run.
				if (data.Length >= 12) {
					LogProtocol("Got answer:");
					LogProtocol("\tHEADER:");
					// Header fields are big-endian 16-bit values; the response code is the low
					// four bits of flags, 0x400 is the authoritative bit and 0x200 the truncation
					// bit.
					int id = (data[pos++] & 0xFF) * 256 + (data[pos++] & 0xFF);
					int flags = (data[pos++] & 0xFF) * 256 + (data[pos++] & 0xFF);
					int authoritative = (flags & 0x400) >> 10;
					statusCode = flags & 0xF;
					responseTruncated = (flags & 0x200) == 512;
					// In auto mode a truncated reply switches to TCP, and the retry below re-sends
					// the same domain; flags 0x8380 include 0x200, so useTcp becomes true. A reply
					// without the bit sets it false, so no further retry happens.
					if (connectionMode == 0) {
						if ((flags & 0x200) != 0) {
							useTcp = true;
						}
						else {
							useTcp = false;
						}
					}
					LogProtocol("\t\topcode = " + GetOpcodeName((flags & 0x7800) >> 11) + ", id = " + id + ", rcode = " + GetRcodeName(statusCode));
					LogProtocol("\t\theader flags: " + GetFlagsText(flags));
					int questionCount = (data[pos++] & 0xFF) * 256 + (data[pos++] & 0xFF);
					int answerCount = (data[pos++] & 0xFF) * 256 + (data[pos++] & 0xFF);
					int authorityCount = (data[pos++] & 0xFF) * 256 + (data[pos++] & 0xFF);
					int additionalCount = (data[pos++] & 0xFF) * 256 + (data[pos++] & 0xFF);
					LogProtocol("\t\tquestions = " + questionCount + ", answers = " + answerCount + ", authority records = " + authorityCount + ", additional = " + additionalCount + "\r\n");
					// The whole reply is copied so ReadName can resolve compression pointers
					// against it.
					responseBuffer.Set(data, data.Length);
					// Questions are parsed only for logging; questionName keeps the last one for
					// the Response event.
					for (int i = 0; i < questionCount; i++) {
						pos = ReadName(responseBuffer, pos, questionName);
						int type = (data[pos++] & 0xFF) * 256 + (data[pos++] & 0xFF);
						int cls = (data[pos++] & 0xFF) * 256 + (data[pos++] & 0xFF);
						if (i == 0) {
							LogProtocol("\tQUESTIONS:");
						}
						LogProtocol("\t\t" + questionName.ToText() + ", type = " + GetTypeName(type) + ", class = " + GetClassName(cls));
					}
					if (statusCode != 0) {
						statusText = GetRcodeName(statusCode);
					}
					// Only answers and authority records count here, so a reply with only
					// additional records reports 100 while its records are still stored.
					if (answerCount + authorityCount == 0) {
						statusCode = 100;
						statusText = "No records were found.";
					}
					int section = 0;
					// At most 256 records are read. The class bytes are skipped and the TTL is
					// built from four bytes, high byte first. The section follows the header
					// counts: with 2 answers and 1 authority record, i = 2 goes to list 1.
					for (int i = 0; i < answerCount + authorityCount + additionalCount; i++) {
						if (i >= 256) {
							break;
						}
						ByteCollector recordName = new ByteCollector();
						pos = ReadName(responseBuffer, pos, recordName);
						int recordType = (data[pos++] & 0xFF) * 256 + (data[pos++] & 0xFF);
						_ = data[pos++];
						_ = data[pos++];
						int ttl = (data[pos++] & 0xFF) << 24;
						ttl |= (data[pos++] & 0xFF) << 16;
						ttl |= (data[pos++] & 0xFF) << 8;
						ttl |= data[pos++] & 0xFF;
						int dataLength = (data[pos++] & 0xFF) * 256 + (data[pos++] & 0xFF);
						if (i < answerCount) {
							section = 0;
						}
						else if (i < answerCount + authorityCount) {
							section = 1;
						}
						else if (i < answerCount + authorityCount + additionalCount) {
							section = 2;
						}
						// The record receives the whole reply with the offset and length of its
						// data, and pos then skips past that data.
						records[section].Add(new DnsRecord(data, pos, dataLength, recordName.ToText(), ttl, recordType));
						pos += dataLength;
					}
					// Records are logged per section only when protocol logging is on or the log
					// level is at least 3.
					for (int i = 0; i < 3 && (protocolLogEnabled || logLevel >= 3); i++) {
						if (records[i].Count <= 0) {
							continue;
						}
						if (i == 0) {
							LogProtocol("\tANSWERS:");
						}
						else if (i == 1) {
							LogProtocol("\tAUTHORITY RECORDS:");
						}
						else if (i == 2) {
							LogProtocol("\tADDITIONAL RECORDS:");
						}
						for (int j = 0; j < records[i].Count; j++) {
							LogRecord((DnsRecord)records[i][j]);
						}
					}
					if (StringUtil.IsBlank(statusText)) {
						statusText = "OK";
					}
					inResponse = true;
					RaiseResponse(id, questionName.ToText(), statusCode, statusText, authoritative != 0);
				}
			}
			catch (System.Exception ex) {
				error = ex;
			}
			// With closeAfterResponse set and a status produced, the connection is dropped; an
			// OAuthException while disconnecting is ignored.
			if (closeAfterResponse > 0 && statusText.Length > 0) {
				try {
					await DisconnectAsync();
				}
				catch (OAuthException) {
				}
			}
			inResponse = false;
			// The auto-mode TCP retry runs after inResponse is cleared, so QueryAsync does not
			// wait on its own flag; its OAuthException is stored as the last error rather than
			// thrown.
			if (connectionMode == 0 && useTcp) {
				try {
					await QueryAsync(domain);
				}
				catch (OAuthException ex) {
					SetLastError(ex);
				}
			}
			// Waiters on the context are signalled after every binary reply, whether or not
			// parsing succeeded.
			ArrayUtil.Signal(context);
			if (error != null) {
				ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		/// <summary>
		/// Clears the target, then returns the offset just past the name as it is stored at the
		/// starting position.
		/// </summary>
		private int ReadName(ByteCollector buffer, int offset, ByteCollector name) {
			name.Clear();
			return ReadNameLabels(buffer, offset, name);
		}

		/// <summary>
		/// Appends labels joined with dots and follows pointers whose top two bits are set, using
		/// the remaining 14 bits as the target. After the first pointer, the returned offset is
		/// fixed at two bytes past it; for example, 3 www at offset 16 followed by a pointer at 20
		/// returns 22. Running past the buffer returns its length.
		/// </summary>
		private int ReadNameLabels(ByteCollector buffer, int offset, ByteCollector name) {
			int length = buffer.Length();
			byte[] array = buffer.ToArray();
			int end = -1;
			int limit = offset;
			while (true) {
				if (offset >= length) {
					return end >= 0 ? end : length;
				}
				if (array[offset] == 0) {
					return end >= 0 ? end : offset + 1;
				}
				if ((array[offset] & 0xC0) != 0) {
					int target = 256 * (array[offset] & 0x3F) + (array[offset + 1] & 0xFF);
					if (end < 0) {
						end = offset + 2;
					}
					// compression pointers must refer to earlier data, each one further back than the last
					if (target >= limit) {
						return end;
					}
					limit = target;
					offset = target;
					continue;
				}
				if (name.Length() > 0) {
					name.Append(46);
				}
				name.AppendRange(array, offset + 1, offset + 1 + array[offset]);
				offset = offset + 1 + (array[offset] & 0xFF);
			}
		}

		/// <summary>
		/// Forwards the reply to the owner's events; nothing happens when the owner supplied none.
		/// </summary>
		public void RaiseResponse(int id, string name, int code, string description, bool authoritative) {
			if (events != null) {
				events.FireResponse(id, name, code, description, authoritative);
			}
		}

		public override void OnError(int code, string description) {
			if (events != null) {
				events.FireError(code, description);
			}
		}

		public void RaiseLog(int level, string message, string logType) {
			if (events != null) {
				events.FireLog(level, message, logType);
			}
		}

		/// <summary>
		/// Handles the DNS-specific config entries: setting one stores the value and returns an
		/// empty string, and querying one returns its current value as text. DNSProtocolLog as a
		/// query returns the collected log, and ResponseTruncated is only readable; a set of it
		/// falls through to the base class.
		/// </summary>
		protected internal override async System.Threading.Tasks.Task<string> ExecuteRequestAsync(ConfigLine request) {
			string result;
			if (request.IsNamed("DNSProtocolLog")) {
				if (!request.IsQuery()) {
					protocolLogEnabled = request.GetBoolValue();
					result = "";
				}
				else {
					result = protocolLog.GetText();
				}
			}
			else if (request.IsNamed("ConnectionMode")) {
				if (!request.IsQuery()) {
					connectionMode = request.GetIntValue();
					result = "";
				}
				else {
					result = connectionMode.ToString();
				}
			}
			else if (request.IsNamed("DoHMethod")) {
				if (!request.IsQuery()) {
					dohMethod = request.GetIntValue();
					result = "";
				}
				else {
					result = dohMethod.ToString();
				}
			}
			else if (request.IsNamed("ResponseTruncated") && request.IsQuery()) {
				result = responseTruncated.ToString();
			}
			else if (request.IsNamed("UseIDNs")) {
				if (!request.IsQuery()) {
					useIdns = request.GetBoolValue();
					result = "";
				}
				else {
					result = useIdns.ToString();
				}
			}
			else if (request.IsNamed("UseDNSAPIDLL")) {
				if (!request.IsQuery()) {
					// Enabling is refused with 702 on systems other than Windows before the flag
					// changes; disabling is always allowed.
					if (!Defaults.IsWindows() && request.GetBoolValue()) {
						throw new OAuthException(702, "UseDNSAPIDLL is not supported on this operating system.");
					}
					useDnsApi = request.GetBoolValue();
					result = "";
				}
				else {
					result = useDnsApi.ToString();
				}
			}
			else {
				result = await base.ExecuteRequestAsync(request);
			}
			return result;
		}

		/// <summary>
		/// Each line goes to the protocol log when logging is enabled, and is also raised as a
		/// level 3 log event if logLevel allows it.
		/// </summary>
		private void LogProtocol(string message) {
			if (protocolLogEnabled) {
				protocolLog.Append(message + lineEnding);
			}
			LogDetailed(message, "Info");
		}

		/// <summary>
		/// Raised only when level is no higher than logLevel; LogBrief uses 1 and LogDetailed uses
		/// 3.
		/// </summary>
		public void LogAtLevel(int level, string message, string logType) {
			if (level <= logLevel) {
				RaiseLog(level, message, logType);
			}
		}

		public void LogBrief(string message, string logType) {
			LogAtLevel(1, message, logType);
		}

		public void LogDetailed(string message, string logType) {
			LogAtLevel(3, message, logType);
		}

		/// <summary>
		/// Calls SelectField for each field in turn, so the record's selected field is left on the
		/// last one.
		/// </summary>
		private DnsQueryClient LogRecord(DnsRecord record) {
			LogProtocol("\t->\t" + record.GetDomain());
			LogProtocol("\t\ttype\t= " + record.GetRecordTypeName());
			LogProtocol("\t\tttl\t= " + record.GetTtl());
			for (int i = 0; i < record.GetFieldCount(); i++) {
				record.SelectField(i);
				LogProtocol("\t\t" + record.GetFieldName() + "\t= " + record.GetFieldValueText());
			}
			return this;
		}

		/// <summary>
		/// Turns codes into names for log output; codes not listed map to a fixed fallback text.
		/// </summary>
		private static string GetOpcodeName(int opcode) {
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
		/// Also supplies statusText whenever the code is nonzero, so codes above 5 report Unknown
		/// Error.
		/// </summary>
		private static string GetRcodeName(int rcode) {
			switch (rcode) {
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
		/// Reads the same header bits as the parser: 0x8000 response, 0x400 authoritative, 0x200
		/// truncated, 0x100 recursion desired and 0x80 recursion available.
		/// </summary>
		private static string GetFlagsText(int flags) {
			string text = (((flags & 0x8000) != 0) ? "response" : "query");
			if ((flags & 0x400) != 0) {
				text += ", authoritative answer";
			}
			if ((flags & 0x200) != 0) {
				text += ", response truncated";
			}
			if ((flags & 0x100) != 0) {
				text += ", recursion desired";
			}
			if ((flags & 0x80) != 0) {
				text += ", recursion available";
			}
			return text + ".";
		}

		/// <summary>
		/// Used only when logging questions; unlisted types log as UNKNOWN.
		/// </summary>
		private static string GetTypeName(int type) {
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
				default:
					return "UNKNOWN";
			}
		}

		private static string GetClassName(int cls) {
			switch (cls) {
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
