/*
 * Sends one MX query for a domain over the base transport and parses the reply to find the mail
 * server with the lowest preference value. Query builds the packet and sends it. When a timeout is
 * set, Query then waits on syncRoot until ProcessResponse, RaiseResponse or HandleError clears
 * pendingRequestId, so the caller reads resultHost and statusMessage right after it returns. Each
 * MX record is also passed to the owning component through RaiseResponse. Initialize takes the
 * server from the system configuration on Windows and falls back to two registry keys; ResetState
 * runs it again.
 */
using IPWorks.KeyChecks;
using System;

namespace KerberosClient {
	internal class DnsClient:CredentialCacheBase {
		public const int DnsBusyErrorCode = 530;
		private const int DefaultDnsPort = 53;
		/// <summary>
		/// Id of the query a blocked caller is waiting for: 0 means idle, and -1 means a reply is
		/// being parsed and the wake-up is held back until all answers are read.
		/// </summary>
		private int pendingRequestId;
		private MxComponent owner;
		private string resultHost = "";
		private string queryName = "";
		/// <summary>
		/// Id put on the next query; Query and SetRequestId keep it within 1..32767.
		/// </summary>
		protected internal int requestId = 1;
		private string statusMessage = "";
		public DnsClient(Object component, Object parent):base(component, parent) {
			if (component is MxComponent) {
				owner = (MxComponent) component;
			}
			Initialize();
		}
		public override void ResetState() {
			Initialize();
		}
		private void Initialize() {
			resultHost = "";
			queryName = "";
			requestId = 1;
			pendingRequestId = 0;
			statusMessage = "";
			SetTimeout(60);
			try {
				SetPort(DefaultDnsPort);
				// Under Mono no server is set here. Elsewhere the system resolver's server is
				// tried first, and the registry keys only if that fails. Any MailException from
				// setting the port or server is swallowed, so construction always completes.
				if (Type.GetType("Mono.Runtime") == null && !LoadSystemDnsServer()) {
					if (!LoadServerFromRegistry("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters")) {
						LoadServerFromRegistry("System\\CurrentControlSet\\Services\\VxD\\MSTCP");
					}
				}
			} catch (MailException) {
				//ignore
			}
		}
		private bool LoadServerFromRegistry(string keyPath) {
			if (PlatformInfo.IsWindows()) {
				string servers = NetworkConfig.GetNameServerFromRegistry(keyPath);
				if (servers.Length > 0) {
					// Only the first entry of a space- or comma-separated list is used; a value
					// "ns1 ns2" selects ns1.
					string[] parts = servers.Split(new char[] {' ', ','});
					SetServer(parts[0]);
					return true;
				}
			}
			return false;
		}
		private bool LoadSystemDnsServer() {
			if (PlatformInfo.IsWindows()) {
				string server = NetworkConfig.GetDnsServer();
				if (server != null) {
					SetServer(server);
					return true;
				}
			}
			return false;
		}
		public void Query(string domain) {
			lock (syncRoot) {
				// A null or empty domain cancels: the state is cleared and the transport is
				// deactivated. CancelQuery relies on this.
				if (domain == null || domain.Length == 0) {
					resultHost = "";
					statusMessage = "";
					pendingRequestId = 0;
					try {
						SetActive(false);
					} catch (MailException) {
						//ignore
					}
					return;
				}
				// Only one query may be outstanding; a second caller gets DnsBusyErrorCode.
				if (pendingRequestId != 0) {
					throw new MailException(DnsBusyErrorCode, "Busy performing current action.");
				}
				// With a zero timeout no id is recorded, so the wait loop below is skipped and the
				// call returns right after sending. Results then arrive only through events.
				if (timeout > 0) {
					pendingRequestId = requestId;
				}
			}
			resultHost = "";
			statusMessage = "";
			queryName = domain;
			byte[] nameBytes = TextUtil.GetAsciiBytes(domain);
			int start = domain.LastIndexOf('@') + 1;
			// Size is 12 header bytes, plus the encoded name (its length plus 2, for the leading
			// length byte and the root zero, with the dots turned into length bytes), plus 4 for
			// type and class. For mail.example.com, 16 characters, that is 34 bytes.
			byte[] packet = new byte[13 + domain.Length - start + 5];
			int pos = 0;
			packet[pos++] = (byte) (requestId >> 8);
			packet[pos++] = (byte) (requestId & 255);
			// The flags ask for recursion; the question count is 1 and the answer, authority and
			// additional counts are 0.
			packet[pos++] = 1;
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 1;
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 0;
			int dot;
			// Each dot-separated label is written as a length byte followed by its ASCII bytes.
			do {
				dot = domain.IndexOf('.', start);
				int labelLength;
				if (dot == -1) {
					labelLength = domain.Length - start;
				} else {
					labelLength = dot - start;
				}
				packet[pos++] = (byte) labelLength;
				ArrayHelper.Copy(nameBytes, start, packet, pos, labelLength);
				pos += labelLength;
				start = dot + 1;
			} while (dot != -1);
			// Root terminator, then query type 15 (MX) and class 1 (IN).
			packet[pos++] = 0;
			packet[pos++] = 0;
			packet[pos++] = 15;
			packet[pos++] = 0;
			packet[pos++] = 1;
			// The next id wraps within 15 bits and skips 0, which means idle: 32767 becomes 32768
			// & 32767 = 0, then 1.
			requestId++;
			requestId &= 32767;
			if (requestId == 0) {
				requestId++;
			}
			try {
				long startTime = ArrayHelper.GetTickCount();
				if (!IsActive()) {
					SetActive(true);
				}
				SendBytes(packet);
				lock (syncRoot) {
					// Waits until a reply handler clears pendingRequestId or the transport goes
					// inactive. The deadline is measured from the send time, so wake-ups without a
					// reply don't extend it.
					while (IsActive() && pendingRequestId != 0) {
						int remaining = (int) (startTime + timeout * timeoutUnit - ArrayHelper.GetTickCount());
						if (remaining <= 0) {
							throw new MailException(201, "Timeout.");
						}
						WaitFor(remaining);
					}
				}
			}
			finally {
				lock (syncRoot) {
					// Cleared even on timeout or exception, so the next Query is not rejected as
					// busy.
					pendingRequestId = 0;
				}
			}
		}
		internal override void CancelQuery() {
			Query(null);
		}
		public int GetPort() {
			return GetRemotePort();
		}
		public void SetPort(int port) {
			SetRemotePort(port);
		}
		public string GetServer() {
			return GetRemoteHost();
		}
		public virtual void SetServer(string server) {
			SetRemoteHost(server);
		}
		public string GetQueryName() {
			return queryName;
		}
		public bool IsIdle() {
			return pendingRequestId == 0;
		}
		public string GetResultHost() {
			return resultHost;
		}
		public int GetRequestId() {
			lock (syncRoot) {
				return requestId;
			}
		}
		public void SetRequestId(int id) {
			lock (syncRoot) {
				// 0 is reserved for idle and ids wrap at 15 bits, hence the range 1..32767.
				if (id < 1 || id > 32767) {
					throw new MailException(202, "RequestId out of range.");
				}
				requestId = id;
			}
		}
		public virtual string GetStatusMessage() {
			return statusMessage;
		}
		/// <summary>
		/// Reads a possibly compressed DNS name at offset into name. Returns the offset where the
		/// caller resumes: just past the zero byte, or 2 past the first compression pointer.
		/// Truncated data returns data.Length.
		/// </summary>
		private int ReadName(byte[] data, int offset, TextBuffer name) {
			if (offset >= data.Length) {
				return data.Length;
			}
			int next = 0;
			int lowest = offset;
			while (offset < data.Length && data[offset] != 0) {
				// A byte with either of the top two bits set starts a pointer; its low 14 bits
				// give the target offset.
				if ((data[offset] & 192) > 0) {
					if (offset + 1 >= data.Length) {
						return data.Length;
					}
					int target = TextUtil.ReadInt(data, offset, 2) & 16383;
					// compression pointers must refer to an earlier part of the message
					if (target >= lowest) {
						return next > 0 ? next : data.Length;
					}
					// Each target must lie below the previous one, so chains of pointers end
					// instead of looping.
					lowest = target;
					// Only the first pointer fixes where the caller resumes; later jumps stay
					// inside the data it points to.
					if (next == 0) {
						next = offset + 2;
					}
					offset = target;
				} else {
					int labelLength = data[offset];
					// A label that runs past the end stops the read, keeping whatever was appended
					// so far.
					if (offset + 1 + labelLength > data.Length) {
						return next > 0 ? next : data.Length;
					}
					if (name.Length > 0) {
						name.AppendChar('.');
					}
					name.Append(TextUtil.GetString(data, offset + 1, labelLength));
					offset += labelLength + 1;
				}
			}
			if (next <= 0) {
				return Math.Min(offset + 1, data.Length);
			}
			return next;
		}
		/// <summary>
		/// Error codes set statusMessage and raise a single response carrying the question name.
		/// Code 0 walks the question and answer sections.
		/// </summary>
		public override void ProcessResponse(byte[] data, string host, int port) {
			TextBuffer domainName = new TextBuffer();
			if (data.Length < 12) {
				return;
			}
			int responseId = TextUtil.ReadInt(data, 0, 2);
			int responseCode = data[3] & 15;
			int offset = 12;
			bool authoritative = false;
			switch (responseCode) {
			case 1:
				statusMessage = "Format error";
				break;
			case 2:
				statusMessage = "Server failure";
				break;
			case 3:
				statusMessage = "Name error";
				break;
			case 4:
				statusMessage = "Not implemented";
				break;
			case 5:
				statusMessage = "Refused";
				break;
			default:
				statusMessage = "Unknown Error";
				break;
			case 0:
				int questionCount = TextUtil.ReadInt(data, 4, 2);
				int answerCount = TextUtil.ReadInt(data, 6, 2);
				TextUtil.ReadInt(data, 8, 2);
				TextUtil.ReadInt(data, 10, 2);
				// A reply with no answers still raises one response, with status 100, so a waiting
				// Query is released through RaiseResponse. domainName is still empty here because
				// the question has not been read yet.
				if (answerCount == 0) {
					statusMessage = "No mail servers were found.";
					RaiseResponse(responseId, domainName.GetText(), "", 0, 0, 100, statusMessage, authoritative);
					return;
				}
				string bestHost;
				int bestPreference;
				// Each question is a name followed by 4 bytes of type and class, which are
				// skipped.
				for (int i = 0; i < questionCount; i++) {
					offset = ReadName(data, offset, domainName) + 4;
				}
				bestHost = "";
				bestPreference = 65535;
				// For the awaited reply, pendingRequestId becomes -1. The per-record RaiseResponse
				// calls below then cannot match it and wake the caller before resultHost is set.
				bool deferSignal = (responseId != 0 && responseId == pendingRequestId);
				if (deferSignal) {
					pendingRequestId = -1;
				}
				for (int i = 0; i < answerCount; i++) {
					TextBuffer hostName = new TextBuffer();
					offset = ReadName(data, offset, hostName);
					// A record header needs 10 bytes (type, class, TTL, length); a shorter
					// remainder ends parsing with what was found so far.
					if (offset + 10 > data.Length) {
						break;
					}
					int recordType = TextUtil.ReadInt(data, offset, 2);
					offset += 2;
					int recordClass = TextUtil.ReadInt(data, offset, 2);
					offset += 2;
					int ttl = TextUtil.ReadInt(data, offset, 4);
					offset += 4;
					int dataLength = TextUtil.ReadInt(data, offset, 2);
					offset += 2;
					// Only MX records of class IN are used. Their data is a 2-byte preference
					// followed by the exchange name; the lower preference wins and ties keep the
					// first record seen.
					if (recordType == 15 && recordClass == 1 && offset + 2 < data.Length) {
						int preference = TextUtil.ReadInt(data, offset, 2);
						hostName = new TextBuffer();
						ReadName(data, offset + 2, hostName);
						if (preference < bestPreference) {
							bestPreference = preference;
							bestHost = hostName.GetText();
						}
						RaiseResponse(responseId, domainName.GetText(), hostName.GetText(), preference, ttl, responseCode, "OK", authoritative);
					}
					// Advances by the declared data length whatever the type, so records that are
					// not MX are skipped.
					offset += dataLength;
				}
				resultHost = bestHost;
				statusMessage = "OK";
				// Releases the caller only after resultHost and statusMessage hold their final
				// values.
				if (deferSignal && pendingRequestId == -1) {
					pendingRequestId = 0;
					PlatformHelper.PulseAll(syncRoot);
				}
				return;
			}
			// The question name is read only so it can be reported with the error.
			ReadName(data, offset, domainName);
			RaiseResponse(responseId, domainName.GetText(), "", 0, 0, responseCode, statusMessage, authoritative);
		}
		public virtual int GetMaxRetries() {
			return 0;
		}
		/// <summary>
		/// Wakes the blocked Query when the id matches the awaited one, then forwards the data to
		/// the owner, if there is one.
		/// </summary>
		public virtual void RaiseResponse(int responseId, string domain, string mailServer, int preference, int ttl, int statusCode, string message, bool authoritative) {
			if (responseId == pendingRequestId) {
				pendingRequestId = 0;
				PlatformHelper.PulseAll(syncRoot);
			}
			if (owner != null) {
				owner.FireResponse(responseId, domain, mailServer, preference, ttl, statusCode, message, authoritative);
			}
		}
		public override void HandleError(int errorCode, string description) {
			// Clearing the id lets the wait loop in Query exit the next time it checks.
			pendingRequestId = 0;
			if (owner != null) {
				owner.FireError(errorCode, description);
			}
		}
	}
}
