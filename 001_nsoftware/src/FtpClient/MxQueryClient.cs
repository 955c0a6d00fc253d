/*
 * Looks up the mail exchanger for a domain or email address by building a DNS MX query, sending it
 * to a name server, and waiting until the reply is parsed or a timeout passes. Reset finds a
 * default name server from the system or registry. QueryMxAsync encodes the packet and polls while
 * pendingRequestId is nonzero. ParseResponseAsync, OnResponse and OnError clear that id and pulse
 * SyncRoot to end the wait. mailHost and errorText hold the result, and requestId rolls over
 * within 1..32767.
 */
using System;
using System.Text;
using FtpLogging;
using FtpClient;
namespace FtpClient {
	internal class MxQueryClient : ConnectionBase {
		public const int BusyErrorCode = 530;

		/// <summary>
		/// Id of the query being awaited. Zero means idle, and -1 marks a reply that is still being
		/// parsed.
		/// </summary>
		int pendingRequestId;
		IDnsResponseEvents events;

		/// <summary>
		/// Answer with the lowest MX preference from the last reply, or empty.
		/// </summary>
		string mailHost = "";
		string domainName = "";
		/// <summary>
		/// Id for the next query, kept in 1..32767 by QueryMxAsync and SetRequestId.
		/// </summary>
		protected internal int requestId = 1;


		private const int DnsPort = 53;
		string errorText = "";


		public override async System.Threading.Tasks.Task InitializeAsync() {
			await System.Threading.Tasks.Task.CompletedTask;

			Reset();
		}

		/// <summary>
		/// The owner gets response and error events only if it implements IDnsResponseEvents.
		/// </summary>
		public MxQueryClient(object owner, object settings) : base(owner, settings) { if(owner is IDnsResponseEvents) { events = (IDnsResponseEvents) owner; } Reset(); }
		void Reset() {
			mailHost = "";
			domainName = "";
			requestId = 1;
			pendingRequestId = 0;
			errorText = "";
			SetTimeoutValue(60);
			// Tries the system name server first, then the Tcpip Parameters key, then the MSTCP
			// key, stopping at the first success. An OAuthException is swallowed so the client is
			// still built with no server set.
			try {
				SetTimeout(DnsPort);
				// Server discovery is skipped when the Mono runtime type is present.
				if (Type.GetType("Mono.Runtime") == null) {
					if (!TrySetDnsServerFromSystem()) {
						if (!TrySetDnsServerFromRegistry("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters")) { TrySetDnsServerFromRegistry("System\\CurrentControlSet\\Services\\VxD\\MSTCP"); }
					}
				}
			} catch (OAuthException) { }
		}
		bool TrySetDnsServerFromRegistry(string keyPath) {
			if (Defaults.IsWindows()) {
				string servers = DnsApiLib.ReadNameServers(keyPath);
				if (servers.Length > 0) {
					// Only the first server of a space- or comma-separated list is used.
					string[] parts = servers.Split(' ', ',');
					SetDnsServer(parts[0]);
					return true;
				}
			}
			return false;
		}

		bool TrySetDnsServerFromSystem() {
			if (Defaults.IsWindows()) {
				string server = DnsApiLib.GetNameServer();
				if (server != null) {
					SetDnsServer(server);
					return true;
				}
			}
			return false;
		}

		public async System.Threading.Tasks.Task QueryMxAsync(string domain) {
			byte[] request;

			// A null or empty domain takes the else branch, which clears results and deactivates
			// the connection without sending.
			if ((domain != null) && (domain.Length > 0)) {
				// Refuses a second query while one is pending.
				if (pendingRequestId != 0) { throw new OAuthException(BusyErrorCode, "Busy performing current action."); }

				// With a zero timeout, pendingRequestId stays 0, so the wait loop below never runs
				// and the call returns after sending.
				if (TimeoutValue > 0) {
					pendingRequestId = requestId;
				}
				mailHost = "";
				errorText = "";
				domainName = domain;

				//format request
				byte[] nameBytes = StringUtil.GetBytes(domain);
				int start = domain.LastIndexOf('@') + 1;
				// Twelve header bytes, the name plus two bytes (a leading length byte and a final
				// zero), and four bytes of type and class. For "a.bc" that is 12 + 6 + 4 = 22.
				request = new byte[13 + domain.Length - start + 5];
				int pos = 0;

				//ID
				request[pos++] = (byte)(requestId >> 8);
				request[pos++] = (byte)(requestId & 255);

				//options
				request[pos++] = 1;
				request[pos++] = 0;

				//Num Questions
				request[pos++] = 0;
				request[pos++] = 1;

				//Num Answers
				request[pos++] = 0;
				request[pos++] = 0;

				//Num Authority
				request[pos++] = 0;
				request[pos++] = 0;

				//Num Additional
				request[pos++] = 0;
				request[pos++] = 0;

				//DNS Question Name
				int dot, labelLength;
				// Each label is written as a length byte followed by its characters, so "a.bc"
				// becomes 1 'a' 2 'b' 'c'.
				do {
					dot = domain.IndexOf('.', start);
					if (dot == -1) {
						labelLength = domain.Length - start;
					} else {
						labelLength = dot - start;
					}
					request[pos++] = (byte)labelLength;
					Array.Copy(nameBytes, start, request, pos, labelLength);
					pos += labelLength;
					start = dot + 1;
				} while (dot != -1);
				request[pos++] = 0;

				//DNS Question Type
				request[pos++] = 0;
				request[pos++] = 15;

				//DNS Question Class
				request[pos++] = 0;
				request[pos++] = 1;

				requestId = requestId + 1;
				// The id wraps within 15 bits, and 0 is skipped: 32767 + 1 masks to 0, which
				// becomes 1.
				requestId = requestId & 0x7FFF;
				if (requestId == 0) {
					requestId = requestId + 1;
				}
			} else {
				mailHost = "";
				errorText = "";
				pendingRequestId = 0;
				try {
					await SetActiveAsync(false);
				} catch (OAuthException) { }
				return;
			}
			long now, lastTime;

			try {
				lastTime = Clock.GetTickCount();
				if (!IsActive()) { await SetActiveAsync(true); }
				await SendAsync(request);

				// Waits until a parse, response or error clears pendingRequestId, or until the
				// time left from lastTime runs out.
				while (IsActive() && (pendingRequestId != 0)) {
					now = Clock.GetTickCount();
					int remaining = (int) (lastTime + TimeoutValue*TimeoutScale - now);
					if (remaining <= 0) { throw new OAuthException(201, "Timeout."); }
					await WaitForDataAsync(remaining);
				}
			}
			finally
			{
				// Always clears the pending id, so a timeout or send failure does not leave later
				// queries rejected as busy.
				lock (SyncRoot) {
					this.pendingRequestId = 0;
				}
			}
		}

		internal override async System.Threading.Tasks.Task ResolveDefaultAsync() {
			await QueryMxAsync(null);
		}

		public override async System.Threading.Tasks.Task ParseResponseAsync(byte[] response, string remoteHost, int remotePort) {
			await System.Threading.Tasks.Task.CompletedTask;

			FtpLogging.TextBuilder questionName = new FtpLogging.TextBuilder();
			if (response.Length >= 12) {
				int id = StringUtil.ReadInt(response, 0, 2);
				// The response code is the low four bits of the fourth header byte.
				int rcode = response[3]&0x0f;
				int offset = 12;
				bool flag = false;

				if (rcode > 0) {
					switch(rcode) {
						case 1:
							this.errorText = "Format error";
							break;
						case 2:
							this.errorText = "Server failure";
							break;
						case 3:
							this.errorText = "Name error";
							break;
						case 4:
							this.errorText = "Not implemented";
							break;
						case 5:
							this.errorText = "Refused";
							break;
						default:
							this.errorText = "Unknown Error";
							break;
					}
					// On an error code, only the question name is read for the event.
					ReadName(response, offset, questionName);
					OnResponse(id, questionName.GetText(), "", 0, 0, rcode, this.errorText, flag);
				} else {
					int questionCount = StringUtil.ReadInt(response, 4, 2); //num questions
					int answerCount = StringUtil.ReadInt(response, 6, 2); //num answers
					StringUtil.ReadInt(response, 8, 2); //num authority
					StringUtil.ReadInt(response, 10, 2); //num additional

					if (answerCount == 0) {
						this.errorText = "No mail servers were found.";
						OnResponse(id, questionName.GetText(), "", 0, 0, 100, this.errorText, flag);
					} else {
						int i;

						// Question entries are skipped by reading each name plus four bytes of
						// type and class.
						for (i = 0; i < questionCount; i++) {
							offset = ReadName(response, offset, questionName);
							offset += 4;
						}

						string bestHost = "";
						int bestPreference = 0xFFFF;
						// Setting -1 stops OnResponse, called once per answer, from releasing the
						// waiter before mailHost is stored. The waiter is released only after the
						// loop.
						bool deferSignal = (id != 0 && id == this.pendingRequestId);
						if (deferSignal) {
							this.pendingRequestId = -1;
						}

						for (i = 0; i < answerCount; i++)
						{
							FtpLogging.TextBuilder answerName = new FtpLogging.TextBuilder();
							offset = ReadName(response, offset, answerName);
							// Stops if the fixed ten bytes of type, class, TTL and length would
							// run past the packet.
							if (offset + 10 > response.Length) { break; }
							int type = StringUtil.ReadInt(response, offset, 2);//type
							offset += 2;
							int recordClass = StringUtil.ReadInt(response, offset, 2);//class
							offset += 2;
							int ttl = StringUtil.ReadInt(response, offset, 4);//ttl
							offset += 4;
							int length = StringUtil.ReadInt(response, offset, 2);//length
							offset += 2;

							if ((type == 15) && (recordClass == 1) && (offset + 2 <= response.Length))
							{
								int preference = StringUtil.ReadInt(response, offset, 2);
								answerName = new FtpLogging.TextBuilder();
								ReadName(response, (offset +2), answerName);
								// Lower preference wins, and the first answer is kept on ties.
								// Preferences 20 then 10 select the second host.
								if (preference < bestPreference) { bestPreference = preference; bestHost = answerName.GetText(); }
								OnResponse(id, questionName.GetText(), answerName.GetText(), preference, ttl, rcode, "OK", flag);
							}
							// Skips by the declared data length, whatever the record type.
							offset += length;
						}
						mailHost = bestHost;
						this.errorText = "OK";
						if (deferSignal && this.pendingRequestId == -1) {
							this.pendingRequestId = 0;
							ArrayUtil.PulseAll(this.SyncRoot);
						}
					}
				}
			}
		}

		private int ReadName(byte[] data, int offset, FtpLogging.TextBuilder name) {
			if (offset >= data.Length) { return data.Length; }

			int next = 0;
			int jumps = 0;
			while (data[offset] != 0) {
				// A byte with either top bit set starts a two-byte pointer whose low 14 bits give
				// the new offset.
				if ((data[offset]&192) > 0) {
					if (offset + 1 >= data.Length) { return data.Length; }
					// Records the position after the first pointer, which is where the caller
					// continues.
					if (next == 0) { next = offset + 2; }
					int target = StringUtil.ReadInt(data, offset, 2) & 16383;
					// Limits jumps to the packet length so pointer loops end.
					if (++jumps > data.Length || target >= data.Length) { return (next > 0) ? next : data.Length; }
					offset = target;
				} else  {
					int labelLength = data[offset];
					// A label running to or past the end stops reading. The function returns the
					// saved position or the packet length, and the caller's bounds checks then
					// fail.
					if (offset + 1 + labelLength >= data.Length) { return (next > 0) ? next : data.Length; }
					if (name.Length > 0) { name.AppendChar('.'); }
					name.AppendText(StringUtil.GetString(data, offset + 1, labelLength));
					offset += labelLength + 1;
				}
			}
			if (next > 0) { return next; }
			return offset + 1;
		}

		public virtual int GetDefaultPreference() {
			return 0;
		}

		public int GetServerCount() {
			return GetRemotePort();
		}
		public void SetTimeout(int value) {
			SetRemotePort(value);
		}

		public virtual void OnResponse(int id, string domain, string mailServer, int preference, int ttl, int status, string description, bool flag) {
			// Releases the waiter only when the id matches the pending one, which is never the
			// case while it is held at -1.
			if (id == this.pendingRequestId) {
				this.pendingRequestId = 0;
				ArrayUtil.PulseAll(this.SyncRoot);
			}
			if (events != null) { events.FireResponse(id, domain, mailServer, preference, ttl, status, description, flag); }
		}

		public override void OnError(int code, string description) {
			// Clearing the pending id ends the wait loop in QueryMxAsync.
			this.pendingRequestId = 0;
			if (events != null) { events.FireError(code, description); }
		}

		public string GetDnsServer() {
			return GetRemoteHost();
		}

		public virtual void SetDnsServer(string server) {
			SetRemoteHost(server);
		}
		public string GetDomainName() {
			return this.domainName;
		}

		public bool IsIdle() {
			return (this.pendingRequestId == 0);
		}

		public string GetMailHost() {
			return this.mailHost;
		}
		public int GetRequestId() {
			lock (this.SyncRoot) {
				return this.requestId;
			}
		}
		public void SetRequestId(int value) {
			lock (this.SyncRoot) {
				// Same range as the 15-bit rollover in QueryMxAsync.
				if ((value < 1) || (value > 32767)) {
					throw new OAuthException(202, "RequestId out of range.");
				} else {
					this.requestId = value;
				}
			}
		}

		public virtual string GetErrorText() {
			return this.errorText;
		}
	}
}
