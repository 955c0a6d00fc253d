/*
 * Implements a syslog client and receiver on top of the Eh base class, with UDP by default and a
 * switchable CQh transport for TCP. Outgoing messages are built by s from the priority, a
 * timestamp, a host name and either the old BSD layout or the version 1 layout with app name,
 * process id, message id and structured data. Incoming packets arrive in t, are sorted into one of
 * the two layouts by their raw bytes, parsed, and reported through x to the owning CSu. Named
 * settings are read and written through Y(Chn). The outgoing fields are cleared after every send,
 * and the received fields are cleared after every packet.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace zalveZo {
	internal sealed class CQl : Eh {
		/// <summary>
		/// Groups read by t: 1 is the priority digits, 2 the whole optional timestamp, 3 to 5 its
		/// day, year and fraction parts, 6 the host name and 7 the rest of the line as message.
		/// </summary>
		static private CpK syslogPattern = new CpK("<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? ([^ ]+)? (.*)", 5);
		/// <summary>
		/// Indexed by facility code 0 to 23; x treats any code outside this range as unknown.
		/// </summary>
		static private String[] facilityNames = new String[24]{"Kernel", "User-level", "Mail System", "System Daemons", "Security/authorization", "Internal", "Line Printer Subsystem", "Network News Subsystem", "UUCP Subsystem", "Clock Daemon", "Security/Authorization", "FTP", "NTP Subsystem", "Log Audit", "Log Alert", "Clock Daemon", "Local Use 0", "Local Use 1", "Local Use 2", "Local Use 3", "Local Use 4", "Local Use 5", "Local Use 6", "Local Use 7"};
		static private String[] severityNames = new String[8]{"Emergency: System Is Unusable", "Alert: Action Must Be Taken Immediately", "Critical Condition", "Error Condition", "Warning Condition", "Notice: Normal But Significant Condition", "Informational Message", "Debug-level Messages"};
		/// <summary>
		/// Cursor into sdElements used by the SDElementId and SDParam settings; Y resets it to 0
		/// whenever it is set out of range.
		/// </summary>
		private int sdElementIndex;
		private String appName;
		private String procId;
		private String msgId;
		private String structData;
		private int receivedSdElementIndex;
		private String receivedAppName;
		private String receivedProcId;
		private String receivedMsgId;
		private String receivedStructData;
		private bool useHostname = true;
		private bool useLocalTime = false;
		private int tcpMessageDelimiter = 0;
		/// <summary>
		/// Stays null unless the parent is a CSu, and in that case x raises no events.
		/// </summary>
		private CSu owner = null;
		private int syslogVersion = 0;
		private System.Collections.Generic.List<CQm> sdElements = new System.Collections.Generic.List<CQm>();
		private System.Collections.Generic.List<CQm> receivedSdElements = new System.Collections.Generic.List<CQm>();
		private bool useTcp = false;
		private CQh tcpTransport = null;

		public CQl(Object parent, Object arg) : base(parent, arg) {
		
			if (parent is CSu) {
				owner = (CSu)parent;
			}
			// Puts the new instance into the same default state that Y() restores later.
			Reset();
		}
		
	/// <summary>
	/// In TCP mode the value goes to the transport first, and the base class always receives it as
	/// well.
	/// </summary>
	public override void h(bool value) { if (useTcp) tcpTransport.o(value);
		base.h(value);
		
	}
	
	public override async Task Y() {
		Reset();
		
	}
	
	void Reset() {
		useHostname = true;
		useLocalTime = false;
		syslogVersion = 0;
		ResetOutgoing();
		ResetReceived();
		try {
			this.mW(0);
			Z(514);
			Ne(514);
			r("255.255.255.255");
		}
		catch (CpJ) { 
			//ignore errors
		}

	}
	
	public override bool mE() {
			return useTcp ? tcpTransport.D() : base.mE();
	}
	
	public override async Task W(bool value) { if (useTcp) await tcpTransport.T(value); else await base.W(value);
	}
	
	internal override async Task mG(int value) {
			// The base call runs before the transport call in both modes.
			if (useTcp) { await base.mG(value); await tcpTransport.J(value); } else { await base.mG(value); }

	}

	/// <summary>
	/// Handles named settings one by one: when config.y() is true the current value is returned as
	/// text; otherwise the value is read from config, stored, and an empty string is returned.
	/// </summary>
	protected internal override async Task<string> Y(Chn config) {
		if (config.Uj("UseHostname")) {
			if (config.y()) return useHostname.ToString();
			useHostname = config.s();
			return "";
		}
		if (config.Uj("UseLocalTime")) {
			if (config.y()) return useLocalTime.ToString();
			useLocalTime = config.s();
			return "";
		}
		if (config.Uj("Version")) {
			if (config.y()) return syslogVersion.ToString();
			syslogVersion = config.o();
			return "";
		}
		if (config.Uj("AppName")) {
			if (config.y()) return appName;
			appName = config.H();
			return "";
		}
		if (config.Uj("ProcId")) {
			if (config.y()) return procId;
			procId = config.H();
			return "";
		}
		if (config.Uj("MsgId")) {
			if (config.y()) return msgId;
			msgId = config.H();
			return "";
		}
		if (config.Uj("StructData")) {
			if (config.y()) return structData;
			structData = config.H();
			return "";
		}
		if (config.Uj("SDElementCount")) {
			if (config.y()) return sdElements.Count.ToString();
			// Grows or shrinks the outgoing element list to the requested count; see ResizeList.
			ResizeList(sdElements, config.o());
			return "";
		}
		if (config.Uj("SDElementIndex")) {
			if (config.y()) return sdElementIndex.ToString();
			// Raises error 202 on an index at or past the count, so with no elements any set
			// fails; the index is reset to 0 before the throw.
			sdElementIndex = config.o();
			if (sdElementIndex >= sdElements.Count) {
				sdElementIndex = 0;
				throw new CpJ(202, "Invalid Index (SDElementIndex).");
			}
			return "";
		}
		if (config.Uj("SDElementId")) {
			if (sdElementIndex >= sdElements.Count) throw new CpJ(202, "Invalid Index (SDElementIndex).");
			if (config.y()) return sdElements[sdElementIndex].e();
			sdElements[sdElementIndex].K(config.H());
			return "";
		}
		if (config.Uj("SDParamCount")) {
			if (sdElementIndex >= sdElements.Count) throw new CpJ(202, "Invalid Index (SDElementIndex).");
			if (config.y()) return sdElements[sdElementIndex].R().ToString();
			sdElements[sdElementIndex].e(config.o());
			return "";
		}
		if (config.Uj("SDParamName")) {
			if (sdElementIndex >= sdElements.Count) throw new CpJ(202, "Invalid Index (SDElementIndex).");
			CQm element = sdElements[sdElementIndex];
			// The parameter index comes from config.l() and is checked against the element's
			// parameter count before any read or write.
			int paramIndex = config.l();
			if (paramIndex >= element.R()) throw new CpJ(202, "Invalid Index (SDParamIndex).");
			if (config.y()) return element.R(paramIndex);
			sdElements[sdElementIndex].H(config.H(), paramIndex);
			return "";
		}
		if (config.Uj("SDParamValue")) {
			if (sdElementIndex >= sdElements.Count) throw new CpJ(202, "Invalid Index (SDElementIndex).");
			CQm element = sdElements[sdElementIndex];
			int paramIndex = config.l();
			if (paramIndex >= element.R()) throw new CpJ(202, "Invalid Index (SDParamIndex).");
			if (config.y()) return element.s(paramIndex);
			sdElements[sdElementIndex].R(config.H(), paramIndex);
			return "";
		}
		if (config.Uj("ReceivedAppName")) {
			if (config.y()) return receivedAppName;
			receivedAppName = config.H();
			return "";
		}
		if (config.Uj("ReceivedProcId")) {
			if (config.y()) return receivedProcId;
			receivedProcId = config.H();
			return "";
		}
		if (config.Uj("ReceivedMsgId")) {
			if (config.y()) return receivedMsgId;
			receivedMsgId = config.H();
			return "";
		}
		if (config.Uj("ReceivedStructData")) {
			if (config.y()) return receivedStructData;
			receivedStructData = config.H();
			return "";
		}
		if (config.Uj("ReceivedSDElementCount")) {
			if (config.y()) return receivedSdElements.Count.ToString();
			ResizeList(receivedSdElements, config.o());
			return "";
		}
		if (config.Uj("ReceivedSDElementIndex")) {
			if (config.y()) return receivedSdElementIndex.ToString();
			receivedSdElementIndex = config.o();
			if (receivedSdElementIndex >= receivedSdElements.Count) {
				receivedSdElementIndex = 0;
				throw new CpJ(202, "Invalid Index (SDElementIndex).");
			}
			return "";
		}
		if (config.Uj("ReceivedSDElementId")) {
			if (receivedSdElementIndex >= receivedSdElements.Count) throw new CpJ(202, "Invalid Index (SDElementIndex).");
			if (config.y()) return receivedSdElements[receivedSdElementIndex].e();
			receivedSdElements[receivedSdElementIndex].K(config.H());
			return "";
		}
		if (config.Uj("ReceivedSDParamCount")) {
			if (receivedSdElementIndex >= receivedSdElements.Count) throw new CpJ(202, "Invalid Index (SDElementIndex).");
			if (config.y()) return receivedSdElements[receivedSdElementIndex].R().ToString();
			receivedSdElements[receivedSdElementIndex].e(config.o());
			return "";
		}
		if (config.Uj("ReceivedSDParamName")) {
			if (receivedSdElementIndex >= receivedSdElements.Count) throw new CpJ(202, "Invalid Index (SDElementIndex).");
			CQm element = receivedSdElements[receivedSdElementIndex];
			int paramIndex = config.l();
			if (paramIndex >= element.R()) throw new CpJ(202, "Invalid Index (SDParamIndex).");
			if (config.y()) return element.R(paramIndex);
			receivedSdElements[receivedSdElementIndex].H(config.H(), paramIndex);
			return "";
		}
		if (config.Uj("ReceivedSDParamValue")) {
			if (receivedSdElementIndex >= receivedSdElements.Count) throw new CpJ(202, "Invalid Index (SDElementIndex).");
			CQm element = receivedSdElements[receivedSdElementIndex];
			int paramIndex = config.l();
			if (paramIndex >= element.R()) throw new CpJ(202, "Invalid Index (SDParamIndex).");
			if (config.y()) return element.s(paramIndex);
			receivedSdElements[receivedSdElementIndex].R(config.H(), paramIndex);
			return "";
		}
		if (config.Uj("TCPMessageDelimiter")) {
			if (config.y()) return tcpMessageDelimiter.ToString();
			tcpMessageDelimiter = config.o();
			return "";
		}
		if (config.Uj("UseIPv6")) {
			if (config.y()) return await base.Y(config);
			// In TCP mode the transport gets the setting as well, and the base class still
			// receives it afterwards.
			if (useTcp) await tcpTransport.D(config);
			return await base.Y(config);
		}
		// A name that matches none of the cases goes to the TCP transport in TCP mode and to the
		// base class otherwise.
		if (useTcp) return await tcpTransport.D(config);
		return await base.Y(config);
	}

	public async Task s(int facility, int severity, string message) {
		// Packs facility and severity into the syslog priority, for example facility 4 and
		// severity 2 give 4*8 | 2 = 34, which t decodes back as 34>>3 = 4 and 34&7 = 2.
		int priority = ((facility << 3) & 248) | (severity & 7);
		lm now = new lm();
		String format = "";
		if (syslogVersion == 1) {
			format = "yyyy-MM-ddTHH:mm:ss.fffZ";
		}
		else {
			lm stamp = useLocalTime ? now : now.u();
			// The old layout pads the day of month with a space rather than a zero, so a value
			// below 10 selects the "MMM  d" form.
			if (stamp.n() < 10) {
				format = "MMM  d HH:mm:ss";
			}
			else {
				format = "MMM dd HH:mm:ss";
			}
		}

		String timestamp = "";
		if (useLocalTime) {
			timestamp = now.l(format);
		}
		else {
			timestamp = now.u(format);
		}

		String host = "";
		try {
			// If looking up the host fails, an empty host is used and the message is still sent.
			if (useHostname) {
				host = JK.X();
			}
			else {
				host = rr();
				// An empty or all-zero local address falls back to JK.V().
				if (host.Length == 0 || host.Equals("0.0.0.0")) host = JK.V();
			}
		}
		catch (System.Exception) {
			host = "";
		}

		String packet;
		if (syslogVersion == 1) {
			// Empty version 1 fields are sent as "-", and structured data is built from sdElements
			// only when no raw StructData string was set.
			if (appName.Length == 0) appName = "-";
			if (procId.Length == 0) procId = "-";
			if (msgId.Length == 0) msgId = "-";
			if (structData.Length == 0) structData = BuildStructData();
			packet = "<" + priority.ToString() + ">1 " + timestamp + " " + host + " " + appName + " " + procId + " " + msgId + " " + structData;
			if (message.Length > 0) packet = packet + " " + message;
		}
		else {
			packet = "<" + priority.ToString() + ">" + timestamp + " " + host + " " + message;
		}

		// Sending activates the component on demand when it is not yet active.
		if (!mE()) await W(true);

		if (useTcp) {
			await tcpTransport.i(CpX.sr(packet, bjj.w()), tcpMessageDelimiter);
		}
		else {
			await mN(CpX.sr(packet, bjj.w()));
		}

		// Every outgoing field and SD element is cleared after the send, so they have to be set
		// again before each message.
		ResetOutgoing();
	}
	
	private bool IsValidTimestamp(String value) {
		if ("-".Equals(value)) return true;
		String[] formats = { "yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:ss.ffZ", "yyyy-MM-ddTHH:mm:ss.fffZ",
			"yyyy-MM-ddTHH:mm:ss.ffffffZ", "yyyy-MM-ddTHH:mm:ss.fffffffffZ", "yyyy-MM-ddTHH:mm:ss zzz" };
		try {
			// Succeeds on "-" or on any of the listed layouts; a parse failure is reported as a
			// CpJ and becomes false.
			lm.n(value, formats, false);
			return true;
		}
		catch (CpJ) {
			return false;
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
		this.receivedStructData = "";
		receivedSdElements.Clear();
		receivedSdElementIndex = 0;
	}

	private void ParseReceivedStructData() {
		// The received text is split at ']'. A piece of length 0 or 1 (such as the empty tail
		// after a final ']') is skipped, and each longer piece, minus its first character, becomes
		// one new element appended to receivedSdElements.
		String[] parts = CpX.sX(this.receivedStructData, "]");
		for (int index = 0; index < parts.Length; index++) {
			if (parts[index].Length <= 1) continue;
			CQm element = new CQm();
			element.H(CpX.sp(parts[index], 1));
			receivedSdElements.Add(element);
		}

	}
	
	private String BuildStructData() {
		// "-" is used as the placeholder when there are no elements; otherwise the elements' texts
		// are joined with no separator.
		if (sdElements.Count == 0) return "-";
		
		String result = "";
		for (int index = 0; index < sdElements.Count; index++) {
			result += sdElements[index].ToString();
		}
		return result;
	}
	
	private void ResizeList(System.Collections.Generic.List<CQm> list, int size) {
		int count = list.Count;
		// Example: with 3 elements, a size of 5 appends two empty CQm, while a size of 1 removes
		// the last two; a negative size makes RemoveRange throw.
		if (size >= count) {
			list.Capacity = size;
			for (int index = count; index < size; index++) {
				list.Add(new CQm());
			}
		}
		else {
			list.RemoveRange(size, count - size);
		}
	}
	
	public override async Task t(byte[] data, String sourceAddress, int sourcePort) {
		String text = CpX.sW(data, bjj.n());
		// The layout is chosen from raw bytes at positions 2-3, 3-4 or 4-5, so each possible
		// priority width can be recognised; a packet of 5 bytes or fewer is always handled as the
		// old layout.
		if (data.Length > 5 && ((data[2] == 0x3e && data[3] == 0x31) || (data[3] == 0x3e && data[4] == 0x31) || (data[4] == 0x3e && data[5] == 0x31))) {
			syslogVersion = 1;
		}
		else {
 			syslogVersion = 0;
		}
		
		if (syslogVersion == 1) {
			// rfc5424
			String[] fields = text.Split(new char[] { ' ' }, 7);
			// Too few fields is reported as an event with zeros, empty strings and wellFormed
			// false, with the raw bytes kept.
			if (fields.Length < 7) {
				x(0, 0, "", "", "", false, data, sourceAddress, sourcePort);
			}
			else {
				String header;
				String timestamp;
				String hostname;
				int priority = 0;
				bool wellFormed = false;
				
				header = fields[0];
				
				// The packet counts as well formed only when the header starts with '<' and ends
				// with ">1"; otherwise the priority stays 0.
				if (header[0] == '<' && header.EndsWith(">1", System.StringComparison.Ordinal)) {
					priority = y(CpX.sp(header, 1));
					wellFormed = true;
				}
				
				// Facility is masked to 0-31, so a code from 24 to 31 is reported with "<unknown
				// facility>" by x.
				int facility = (int)((priority >> 3) & 0x1f);
				int severity = (int)((priority) & 0x7);
				
				timestamp = fields[1];
				hostname = fields[2].Equals("-") ? "" : fields[2];
				receivedAppName = fields[3].Equals("-") ? "" : fields[3];
				receivedProcId = fields[4].Equals("-") ? "" : fields[4];
				receivedMsgId = fields[5].Equals("-") ? "" : fields[5];
				
				String message;
				message = "";
				
				// "- " means there is no structured data; a bare "- " with nothing after it is
				// marked malformed.
				if (fields[6].StartsWith("- ", System.StringComparison.Ordinal)) {
					receivedStructData = "";
					if (fields[6].Length < 3) wellFormed = false;
					else message = CpX.sp(fields[6], 2);
				}
				else {
					// Structured data ends at the first "] ", and the message starts two
					// characters after that. Example: "[a x=\"1\"] hi" gives data "[a x=\"1\"]"
					// and message "hi". With no "] ", a field ending in "]" is all structured data
					// with no message; anything else, including a lone "-", is malformed.
					int end = fields[6].IndexOf("] ", System.StringComparison.Ordinal);
					if (!(end > 0)) {
						if (fields[6].EndsWith("]", System.StringComparison.Ordinal)) {
							receivedStructData = fields[6];
							ParseReceivedStructData();
						}
						else {
							receivedStructData = "";
							wellFormed = false;
						}
					}
					else {
						receivedStructData = CpX.Z(fields[6], 0, end + 1);
						ParseReceivedStructData();
						if (fields[6].Length > 2) message = CpX.sp(fields[6], end + 2);
					}
				}
				
				// Even when the parse succeeds, a timestamp that IsValidTimestamp rejects turns
				// the event into the zeroed, not well formed form.
				if (wellFormed && IsValidTimestamp(fields[1])) {
					x(facility, severity, timestamp, hostname, message, true, data, sourceAddress, sourcePort);
				}
				else {
					x(0, 0, "", "", "", false, data, sourceAddress, sourcePort);
				}
				
				header = null;
				timestamp = null;
				hostname = null;
				message = null;
			}
			
			fields = null;
		}
		else {
			CpQ match;
			match = syslogPattern.y(text);
			if (match.s()) {
				int priority;
				// Group 1 holds at most three digits, so int.Parse cannot overflow here.
				priority = int.Parse(match.R(1));
				
				int facility = (int)((priority >> 3) & 0x1f);
				int severity = (int)((priority) & 0x7);

				String timestamp;
				timestamp = match.R(2);
				
				bool wellFormed = !match.e(3) && match.e(4) && match.e(5);
				
				String hostname;
				String message;
				hostname = match.R(6);
				message = match.R(7);
				
				if (timestamp == null) timestamp = "";
				if (hostname == null) hostname = "";
				if (message == null) message = "";
				
				x(facility, severity, timestamp, hostname, message, wellFormed, data, sourceAddress, sourcePort);
				
				timestamp = null;
				hostname = null;
				message = null;
			}
			else {
				x(0, 0, "", "", "", false, data, sourceAddress, sourcePort);
			}

			match = null;
		}
		// The received app name, process id, message id and SD elements are cleared once the event
		// has fired, so the owner can read them only while handling that event.
		ResetReceived();

	}
	
	public void x(int facility, int severity, String timestamp, String hostname, String message, bool wellFormed, byte[] rawData, String sourceAddress, int sourcePort) {
		if (owner != null) {
			String facilityText = "<unknown facility>";
			// Codes outside the name tables become "<unknown facility>" or "<unknown severity>"
			// instead of causing an index error.
			if (facility > -1 && facility < facilityNames.Length) {
				facilityText = facilityNames[facility];
			}
			
			String severityText = "<unknown severity>";
			if (severity > -1 && severity < severityNames.Length) {
				severityText = severityNames[severity];
			}
						
			owner.FirePacketIn(facility, facilityText, severity, severityText, timestamp, hostname, message, wellFormed, rawData, sourceAddress, sourcePort);
		}
	}

	public bool D() {
		return useTcp;
	}

	public void a(bool value) {
		// Each switch to true creates a new CQh, dropping any SSL settings made on an earlier
		// transport; the switch is refused while the component is active.
		if (this.mE()) throw new CpJ(117, "You cannot change the enable TCP when control is Active.");

		useTcp = value;

		if (useTcp) {
			tcpTransport = new CQh(owner, bjo, this);
		}
		else {
			tcpTransport = null;
		}
	}

	public bool e() {
		// When TCP is off, reads like this one return false or null instead of throwing.
		return tcpTransport != null && tcpTransport.y();
	}

	public void s(bool value) {
		if (this.mE()) throw new CpJ(117, "You cannot change the SSLEnabled when control is Active.");
		// SSL settings can only be changed while inactive, and only after UseTCP has created the
		// transport; otherwise error 117 or 702 is raised.
		if (tcpTransport == null) throw new CpJ(702, "Please set UseTCP to true before using the feature.");

		tcpTransport.p(value);
	}

	public hr a() {
		return tcpTransport == null ? null : tcpTransport.o();
	}
	
	public void M(hr value) {
		if (this.mE()) throw new CpJ(117, "You cannot change the SSLAcceptServerCert when control is Active.");
		if (tcpTransport == null) throw new CpJ(702, "Please set UseTCP to true before using the feature.");

		tcpTransport.n(value);
	}

	public bool H() {
		return tcpTransport != null && tcpTransport.R();
	}

	public void y(bool value) {
		if (this.mE()) throw new CpJ(117, "You cannot change the SSLAuthenticateClients when control is Active.");
		if (tcpTransport == null) throw new CpJ(702, "Please set UseTCP to true before using the feature.");

		tcpTransport.u(value);
	}

	public hr c() {
		return tcpTransport == null ? null : tcpTransport.M();
	}
	
	public void e(hr value) {
		if (this.mE()) throw new CpJ(117, "You cannot change the SSLCert when control is Active.");
		if (tcpTransport == null) throw new CpJ(702, "Please set UseTCP to true before using the feature.");

		tcpTransport.s(value);
	}

	public hr qy() {
		return tcpTransport == null ? null : tcpTransport.K();
	}
	
	}
}
