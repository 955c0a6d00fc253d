/*
 * Finds the mail servers of a domain by sending a DNS query for MX records and parsing the reply.
 * J builds and sends the query and, when a pending id was set, waits on xtx until pendingRequestId
 * is cleared or the time runs out. Bv reports each MX record through M, which forwards it to the
 * owner and releases the waiter, and Bv keeps the lowest-preference host in mailServer. Reset
 * takes the DNS server from the system, falling back to two registry paths.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace ipw240P {

	internal class MyH : eMS {
		private string mailServer = "";
		private string lookupDomain = "";
		protected internal int vxe = 1; // RequestId
		/// <summary>
		/// 0 means no wait is in progress; Bv sets it to -1 for a short time while it walks the
		/// answers.
		/// </summary>
		private int pendingRequestId = 0;
		private string lastStatus = "";

		private McI owner = null;

		public MyH(object o2, object o4) : base(o2, o4) {
			if (o2 is McI) owner = (McI) o2; 
			this.Reset(); // initialize
		}

		public override void Tf() {
			this.Reset();
		}

		private void Reset() {
			this.mailServer = "";
			this.lookupDomain = "";
			this.vxe = 1; // RequestId
			this.pendingRequestId = 0;
			this.lastStatus = "";

			this.Wp(60);
			try {
				this.w(53);

				// Skipped entirely on Mono. The registry is read only when ReadSystemDnsServer
				// finds nothing, and only the first server of a space- or comma-separated list is
				// kept.
				if( Type.GetType("Mono.Runtime") == null && !this.ReadSystemDnsServer() ) {
					if (!ReadRegistryDnsServer("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters")) {
						ReadRegistryDnsServer("System\\CurrentControlSet\\Services\\VxD\\MSTCP");
					}
				}
			} catch (euS) {}
		}

		private bool ReadRegistryDnsServer(string v) {
			if (euP.X()) {
				string servers = eeo.i(v);
				if (servers.Length > 0) {
					string[] parts = servers.Split(new char[] { ' ', ',' });
					this.WG(parts[0]);
					return true;
				}
			}
			return false;
		}

		private bool ReadSystemDnsServer() {
			if (euP.X()) {
				string v = eeo.g();
				if (v != null) {
					WG(v);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A null or empty name cancels: the state is cleared and pendingRequestId is reset, so a
		/// waiting call leaves its loop on its next check.
		/// </summary>
		public void J(string recordName) {
			lock (this.xtx) {
				if (recordName == null || recordName.Length == 0) {
					this.mailServer = "";
					lastStatus = "";
					pendingRequestId = 0;
					try { vv(false); } catch (euS) { }
					return;
				} else {
					if (pendingRequestId != 0) {
						throw new euS(530, "Busy performing current action.");
					} else if (j > 0) {
						pendingRequestId = vxe;
					}
				}
			}
			this.mailServer = "";
			lastStatus = "";
			lookupDomain = recordName;
			byte[] nameBytes = euT.JL(recordName);
			int labelStart = recordName.LastIndexOf('@') + 1;
			byte[] query = new byte[13 + recordName.Length - labelStart + 5];
			int position = 0;

			query[position++] = (byte) (vxe >> 8);
			query[position++] = (byte) (vxe & 255);
			query[position++] = 0x01; // flags: query + recursion
			query[position++] = 0x00;
			query[position++] = 0x00; query[position++] = 0x01; // 1 query
			query[position++] = 0x00; query[position++] = 0x00; // no answers
			query[position++] = 0x00; query[position++] = 0x00; // no authority information
			query[position++] = 0x00; query[position++] = 0x00; // no additional information
		
			do {
				int dot = recordName.IndexOf('.', labelStart);
				int labelLength;
				if (dot == -1) {
					labelLength = recordName.Length - labelStart;
				} else {
					labelLength = dot - labelStart;
				}
				query[position++] = (byte) (labelLength);
				eaJ.F(nameBytes, labelStart, query, position, labelLength);
				position += labelLength;
				// When no dot remains, dot is -1, so labelStart becomes 0, which ends the loop
				// after the last label.
				labelStart = dot + 1;
			} while (!(labelStart == 0));

			query[position++] = 0x00; // query field null termination
			// Type 15 asks for MX records; Bv only accepts answers of type 15 and class 1.
			query[position++] = 0x00; query[position++] = 0x0F; // query type

			query[position++] = 0x00; query[position++] = 0x01; // query class


			// Keeps the id in 1..32767, as V(int) requires: 32767 + 1 masks to 0, which is then
			// bumped to 1.
			vxe++;
			vxe &= 0x7fff;
			if( vxe == 0 ) {
				vxe++;
			}
				
			try {
				long startTime = eaJ.n();
				if (!OK()) vv(true);
				q(query);
				lock (this.xtx) {
					while(OK() && pendingRequestId != 0) {
						// The allowed time is j * M from startTime. Once it runs out, error 201 is
						// thrown and the finally block clears pendingRequestId.
						int remaining = (int) (startTime + this.j * this.M - eaJ.n());
						if(remaining <= 0) throw new euS(201, "Timeout.");
						this.WC((int)remaining);
					}
				}
			} finally {
				lock (this.xtx) {
					pendingRequestId = 0;
				}
			}
		}

		internal override void Tp() {
			this.J(null);
		}

		public int Y() {
			return this.XV();
		}
	
		public void w(int value) {
			this.La(value);
		}

		public string m() {
			return this.Sc();
		}
	
		public virtual void WG(string v) { rf(v); }

		public bool V() {
			return this.pendingRequestId == 0;
		}

		public string s() {
			return this.mailServer;
		}

		public int t() {
			lock (this.xtx) {
				return this.vxe;
			}
		}

		public void V(int value) {
			lock (this.xtx) {
				if (value < 1 || value > 32767) throw new euS(202, "RequestId out of range.");
				vxe = value;
			}
		}
	
		public virtual string TK() {
			return lastStatus;
		}

		/// <summary>
		/// Decodes a possibly compressed name into name and returns the offset just past it in the
		/// record: after the first pointer if one was followed, otherwise after the terminating
		/// zero.
		/// </summary>
		private int ReadName(byte[] data, int offset, eaT name) {
			if( offset >= data.Length ) return data.Length;
			int returnOffset = 0;
			int jumps = 0;
			while (offset < data.Length && data[offset] != 0) {
				if ((data[offset] & 0xc0) > 0) {
					// Counting jumps up to data.Length stops pointer loops, and a truncated
					// pointer or label ends the name instead of reading past the buffer.
					if (offset + 1 >= data.Length || ++jumps > data.Length) break;
					if (returnOffset == 0) returnOffset = offset + 2;
					offset = euT.d(data, offset, 2) & 0x3fff;
				} else {
					int labelLength = data[offset];
					if (offset + 1 + labelLength > data.Length) break;
					if (name.h() > 0) name.aj('.');
					name.aj(euT.Sk(data, offset + 1, labelLength));
					offset += labelLength + 1;
				}
			}
			return returnOffset > 0 ? returnOffset : offset + 1;
		}

		public override void Bv(byte[] data, string address, int port) {
			eaT domain = new eaT();
			// Replies shorter than the 12-byte header are ignored. The result code is the low 4
			// bits of byte 3.
			if (data.Length < 12) {} else {
				int requestId = euT.d(data, 0, 2);
				int responseCode = data[3] & 15;
				int offset = 12;
				bool flag = false;

				if (responseCode != 0) {
					switch (responseCode) {
						case 1:
							lastStatus = "Format error"; break;
						case 2:
							lastStatus = "Server failure"; break;
						case 3:
							lastStatus = "Name error"; break;
						case 4:
							lastStatus = "Not implemented"; break;
						case 5:
							lastStatus = "Refused"; break;
						default:
							lastStatus = "Unknown Error"; break;
					}
					ReadName(data, offset, domain);
					M(requestId, domain.Y(), "", 0, 0, responseCode, lastStatus, flag);
				} else {
					int questionCount = euT.d(data, 4, 2);
					int answerCount = euT.d(data, 6, 2);
					if (answerCount == 0) {
						lastStatus = "No mail servers were found.";
						M(requestId, domain.Y(), "", 0, 0, 100, lastStatus, flag);
					} else {
						for (int question = 0; question < questionCount; question++) {
							offset = this.ReadName(data, offset, domain) + 4;
						}
						string bestHost = "";
						int bestPreference = 65535;
						// Setting -1 keeps the per-record M calls from matching the id and
						// releasing the waiter before mailServer is set. The release happens after
						// the loop.
						bool deferSignal = (requestId != 0 && requestId == pendingRequestId);
						if (deferSignal) {
							pendingRequestId = -1;
						}
						for (int answer = 0; answer < answerCount; answer++) {
							eaT host = new eaT();
							offset = this.ReadName(data, offset, host);
							// Each answer needs 10 bytes of type, class, TTL and data length after
							// its name; a shorter remainder stops parsing.
							if (offset + 10 > data.Length) break;
							int recordType = euT.d(data, offset, 2);
							offset += 2;
							int recordClass = euT.d(data, offset, 2);
							offset += 2;
							int ttl = euT.d(data, offset, 4);
							offset += 4;
							int dataLength = euT.d(data, offset, 2);
							offset += 2;
							if (recordType == 15 && recordClass == 1) {
								if (offset + 2 > data.Length) break;
								int preference = euT.d(data, offset, 2);
								host = new eaT();
								this.ReadName(data, offset + 2, host);
								// The lowest preference wins and ties keep the first. For example,
								// preferences 20 then 10 leave the second host.
								if (preference < bestPreference) {
									bestPreference = preference;
									bestHost = host.Y();
								}
								M(requestId, domain.Y(), host.Y(), preference, ttl, responseCode, "OK", flag);
							}
							offset += dataLength;
						}
						this.mailServer = bestHost;
						lastStatus = "OK";
						if (deferSignal && pendingRequestId == -1) {
							pendingRequestId = 0;
							euI.aj(this.xtx);
						}
					}
				}
			}
		}
	
		public virtual int TI() { return 0; }

		/// <summary>
		/// Releases a waiting J when requestId equals pendingRequestId, then forwards the result to
		/// the owner if there is one.
		/// </summary>
		public virtual void M(int requestId, string domain, string mailServer, int preference, int timeToLive, int statusCode, string description, bool authoritative) {
			if (requestId == pendingRequestId) {
				pendingRequestId = 0;
				euI.aj(this.xtx);
			}
			if (owner != null)
				owner.FireResponse(requestId, domain, mailServer, preference, timeToLive, statusCode, description, authoritative);
		}

		public override void FireError(int code, string description) {
			pendingRequestId = 0;
			if (owner != null) {
				owner.FireError(code, description);
			}
		}
	
	}
}
