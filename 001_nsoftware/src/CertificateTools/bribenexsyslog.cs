/*
 * Sends and receives syslog messages over UDP through the DataConnection base, or over TCP
 * (optionally with SSL) through TcpTransport. Settings made via ApplySetting fill the outgoing
 * header fields and structured-data elements. SendMessage turns them into one RFC 3164 or RFC 5424
 * line and then clears them. Incoming bytes reach SyslogClient.OnDataIn either straight from the
 * base connection or from TcpTransport.ProcessIncoming, which first splits the TCP stream into
 * messages; OnDataIn parses each message, raises PacketIn to the listener and then clears the
 * received fields. TcpSocket relays server-socket callbacks to TcpTransport, which relays them,
 * along with its client callbacks, to the shared listener, and UseTCP must be switched on while
 * inactive before any SSL setting can be made.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CertificateTools {
	/// <summary>
	/// Routes activity, sending and most settings either to the base datagram connection or to
	/// tcpTransport, depending on useTcp. Events go to the owner only if it implements
	/// ISyslogEventListener; otherwise they are silently dropped.
	/// </summary>
	internal class SyslogClient : DataConnection {
		/// <summary>
		/// Framing codes passed to TcpTransport.SendData. Values 1 to 4 append a terminator, while
		/// DelimiterNone or any value outside 1..4 selects octet counting, where the message is
		/// prefixed with its decimal length and a space.
		/// </summary>
		public const int DelimiterNone = 0;
		public const int DelimiterLineFeed = 1;
		public const int DelimiterCrLf = 2;
		public const int DelimiterCarriageReturn = 3;
		public const int DelimiterNull = 4;
		/// <summary>
		/// Values for the Version setting. SendMessage and the parser only test for 1, so every
		/// other number produces the RFC 3164 layout.
		/// </summary>
		public const int Rfc3164 = 0;
		public const int Rfc5424 = 1;
		/// <summary>
		/// Group 1 is the PRI digits, 2 the whole timestamp, 3 the day, 4 an optional year, 5 an
		/// optional fraction, 6 the hostname and 7 the rest. For "&lt;34&gt;Oct 11 22:14:15 host
		/// msg", group 1 is "34", group 3 is "11", group 6 is "host" and group 7 is "msg".
		/// </summary>
		private const string SyslogPattern = "<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? ([^ ]+)? (.*)";
		/// <summary>
		/// Indexed by facility (priority &gt;&gt; 3, masked to 0..31). RaisePacketIn uses a
		/// placeholder name for indexes past these 24 entries.
		/// </summary>
		private static string[] FacilityNames = { "Kernel", "User-level", "Mail System", "System Daemons", "Security/authorization", "Internal", "Line Printer Subsystem", "Network News Subsystem", "UUCP Subsystem", "Clock Daemon", "Security/Authorization", "FTP", "NTP Subsystem", "Log Audit", "Log Alert", "Clock Daemon", "Local Use 0", "Local Use 1", "Local Use 2", "Local Use 3", "Local Use 4", "Local Use 5", "Local Use 6", "Local Use 7" };
		/// <summary>
		/// Indexed by severity (priority &amp; 7), so all eight possible values have a name.
		/// </summary>
		private static string[] SeverityNames = { "Emergency: System Is Unusable", "Alert: Action Must Be Taken Immediately", "Critical Condition", "Error Condition", "Warning Condition", "Notice: Normal But Significant Condition", "Informational Message", "Debug-level Messages" };
		/// <summary>
		/// Chooses zoned local time over UTC when SendMessage formats the timestamp.
		/// </summary>
		private bool useLocalTime;
		/// <summary>
		/// Passed unchanged to TcpTransport.SendData on every TCP send.
		/// </summary>
		private int tcpMessageDelimiter;
		private ISyslogEventListener listener;
		private int version;
		/// <summary>
		/// Cursor that selects which sdElements entry the SDElementId and SDParam* settings act on.
		/// ClearOutgoing resets it to 0.
		/// </summary>
		private int sdElementIndex;
		private string appName;
		private string procId;
		private string msgId;
		/// <summary>
		/// Raw structured data text. When it is empty, SendMessage builds it from sdElements
		/// instead.
		/// </summary>
		private string structData;
		/// <summary>
		/// The received fields are filled while parsing an incoming RFC 5424 message and cleared
		/// after PacketIn returns, so they describe a packet only during its event handler.
		/// </summary>
		private int receivedSdElementIndex;
		private string receivedAppName;
		private string receivedProcId;
		private string receivedMsgId;
		private string receivedStructData;
		/// <summary>
		/// SetUseTcp keeps this flag and tcpTransport in step: the transport exists exactly while
		/// the flag is true.
		/// </summary>
		private bool useTcp;
		private TcpTransport tcpTransport;
		/// <summary>
		/// Only stored and returned by GetTimeout and SetTimeout within this class.
		/// </summary>
		private int timeout;
		private bool useHostname = true;
		// Regular expression instantiated from syslog message regex.
		private static RegexHelper syslogRegex = new RegexHelper(SyslogPattern, 5);
		/// <summary>
		/// Outgoing structured-data elements, each a KeyValueTag holding an ID and its params. The
		/// list is sized through SDElementCount.
		/// </summary>
		List<KeyValueTag> sdElements = new List<KeyValueTag>();
		List<KeyValueTag> receivedSdElements = new List<KeyValueTag>();
		/// <summary>
		/// ResetState sets the default ports and remote host. Errors from those setters are ignored
		/// there, so construction does not fail because of them.
		/// </summary>
		public SyslogClient(object owner, object syncRoot) : base(owner, syncRoot) {
			if (owner is ISyslogEventListener) {
				listener = (ISyslogEventListener)owner;
			}
			ResetState();
		}
		/// <summary>
		/// Passes the flag to TcpTransport.SetEnabled, which hands it to OnInterruptRequested on
		/// both the client and the server, and only then disposes the base.
		/// </summary>
		public override void Dispose(bool value) {
			if (useTcp) {
				tcpTransport.SetEnabled(value);
			}
			base.Dispose(value);
		}
		public override void Reset() {
			ResetState();
		}
		/// <summary>
		/// Restores the defaults: hostname lookup on, UTC, RFC 3164, all outgoing and received
		/// fields cleared, retry count 0, both ports 514 and the limited broadcast address as
		/// remote host. useTcp and any existing transport are left untouched, and NativeException
		/// from the port or host setters is ignored.
		/// </summary>
		private void ResetState() {
			useHostname = true;
			useLocalTime = false;
			version = 0;
			ClearOutgoing();
			ClearReceived();
			try {
				SetRetryCount(0);
				SetLocalPort(514);
				SetRemotePort(514);
				SetRemoteHost("255.255.255.255");
			} catch (NativeException) {
			}
		}
		/// <summary>
		/// In TCP mode the transport's own active flag is used and the base connection's state is
		/// ignored.
		/// </summary>
		public override bool IsActive() {
			if (!useTcp) {
				return base.IsActive();
			}
			return tcpTransport.IsActive();
		}
		public override void SetActive(bool value) {
			if (useTcp) {
				tcpTransport.SetActive(value);
				return;
			}
			base.SetActive(value);
		}
		/// <summary>
		/// The base always receives the value. In TCP mode it is also passed to the transport,
		/// which forwards it to client.WaitFor.
		/// </summary>
		internal override void SetMaxLength(int value) {
			if (useTcp) {
				base.SetMaxLength(value);
				tcpTransport.SetMaxLength(value);
			}
			else
				base.SetMaxLength(value);
		}
		/// <summary>
		/// Dispatches get and set by setting name. A get returns the current value as a string, and
		/// a set stores the parsed value and falls through to return "". Names not matched here go
		/// to the transport in TCP mode and to the base class otherwise.
		/// </summary>
		protected internal override string ApplySetting(PropertyRequest request) {
			if (request.Is("UseHostname")) {
				if (request.IsGet()) {
					return (useHostname).ToString();
				}
				useHostname = request.GetBool();
			}
			else if (request.Is("UseLocalTime")) {
				if (request.IsGet()) {
					return (useLocalTime).ToString();
				}
				useLocalTime = request.GetBool();
			}
			else if (request.Is("Version")) {
				if (request.IsGet()) {
					return (version).ToString();
				}
				version = request.GetInt();
			}
			else if (request.Is("AppName")) {
				if (request.IsGet()) {
					return appName;
				}
				appName = request.GetString();
			}
			else if (request.Is("ProcId")) {
				if (request.IsGet()) {
					return procId;
				}
				procId = request.GetString();
			}
			else if (request.Is("MsgId")) {
				if (request.IsGet()) {
					return msgId;
				}
				msgId = request.GetString();
			}
			else if (request.Is("StructData")) {
				if (request.IsGet()) {
					return structData;
				}
				structData = request.GetString();
			}
			else if (request.Is("SDElementCount")) {
				if (request.IsGet()) {
					return (sdElements.Count).ToString();
				}
				// Grows the list with empty KeyValueTag entries or truncates it from the end (see
				// ResizeElements). The cursor is not moved, so it may now be out of range.
				ResizeElements(sdElements, request.GetInt());
			}
			else if (request.Is("SDElementIndex")) {
				if (request.IsGet()) {
					return (sdElementIndex).ToString();
				}
				// The index is checked after assignment: a value at or past the element count
				// resets the cursor to 0 and throws error 202.
				sdElementIndex = request.GetInt();
				if (sdElementIndex >= sdElements.Count) {
					sdElementIndex = 0;
					throw new NativeException(202, "Invalid Index (SDElementIndex).");
				}
			}
			else if (request.Is("SDElementId")) {
				// Each element-level setting checks the cursor again, because SDElementCount may
				// have shrunk the list after the index was chosen.
				if (sdElementIndex >= sdElements.Count) {
					throw new NativeException(202, "Invalid Index (SDElementIndex).");
				}
				if (request.IsGet()) {
					return sdElements[sdElementIndex].GetTagName();
				}
				sdElements[sdElementIndex].SetTagName(request.GetString());
			}
			else if (request.Is("SDParamCount")) {
				if (sdElementIndex >= sdElements.Count) {
					throw new NativeException(202, "Invalid Index (SDElementIndex).");
				}
				if (request.IsGet()) {
					// A get returns the element's param count. A set passes the number to
					// RemoveAttribute on the current element.
					return (sdElements[sdElementIndex].GetAttributeCount()).ToString();
				}
				sdElements[sdElementIndex].RemoveAttribute(request.GetInt());
			}
			else if (request.Is("SDParamName")) {
				if (sdElementIndex >= sdElements.Count) {
					throw new NativeException(202, "Invalid Index (SDElementIndex).");
				}
				KeyValueTag element = sdElements[sdElementIndex];
				// The param index comes with the request itself rather than from a stored cursor,
				// and it must be below the current element's param count.
				int paramIndex = request.GetIndex();
				if (paramIndex >= element.GetAttributeCount()) {
					throw new NativeException(202, "Invalid Index (SDParamIndex).");
				}
				if (request.IsGet()) {
					return element.GetAttributeName(paramIndex);
				}
				sdElements[sdElementIndex].SetAttributeName(request.GetString(), paramIndex);
			}
			else if (request.Is("SDParamValue")) {
				if (sdElementIndex >= sdElements.Count) {
					throw new NativeException(202, "Invalid Index (SDElementIndex).");
				}
				KeyValueTag element = sdElements[sdElementIndex];
				int paramIndex = request.GetIndex();
				if (paramIndex >= element.GetAttributeCount()) {
					throw new NativeException(202, "Invalid Index (SDParamIndex).");
				}
				if (request.IsGet()) {
					return element.GetAttributeValue(paramIndex);
				}
				sdElements[sdElementIndex].SetAttributeValue(request.GetString(), paramIndex);
			}
			else if (request.Is("ReceivedAppName")) {
				// The Received* settings mirror the outgoing ones but act on the fields of the
				// message being parsed in OnDataIn.
				if (request.IsGet()) {
					return receivedAppName;
				}
				receivedAppName = request.GetString();
			}
			else if (request.Is("ReceivedProcId")) {
				if (request.IsGet()) {
					return receivedProcId;
				}
				receivedProcId = request.GetString();
			}
			else if (request.Is("ReceivedMsgId")) {
				if (request.IsGet()) {
					return receivedMsgId;
				}
				receivedMsgId = request.GetString();
			}
			else if (request.Is("ReceivedStructData")) {
				if (request.IsGet()) {
					return receivedStructData;
				}
				receivedStructData = request.GetString();
			}
			else if (request.Is("ReceivedSDElementCount")) {
				if (request.IsGet()) {
					return (receivedSdElements.Count).ToString();
				}
				ResizeElements(receivedSdElements, request.GetInt());
			}
			else if (request.Is("ReceivedSDElementIndex")) {
				if (request.IsGet()) {
					return (receivedSdElementIndex).ToString();
				}
				receivedSdElementIndex = request.GetInt();
				if (receivedSdElementIndex >= receivedSdElements.Count) {
					receivedSdElementIndex = 0;
					throw new NativeException(202, "Invalid Index (SDElementIndex).");
				}
			}
			else if (request.Is("ReceivedSDElementId")) {
				if (receivedSdElementIndex >= receivedSdElements.Count) {
					throw new NativeException(202, "Invalid Index (SDElementIndex).");
				}
				if (request.IsGet()) {
					return receivedSdElements[receivedSdElementIndex].GetTagName();
				}
				receivedSdElements[receivedSdElementIndex].SetTagName(request.GetString());
			}
			else if (request.Is("ReceivedSDParamCount")) {
				if (receivedSdElementIndex >= receivedSdElements.Count) {
					throw new NativeException(202, "Invalid Index (SDElementIndex).");
				}
				if (request.IsGet()) {
					return (receivedSdElements[receivedSdElementIndex].GetAttributeCount()).ToString();
				}
				receivedSdElements[receivedSdElementIndex].RemoveAttribute(request.GetInt());
			}
			else if (request.Is("ReceivedSDParamName")) {
				if (receivedSdElementIndex >= receivedSdElements.Count) {
					throw new NativeException(202, "Invalid Index (SDElementIndex).");
				}
				KeyValueTag element = receivedSdElements[receivedSdElementIndex];
				int paramIndex = request.GetIndex();
				if (paramIndex >= element.GetAttributeCount()) {
					throw new NativeException(202, "Invalid Index (SDParamIndex).");
				}
				if (request.IsGet()) {
					return element.GetAttributeName(paramIndex);
				}
				receivedSdElements[receivedSdElementIndex].SetAttributeName(request.GetString(), paramIndex);
			}
			else if (request.Is("ReceivedSDParamValue")) {
				if (receivedSdElementIndex >= receivedSdElements.Count) {
					throw new NativeException(202, "Invalid Index (SDElementIndex).");
				}
				KeyValueTag element = receivedSdElements[receivedSdElementIndex];
				int paramIndex = request.GetIndex();
				if (paramIndex >= element.GetAttributeCount()) {
					throw new NativeException(202, "Invalid Index (SDParamIndex).");
				}
				if (request.IsGet()) {
					return element.GetAttributeValue(paramIndex);
				}
				receivedSdElements[receivedSdElementIndex].SetAttributeValue(request.GetString(), paramIndex);
			}
			else if (request.Is("TCPMessageDelimiter")) {
				if (request.IsGet()) {
					return (tcpMessageDelimiter).ToString();
				}
				tcpMessageDelimiter = request.GetInt();
			}
			else if (request.Is("UseIPv6")) {
				// A get always reads the base value. A set in TCP mode goes to the transport,
				// which applies it to both server and client, and then to the base as well.
				if (request.IsGet()) {
					return base.ApplySetting(request);
				}
				if (useTcp) {
					tcpTransport.GetConfiguration(request);
				}
				return base.ApplySetting(request);
			}
			else if (useTcp) {
				// In TCP mode every other name goes to the transport's client options only, never
				// to the base class.
				return tcpTransport.GetConfiguration(request);
			}
			else {
				return base.ApplySetting(request);
			}
			return "";
		}
		// Send a single syslog message.
		public void SendMessage(int facility, int severity, string message) {
			// PRI is facility * 8 + severity, with facility kept to 5 bits and severity to 3. For
			// facility 4 and severity 2: (4<<3)&0xf8 = 32, and 32|2 = 34, giving "<34>". Facility
			// 32 wraps around, because 256 & 0xf8 = 0.
			int priority = ((facility << 3) & 0xf8) | (severity & 0x7);
			Asn1DateTime now = new Asn1DateTime();
			// RFC 5424 uses a date-time with milliseconds that ends in Z for UTC or a zone pattern
			// for local time. RFC 3164 uses month, day and time with a space-padded day, so day 7
			// gives "Oct  7" and day 17 gives "Oct 17". The day is tested on the same clock, local
			// or UTC, that formats it.
			string format = "";
			// Date
			if (version == 1) // RFC-5424
				format = useLocalTime ? "yyyy-MM-ddTHH:mm:ss.fff-XX:xx" : "yyyy-MM-ddTHH:mm:ss.fffZ";
			else if ((useLocalTime ? now : now.ToUtc()).GetDay() < 10)
				format = "MMM  d HH:mm:ss";
			else
				format = "MMM dd HH:mm:ss";
			string timestamp = "";
			if (useLocalTime)
				timestamp = now.FormatZoned(format);
			else
				timestamp = now.FormatUtc(format);
			// Hostname
			string hostname = "";
			try {
				if (useHostname) {
					hostname = ThreadWaiter.GetHostName();
				}
				else {
					hostname = GetLocalHost();
					if (hostname.Length == 0 || hostname.Equals("0.0.0.0")) {
						hostname = ThreadWaiter.GetDefaultHost();
					}
				}
			}
			catch (Exception) {
				hostname = "";
			}
			// Message content
			string content;
			// Each empty header field becomes the nil value "-", and an empty StructData is built
			// from the SD elements ("-" if there are none). With PRI 34 and nothing else set, the
			// line reads "<34>1 <stamp> <host> - - - -", plus a space and the text when the
			// message is not empty.
			if (version == 1) {
				if (appName.Length == 0)
					appName = "-";
				if (procId.Length == 0)
					procId = "-";
				if (msgId.Length == 0)
					msgId = "-";
				if (structData.Length == 0)
					structData = BuildStructData();
				content = "<" + priority + ">1 " + timestamp + " " + hostname + " " + appName + " " + procId + " " + msgId + " " + structData;
				if (message.Length > 0)
					content = content + " " + message;
			}
			else {
				// The RFC 3164 line is PRI, timestamp, host and text, for example "<34>Oct 11
				// 22:14:15 host text".
				content = "<" + priority + ">" + timestamp + " " + hostname + " " + message;
			}
			// Send the message
			lock (SyncRoot) {
				// Under SyncRoot the component activates itself on first use. In TCP mode the
				// transport adds the framing chosen by tcpMessageDelimiter; UDP sends the encoded
				// bytes as a single datagram.
				if (!IsActive()) {
					SetActive(true);
				}
				if (useTcp) {
					tcpTransport.SendData(GetEncoding().GetBytes(content), tcpMessageDelimiter);
				}
				else {
					SendBytes(GetEncoding().GetBytes(content));
				}
			}
			// The header fields and SD elements apply to one message only and must be set again
			// before the next send. If sending throws, this line is skipped and the values stay.
			ClearOutgoing();
		}
		/// <summary>
		/// Accepts the nil value "-" or a date-time ending in Z with 0, 2, 3, 6 or 9 fraction
		/// digits, or one with an offset and 0, 2, 3 or 6 digits. The result depends only on
		/// whether ParseDateWithCandidates throws NativeException.
		/// </summary>
		private bool IsValidTimestamp(string value) {
			if ("-".Equals(value))
				return true;
			string[] formats = { "yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:ss.ffZ", "yyyy-MM-ddTHH:mm:ss.fffZ", "yyyy-MM-ddTHH:mm:ss.ffffffZ", "yyyy-MM-ddTHH:mm:ss.fffffffffZ", "yyyy-MM-ddTHH:mm:ss zzz", "yyyy-MM-ddTHH:mm:ss.ffzzz", "yyyy-MM-ddTHH:mm:ss.fffzzz", "yyyy-MM-ddTHH:mm:ss.ffffffzzz" };
			try {
				Asn1DateTime.ParseDateWithCandidates(value, formats, false);
				return true;
			}
			catch (NativeException) {
				return false;
			}
		}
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
			receivedSdElements.Clear();
			receivedSdElementIndex = 0;
		}
		/// <summary>
		/// Splits the received SD text on "]" and drops each piece's leading "[". Pieces of one
		/// character or less are skipped. For "[a x=\"1\"][b]", KeyValueTag.Parse receives "a
		/// x=\"1\"" and then "b", and both are added to receivedSdElements.
		/// </summary>
		private void ParseReceivedStructData() {
			string[] parts = StringUtil.Split(receivedStructData, "]");
			for (int i = 0; i < parts.Length; i++)
				if (parts[i].Length > 1) {
					KeyValueTag element = new KeyValueTag();
					element.Parse(StringUtil.SubstringFrom(parts[i], 1));
					receivedSdElements.Add(element);
				}
		}
		/// <summary>
		/// Concatenates each element's ToString with no separator between them. With no elements
		/// the result is the nil value "-".
		/// </summary>
		private string BuildStructData() {
			if (sdElements.Count == 0)
				return "-";
			string result;
			result = "";
			for (int i = 0; i < sdElements.Count; i++)
				result += sdElements[i].ToString();
			return result;
		}
		/// <summary>
		/// Growing appends empty KeyValueTag entries, and shrinking removes entries from the end,
		/// so surviving elements keep their indexes. A negative count makes RemoveRange throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		private void ResizeElements(List<KeyValueTag> elements, int count) {
			int current = elements.Count;
			if (count >= current) {
				elements.Capacity = count;
				for (int i = current; i < count; i++)
					elements.Add(new KeyValueTag());
			}
			else {
				elements.RemoveRange(count, current - count);
			}
		}
		public override void OnDataIn(byte[] data, string sourceAddress, int sourcePort) {
			string text = GetEncoding().GetString(data);
			// The received message's format; the configured outgoing version stays as set.
			int recvVersion;
			// A message is treated as RFC 5424 when a ">1" follows a PRI of one to three digits,
			// meaning bytes 2-3, 3-4 or 4-5 hold '>' and '1'. "<34>1 ..." matches at bytes 3-4.
			// Data of five bytes or fewer always takes the RFC 3164 path.
			if (data.Length > 5 && ((data[2] == '>' && data[3] == '1') || (data[3] == '>' && data[4] == '1') || (data[4] == '>' && data[5] == '1'))) {
				recvVersion = 1;
			}
			else {
				recvVersion = 0;
			}
			// See if the message is RFC-3164 or RFC-5424 type.
			if (recvVersion == 1) {
				// Splitting into at most 7 pieces keeps the spaces in the last piece, which holds
				// the structured data and the message. The pieces are PRI plus version, timestamp,
				// hostname, app, procid, msgid and the rest. Fewer than seven pieces is reported
				// as a nonconforming packet.
				string[] fields = text.Split(new char[] { ' ' },7);
				if (fields.Length < 7) {
					RaisePacketIn(0, 0, "", "", "", false, data, sourceAddress, sourcePort);
				}
				else {
					int priority = 0;
					bool conforms = false;
					string header = fields[0];
					// The packet is marked provisionally conforming, and its PRI parsed, only when
					// the header starts with "<" and ends with ">1". PRI 165 then splits into
					// facility 20 (165 >> 3) and severity 5 (165 & 7).
					if (header[0] == '<' && header.EndsWith(">1", StringComparison.Ordinal)) {
						priority = ParseInt(StringUtil.SubstringFrom(header, 1));
						conforms = true;
					}
					int facility = (priority >> 3) & 0x1f;
					int severity = priority & 0x7;
					string timestamp = fields[1];
					// Nil "-" fields are turned into empty strings both for the event and for the
					// Received* settings.
					string hostname = fields[2].Equals("-") ? "" : fields[2];
					receivedAppName = fields[3].Equals("-") ? "" : fields[3];
					receivedProcId = fields[4].Equals("-") ? "" : fields[4];
					receivedMsgId = fields[5].Equals("-") ? "" : fields[5];
					string message = "";
					// A rest beginning with "- " means there is no structured data and the text
					// after those two characters is the message. A rest of exactly "- " marks the
					// packet nonconforming.
					if (fields[6].StartsWith("- ", StringComparison.Ordinal)) {
						receivedStructData = "";
						if (fields[6].Length < 3) {
							conforms = false;
						}
						else {
							message = StringUtil.SubstringFrom(fields[6], 2);
						}
					}
					else {
						// Otherwise the structured data runs up to the first "] " and the message
						// starts after that space, so "[a x=\"1\"] hi" gives SD "[a x=\"1\"]" and
						// message "hi". Without "] ", the whole rest counts as SD only if it ends
						// in "]"; anything else is nonconforming.
						int end = fields[6].IndexOf("] ", StringComparison.Ordinal);
						if (end <= 0) {
							if (fields[6].EndsWith("]", StringComparison.Ordinal)) {
								receivedStructData = fields[6];
								ParseReceivedStructData();
							}
							else {
								receivedStructData = "";
								conforms = false;
							}
						}
						else {
							receivedStructData = StringUtil.SubstringRange(fields[6], 0, end + 1);
							ParseReceivedStructData();
							if (fields[6].Length > 2) {
								message = StringUtil.SubstringFrom(fields[6], end + 2);
							}
						}
					}
					// The timestamp must also pass IsValidTimestamp. On failure the listener gets
					// zero facility and severity and empty strings, although the Received* fields
					// parsed above are still set during the event.
					if (conforms && IsValidTimestamp(fields[1])) {
						RaisePacketIn(facility, severity, timestamp, hostname, message, true, data, sourceAddress, sourcePort);
					}
					else {
						RaisePacketIn(0, 0, "", "", "", false, data, sourceAddress, sourcePort);
					}
				}
			}
			else {
				// The packet conforms only if the day matched and neither the year group nor the
				// fraction group did, that is, a plain "Mmm dd hh:mm:ss" stamp. Unmatched optional
				// groups become empty strings, and text that does not match at all is reported as
				// nonconforming with zeros.
				DirEntryFields match = syslogRegex.Match(text);
				if (match.Success()) {
					int priority = int.Parse(match.GetGroup(1));
					int facility = (priority >> 3) & 0x1f;
					int severity = priority & 0x7;
					string timestamp = match.GetGroup(2);
					bool conforms = (!match.IsGroupEmpty(3) && match.IsGroupEmpty(4) && match.IsGroupEmpty(5));
					string hostname = match.GetGroup(6);
					string message = match.GetGroup(7);
					if (timestamp == null) timestamp = "";
					if (hostname == null) hostname = "";
					if (message == null) message = "";
					RaisePacketIn(facility, severity, timestamp, hostname, message, conforms, data, sourceAddress, sourcePort);
				}
				else {
					RaisePacketIn(0, 0, "", "", "", false, data, sourceAddress, sourcePort);
				}
			}
			// Clearing here keeps the Received* values from carrying over from one packet to the
			// next.
			ClearReceived();
		}
		/// <summary>
		/// Maps the numbers to names, using placeholders for indexes outside the arrays. It also
		/// reports malformed packets, with facility 0, severity 0 and empty strings, and does
		/// nothing when there is no listener.
		/// </summary>
		public void RaisePacketIn(int facility, int severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort) {
			if (listener != null) {
				string facilityName = "<unknown facility>";
				if (facility > -1 && facility < FacilityNames.Length) {
					facilityName = FacilityNames[facility];
				}
				string severityName = "<unknown severity>";
				if (severity > -1 && severity < SeverityNames.Length) {
					severityName = SeverityNames[severity];
				}
				listener.FirePacketIn(facility, facilityName, severity, severityName, timestamp, hostname, message, conforms, packet, sourceAddress, sourcePort);
			}
		}
		public bool GetUseTcp() {
			return useTcp;
		}
		/// <summary>
		/// Allowed only while inactive. Enabling creates a new TcpTransport each time, so SSL
		/// settings made on an earlier transport do not carry over, and disabling drops the
		/// transport.
		/// </summary>
		public void SetUseTcp(bool value) {
			if (IsActive())
				throw new NativeException(117, "You cannot change the enable TCP when control is Active.");
			useTcp = value;
			if (useTcp) {
				tcpTransport = new TcpTransport(listener, SyncRoot, this);
			}
			else {
				tcpTransport = null;
			}
		}
		/// <summary>
		/// The SSL getters return false or null while TCP is off. The setters need an inactive
		/// component (error 117) and an existing transport (ErrorNotSupported).
		/// </summary>
		public bool IsSslEnabled() {
			return (tcpTransport != null && tcpTransport.IsSslEnabled());
		}
		public void SetSslEnabled(bool value) {
			if (IsActive())
				throw new NativeException(117, "You cannot change the SSLEnabled when control is Active.");
			if (tcpTransport == null)
				throw new NativeException(ErrorNotSupported, "Please set UseTCP to true before using the feature.");
			tcpTransport.SetSslEnabled(value);
		}
		public Certificate2 GetSslAcceptServerCert() {
			if (tcpTransport != null) {
				return tcpTransport.GetSslAcceptServerCert();
			}
			return null;
		}
		public void SetSslAcceptServerCert(Certificate2 value) {
			if (IsActive())
				throw new NativeException(117, "You cannot change the SSLAcceptServerCert when control is Active.");
			if (tcpTransport == null)
				throw new NativeException(ErrorNotSupported, "Please set UseTCP to true before using the feature.");
			tcpTransport.SetSslAcceptServerCert(value);
		}
		public bool GetSslAuthenticateClients() {
			return (tcpTransport != null && tcpTransport.GetSslAuthenticateClients());
		}
		public void SetSslAuthenticateClients(bool value) {
			if (IsActive())
				throw new NativeException(117, "You cannot change the SSLAuthenticateClients when control is Active.");
			if (tcpTransport == null)
				throw new NativeException(ErrorNotSupported, "Please set UseTCP to true before using the feature.");
			tcpTransport.SetSslAuthenticateClients(value);
		}
		public Certificate2 GetSslCert() {
			if (tcpTransport != null) {
				return tcpTransport.GetSslCert();
			}
			return null;
		}
		public void SetSslCert(Certificate2 value) {
			if (IsActive())
				throw new NativeException(117, "You cannot change the SSLCert when control is Active.");
			if (tcpTransport == null)
				throw new NativeException(ErrorNotSupported, "Please set UseTCP to true before using the feature.");
			tcpTransport.SetSslCert(value);
		}
		public Certificate2 GetSslServerCert() {
			if (tcpTransport != null) {
				return tcpTransport.GetSslServerCert();
			}
			return null;
		}
		/// <summary>
		/// Stored and returned only; this class does not pass it to either transport.
		/// </summary>
		public int GetTimeout() {
			return timeout;
		}
		public void SetTimeout(int value) {
			timeout = value;
		}
		/// <summary>
		/// The Raise* methods forward to the listener when there is one and are no-ops otherwise.
		/// </summary>
		public void RaiseConnected(string host, int port, int statusCode, string description) {
			if (listener != null) {
				listener.FireConnected(host, port, statusCode, description);
			}
		}
		public void RaiseDisconnected(string host, int port, int statusCode, string description) {
			if (listener != null) {
				listener.FireDisconnected(host, port, statusCode, description);
			}
		}
		public void RaiseConnectionStatus(string host, int port, string status) {
			if (listener != null) {
				listener.FireConnectionStatus(host, port, status);
			}
		}
		public void RaiseSslClientAuthentication(string host, int port, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (listener != null) {
				listener.FireSSLClientAuthentication(host, port, certEncoded, certSubject, certIssuer, status, accept);
			}
		}
		public void RaiseSslServerAuthentication(string host, int port, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (listener != null) {
				listener.FireSSLServerAuthentication(host, port, certEncoded, certSubject, certIssuer, status, accept);
			}
		}
		public void RaiseSslStatus(string host, int port, string message) {
			if (listener != null) {
				listener.FireSSLStatus(host, port, message);
			}
		}
	}

	/// <summary>
	/// Holds a listening TcpSocket for inbound connections and one outbound ClientEventRelay. The
	/// client is used when no inbound connection matches the owner's remote endpoint. Both report
	/// back to this object, which reassembles each sender's bytes and passes complete messages to
	/// owner.OnDataIn.
	/// </summary>
	internal class TcpTransport {
		private SyslogClient owner;
		/// <summary>
		/// Keyed by "host:port". Each entry holds bytes that do not yet form a complete message,
		/// and the whole table is replaced on every SetActive.
		/// </summary>
		private Hashtable receiveBuffers;
		private TcpSocket server;
		private ClientEventRelay client;
		private bool active;
		private ISyslogEventListener listener;
		/// <summary>
		/// Reused for every outgoing frame and cleared at the start of each SendData.
		/// </summary>
		private ByteBuffer2 sendBuffer;
		/// <summary>
		/// The client and server both take this object as their event target, so all their
		/// callbacks arrive at the On* and Notify* methods below.
		/// </summary>
		public TcpTransport(Object eventTarget, Object syncRoot, SyslogClient syslog) {
			owner = syslog;
			receiveBuffers = new Hashtable();
			sendBuffer = new ByteBuffer2();
			if (eventTarget is ISyslogEventListener)
				listener = (ISyslogEventListener)eventTarget;
			client = new ClientEventRelay(this, syncRoot, this);
			server = new TcpSocket(this, syncRoot, this);
			server.SetExclusiveAddressUse(true);
			server.SetReuseAddress(true);
			client.SetExclusiveAddressUse(true);
		}
		public void SetEnabled(bool value) {
			client.OnInterruptRequested(value);
			server.OnInterruptRequested(value);
		}
		public bool IsSslEnabled() {
			return client.IsSslEnabled();
		}
		/// <summary>
		/// Applies the same SSL switch to both client and server. It does nothing when the value is
		/// unchanged and throws 104 while active.
		/// </summary>
		public void SetSslEnabled(bool value) {
			if (IsSslEnabled() == value) {
				return;
			}
			if (IsActive()) {
				throw new NativeException(104, "Control is already Active.");
			}
			client.SetSslEnabled(value);
			server.SetSslEnabled(value);
		}
		public Certificate2 GetSslCert() {
			return server.GetCertificate();
		}
		/// <summary>
		/// One certificate serves both as the outbound client's certificate and as the listening
		/// server's certificate. GetSslCert reads it back from the server.
		/// </summary>
		public void SetSslCert(Certificate2 value) {
			client.SetSslCertificate(value);
			server.SetCertificate(value);
		}
		public Certificate2 GetSslServerCert() {
			return server.GetServerCertificate();
		}
		public bool GetSslAuthenticateClients() {
			return server.IsSecureMode();
		}
		public void SetSslAuthenticateClients(bool value) {
			server.SetSecureMode(value);
		}
		public Certificate2 GetSslAcceptServerCert() {
			return client.GetExpectedServerCertificate();
		}
		public void SetSslAcceptServerCert(Certificate2 value) {
			client.SetExpectedServerCertificate(value);
		}
		public bool IsActive() {
			return active;
		}
		/// <summary>
		/// Activating twice throws 104, while deactivating an inactive transport is allowed.
		/// Activation listens on the owner's local host and port and copies the server's port or
		/// host back to the owner when the owner's value was 0 or empty. Deactivation stops
		/// listening and disconnects the client, and either way any partially received messages are
		/// discarded.
		/// </summary>
		public void SetActive(bool value) {
			if (IsActive() & value) {
				throw new NativeException(104, "Control is already Active.");
			}
			if (value) {
				server.SetLocalHost(owner.GetLocalHost());
				server.SetLocalPort(owner.GetLocalPort());
				server.SetListening(true);
				if (owner.GetLocalPort() == 0) {
					owner.SetLocalPort(server.GetLocalPort());
				}
				if (StringUtil.IsEmpty(owner.GetLocalHost())) {
					owner.SetLocalHost(server.GetLocalHost());
				}
			}
			else {
				server.SetListening(false);
				SetClientConnected(false);
			}
			active = value;
			receiveBuffers = new Hashtable();
		}
		/// <summary>
		/// Empty data sends nothing. Delimiters 1 to 4 append ByteConstants.Newline,
		/// ByteConstants.CrLf, a CR byte, or one zero byte (new byte[1] starts zeroed). Any other
		/// value uses octet counting, so a 5-byte "hello" goes out as "5 hello".
		/// </summary>
		public void SendData(byte[] data, int delimiter) {
			if (data.Length == 0) {
				return;
			}
			if (delimiter > 0 && delimiter <= 4) {
				sendBuffer.Clear();
				sendBuffer.Append(data);
				if (delimiter == 1) {
					sendBuffer.Append(ByteConstants.Newline);
				}
				else if (delimiter == 2) {
					sendBuffer.Append(ByteConstants.CrLf);
				}
				else if (delimiter == 3) {
					sendBuffer.Append((byte)'\r');
				}
				else if (delimiter == 4) {
					sendBuffer.Append(new byte[1]);
				}
			}
			else {
				sendBuffer.Clear();
				sendBuffer.Append(StringUtil.ToBytes(data.Length.ToString() + " "));
				sendBuffer.Append(data);
			}
			SendBytes(sendBuffer.GetBuffer(), sendBuffer.GetLength());
		}
		/// <summary>
		/// First writes to an inbound connection whose remote port and host string equal the
		/// owner's RemotePort and RemoteHost. Failing that it uses the client: it reconnects if the
		/// client is connected to a different endpoint, or connects from the owner's local host and
		/// port if it is not connected.
		/// </summary>
		public void SendBytes(byte[] data, int length) {
			if (data == null || length == 0) {
				return;
			}
			string remoteHost;
			int remotePort;
			remoteHost = owner.GetRemoteHost();
			remotePort = owner.GetRemotePort();
			Hashtable connections;
			connections = server.Connections;
			System.Collections.IEnumerator keys;
			keys = ThreadWaiter.GetKeys(connections);
			while (keys.MoveNext()) {
				Object key;
				key = keys.Current;
				TcpClientControl connection;
				connection = (TcpClientControl)ThreadWaiter.Get(connections, key);
				if (connection != null && connection.GetRemotePort() == remotePort && connection.GetRemoteHost().Equals(remoteHost)) {
					connection.SendData(data, 0, length);
					return;
				}
			}
			if (client.IsConnected()) {
				if (!client.GetRemoteHost().Equals(remoteHost) || client.GetRemotePort() != remotePort) {
					SetClientConnected(false);
					client.SetRemoteHost(remoteHost);
					client.SetRemotePort(remotePort);
					SetClientConnected(true);
				}
			}
			else {
				client.SetLocalHost(owner.GetLocalHost());
				client.SetLocalPort(owner.GetLocalPort());
				client.SetRemoteHost(remoteHost);
				client.SetRemotePort(remotePort);
				SetClientConnected(true);
			}
			client.SendData(data, 0, length);
		}
		/// <summary>
		/// A UseIPv6 set applies to both server and client. Every get, and every other name, goes
		/// to the client only.
		/// </summary>
		public string GetConfiguration(PropertyRequest request) {
			if (request.Is("UseIPv6")) {
				if (request.IsGet()) {
					return client.ApplyOption(request);
				}
				server.ApplyOption(request);
				return client.ApplyOption(request);
			}
			else {
				return client.ApplyOption(request);
			}
		}
		public void SetMaxLength(int value) {
			client.WaitFor(value);
		}
		/// <summary>
		/// The client's retry count is set to 60 just around the connect or disconnect call and
		/// then restored from the owner's retry count, which is 0 after a reset.
		/// </summary>
		private void SetClientConnected(bool value) {
			client.SetRetryCount(60);
			client.SetConnected(value);
			client.SetRetryCount(owner.GetRetryCount());
		}
		/// <summary>
		/// Appends the chunk to the sender's buffer and extracts as many complete messages as it
		/// can. A frame that starts with a digit 1 to 9 is octet-counted, so "5 hello3 abc" yields
		/// "hello" and then "abc". Any other frame ends at the next LF, CR or NUL byte, and an
		/// incomplete tail stays buffered for the next chunk.
		/// </summary>
		private void ProcessIncoming(byte[] data, string host, int port) {
			string key;
			key = host + ":" + port;
			ByteBuffer2 buffer = null;
			if (!receiveBuffers.ContainsKey(key)) {
				buffer = new ByteBuffer2();
				ThreadWaiter.Put(receiveBuffers, key, buffer);
			}
			else {
				buffer = (ByteBuffer2)ThreadWaiter.Get(receiveBuffers, key);
			}
			buffer.Append(data);
			byte[] bytes = buffer.GetBuffer();
			int length = buffer.GetLength();
			int position = 0;
			while (position < length) {
				if (bytes[position] >= '1' && bytes[position] <= '9') {
					int messageLength = 0;
					int cursor = position;
					for (cursor = position; cursor < length; cursor++) {
						if (bytes[cursor] >= '0' && bytes[cursor] <= '9') {
							int digit = bytes[cursor] - '0';
							// Stops before messageLength * 10 + digit would pass int.MaxValue. In
							// that case, as with any byte other than a digit or a space, the whole
							// buffer is reported through RaiseError and discarded.
							if (messageLength > (int.MaxValue - digit) / 10) {
								RaiseError(-1, "Received invalid log message '" + StringUtil.BytesToString(bytes, 0, length) + "', ignore it.");
								buffer.Clear();
								return;
							}
							messageLength = messageLength * 10 + digit;
						}
						else if (bytes[cursor] == ' ') {
							cursor++;
							break;
						}
						else {
							RaiseError(-1, "Received invalid log message '" + StringUtil.BytesToString(bytes, 0, length) + "', ignore it.");
							buffer.Clear();
							return;
						}
					}

					// If the digits ran to the end of the buffer, cursor equals length. The frame
					// then waits, like one whose announced length has not fully arrived, and the
					// bytes already consumed are removed from the front.
					if (cursor < length && length - cursor >= messageLength) {
						owner.OnDataIn(StringUtil.CopyRange(bytes, cursor, messageLength), host, port);
						position = cursor + messageLength;
					}
					else {
						if (position > 0) {
							buffer.Remove(0, position);
						}
						return;
					}
				}
				else {
					// A message is delivered only once its terminator has arrived. After delivery,
					// all consecutive LF, CR and NUL bytes are skipped so that CRLF does not
					// produce an empty message, and the buffer is cleared when those terminators
					// reach its end.
					int end = position;
					for (; end < length && (bytes[end] != '\n' && bytes[end] != '\r' && bytes[end] != '\0'); end++)
						;
					if (end < length && end - position > 0) {
						owner.OnDataIn(StringUtil.CopyRange(bytes, position, end - position), host, port);
						for (; end < length && (bytes[end] == '\n' || bytes[end] == '\r' || bytes[end] == '\0'); end++)
							;
						if (end < length) {
							position = end;
						}
						else {
							buffer.Clear();
							return;
						}
					}
					else if (end < length) {
						// A terminator at the current position yields no message; it is stepped
						// over by one byte.
						position = end + 1;
					}
					else {
						if (position > 0) {
							buffer.Remove(0, position);
						}
						return;
					}
				}
			}
			// Removes the consumed bytes so that the buffer keeps only an unfinished frame.
			if (position > 0) {
				buffer.Remove(0, position);
			}
		}
		/// <summary>
		/// Inbound connection events are reported with that connection's remote IP and port.
		/// </summary>
		public void OnConnected(string connectionId, int statusCode, string description) {
			TcpClientControl connection = server.GetConnection(connectionId);
			if (connection != null) {
				RaiseConnected(connection.GetRemoteHostIp(), connection.GetRemotePort(), statusCode, description);
			}
		}
		/// <summary>
		/// Server SSL policy callbacks are ignored.
		/// </summary>
		public void OnSslPolicy(string connectionId, int statusCode, bool[] accept) {
		}
		/// <summary>
		/// Each inbound connection is buffered under its own remote host and port, so concurrent
		/// senders do not mix their frames.
		/// </summary>
		public void OnDataIn(string connectionId, byte[] data, bool endOfLine) {
			TcpClientControl connection = server.GetConnection(connectionId);
			ProcessIncoming(data, connection.GetRemoteHost(), connection.GetRemotePort());
		}
		public void OnDisconnected(string connectionId, int statusCode, string description) {
			TcpClientControl connection = server.GetConnection(connectionId);
			if (connection != null) {
				RaiseDisconnected(connection.GetRemoteHostIp(), connection.GetRemotePort(), statusCode, description);
			}
		}
		public void OnLogError(string connectionId, int errorCode, string description) {
			RaiseError(errorCode, "Connection[" + connectionId + "]: " + description);
		}
		/// <summary>
		/// Server status trace messages are ignored.
		/// </summary>
		public void OnLogTrace(string message) {
		}
		/// <summary>
		/// The Notify* methods are the outbound client's callbacks and report the client's remote
		/// endpoint.
		/// </summary>
		public void NotifyConnected(int statusCode, string description) {
			RaiseConnected(client.GetRemoteHostIp(), client.GetRemotePort(), statusCode, description);
		}
		public void NotifyConnectionStatus(string host, int port, string status) {
			RaiseConnectionStatus(host, port, status);
		}
		public void NotifyData(byte[] data, bool endOfLine) {
			// Client data goes through the same reassembly, keyed by the client's remote host and
			// port.
			ProcessIncoming(data, client.GetRemoteHost(), client.GetRemotePort());
		}
		public void NotifyDisconnected(int statusCode, string description) {
			RaiseDisconnected(client.GetRemoteHostIp(), client.GetRemotePort(), statusCode, description);
		}
		public void NotifyError(int errorCode, string description) {
			RaiseError(errorCode, description);
		}
		public void NotifyReset() {
		}
		public void NotifySslStatus(string message) {
			RaiseSslStatus(client.GetRemoteHostIp(), client.GetRemotePort(), message);
		}
		/// <summary>
		/// Server certificate chain details are ignored.
		/// </summary>
		public void NotifyCertChain(object connectionId, string certSubject, string certIssuer, int[] types, string[] subjects, string[] issuers, string[] statuses) {
		}
		public void NotifySslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			RaiseSslServerAuthentication(client.GetRemoteHost(), client.GetRemotePort(), certEncoded, certSubject, certIssuer, status, accept);
		}
		public void NotifySslClientAuthentication(object connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			TcpClientControl connection = server.GetConnection(connectionId);
			if (connection != null) {
				RaiseSslClientAuthentication(connection.GetRemoteHostIp(), connection.GetRemotePort(), certEncoded, certSubject, certIssuer, status, accept);
			}
		}
		public void NotifySslStatusFromSocket(object connectionId, string message) {
			TcpClientControl connection = server.GetConnection(connectionId);
			if (connection != null) {
				RaiseSslStatus(connection.GetRemoteHostIp(), connection.GetRemotePort(), message);
			}
		}
		public void RaiseConnected(string host, int port, int statusCode, string description) {
			if (listener != null) {
				listener.FireConnected(host, port, statusCode, description);
			}
		}
		public void RaiseDisconnected(string host, int port, int statusCode, string description) {
			if (listener != null) {
				listener.FireDisconnected(host, port, statusCode, description);
			}
		}
		public void RaiseConnectionStatus(string host, int port, string status) {
			if (listener != null) {
				listener.FireConnectionStatus(host, port, status);
			}
		}
		public void RaiseSslClientAuthentication(string host, int port, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (listener != null) {
				listener.FireSSLClientAuthentication(host, port, certEncoded, certSubject, certIssuer, status, accept);
			}
		}
		public void RaiseSslServerAuthentication(string host, int port, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (listener != null) {
				listener.FireSSLServerAuthentication(host, port, certEncoded, certSubject, certIssuer, status, accept);
			}
		}
		public void RaiseSslStatus(string host, int port, string message) {
			if (listener != null) {
				listener.FireSSLStatus(host, port, message);
			}
		}
		public void RaiseError(int errorCode, string description) {
			if (listener != null) {
				listener.FireError(errorCode, description);
			}
		}
	}

	/// <summary>
	/// Subclasses SocketServer only to forward each server callback to the matching TcpTransport
	/// handler, passing the connection ID along so the transport can look up the connection's
	/// endpoint.
	/// </summary>
	internal class TcpSocket : SocketServer {
		private TcpTransport transport;
		public TcpSocket(Object eventTarget, Object syncRoot, TcpTransport owner) : base(eventTarget, syncRoot) {
			transport = owner;
		}
		protected internal override void OnSocketConnected(string connectionId, int statusCode, string description) {
			transport.OnConnected(connectionId, statusCode, description);
		}
		protected internal override void OnSocketAuthentication(string connectionId, int statusCode, bool[] accept) {
			transport.OnSslPolicy(connectionId, statusCode, accept);
		}
		protected internal override void OnSocketData(string connectionId, byte[] data, bool endOfLine) {
			transport.OnDataIn(connectionId, data, endOfLine);
		}
		protected internal override void OnSocketDisconnected(string connectionId, int statusCode, string description) {
			transport.OnDisconnected(connectionId, statusCode, description);
		}
		protected internal override void OnSocketError(string connectionId, int errorCode, string description) {
			transport.OnLogError(connectionId, errorCode, description);
		}
		public override void OnSocketStatus(string message) {
			transport.OnLogTrace(message);
		}
		public override void OnSocketSslClientAuthentication(object connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			transport.NotifySslClientAuthentication(connectionId, certEncoded, certSubject, certIssuer, status, accept);
		}
		public override void OnSocketSslStatus(object connectionId, string message) {
			transport.NotifySslStatusFromSocket(connectionId, message);
		}
		public override void OnSocketSslServerAuthentication(object connectionId, string certSubject, string certIssuer, int[] types, string[] subjects, string[] issuers, string[] statuses) {
			transport.NotifyCertChain(connectionId, certSubject, certIssuer, types, subjects, issuers, statuses);
		}
	}
}
