/*
 * Formats outgoing syslog-style messages and parses incoming ones, sending and receiving over the
 * base transport or, when TCP is switched on, over a separate duk channel. g builds either a
 * "<PRI>1 ..." packet with structured data (version 1) or a "<PRI>timestamp host message" packet
 * (version 0), and Q detects the format of each received packet and reports it through n to the
 * owning dBd. The settings dispatcher H reads and writes the outgoing and received fields, and any
 * setting it does not handle goes to the TCP channel or the base. The outgoing fields are cleared
 * after every send, and the received fields after every dispatch.
 */
using System.Threading.Tasks;
using System;
using System.Net;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Security.Cryptography;


namespace ipw240P {
	/// <summary>
	/// Uses two parallel sets of state: outgoing header fields and SD elements, which g consumes,
	/// and received ones, which Q fills and which are readable only while the PacketIn callback
	/// runs.
	/// </summary>
	internal sealed class duP : Bu {
		/// <summary>
		/// Cursor into sdElements for the SDElementId and SDParam* settings; it is reset to 0
		/// whenever the list is cleared.
		/// </summary>
		private int    sdElementIndex;
		private string appName;
		private string procId;
		private string msgId;
		private string structData;
		private int    receivedSdElementIndex;
		
		private string receivedAppName;
		private string receivedProcId;
		private string receivedMsgId;
		private string receivedStructData;
		/// <summary>
		/// Filled by ParseReceivedStructData during Q and emptied by ClearReceived once the packet
		/// has been reported.
		/// </summary>
		private List<dux> receivedSdElements = new List<dux>();

		private List<dux> sdElements = new List<dux>();
		
		
		/// <summary>
		/// Groups in order are priority (1 to 3 digits), the whole timestamp, day, optional year,
		/// optional extra time part, hostname and message; Q reads them by these positions.
		/// </summary>
		private static dxH syslogPattern = new dxH("<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? ([^ ]+)? (.*)", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
		/// <summary>
		/// Indexed by facility code; only 24 entries exist, so any facility from 24 to 31 is
		/// reported as unknown by n.
		/// </summary>
		private static string[]  facilityNames = new string[] { "Kernel","User-level","Mail System","System Daemons","Security/authorization","Internal","Line Printer Subsystem","Network News Subsystem","UUCP Subsystem","Clock Daemon","Security/Authorization","FTP","NTP Subsystem","Log Audit","Log Alert","Clock Daemon","Local Use 0","Local Use 1","Local Use 2","Local Use 3","Local Use 4","Local Use 5","Local Use 6","Local Use 7" };
		private static string[]  severityNames = new string[] { "Emergency: System Is Unusable","Alert: Action Must Be Taken Immediately","Critical Condition","Error Condition","Warning Condition","Notice: Normal But Significant Condition","Informational Message","Debug-level Messages" };
  	private bool useHostname = true;
  	private bool useLocalTime = false;
  	
  	/// <summary>
  	/// Passed unchanged to the TCP channel's send together with each packet.
  	/// </summary>
  	private int tcpMessageDelimiter = 0;

  	/// <summary>
  	/// Set only when the constructor's first argument is a dBd; while it is null, received packets
  	/// are parsed but never reported.
  	/// </summary>
  	private dBd owner = null;

  	private int version = 0;

  	private bool useTcp = false;

  	private duk tcpChannel = null;
  	
	/// <summary>
	/// Captures the owner before InitDefaults, so the defaults are applied with the owner already
	/// known.
	/// </summary>
	public duP(object af, object ai) : base(af, ai) {
		if (af is dBd) {
			this.owner = (dBd) af;
		}
		InitDefaults();
	}
	
	/// <summary>
	/// When TCP is on, the TCP channel is told first and the base afterwards, so both always see
	/// the same flag.
	/// </summary>
	public override void S(bool active) {
		if (useTcp) {
			this.tcpChannel.pI(active);
		}
		
		base.S(active);
	}
	
	
	public override async Task r() {
		InitDefaults();
	}
	
	/// <summary>
	/// Resets the flags, clears both field sets and applies the transport defaults; useTcp,
	/// tcpChannel and tcpMessageDelimiter are left as they are, so a reset keeps TCP mode. Any dxQ
	/// from the transport setters is swallowed, so a reset cannot fail on them.
	/// </summary>
	private void InitDefaults() {
  	useHostname = true;
  	useLocalTime = false;
  	version = 0;
		ClearOutgoing();
		ClearReceived();
		try {
			jf(0);
			tY(514);
			tm(514);
			I("255.255.255.255");
		} catch (dxQ) {
    }
	}
	
	/// <summary>
	/// Reports the TCP channel's state when TCP is on, otherwise the base's; g and the TCP and SSL
	/// setters all rely on this choice.
	/// </summary>
	public override bool jM() {
		if (useTcp) {
			return this.tcpChannel.n();
		} else {
			return base.jM();
		}
	}

	public override async Task f(bool active) {
		if (useTcp) {
			await this.tcpChannel.Ej(active);
		} else {
      await base.f(active);
		}
	}
	
	
	/// <summary>
	/// With TCP the base receives the port first and the TCP channel second, so both end up on the
	/// same port.
	/// </summary>
	internal override async Task jr(int port) {
		if (useTcp) {
			await base.jr(port);
			await this.tcpChannel.EN(port);
		} else {
			await base.jr(port);
		}
	}
	
	
	/// <summary>
	/// Dj() selects between reading and writing: when it is true the current value is returned as
	/// text, otherwise the value is stored and "" is returned.
	/// </summary>
	protected internal override async Task<string> H(dxV setting) {
		if (setting.u("UseHostname")) {
			if (setting.Dj()) {
				return this.useHostname + "";
			} else {
				this.useHostname = setting.DB();
				return "";
			}
		} else if (setting.u("UseLocalTime")) {
			if (setting.Dj()) {
				return this.useLocalTime + "";
			} else {
				this.useLocalTime = setting.DB();
				return "";
			}
		} else if (setting.u("Version")) {
			if (setting.Dj()) {
				return this.version + "";
			} else {
				this.version = setting.Dp();
				return "";
			}
		} else if (setting.u("AppName")) {
			if (setting.Dj()) {
				return this.appName;
			} else {
				this.appName = setting.Dy();
				return "";
			}
		} else if (setting.u("ProcId")) {
			if (setting.Dj()) {
				return this.procId;
			} else {
				this.procId = setting.Dy();
				return "";
			}
		} else if (setting.u("MsgId")) {
			if (setting.Dj()) {
				return this.msgId;
			} else {
				this.msgId = setting.Dy();
				return "";
			}
		} else if (setting.u("StructData")) {
			if (setting.Dj()) {
				return this.structData;
			} else {
				this.structData = setting.Dy();
				return "";
			}
		} else if (setting.u("SDElementCount")) {
			if (setting.Dj()) {
				return this.sdElements.Count + "";
			} else {
				// Grows the list with new empty elements or trims it from the end; see Resize.
				this.Resize(this.sdElements, setting.Dp());
				return "";
			}
		} else if (setting.u("SDElementIndex")) {
			if (setting.Dj()) {
				return this.sdElementIndex + "";
			} else {
				// An index at or past the count is reset to 0 before the error is thrown, so later
				// SD settings keep working on element 0 when it exists.
				this.sdElementIndex = setting.Dp();
				if (this.sdElementIndex >= this.sdElements.Count) {
					this.sdElementIndex = 0;
					throw new dxQ(202, "Invalid Index (SDElementIndex).");
				}

				return "";
			}
		} else if (setting.u("SDElementId")) {
			// Every SD element setting checks the cursor again, because SDElementCount may have
			// shrunk the list after the index was set.
			if (this.sdElementIndex >= this.sdElements.Count) {
				throw new dxQ(202, "Invalid Index (SDElementIndex).");
			} else if (setting.Dj()) {
				return this.sdElements[this.sdElementIndex].V();
			} else {
				this.sdElements[this.sdElementIndex].V(setting.Dy());
				return "";
			}
		} else if (setting.u("SDParamCount")) {
			if (this.sdElementIndex >= this.sdElements.Count) {
				throw new dxQ(202, "Invalid Index (SDElementIndex).");
			} else if (setting.Dj()) {
				return this.sdElements[this.sdElementIndex].X() + "";
			} else {
				this.sdElements[this.sdElementIndex].X(setting.Dp());
				return "";
			}
		} else if (setting.u("SDParamName")) {
			if (this.sdElementIndex >= this.sdElements.Count) {
				throw new dxQ(202, "Invalid Index (SDElementIndex).");
			}

			var element = this.sdElements[this.sdElementIndex];
			// QZ() supplies the parameter index; it is checked against the element's current
			// parameter count before it is used.
			var paramIndex = setting.QZ();

			if (paramIndex >= element.X()) {
				throw new dxQ(202, "Invalid Index (SDParamIndex).");
			} else if (setting.Dj()) {
				return element.J(paramIndex);
			} else {
				this.sdElements[this.sdElementIndex].MQ(setting.Dy(), paramIndex);
				return "";
			}
		} else if (setting.u("SDParamValue")) {
			if (this.sdElementIndex >= this.sdElements.Count) {
				throw new dxQ(202, "Invalid Index (SDElementIndex).");
			}

			var element = this.sdElements[this.sdElementIndex];
			var paramIndex = setting.QZ();

			if (paramIndex >= element.X()) {
				throw new dxQ(202, "Invalid Index (SDParamIndex).");
			} else if (setting.Dj()) {
				return element.w(paramIndex);
			} else {
				this.sdElements[this.sdElementIndex].MD(setting.Dy(), paramIndex);
				return "";
			}
		} else if (setting.u("ReceivedAppName")) {
			if (setting.Dj()) {
				return this.receivedAppName;
			} else {
				this.receivedAppName = setting.Dy();
				return "";
			}
		} else if (setting.u("ReceivedProcId")) {
			if (setting.Dj()) {
				return this.receivedProcId;
			} else {
				this.receivedProcId = setting.Dy();
				return "";
			}
		} else if (setting.u("ReceivedMsgId")) {
			if (setting.Dj()) {
				return this.receivedMsgId;
			} else {
				this.receivedMsgId = setting.Dy();
				return "";
			}
		} else if (setting.u("ReceivedStructData")) {
			if (setting.Dj()) {
				return this.receivedStructData;
			} else {
				this.receivedStructData = setting.Dy();
				return "";
			}
		} else if (setting.u("ReceivedSDElementCount")) {
			if (setting.Dj()) {
				return this.receivedSdElements.Count + "";
			} else {
				this.Resize(this.receivedSdElements, setting.Dp());
				return "";
			}
		} else if (setting.u("ReceivedSDElementIndex")) {
			if (setting.Dj()) {
				return this.receivedSdElementIndex + "";
			} else {
				this.receivedSdElementIndex = setting.Dp();
				if (this.receivedSdElementIndex >= this.receivedSdElements.Count) {
					this.receivedSdElementIndex = 0;
					throw new dxQ(202, "Invalid Index (SDElementIndex).");
				}

				return "";
			}
		} else if (setting.u("ReceivedSDElementId")) {
			if (this.receivedSdElementIndex >= this.receivedSdElements.Count) {
				throw new dxQ(202, "Invalid Index (SDElementIndex).");
			} else if (setting.Dj()) {
				return this.receivedSdElements[this.receivedSdElementIndex].V();
			} else {
				this.receivedSdElements[this.receivedSdElementIndex].V(setting.Dy());
				return "";
			}
		} else if (setting.u("ReceivedSDParamCount")) {
			if (this.receivedSdElementIndex >= this.receivedSdElements.Count) {
				throw new dxQ(202, "Invalid Index (SDElementIndex).");
			} else if (setting.Dj()) {
				return this.receivedSdElements[this.receivedSdElementIndex].X() + "";
			} else {
				this.receivedSdElements[this.receivedSdElementIndex].X(setting.Dp());
				return "";
			}
		} else if (setting.u("ReceivedSDParamName")) {
			if (this.receivedSdElementIndex >= this.receivedSdElements.Count) {
				throw new dxQ(202, "Invalid Index (SDElementIndex).");
			}

			var element = this.receivedSdElements[this.receivedSdElementIndex];
			var paramIndex = setting.QZ();

			if (paramIndex >= element.X()) {
				throw new dxQ(202, "Invalid Index (SDParamIndex).");
			} else if (setting.Dj()) {
				return element.J(paramIndex);
			} else {
				this.receivedSdElements[this.receivedSdElementIndex].MQ(setting.Dy(), paramIndex);
				return "";
			}
		} else if (setting.u("ReceivedSDParamValue")) {
			if (this.receivedSdElementIndex >= this.receivedSdElements.Count) {
				throw new dxQ(202, "Invalid Index (SDElementIndex).");
			}

			var element = this.receivedSdElements[this.receivedSdElementIndex];
			var paramIndex = setting.QZ();

			if (paramIndex >= element.X()) {
				throw new dxQ(202, "Invalid Index (SDParamIndex).");
			} else if (setting.Dj()) {
				return element.w(paramIndex);
			} else {
				this.receivedSdElements[this.receivedSdElementIndex].MD(setting.Dy(), paramIndex);
				return "";
			}
		} else if (setting.u("TCPMessageDelimiter")) {
			if (setting.Dj()) {
				return this.tcpMessageDelimiter + "";
			} else {
				this.tcpMessageDelimiter = setting.Dp();
				return "";
			}
		} else if (setting.u("UseIPv6")) {
			if (setting.Dj()) {
				return await base.H(setting);
			} else {
				if (this.useTcp) {
					await this.tcpChannel.EM(setting);
				}

				return await base.H(setting);
			}
		} else {
			// When TCP is on, every unhandled setting goes to the TCP channel alone and the base
			// never sees it.
			string result;
			if (this.useTcp) {
				result = await this.tcpChannel.EM(setting);
			} else {
				result = await base.H(setting);
			}

			return result;
		}
	}

	/// <summary>
	/// Example: facility 16 and severity 6 give (128 &amp; 248) | 6 = 134. The masks keep the
	/// facility within 0 to 31 and the severity within 0 to 7, whatever values come in.
	/// </summary>
	public async Task g(int facility, int severity, string message) {
		int priority = (facility << 3 & 248) | (severity & 7);
		TP now = new TP();
		string format = "";
		if (this.version == 1) {
			format = "yyyy-MM-ddTHH:mm:ss.fffZ";
		} else {
			TP stamp = this.useLocalTime ? now : now.A();
			// For version 0, when stamp.u() is below 10 a second space pads the single-digit day
			// specifier, so the day field stays two characters wide.
			if (stamp.u() < 10) {
				format = "MMM  d HH:mm:ss";
			} else {
				format = "MMM dd HH:mm:ss";
			}
		}

		string timestamp = "";
		// useLocalTime selects yr or yf on the same TP instance, so the timestamp matches the
		// stamp used to pick the format.
		if (this.useLocalTime) {
			timestamp = now.yr(format);
		} else {
			timestamp = now.yf(format);
		}

		string hostname = "";
		try {
			if (this.useHostname) {
				hostname = MM.f();
			} else {
				hostname = LK();
				if (hostname.Length == 0 || hostname.Equals("0.0.0.0")) hostname = MM.m();
			}
		} catch (Exception) {
			hostname = "";
		}

		string packet;
		if (this.version == 1) {
			// Empty version 1 header fields become "-" in the fields themselves; ClearOutgoing
			// resets them after a successful send.
			if (this.appName.Length == 0) this.appName = "-";
			if (this.procId.Length == 0) this.procId = "-";
			if (this.msgId.Length == 0) this.msgId = "-";
			// Explicit StructData takes precedence; otherwise the SD elements are concatenated, or
			// "-" is used when there are none.
			if (this.structData.Length == 0) this.structData = BuildStructData();
			packet = string.Concat(new string[] { "<", priority.ToString(), ">1 ", timestamp, " ", hostname, " ", this.appName, " ", this.procId, " ", this.msgId, " ", this.structData });
			if (message.Length > 0) packet = string.Concat(packet, " ", message);
		} else {
			packet = string.Concat(new string[] { "<", priority.ToString(), ">", timestamp, " ", hostname, " ", message });
		}

		// When jM is false, the transport is activated before the packet is sent.
		if (!this.jM()) {
			await this.f(true);
		}

		if (this.useTcp) {
			await this.tcpChannel.s(dxa.sg(packet, this.bgh.V()), this.tcpMessageDelimiter);
		} else {
			await this.jO(dxa.sg(packet, this.bgh.V()));
		}

		// Runs only after the send returns, so an exception while sending leaves the outgoing
		// fields and SD elements in place.
		ClearOutgoing();
	}

	/// <summary>
	/// Returns true for "-" or for any string TP.R accepts in one of the listed formats; only a dxQ
	/// from TP.R yields false, and any other exception reaches the caller.
	/// </summary>
	private bool IsValidTimestamp(string timestamp) {
		if ("-".Equals(timestamp)) return true;

		string[] formats = new string[] { "yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:ss.ffZ", "yyyy-MM-ddTHH:mm:ss.fffZ", "yyyy-MM-ddTHH:mm:ss.ffffffZ", "yyyy-MM-ddTHH:mm:ss.fffffffffZ", "yyyy-MM-ddTHH:mm:ss zzz" };

		try {
			TP.R(timestamp, formats, false);
			return true;
		} catch (dxQ) {
			return false;
		}
	}
		
	private void ClearOutgoing() {
		appName = "";
		procId = "";
		msgId = "";
		this.structData = "";
		this.sdElements.Clear();
		this.sdElementIndex = 0;
	}


	private void ClearReceived() {
		this.receivedAppName = "";
		receivedProcId = "";
		receivedMsgId = "";
		receivedStructData = "";
		this.receivedSdElements.Clear();
		receivedSdElementIndex = 0;
	}
	
	/// <summary>
	/// Splits on "]", skips pieces of one character or less, drops the first character of each
	/// remaining piece and hands it to a new dux through b. Elements are appended, so ClearReceived
	/// must run between packets.
	/// </summary>
	private void ParseReceivedStructData() {
		string[] parts = dxa.sQ(receivedStructData, "]");
		
		for (int i = 0; i < parts.Length; ++i) {
			if (parts[i].Length <= 1) {
				continue;
			}
			
			dux element = new dux();
			element.b(dxa.sa(parts[i], 1));
			this.receivedSdElements.Add(element);
		}
	}

	/// <summary>
	/// Concatenates the elements' ToString output with no separator and returns "-" for an empty
	/// list.
	/// </summary>
	private string BuildStructData() {
		if (this.sdElements.Count == 0) return "-";
		
		string result = "";
		
		for (int i = 0; i < this.sdElements.Count; ++i) {
			result = result + this.sdElements[i].ToString();
		}
		
		return result;
	}


	/// <summary>
	/// Shrinking removes elements from the end; growing keeps the existing ones and appends new
	/// empty dux instances. An equal count changes no elements.
	/// </summary>
	private void Resize(List<dux> list, int count) {
		int current = list.Count;
		
		if (count < current) {
			list.RemoveRange(count, (current - count));
		} else {
			list.Capacity = count;

			for (int i = current; i < count; ++i) {
				list.Add(new dux());
			}
		}
	}
	
	public override async Task Q(byte[] packet, string remoteHost, int remotePort) {
		string text = dxa.sh(packet, this.bgh.m());
		bool isVersion1;
		// Looks for ">1" right after a priority of 1, 2 or 3 digits, e.g. "<134>1 " has '>' at
		// index 4 and '1' at index 5; packets of 5 bytes or fewer are treated as version 0.
		if (packet.Length > 5) {
			isVersion1 = (packet[2] == '>' && packet[3] == '1') || (packet[3] == '>' && packet[4] == '1') || (packet[4] == '>' && packet[5] == '1');
		} else {
			isVersion1 = false;
		}

		int recvVersion; // the received message's format; the configured version stays as set
		if (isVersion1) {
			recvVersion = 1;
		} else {
			recvVersion = 0;
		}

		if (recvVersion == 1) {
			// At most seven pieces, so the seventh piece keeps the structured data and message
			// with their inner spaces.
			string[] parts = text.Split(new char[] { ' ' }, 7);
			if (parts.Length < 7) {
				// Too few fields: the packet is still reported, with zero codes, empty text and
				// conforms false.
				this.n(0, 0, "", "", "", false, packet, remoteHost, remotePort);
			} else {
				int priority = 0;
				bool conforms = false;
				string header = parts[0];
				// A header without "<...>1" leaves priority 0, which reports facility 0 and
				// severity 0 as nonconforming.
				if (header[0] == '<' && header.EndsWith(">1", StringComparison.Ordinal)) {
					priority = jy(dxa.sa(header, 1));
					conforms = true;
				}

				int facility = priority >> 3 & 31;
				int severity = priority & 7;
				string timestamp = parts[1];
				string hostname = parts[2].Equals("-") ? "" : parts[2];
				this.receivedAppName = parts[3].Equals("-") ? "" : parts[3];
				this.receivedProcId = parts[4].Equals("-") ? "" : parts[4];
				this.receivedMsgId = parts[5].Equals("-") ? "" : parts[5];
				string message = "";
				// "- " means no structured data; when nothing follows it, the message is empty and
				// the packet counts as nonconforming.
				if (parts[6].StartsWith("- ", StringComparison.Ordinal)) {
					this.receivedStructData = "";
					if (parts[6].Length < 3) conforms = false; else message = dxa.sa(parts[6], 2);
				} else {
					// The structured data ends at the first "] "; a piece that has no such pair
					// but ends with "]" is taken whole as structured data with no message.
					int end = parts[6].IndexOf("] ", StringComparison.Ordinal);
					if (end <= 0) {
						if (parts[6].EndsWith("]", StringComparison.Ordinal)) {
							this.receivedStructData = parts[6];
							ParseReceivedStructData();
						} else {
							this.receivedStructData = "";
							conforms = false;
						}
					} else {
						this.receivedStructData = dxa.t(parts[6], 0, end + 1);
						ParseReceivedStructData();
						if (parts[6].Length > 2) message = dxa.sa(parts[6], end + 2);
					}
				}

				// Even a nonconforming version 1 packet has already filled the received fields,
				// but the report then carries only zero codes and empty strings.
				if (conforms && IsValidTimestamp(parts[1])) {
					this.n(facility, severity, timestamp, hostname, message, true, packet, remoteHost, remotePort);
				} else {
					this.n(0, 0, "", "", "", false, packet, remoteHost, remotePort);
				}
			}
		} else {
			dxB match = syslogPattern.b(text);
			if (match.QZ()) {
				// The pattern allows at most three digits, so the parse cannot overflow; e.g. 999
				// gives facility 124 & 31 = 28, which n reports as unknown.
				int priority = int.Parse(match.X(1));
				int facility = priority >> 3 & 31;
				int severity = priority & 7;
				string timestamp = match.X(2);
				bool conforms = !match.V(3) && match.V(4) && match.V(5);
				string hostname = match.X(6);
				string message = match.X(7);
				// Unmatched optional groups are replaced with "" so the handler never receives
				// null text.
				if ((object)timestamp == null) timestamp = "";
				if ((object)hostname == null) hostname = "";
				if ((object)message == null) message = "";
				this.n(facility, severity, timestamp, hostname, message, conforms, packet, remoteHost, remotePort);
			} else {
				this.n(0, 0, "", "", "", false, packet, remoteHost, remotePort);
			}
		}

		// Runs after the report, so the Received* settings can be read only from within the
		// PacketIn handler.
		ClearReceived();
	}

  /// <summary>
  /// Maps the codes to names with bounds checks, so an out-of-range code yields "&lt;unknown
  /// ...&gt;" instead of an exception.
  /// </summary>
  public void n(int facility, int severity, string timestamp, string hostname, string message, bool conforms, byte[] packet, string remoteHost, int remotePort) {
    if (this.owner != null) {
      string facilityName = "<unknown facility>";
      if (facility > -1 && facility < facilityNames.Length) {
        facilityName = facilityNames[facility];
      }
      
      string severityName = "<unknown severity>";
      if (severity > -1 && severity < severityNames.Length) {
        severityName = severityNames[severity];
      }
      
      this.owner.FirePacketIn(facility, facilityName, severity, severityName, timestamp, hostname, message, conforms, packet, remoteHost, remotePort);
    }
  }
  
  public bool EN() {
    return this.useTcp;
  }
  
  
  /// <summary>
  /// Enabling creates a new duk each time and replaces any channel already there, so TCP and SSL
  /// settings made earlier are lost; disabling drops the channel.
  /// </summary>
  public void X(bool enabled) {
    if (this.jM()) throw new dxQ(117, "You cannot change the enable TCP when control is Active.");
    this.useTcp = enabled;
    if (this.useTcp) {
      this.tcpChannel = new duk(this.owner, this.bgm, this);
    } else {
      this.tcpChannel = null;
    }
  }
  
  
  public bool Ey() {
    return (this.tcpChannel != null) && this.tcpChannel.V();
  }
  
  
  /// <summary>
  /// The SSL setters require an inactive control (error 117) and an existing TCP channel (error
  /// 702), in that order.
  /// </summary>
  public void k(bool enabled) {
    if (this.jM()) throw new dxQ(117, "You cannot change the SSLEnabled when control is Active.");
    if (this.tcpChannel == null) throw new dxQ(702, "Please set UseTCP to true before using the feature.");
    this.tcpChannel.pK(enabled);
  }

  /// <summary>
  /// The SSL getters return null or false when there is no TCP channel, instead of throwing like
  /// the setters.
  /// </summary>
  public WH EB() {
    return (this.tcpChannel == null) ? null : this.tcpChannel.P();
  }
	
	public void q(WH cert) {
    if (this.jM()) throw new dxQ(117, "You cannot change the SSLAcceptServerCert when control is Active.");
    if (this.tcpChannel == null) throw new dxQ(702, "Please set UseTCP to true before using the feature.");
    this.tcpChannel.EU(cert);
	}
	
	
	public bool Ep() {
    return (this.tcpChannel != null) && this.tcpChannel.q();
	}
	

	public void P(bool enabled) {
    if (this.jM()) throw new dxQ(117, "You cannot change the SSLAuthenticateClients when control is Active.");
    if (this.tcpChannel == null) throw new dxQ(702, "Please set UseTCP to true before using the feature.");
    this.tcpChannel.pZ(enabled);
	}

	public WH EE() {
		return (this.tcpChannel == null) ? null : this.tcpChannel.X();
	}
	
	public void n(WH cert) {
    if (this.jM()) throw new dxQ(117, "You cannot change the SSLCert when control is Active.");
    if (this.tcpChannel == null) throw new dxQ(702, "Please set UseTCP to true before using the feature.");
    this.tcpChannel.pL(cert);
	}
	

	public WH EQ() {
		return (this.tcpChannel == null) ? null : this.tcpChannel.k();
	}
}

}
