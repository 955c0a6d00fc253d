/*
 * Resolves DNS names: builds a standard DNS query packet, sends it through one of several
 * transports, splits the reply into answer, authority and additional record lists, and reports the
 * result to a listener. DnsResolver owns the query state and the three record lists. QueryInternal
 * either sends the packet length-framed over DnsTcpTransport or hands it to the current
 * IConnectionState, which is a DnsSocketTransport or a DnsQueryControl for JSON over HTTPS. It can
 * also fill the lists through the DnsHelper.GetDnsRecords callback instead of the network. Every
 * reply comes back through ProcessResponse, which sets responseCode and responseMessage, raises
 * the response and, in automatic mode, repeats a truncated query over TCP. Queries run under
 * syncRoot and wait until responseMessage is set and inResponse is cleared.
 */
using System;
using System.Collections;
using System.Globalization;
using nsoftware.Sys.Internal.Public;

namespace CertificateTools {
	/// <summary>
	/// Holds the query settings, the transports and the parsed results of the last query; a new
	/// query always clears the previous results first.
	/// </summary>
	internal class DnsResolver : ComponentEngine {
		#region Constants
		/// <summary>Record sections the records are read from.</summary>
		public const int SourceAnswer = 0;
		public const int SourceAuthority = 1;
		public const int SourceAdditional = 2;
		/// <summary>
		/// Not a section of its own: CurrentRecords joins all three lists in order when this value
		/// is selected, and SetRecordSource accepts 0 to 3.
		/// </summary>
		public const int SourceAll = 3;
		public const int DohMethodDefault = 0;
		public const int DohMethodPost = 1;
		public const int DohMethodGet = 2;		
		
		/// <summary>
		/// Codes carried by the NativeException thrown from record access, SetRecordSource,
		/// QueryInternal and ToReverseName.
		/// </summary>
		protected internal const int ErrorNone = 0;
		protected internal const int ErrorInvalidRecordIndex = 220;//Invalid record data index.
		protected internal const int ErrorReserved221 = 221;
		protected internal const int ErrorInvalidRecordSource = 222;//Invalid record source index.
		protected internal const int ErrorInvalidQueryType = 223;//Invalid query type.
		protected internal const int ErrorNoDnsServer = 224;//No server address configured.
		protected internal const int ErrorBadAddress = 225;//Could not parse address.
		private const int TimeoutLimit = 280;
		/// <summary>
		/// Multiplying a byte by 256 moves it into the high half of a 16-bit value, so the bytes
		/// 0x01 0x02 read as 258.
		/// </summary>
		private const int ByteBase = 256; //for bit shifting
		
		/// <summary>
		/// In Auto mode a query starts without TCP; a reply with the truncation bit set makes
		/// ProcessResponse switch useTcp on and send the query again.
		/// </summary>
		public const int ConnectionModeAuto = 0;
		public const int ConnectionModeUdp = 1;
		public const int ConnectionModeTcp = 2;
		/// <summary>
		/// SetTransport builds a DnsQueryControl for this mode, QueryInternal resets queryId to 0,
		/// and ProcessResponse parses JSON when dohMethod is DohMethodGet.
		/// </summary>
		private const int TransportHttpsJson = 3; //GoogleJSON
		
		/// <summary>
		/// With this mode connection is null, so the transport helper methods fall back to the base
		/// class socket calls.
		/// </summary>
		private const int TransportNone = 0;
		
		/// <summary>
		/// Not a wire type: QueryInternal turns the name into its reverse-lookup form with
		/// ToReverseName and sends a PTR (12) query instead.
		/// </summary>
		private const int QueryTypeReverse = 100;
		private const int QueryTypePtr = 12;
		
		public const int ResponseModeFirst = 1;
		public const int ResponseModeLast = 2;
		#endregion
		
		#region Private Fields
		/// <summary>
		/// Index into records, or SourceAll to read all three lists at once.
		/// </summary>
		private int recordSource;
		private int responseCode;
		/// <summary>
		/// Copied from the truncation bit of the last binary reply and exposed read-only through
		/// the ResponseTruncated setting.
		/// </summary>
		private bool responseTruncated;
		/// <summary>
		/// True while RaiseResponse runs; QueryInternal waits while it is set so a new query cannot
		/// clear records the response handler is still reading.
		/// </summary>
		private bool inResponse;
		private bool protocolLogEnabled;
		private ISslTunnelListener listener;
		
		private String queryName   = "";
		private int    queryType     = 1;
		private bool   recursive  = true;
		private int    verbosity   = 1;
		private String responseMessage = "";
		
		/// <summary>
		/// Holds the whole reply so ReadName can follow compression pointers back to earlier
		/// offsets.
		/// </summary>
		private ByteBuffer2 responseBuffer = new ByteBuffer2();									
		
		private DnsTcpTransport tcpTransport;															
		/// <summary>
		/// Chosen by Query from connectionMode for each query; a truncated reply in Auto mode can
		/// switch it on.
		/// </summary>
		private bool useTcp = false;												
		private int transportMode;																
		/// <summary>
		/// Null when transportMode is TransportNone.
		/// </summary>
		private IConnectionState connection;
		
		/// <summary>
		/// Index 0 holds answers, 1 authority records and 2 additional records, matching the Source
		/// constants.
		/// </summary>
		private Asn1Support.ObjectList[] records = new Asn1Support.ObjectList[3];
		
		/// <summary>
		/// Text is only appended while protocolLogEnabled is true; the DNSProtocolLog setting reads
		/// it.
		/// </summary>
		private Asn1Support.TextBuffer protocolLog = new Asn1Support.TextBuffer();
		private int      connectionMode  = ConnectionModeUdp;
		
		private String dohUrl = "";
		
		private int dohMethod;
		private bool useDnsApiDll = false; //If set (true), DNS queries will be resolved using the DnsQuery DLL.
		private bool useIdns = false; //If true, the DNSQuery DNS requests are converted to punycode if necessary
		#endregion
		
		/// <summary>
		/// The listener is only set when owner implements ISslTunnelListener; without it the Raise
		/// methods do nothing.
		/// </summary>
		public DnsResolver(Object owner, Object syncObject) : base(owner, syncObject) {
			if (owner is ISslTunnelListener)
				listener = (ISslTunnelListener)owner;
			Initialize();
		}

		public override void Reset() 
		{
			Initialize();
		}

		/// <summary>
		/// Returns every setting to its default. The order matters: records is replaced by an array
		/// of nulls and must be filled before ClearResults calls Clear on each list.
		/// </summary>
		private void Initialize() 
		{
			queryName   = "";
			queryType     = 1;
			recursive  = true;
			verbosity   = 1 ;
			recordSource     = SourceAnswer;
			responseCode = 0;
			responseMessage = "";
			responseBuffer = new ByteBuffer2();
			records = new Asn1Support.ObjectList[3];
			inResponse = false;
			protocolLogEnabled   = false;			
			protocolLog = new Asn1Support.TextBuffer();
			tcpTransport = null;
			useTcp = false;
			connectionMode = ConnectionModeUdp;
			// Drops any existing transport so connection is null until SetTransport is called with
			// another mode.
			SetTransport(TransportNone);
			SetRetryCount(60);
			dohUrl  = "";
			dohMethod = DohMethodDefault;
			useIdns = false;
			
			// Recreated here after being set to null above, so Reset never keeps an old TCP
			// connection object.
			tcpTransport = new DnsTcpTransport(syncRoot, this);
			for (int i = 0; i < records.Length; i++){
				records[i] = new Asn1Support.ObjectList();
			}
			
			SetRecursive(true);//must be before ClearResults()
			ClearResults();
			// Failures from EnableDefaults are ignored, so construction and Reset do not fail
			// because of it.
			try {		
				EnableDefaults(true);
			}
			catch (NativeException) {}
		}

		/// <summary>
		/// Resets only the per-query results; verbosity also goes back to 1, and the protocol log
		/// is emptied only while it is enabled.
		/// </summary>
		private void ClearResults() 
		{
			responseCode = 0;
			responseMessage = "";
			verbosity  = 1;
			responseTruncated = false;
			for (int i = 0; i < records.Length; i++) {
				records[i].Clear();
			}
			if (protocolLogEnabled){
				protocolLog.SetLength(0);
			}
		}

		public void ApplyServer(String e) 
		{
			if (IsSocketActive())
				SetSocketActive(false);
			
			if (!StringUtil.IsNullOrEmpty(e) && e.ToLower(CultureInfo.InvariantCulture).StartsWith("https://", StringComparison.Ordinal)){ //DNS Over HTTPS
				dohUrl = e;
				return;
			}

			base.SetServer(e);
		}
		
		/// <summary>
		/// Routes every server assignment through ApplyServer so the HTTPS check always applies.
		/// </summary>
		public override void SetServer(String e) 
		{
			ApplyServer(e);
		}
		
		/// <summary>
		/// For SourceAll a new list is built with answers, then authority, then additional records,
		/// so indexes run across sections: with 2 answers and 1 additional record, index 2 is the
		/// additional one. Otherwise the live list is returned.
		/// </summary>
		public Asn1Support.ObjectList CurrentRecords() 
		{
			if (recordSource == SourceAll) {
				Asn1Support.ObjectList all = new Asn1Support.ObjectList();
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
		/// e is an index into CurrentRecords and o a field name; an index outside 0 to Count-1
		/// throws ErrorInvalidRecordIndex, and the field value is decoded to a string.
		/// </summary>
		public String GetRecordValue(int e, String o) 
		{
			Asn1Support.ObjectList t = CurrentRecords();
			if (e < 0 || e >= t.Count) 
			{
				String s = "Invalid record index (out of range).";
				throw new NativeException(ErrorInvalidRecordIndex, s);
			}
			
			return StringUtil.Decode(((DnsResourceRecord)t[e]).GetFieldValueByName(o));			
		}
		
		public void SetConnectionMode(int e) 
		{
			connectionMode = e;
		}
		
		public void SetQueryType(int e) 
		{
			queryType = e;
		}

   		/// <summary>Returns the query type.</summary>
   		public int GetQueryType() 
   		{
   			return queryType;
   		}
   
   		public String GetQueryName() 
   		{
   			return queryName;
   		}
   
   		public void SetRecursive(bool e) 
   		{
   			recursive = e;
   		}
   
   		public bool GetRecursive() 
   		{
   			return recursive;
   		}
		public override int GetResponseCode() 
		{
			return responseCode;
		}
		
		public override String GetResponseMessage() 
		{
			return responseMessage;
		}	
		
		public int GetVerbosity() 
		{
			return verbosity;
		}
		
		public void SetVerbosity(int e) 
		{
			verbosity = e;
		}
		
		/// <summary>
		/// Replaces connection on every call. Modes other than TransportNone and TransportHttpsJson
		/// get a DnsSocketTransport with the current retry count; transportMode is set first
		/// because that constructor reads it.
		/// </summary>
		public void SetTransport(int e) 
		{
			transportMode = e;
			switch (e) {
				case TransportNone:
					connection = null;
					break;
				case TransportHttpsJson:
					connection = new DnsQueryControl(listener, syncRoot, this);
					break;
				default:
					connection = new DnsSocketTransport(listener, syncRoot, this);
					((DnsSocketTransport) connection).SetRetryCount(GetRetryCount());
					break;
			}		
		}
		
		public int GetProtocolMode() 
		{
			return transportMode;
		}
		
		public String GetDohUrl() 
		{
			return dohUrl;
		}	

		public int GetDohMethod() 
		{
			return dohMethod;
		}

		
		
		public int GetRecordSource() 
		{
			return recordSource;
		}
		
		
		/// <summary>
		/// Accepts 0 to 3 only; anything else throws ErrorInvalidRecordSource and leaves
		/// recordSource unchanged.
		/// </summary>
		public void SetRecordSource(int e) 
		{
			if (e < 0 || e > 3) 
			{
				String s = "Invalid record source.";
				throw new NativeException(ErrorInvalidRecordSource, s);
			}

			recordSource = e;
			return;
		}
		
		/// <summary>
		/// Stops the current transport and also interrupts the TCP transport when a TCP query is
		/// connected.
		/// </summary>
		public override void Process() 
		{
			StopTransport();
			if (useTcp && tcpTransport.IsConnected())
				tcpTransport.Interrupt();
		}
		
		/// <summary>
		/// Passes the heartbeat on to the TCP transport as well, so its waits advance with the
		/// resolver's.
		/// </summary>
		internal override void Heartbeat(int e) 
		{
			base.Heartbeat(e);
			tcpTransport.WaitFor(e);
		}
		
		/// <summary>
		/// This helper and the ones below send each call to connection when one exists, and
		/// otherwise to the base class socket methods.
		/// </summary>
		private bool IsTransportActive() 
		{
			if (connection != null) 
				return connection.IsActive();
			return IsSocketActive();
		}

		private void SetTransportActive(bool e) 
		{
			if (connection != null) 
				connection.SetActive(e);
			else
				SetSocketActive(e);
		}
	
		private void PushData(byte[] e) 
		{
			if (connection != null)
				connection.Push(e);
			else
				SendDatagram(e);
		}
		
		/// <summary>
		/// Waits once per call; the loops in QueryInternal call it again until their condition is
		/// met.
		/// </summary>
		private void WaitResponse() 
		{
			if (connection != null) 
				connection.ClearState();
			else
				WaitRemaining();
		}
		
		private void StartTransport() 
		{
			if (connection != null) 
				connection.Start();
			else
				StampTimeout();
		}
		
		private void StopTransport() 
		{
			if (connection != null) 
				connection.Stop();
			else
				RaiseInterrupted();
		}

		/// <summary>
		/// Clears any earlier TCP error first. Over TCP it connects only when not already
		/// connected, copying host, port and retry count from the resolver; otherwise it activates
		/// the current transport if it is inactive.
		/// </summary>
		private void Connect() 
		{
			LogBasic("Connect to DNS Server: " + GetServerAddress() + ":" + GetServerPort().ToString(), "Info");

			tcpTransport.OnError(null);
			
			if (useTcp) 
			{
				LogDebug("UseTCP is enabled", "Info");

				if (!tcpTransport.IsConnected()) 
				{
					tcpTransport.SetRetryCount(GetRetryCount());
					tcpTransport.SetRemoteHost(GetServerAddress());
					tcpTransport.SetRemotePort(GetServerPort());
					tcpTransport.ConnectInternal(true, true);
				} else {
					LogDebug("Already connected", "Info");
				}
			} else {		
				if (!IsTransportActive()) {
					SetTransportActive(true);
				} else {
					LogDebug("Already connected", "Info");
				}
			}			
			
			return;
		}

		/// <summary>
		/// Closes both the current transport and the TCP transport, because either may have been
		/// used.
		/// </summary>
		private void Disconnect() 
		{
			SetTransportActive(false);
			tcpTransport.ConnectInternal(false, true);
		}

		/// <summary>
		/// Runs one query under syncRoot: waits for the previous response, clears results, builds
		/// the packet, sends it and, unless the retry count is 0, waits for the reply.
		/// </summary>
		private void QueryInternal(String e) 
		{
			lock (syncRoot) {
			// Do not clear results while a response handler is still reading them.
			while (inResponse) {
				WaitResponse();
			}

			ClearResults();
			
			queryName = StringUtil.NormalizeName(e);
			
			// The DnsHelper path fills records through OnDnsEntry with no network I/O. Any record
			// in any section then gives code 0 and OK; otherwise code 100, which also replaces the
			// message of a caught exception.
			if (useDnsApiDll) 
			{
				if (queryType == QueryTypeReverse)
					throw new NativeException(ErrorInvalidQueryType, "Invalid QueryType.");
				try {
					DnsHelper.GetDnsRecords(e, queryType, new CDNSAPIDLL.DNSEntryCallback(OnDnsEntry));
				} catch (Exception ex) {
					responseCode = 100;
					responseMessage = "Internal error: " + ex.Message;
				}
				if (records[0].Count > 0 || records[1].Count > 0 || records[2].Count > 0) {
					responseCode = 0;
					responseMessage = "OK";
				} else {
					responseCode = 100;
					responseMessage = "No records were found.";
				}
				return;
			}
			
			// An empty name sends nothing and leaves responseMessage empty.
			if (queryName.Length == 0) 
			{
				Disconnect();
				return;
			}
			// Throws before connecting when no server address is known.
			if (GetDnsServer().Length == 0) {
				String s = "Could not determine DNS Server address. Please supply in DNSServer property.";
				throw new NativeException(ErrorNoDnsServer, s);
			}
			
			Connect();
			
			// query is the type written on the wire; queryType keeps 100 so later calls still know
			// this is a reverse lookup.
			var query = queryType;
			if (query == QueryTypeReverse) {
				queryName = ToReverseName(queryName);
				query = QueryTypePtr;
			}
			
			//if the query reconnects to DNS Over HTTPS, reset the id
			if (transportMode == TransportHttpsJson)
				queryId = 0;
			
			// Writes the 12-byte header: the 2-byte id, high byte first (id 0x0102 gives 01 02); a
			// flags byte whose low bit asks for recursion; a zero flags byte; a question count of
			// 1; then zero answer, authority and additional counts.
			ByteBuffer2 d = new ByteBuffer2();
			d.Append((byte)((queryId & 0xff00) >> 8));
			d.Append((byte)(queryId & 0x00ff));
			d.Append((byte)(recursive ? 1 : 0));
			d.Append(0);
			d.Append(0);
			d.Append(1);
			d.Append(0);
			d.Append(0);
			d.Append(0);
			d.Append(0);
			d.Append(0);
			d.Append(0);
			
			LogDebug("Request: id = " + queryId.ToString() + ", recursive = " + recursive.ToString() + ", domain: " + e, "Info");

			byte i = 0, j = 0;
			byte[] t = StringUtil.GetBytes(queryName);
			
			// Names with non-ASCII characters are sent as punycode only when UseIDNs is on.
			if (useIdns && !StringUtil.IsAscii(queryName))
				t = StringUtil.GetBytes(StringUtil.ToPunycode(queryName));
			
			while (i < t.Length) 
			{
				j = i;
				for (; i < t.Length && t[i] != 0x2E; i++){ /* Continue */ }
				
				d.Append((byte)(i - j));
				d.AppendRange(t, j, i);
				// Steps over the dot so the next label starts after it.
				if (i < t.Length) i++;
			}

			//END OF QNAME
			d.Append(0);
			
			// Writes the type as two bytes with the high byte zero, so PTR (12) becomes 00 0C.
			d.Append(0);
			d.Append((byte)query);
			
			// Class 1 (IN).
			d.Append(0);
			d.Append(1);
			
			// The id stays within 15 bits: after 0x7FFF it wraps to 0.
			queryId++;
			queryId &= 0x7FFF;
			
			// Starts the timeout on both the current transport and the TCP transport, since the
			// reply may come through either.
			StartTransport();
			tcpTransport.StampTimeout();
			
			SendQuery(d.ToArray());

			// With a retry count of 0 the call returns at once and the reply is handled later by
			// ProcessResponse.
			if (GetRetryCount() == 0) { return; }

			// ProcessResponse always sets responseMessage before it returns, and a finished
			// handler clears inResponse.
			while (responseMessage.Length == 0 || inResponse) {
				WaitResponse();
			}
			} // lock (syncRoot) {
		}

		/// <summary>
		/// The section name is compared case-insensitively; an unrecognised section goes into the
		/// additional list.
		/// </summary>
		public void OnDnsEntry(String recordName, int recordClass, int ttl, int recordType, String section, String addresses, String nameServer, ArrayList data) {
			int s = 2;
			if (StringUtil.EqualsIgnoreCase("additional", section)) {
				s = 2;
			}
			else if (StringUtil.EqualsIgnoreCase("authority", section)) {
				s = 1;
			}
			else if (StringUtil.EqualsIgnoreCase("answer", section)) {
				s = 0;
			}
			records[s].Add(new DnsResourceRecord(data, recordType, recordName, ttl, recordClass));	
		}
		
		/// <summary>
		/// TCP queries get a two-byte length prefix from the TCP transport; all others go through
		/// PushData.
		/// </summary>
		private void SendQuery(byte[] e) 
		{
			if (useTcp) {
				tcpTransport.SendFramed(e);
				return;
			}
			
			PushData(e);
		}															

		/// <summary>
		/// Only ConnectionModeTcp starts with TCP; Auto and UDP modes start without it.
		/// </summary>
		public void Query(String e) 
		{
			useTcp = false;
			
			if (connectionMode == ConnectionModeTcp) {
				useTcp = true;
			}
			QueryInternal(e);
		}
		
		private String ToReverseName(String e) 
		{
			String s = "";
			
			Asn1Support.StringTokenizer tok = new Asn1Support.StringTokenizer(e, ".");

			//test IPv4
			try {
				for (int o = 0; o < 4; o++) {
					s = StringUtil.ParseInt(tok.NextToken()).ToString() + "." + s;
				}
				s += "in-addr.arpa";
			}
			catch (Exception ex) {s = "";}

			//test IPv6 Address.
			if (s.Length == 0) {
				// For IPv6, each group is left-padded to four hex digits and every digit is put in
				// front, which reverses the whole address. An empty group that is neither first
				// nor last stands for 8 minus the number of non-empty groups, each written as four
				// zeros.
				String[] sL = StringUtil.Split(e, ":", true, true);
				try {
					int digs=0;
					for (int j = 0; j < sL.Length; j++) {
						if (sL[j].Length > 0) { //not empty
							digs++;
						}
					}
					for (int i = 0; i < sL.Length; i++) {
						String block = sL[i];
						if (block.Length == 0) {
							if (i != 0 && i < sL.Length-1) {
								for (int k = 0; k < 8 - digs; k++) {
									s = "0.0.0.0." + s;
								}
							}
							continue;
						}
						for(int j = 4 - block.Length; j > 0;j--) {
							s = "0." + s;
						}
						for (int j = 0; j < block.Length;j++) {
							s = block[j].ToString() + "." + s;
						}
					}
					s += "ip6.arpa";
				}
				catch (Exception ex) {s = "";}
			}

			// When neither form gives a result, ErrorBadAddress is thrown with the input shown.
			if (s.Length == 0) {
				String s2 = "Could not parse address <" + e + ">.";
				throw new NativeException(ErrorBadAddress, s2);
			}

			return s;
		}
		
		/// <summary>
		/// The resolver keeps no certificates: these getters return null and the setters ignore
		/// their argument.
		/// </summary>
		public Certificate2 GetLocalCertificate() {
			return null;
		}
		public void SetLocalCertificate(Certificate2 e) {
		}
		
		public Certificate2 GetRootCertificate() {
			return null;
		}
		
		public void SetRootCertificate(Certificate2 e) {
		}
		
		public Certificate2 GetSelectedCertificate() {
			return null;
		}
		
		/// <summary>
		/// True only when the path exists and its text is exactly true.
		/// </summary>
		private bool IsJsonTrue(JsonEngine e, String o) 
		{
			return (e.TryPath(o) && e.GetText().Equals("true"));
		}
		
		/// <summary>
		/// A missing path yields an empty PathNode, so callers see a child count of 0 instead of an
		/// error.
		/// </summary>
		private PathNode GetJsonNode(JsonEngine e, String o) 
		{
			return e.TryPath(o) ? e.GetNode() : new PathNode();
		}
		
		/// <summary>
		/// Each child becomes a record built from its TTL, type, name without trailing dots, and
		/// data. The section label decides the list, an unknown label stores nothing, and records
		/// are logged only when the protocol log or log level 3 is on.
		/// </summary>
		private void AddJsonRecords(PathNode e, String o) 
		{
			if (e.GetChildCount() <= 0) 
				return;
			
			LogProtocol("\t" + o + ":");
			for (int i = 0; i < e.GetChildCount(); i++) 
			{
				PathNode t =	e.GetChildAt(i);
				int ttl = (int)StringUtil.ParseLong(t.FindChild("TTL").GetPathName());
				int type = (int)StringUtil.ParseLong(t.FindChild("type").GetPathName());
				DnsResourceRecord r = new DnsResourceRecord(StringUtil.TrimEnd(t.FindChild("name").GetPathName(), new char[] {'.'}), type, ttl, t.FindChild("data").GetPathName());
				if (o.Equals("ANSWERS")) {
					records[0].Add(r);
				} else if (o.Equals("AUTHORITY RECORDS")) {
					records[1].Add(r);
				} else if (o.Equals("ADDITIONAL RECORDS")) {
					records[2].Add(r);
				}
				
				if (protocolLogEnabled || logLevel >= 3)
					LogRecord(r);
			}
		}
		
		/// <summary>
		/// Parses a reply into records and response state. JSON is parsed only for the HTTPS JSON
		/// transport with the GET method; every other reply is read as a binary DNS message.
		/// </summary>
		public override void ProcessResponse(byte[] e,String o,int s) 
		{

			if (transportMode == TransportHttpsJson && dohMethod == DohMethodGet) 
			{
				JsonEngine j = new JsonEngine(this, syncRoot);
				j.SetInput(StringUtil.Decode(e));
				j.SetValidate(true);
				j.SetArrayMode(1); //Flatten_Array
				j.Parse();
				
				j.SetXPath("/json/Status");
				// Status must be an integer; int.Parse throws otherwise.
				responseCode = int.Parse(j.GetText());
				
				LogProtocol("Go answer:");
				LogProtocol("\tHEADER:");
				LogProtocol("rcode = " + RcodeName(responseCode));
				
				String txt = "\t\theader flags: response";
				if (IsJsonTrue(j, "/json/AD")) {
					txt += ", answer was verified with DNSSEC";
				}
				if (IsJsonTrue(j, "/json/TC")) {
					txt += ", response truncated";
				}
				if (IsJsonTrue(j, "/json/RD")) {
					txt += ", recursion desired";
				}
				if (IsJsonTrue(j, "/json/RA")) {
					txt += ", recursion available";
				}
				LogProtocol(txt + ".");

				
				PathNode q = GetJsonNode(j, "/json/Question");
				// Read right after the Question lookup. Zero child elements means Question is a
				// single object whose name and type are read directly; otherwise each child is one
				// question.
				int cdQ = j.GetChildElementCount();
				PathNode a = GetJsonNode(j, "/json/Answer");
				PathNode additional = GetJsonNode(j, "/json/Additional");
				PathNode authority = GetJsonNode(j, "/json/Authority");
				
				txt = "\t\tquestions = " + q.GetChildCount().ToString();
				txt += ", answers = " + a.GetChildCount().ToString();
				txt += ", authority records = " + authority.GetChildCount().ToString();
				txt += ", additional = " + additional.GetChildCount().ToString();				
				
				String cd = "";
				if (cdQ == 0) {
					cd = StringUtil.TrimEnd(q.FindChild("name").GetPathName(), new char[] {'.'});
					txt += "\t\t" + cd + ", type = " + q.FindChild("type").GetPathName();
					LogProtocol(txt);
					txt = "";
				} else {
					for (int i = 0; i < q.GetChildCount(); i++) 
					{
						if (i == 0) {
							LogProtocol(txt + "\tQUESTIONS:");
							txt = "";
						}
						PathNode t = q.GetChildAt(i);
						cd = StringUtil.TrimEnd(t.FindChild("name").GetPathName(), new char[] {'.'});
						txt += "\t\t" + cd + ", type = " + t.FindChild("type").GetPathName();
						LogProtocol(txt);
						txt = "";
					}
				}
				
				// A non-zero status gives its rcode text; no answer and no additional records then
				// sets code 100.
				if (responseCode != 0) {
					responseMessage = RcodeName(responseCode);
				}
				if (a.GetChildCount() + additional.GetChildCount() == 0) {
					responseCode = 100;
					responseMessage = "No records were found.";
				}
				
				AddJsonRecords(a, "ANSWERS");
				AddJsonRecords(authority, "AUTHORITY RECORDS");
				AddJsonRecords(additional, "ADDITIONAL RECORDS");

				if (j.TryPath("/json/Comment")) {
					LogProtocol("\tComment: " + j.GetText());
				}
				if (StringUtil.IsNullOrEmpty(responseMessage)) {
					responseMessage = "OK";
				}
				// Set around the callback so a new QueryInternal waits until the handler returns.
				inResponse = true;
				RaiseResponse(queryId, cd, responseCode, responseMessage, false);
				inResponse = false;
				return;
			}
			try {
				int t, v;
				ByteBuffer2 q = new ByteBuffer2();
				int j = 0;
				// A reply shorter than the 12-byte header is ignored, but the finally block still
				// runs.
				if (e.Length < 12){ //12 = Header length
					return;
				}
				
				LogProtocol("Got answer:");
				LogProtocol("\tHEADER:");
				
				// The id and flags are big-endian 16-bit values. From the flags, bit 0x400 is the
				// authoritative-answer bit passed to RaiseResponse, the low 4 bits are the rcode,
				// and 0x200 is the truncation bit.
				int id = ((e[j++] & 0xff) * ByteBase) + (e[j++] & 0xff);
				int fg = ((e[j++] & 0xff) * ByteBase) + (e[j++] & 0xff);
				int _ctl = (fg & 0x400) >> 10;   /* Control bits */
				
				responseCode = fg & 0x0f; //getError
				
				responseTruncated= (fg & 0x200) == 0x200;
				// Only Auto mode follows the truncation bit; TCP and UDP modes keep the useTcp
				// value Query set.
				if (connectionMode == ConnectionModeAuto) {
					if ((fg & 0x200) != 0)
						useTcp = true;
					else
						useTcp = false;
				}
				LogProtocol("\t\topcode = " + OpcodeName((fg & 0x7800) >> 11) + ", id = " + id.ToString() + ", rcode = " + RcodeName(responseCode));
				LogProtocol("\t\theader flags: " + FlagsText(fg));
				// Question, answer, authority and additional counts, each a big-endian 16-bit
				// value.
				int qc = ((e[j++] & 0xff) * ByteBase) + (e[j++] & 0xff);
				int ac = ((e[j++] & 0xff) * ByteBase) + (e[j++] & 0xff);
				int uc = ((e[j++] & 0xff) * ByteBase) + (e[j++] & 0xff);
				int al = ((e[j++] & 0xff) * ByteBase) + (e[j++] & 0xff);
				LogProtocol("\t\tquestions = " + qc.ToString() + ", answers = " + ac.ToString() + ", authority records = " + uc.ToString() + ", additional = " + al.ToString() + LineEnd);
				
				responseBuffer.SetData(e, e.Length);
				
				// Questions are only read for logging: each has a name, a 2-byte type and a 2-byte
				// class.
				for (t = 0; t < qc; t++) 
				{
					j = ReadName(responseBuffer, j, q);
					int kc = ((e[j++] & 0xff) * ByteBase) + (e[j++] & 0xff);
					int qk = ((e[j++] & 0xff) * ByteBase) + (e[j++] & 0xff);
					if (t == 0) {
						LogProtocol("\tQUESTIONS:");
					}
					LogProtocol("\t\t" + q.AsString() + ", type = " + TypeName(kc) + ", class = " + ClassName(qk));
				}
				if (responseCode != 0) {
					responseMessage = RcodeName(responseCode);
				}
				// Additional records alone do not count as a result here.
				if (ac + uc == 0) {
					responseCode = 100;
					responseMessage = "No records were found.";
				}
				
				// Reads at most 256 records. Each has a name, type, class (skipped), a big-endian
				// 32-bit TTL and a data length. The position picks the section: with 2 answers, 1
				// authority and 1 additional record, t 0 and 1 go to answers, 2 to authority and 3
				// to additional.
				for (t = 0, v = 0; t < ac + uc + al; t++) 
				{
					if (t >= ByteBase)
						break;
					ByteBuffer2 h = new ByteBuffer2();
					j = ReadName(responseBuffer, j, h);
					int nh = ((e[j++] & 0xff) * ByteBase) + (e[j++] & 0xff);
					/* class */ 
					j++; j++;
					int ttl = ((e[j++] & 0xff) << 24);
					ttl |= (e[j++] & 0xff) << 16;
					ttl |= (e[j++] & 0xff) << 8;
					ttl |= e[j++] & 0xff;
					int rdl = ((e[j++] & 0xff) * ByteBase) + (e[j++] & 0xff);

					if (t < ac) {
						v = 0;
					} else if (t < ac + uc) {
						v = 1;
					} else if (t < ac + uc + al) {
						v = 2;
					}
					
					//Store the data to be parsed later.
					records[v].Add(new DnsResourceRecord(e, j, rdl, h.AsString(), ttl, nh));
					
					/* skip past rdata */
					j += rdl;
				}

				// Runs only when the protocol log is enabled or the log level is at least 3.
				for (t = 0; t < 3 && (protocolLogEnabled || logLevel >= 3); t++) 
				{
					if (records[t].Count > 0) 
					{
						if (t == 0) {
							LogProtocol("\tANSWERS:");
						} else if (t == 1) {
							LogProtocol("\tAUTHORITY RECORDS:");
						} else if (t == 2) {
							LogProtocol("\tADDITIONAL RECORDS:");
						}
					
						for (v = 0; v < records[t].Count; v++)
							LogRecord((DnsResourceRecord)records[t][v]);
					}
				}
				
				// Any reply that set no message counts as OK.
				if (StringUtil.IsNullOrEmpty(responseMessage)) {
					responseMessage = "OK";
				}
				inResponse = true;
				RaiseResponse(id, q.AsString(), responseCode, responseMessage, _ctl != 0);
			}
			finally {
				// Disconnects after a handled reply when retries are on; disconnect errors are
				// ignored so the rest of the cleanup still runs.
				if (RetryCount > 0 && responseMessage.Length > 0) {
					try {
						Disconnect();
					} catch (NativeException) {}
				}
				inResponse = false;
				// In Auto mode a truncated reply left useTcp set, so the same name is queried
				// again, this time over TCP.
				if (connectionMode == ConnectionModeAuto && useTcp) {
					try {
						QueryInternal(queryName);
					} catch (NativeException ex) {
						OnError(ex);
					}
				}
				// Wakes the waiting loops in QueryInternal so they check responseMessage and
				// inResponse again.
				ThreadWaiter.NotifyAll(syncRoot);
			}
		}
		
		/// <summary>
		/// Empties the output buffer so the name does not carry text from an earlier call.
		/// </summary>
		private int ReadName(ByteBuffer2 e, int o, ByteBuffer2 s) 
		{
			s.Clear();
			return ReadNameParts(e, o, s);
		}
		
		/// <summary>
		/// Decodes a possibly compressed name at o into dotted text and returns the offset just
		/// past it. Labels are a length byte followed by that many bytes, and a zero byte ends the
		/// name. A byte with either top bit set starts a 14-bit pointer.
		/// </summary>
		private int ReadNameParts(ByteBuffer2 e, int o, ByteBuffer2 s) 
		{
			byte[] d = e.ToArray();
			int next = -1;
			int limit = o;
			while (true) {
				if (o >= e.Length()) {
					return next >= 0 ? next : e.Length();
				}
				if (d[o] == 0x00) {
					return next >= 0 ? next : o + 1;
				}
				if ((d[o] & 0xC0) != 0) {
					if (o + 1 >= e.Length()) {
						return next >= 0 ? next : e.Length();
					}
					int z = ((d[o] & 0x3F) * ByteBase) + (d[o+1] & 0xFF);
					// Only the first pointer fixes the returned offset: bytes C0 0C at offset 40
					// read the name at 12 but return 42.
					if (next < 0) {
						next = o + 2;
					}
					//a compression pointer must refer to data before the current name
					if (z >= limit) {
						return next;
					}
					// Each jump must go lower than the last, so pointers cannot loop; a pointer
					// that does not stops the read with the text gathered so far.
					limit = z;
					o = z;
					continue;
				}
				if (s.Length() > 0) {
					s.Append(0x2E);
				}
				s.AppendRange(d, o + 1, o + 1 + d[o]);
				o = o + 1 + (d[o] & 0xff);
			}
		}
		
		/// <summary>
		/// These Raise methods do nothing when there is no listener.
		/// </summary>
		public void RaiseResponse(int e,String o,int s,String t, bool v) 
		{
			if (listener != null) {
				listener.FireResponse(e,o,s,t, v);
			}
		}

		public override void RaiseError(int e, String o) 
		{
			if (listener != null) {
				listener.FireError(e,o);
			}
		}

		public void RaiseLog(int e, String o, String s) 
		{
			if (listener != null) {
				listener.FireLog(e,o,s);
			}
		}

		/// <summary>
		/// Handles the resolver's own settings: a query returns the value as text and a set returns
		/// an empty string. Setting ResponseTruncated is not handled here and falls to the base
		/// class, and UseDNSAPIDLL can only be turned on under Windows.
		/// </summary>
		protected internal override String GetConfigValue(PropertyRequest e) 
		{
			if (e.IsNamed("DNSProtocolLog")) 
			{
				if (e.IsQuery())
					return protocolLog.ToText() + "";				
				protocolLogEnabled = e.GetBool();
			} else if (e.IsNamed("ConnectionMode")) {
				if (e.IsQuery()) return connectionMode + "";
				connectionMode = e.GetInt();
			} else if (e.IsNamed("DoHMethod")) {
				if (e.IsQuery()) return dohMethod + "";
				dohMethod = e.GetInt();
			}
			else if (e.IsNamed("ResponseTruncated") && e.IsQuery()) {
				return responseTruncated + "";
			} else if (e.IsNamed("UseIDNs")) {
				if (e.IsQuery()) return useIdns + "";
				useIdns = e.GetBool();
			}else if (e.IsNamed("UseDNSAPIDLL")) {
				if (e.IsQuery()) return useDnsApiDll + "";
				if (!ByteConstants.IsWindows() && e.GetBool())
					throw new NativeException(ErrorUnsupported, "UseDNSAPIDLL is not supported on this operating system.");
				useDnsApiDll = e.GetBool();
			} else {
				return base.GetConfigValue(e);
			}
			return "";
		}
		
		/// <summary>
		/// Every line also goes to the debug log at level 3, whether or not the protocol log is
		/// enabled.
		/// </summary>
		private void LogProtocol(String e) 
		{
			if (protocolLogEnabled) {
				protocolLog.AppendString(e + LineEnd);
			}
			LogDebug(e, "Info");
		}
		
		/// <summary>
		/// Messages above the current logLevel are dropped: LogBasic uses level 1 and LogDebug
		/// level 3.
		/// </summary>
		public void Log(int e, String o,String s) 
		{
			if (e > logLevel)
				return;
			RaiseLog(e, o, s);
		}
		
		public void LogBasic(String e, String o) 
		{
			Log(1, e, o);
		}
		
		public void LogDebug(String e, String o) 
		{
			Log(3, e, o);
		}

   		/// <summary>
   		/// Changes the record's current field index while listing its fields; returns this.
   		/// </summary>
   		private DnsResolver LogRecord(DnsResourceRecord of) 
   		{
   			LogProtocol("\t->\t" + of.GetName());
   			LogProtocol("\t\ttype\t= " + of.GetTypeName());
   			LogProtocol("\t\tttl\t= " + of.GetClass().ToString());
			for (int i = 0; i < of.GetFieldCount(); i++)
			{
				of.SetFieldIndex(i);
	   			LogProtocol("\t\t" + of.GetFieldName() + "\t= " + of.GetFieldText());
			}	
			return this;
   		}
   
   		/// <summary>
   		/// Maps the 4-bit opcode from the header; other values give UNKNOWN.
   		/// </summary>
   		private static String OpcodeName(int of) 
   		{
   			switch (of) 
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
   		/// Names rcodes 0 to 5; every other value, including the internal code 100, gives Unknown
   		/// Error.
   		/// </summary>
   		private static String RcodeName(int of) 
   		{
   			switch (of) 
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
   		/// Reads the QR, AA, TC, RD and RA bits: 0x8180 gives response, recursion desired,
   		/// recursion available.
   		/// </summary>
   		private static String FlagsText(int of) 
   		{
   			String s;
   			s = ((of & 0x8000) != 0) ? "response" : "query";
   
   			if ((of & 0x400) != 0) 
   				s += ", authoritative answer";
   			
   			if ((of & 0x200) != 0) 
   				s += ", response truncated";
   			
   			if ((of & 0x100) != 0) 
   				s += ", recursion desired";
   			
   			if ((of & 0x80) != 0) 
   				s += ", recursion available";
   				
   			return s += ".";
   		}
   
   		/// <summary>
   		/// Maps the numeric record type to its mnemonic for logging; unlisted types give UNKNOWN.
   		/// </summary>
   		private static String TypeName(int of) 
   		{
   			switch (of) 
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
   				case 21:       // RFC1183 is moving this to 'Local Use' at IANA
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
   		/// Maps the numeric class to its mnemonic for logging; unlisted classes give UNKNOWN.
   		/// </summary>
   		private static String ClassName(int of) 
   		{
   			switch (of) 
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

	/// <summary>
	/// Carries DNS over TCP, where each message starts with a two-byte length, and hands each
	/// complete reply to the resolver.
	/// </summary>
	internal class DnsTcpTransport : TcpClientControl 
	{
		private DnsResolver resolver;
		/// <summary>
		/// expectedLength counts reply bytes still to come; lengthBytesRead counts prefix bytes
		/// seen (0 to 2), so a prefix split across reads still works.
		/// </summary>
		private int expectedLength = 0;
		private int lengthBytesRead = 0;
		private ByteBuffer2 pendingData = new ByteBuffer2();
		
		public DnsTcpTransport(object syncObject, DnsResolver owner) : base(null, syncObject)
		{
			resolver = owner;
			expectedLength = 0;
			lengthBytesRead = 0;
		}
		
		/// <summary>
		/// Resets the receive state before sending so the next reply is read from its prefix. The
		/// length is written high byte first: a 29-byte query gets 00 1D.
		/// </summary>
		public void SendFramed(byte[] e) 
		{
			expectedLength = 0;
			lengthBytesRead = 0;
			pendingData.Clear();

			ByteBuffer2 framed = new ByteBuffer2();
			framed.Append((byte)((e.Length >> 8) & 0xFF));
			framed.Append((byte)(e.Length & 0xFF));
			framed.AppendBytes(e);
			SendBytesInternal(framed.ToArray());
		}
		
		
		/* Unimplemented events */
		public override void FireConnected(int code, String description) {}
		public void OnDebugText(String text, int level, String source) {}
		public override void FireSSLStatus(String message) { }
		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }


		/// <summary>Reads the two-byte length prefix of a TCP response and collects the following bytes; the whole response is passed on for parsing.</summary>
		public override void FireDataIn(byte[] data, bool eom) 
		{
			int i = 0;
			
			// The first prefix byte is shifted by 8 and the second by 0, so 01 2C gives 300.
			while (lengthBytesRead < 2 && i < data.Length) 
			{
				lengthBytesRead++;
				expectedLength |= (0xff & data[i]) << (8 * (2 - lengthBytesRead));
				i++;
			}
			
			//At this point, expectedLength should contain a valid value.
			if (lengthBytesRead == 2 && i < data.Length) 
			{
				// Drops the prefix bytes taken from this chunk so only message bytes are stored.
				if (i > 0) 
				{//"Push" data to front of array.
					byte[] t = new byte[data.Length-i];
					ThreadWaiter.CopyBytes(data, i, t, 0, t.Length);
					data = t;
				}
				
				pendingData.AppendBytes(data);
				// Counts down the remaining bytes; at zero or below, the stored message goes to
				// ProcessResponse and the connection is closed, ignoring close errors.
				expectedLength -= data.Length;
				
				if (expectedLength <= 0) 
				{//At this point, we can close connection.
					byte[] message = pendingData.ToArray();
					pendingData.Clear();
					resolver.ProcessResponse(message, GetRemoteHost(), GetRemotePort());
					try {
						ConnectInternal(false, false);
					} catch (NativeException) {}
				}
			}
		}
		
		public override void FireDisconnected(int e, string o) {
			
		}
		
		/// <summary>
		/// Socket errors reach the resolver's listener through RaiseError.
		/// </summary>
		public override void FireError(int e, string o) 
		{
			resolver.RaiseError(e, o);
		}
		
		public override void FireReadyToSend() {
		}
	}

	/// <summary>
	/// Implements IConnectionState over a client socket, turning on datagram mode only when the
	/// resolver's transport mode is 2 at construction.
	/// </summary>
	internal class DnsSocketTransport : TcpClientControl, IConnectionState 
	{	
		private DnsResolver resolver;
		private ISslTunnelListener listener;
		
		private bool active;
		/// <summary>
		/// Partial replies are buffered here, keyed by host:port.
		/// </summary>
		private Hashtable packets = new Hashtable();
		
		public DnsSocketTransport(object owner, object syncObject, DnsResolver dnsResolver) : base(null, syncObject)
		{
			resolver = dnsResolver;
			if (owner is ISslTunnelListener)
				listener = (ISslTunnelListener) owner;
				
			if (resolver.GetProtocolMode() == 2) 
				SetDatagramMode(true);
		}
		
		public bool IsActive() 
		{
			return active;
		}
		
		/// <summary>
		/// Activating twice throws error 104; every call refreshes the retry count and discards
		/// partial replies.
		/// </summary>
		public void SetActive(bool value) 
		{
			if (IsActive() & value)
				throw new NativeException(104, "Control is already Active.");
			
			SetRetryCount(resolver.GetRetryCount());
			
			active  = value; //Tells us whether or not we are active.
			packets = new Hashtable(); //Reset packets.
		}

		/// <summary>
		/// Ignores null or empty data. Otherwise it adds a 2-byte length prefix, connects or
		/// reconnects when the server host or port has changed, and sends all z + 2 bytes.
		/// </summary>
		public void Push(byte[] data) 
		{
			if (data == null || data.Length == 0) 
				return;
			
			int z = data.Length;

			String dh = resolver.GetServerAddress();
			int dp = resolver.GetServerPort();
			
			data = StringUtil.Concat(StringUtil.IntToBytes(z, 2), data);
			z += 2;
			WaitFor(0);
			if (IsConnected()) {
				//reconnect if the DNS server has changed
				if (!GetRemoteHost().Equals(dh) || GetRemotePort() != dp) {
					Reconnect(false);
					SetRemoteHost(dh);
					SetRemotePort(dp);
					Reconnect(true);
				}
			} else {
				SetLocalHost(resolver.GetLocalHost());
				SetLocalPort(resolver.GetLocalPort());
				
				SetRemoteHost(dh);
				SetRemotePort(dp);
				
				Reconnect(true);
			}
			
			SendData(data, 0, z);
		}
		
		/// <summary>
		/// Uses a retry count of 60 while connecting or disconnecting, then restores the resolver's
		/// retry count.
		/// </summary>
		private void Reconnect(bool e) 
		{
			SetRetryCount(60);
			SetConnected(e);
			SetRetryCount(resolver.GetRetryCount());
		}
		
		/// <summary>
		/// Adds the data to the buffer for host:port and reads the message length from its first
		/// two bytes. Once the buffer holds length + 2 bytes (34 for a length of 32), the message
		/// without its prefix goes to ProcessResponse, is removed and the connection is closed;
		/// extra bytes stay buffered.
		/// </summary>
		private void AppendPacket(byte[] data, String host, int port) 
		{
			String s = host + ":" + port;
			ByteBuffer2 qD = null;
			
			if (!packets.ContainsKey(s)) {
				qD = new ByteBuffer2();
				ThreadWaiter.PutValue(packets, s, qD);
			} else {
				qD = (ByteBuffer2) ThreadWaiter.GetValue(packets, s);
			}
			
			qD.AppendBytes(data);
			int z = StringUtil.ReadInt(qD.ToArray(), 0, 2);
			
			if (qD.Length() >= z + 2) {
				resolver.ProcessResponse(qD.SubArray(2), host, port);
				qD.Remove(0, z + 2);
				
				try {									
					ConnectInternal(false, false);
				} catch (NativeException) {}
			}
		}
		
		/// <summary>
		/// Keys incoming data by the current remote host and port.
		/// </summary>
		public override void FireDataIn(byte[] e, bool o) 
		{
			AppendPacket(e, GetRemoteHost(), GetRemotePort());
		}

		public override void FireError(int e, string o) 
		{
			if (listener != null)
				listener.FireError(e, o);
		}

		public override void FireSSLStatus(String message) 
		{
			if (listener != null)
                listener.FireSSLStatus(GetRemoteHostIp(), GetRemotePort(), message);
        }

		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
			if (listener != null) 
                listener.FireSSLServerAuthentication(GetRemoteHost(), GetRemotePort(), certEncoded, certSubject, certIssuer, status, accept);
		}		

		/// <summary>
		/// Start, Stop and ClearState map the IConnectionState calls to the base timeout stamp,
		/// interrupt and wait.
		/// </summary>
		public void Start() 
		{
			base.StampTimeout();
		}
		
		public void Stop() 
		{
			base.RaiseInterrupted();
		}
		
		public void ClearState() 
		{
			base.WaitRemaining();
		}
	}
}
