/*
 * Looks up the mail exchangers of an address's domain by sending a DNS MX query over the base
 * connection and parsing the reply. Reset sets port 53 and a name server taken from the system or
 * the registry. u sends the query; when sjg is positive it stores the request id in actionState
 * and waits until rP or j clears it. rP decodes records with ReadName, reports each one through j
 * and keeps the lowest-preference host.
 */
using System;

namespace priveRo {
	internal class YNw : Ycb {
		private string preferredMailServer = "";
		private string lastHost = "";
		protected internal int P = 1; // RequestId
		private int actionState = 0; //ActionState
		private string statusText = "";
		private jXS events = null; // events object

		public YNw(object a, object c) : base(a,c) {
	  
			if (a is jXS) {
				events = (jXS) a;  
			}
			Reset();
		}

		public override void KS() {
			Reset();
		}

		private void Reset() {
			preferredMailServer = "";
			lastHost = "";
			P = 1;
			actionState = 0;
			statusText = "";

			try {
				J(53);

				// Outside Mono, the system DNS server is tried first, then the two registry keys
				// in order. jRH errors are swallowed so construction still succeeds.
				if (System.Type.GetType("Mono.Runtime") == null && (!LoadNameServerFromSystem())) {
					//A name server is required to resolve mail host names.
					if (!LoadNameServerFromRegistry("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters")) {
						LoadNameServerFromRegistry("System\\CurrentControlSet\\Services\\VxD\\MSTCP");
					}
				}
            }
			catch (jRH) { }
		}

		private bool LoadNameServerFromRegistry(string keyPath) {
			if (!jpZ.u()) {
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath);
				if (key == null) {
					return false;
				}
				// NameServer takes priority over DhcpNameServer. Only the first entry of a space-
				// or comma-separated list is used.
				string servers = (string)key.GetValue("NameServer","");
				if (servers.Length == 0) {
					servers = (string)key.GetValue("DhcpNameServer", "");
				}
				key.Close();

				if (servers.Length > 0) {
					string[] parts = servers.Split(new char[] {' ', ','});
					mV(parts[0]);
					return true;
				}
			}
			return false;
		}



		private bool LoadNameServerFromSystem() {
			string server = nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetDnsServer();
			if (server != null) {
				mV(server);
				return true;
			} else
				return false;
		}

		/// <summary>
		/// A null or empty address cancels the pending lookup instead of starting one.
		/// </summary>
		public void u(string a) {
			lock (uov) {
				if ((a == null) || (a.Length == 0)) {
					preferredMailServer = "";
					statusText = "";

					actionState = 0;
					try {
						gh(false);
						}
					catch (jRH) { }
					return;
				} else if (actionState != 0) {
					throw new jRH(530, "Busy performing current action.");
				} else if (sjg > 0) {
					this.actionState = this.P;
				}
			}

			preferredMailServer = "";
			statusText = "";
			this.lastHost = a; //Store hostname in case 'abort' is called before completion.

			byte[] hostBytes = jRj.Ln(a);

			// Only the domain after the last '@' is encoded; with no '@', pos is 0 and the whole
			// string is used.
			int pos = a.LastIndexOf('@') + 1;
			// For 'example.com' (11 chars) the name encodes as 13 bytes, so the query is 12 + 13 +
			// 4 = 29 bytes.
			byte[] query = new byte[13 + a.Length - pos + 5];
			int offset = 0;
			
			query[offset++] = (byte)(P >> 8);
			query[offset++] = (byte)(P & 0xFF);

			// Flags 0x0100 request recursion. The next pair sets one question, and the six zeros
			// leave the other counts empty.
			query[offset++] = (byte)0x01;
			query[offset++] = (byte)0x00;

			query[offset++] = (byte)0x00;
			query[offset++] = (byte)0x01;

			query[offset++] = (byte)0x00;
			query[offset++] = (byte)0x00;
			query[offset++] = (byte)0x00;
			query[offset++] = (byte)0x00;
			query[offset++] = (byte)0x00;
			query[offset++] = (byte)0x00;

			int labelLength;
			int dot;

			// Each dot-separated label is written as a length byte followed by its characters,
			// copied from hostBytes at the same positions.
			do {
				dot = a.IndexOf('.', pos);
				if (dot == -1) {
					labelLength = a.Length - pos;
				}
				else {
					labelLength = dot - pos;
				}
				query[offset++] = (byte)labelLength;
				jRf.k(hostBytes, pos, query, offset, labelLength);

				offset += labelLength;
				pos = dot + 1;

			} while(dot != -1);

			// The first zero ends the name. The second zero and 0x0F form type 15 (MX), followed
			// by class 1.
			query[offset++] = (byte)0x00;
			query[offset++] = (byte)0x00;

			query[offset++] = (byte)0x0F;
			query[offset++] = (byte)0x00;
			query[offset++] = (byte)0x01;

			// Request ids stay within 1..0x7FFF: 0x7FFF increments to 0x8000, masks to 0 and is
			// bumped to 1.
			P++;
			P &= 0x7FFF;
			if (P == 0) {
				P++;
			}

			try {
				long start = jRf.q();

				if (!KP()) {
					gh(true);
				}

				E(query);

				lock (uov) {
					while (KP() && actionState != 0) {
						// The deadline is start plus sjg times F. Waiting ends when actionState
						// clears, when KP turns false, or with a 201 timeout.
						int remaining = (int)(start + sjg * (long)F - jRf.q());

						if (remaining <= 0) {
							throw new jRH(201, "Timeout.");
						}

						mT(remaining);
					}
				}
			}
			finally {
				lock (uov) {
					this.actionState = 0;
				}
			}
		}
					
		internal override void Kh() {
			u(null);
		}

		public int v() {
			return sI();
		}

		public void J(int a) {
			FE(a);
		}

		public string A() {
			return sv();
		}

		public virtual void mV(string a) {
			gd(a);
		}

		public bool H() {
			return (actionState == 0);
		}

		public string R() {
			return preferredMailServer;
		}

		public int C() {
			lock (uov) {
				return P;
			}
		}

		public void M(int a) {
			lock (uov) {
				if ((a < 1) || (a > 0x7FFF))
					throw new jRH(202, "RequestId out of range.");

				P = a;
			}
		}

		public virtual string BI() {
			return statusText;
		}

		/// <summary>
		/// Appends the dotted name at pos to name and returns the offset just past it in place, or
		/// two bytes past the first compression pointer. Malformed input returns data.Length, and
		/// capping jumps at data.Length stops pointer loops.
		/// </summary>
		private int ReadName(byte[] data, int pos, jbw name) {

			if (pos < 0 || pos >= data.Length) {
				return data.Length;
			}

			int next = 0; // used for returning result
			int jumps = 0; // number of compression pointers followed

			while (pos < data.Length && data[pos] != 0) {
				if ((data[pos] & 0xC0) > 0) {
					if (pos + 1 >= data.Length || ++jumps > data.Length) {
						return data.Length;
					}
					if (next == 0) {
						next = pos + 2;
					}
					// The low 14 bits give the target offset, so 0xC00C jumps to 12.
					pos = jRj.FI(data, pos, 2) & 0x3fff;
				}
				else {
					int labelLength = data[pos];
					if (pos + 1 + labelLength > data.Length) {
						return data.Length;
					}
					if (name.b() > 0) {
						name.cj('.');
					}
					name.cj(jRj.Fm(data, pos + 1, labelLength)); // append a segment
					pos += labelLength + 1; // move pointer
				}
			}
			if (pos >= data.Length) {
				return data.Length;
			}
			return (next > 0) ? (next) : (pos + 1);
		}

		public override void rP(byte[] a, string c, int r) {
			jbw queryName = new jbw();

			if (a.Length < 12) {
				//too short
				return;
			}

			int id = jRj.FI(a, 0, 2);

			// The response code is the low four bits of the fourth header byte.
			int rcode = a[3] & 0x0F;

			int offset = 12;
			bool flag = false;

			if (rcode != 0) {
				switch (rcode) {
					case 1:
						statusText = "Format error";
						break;
					case 2:
						statusText = "Server failure";
						break;
					case 3:
						statusText = "Name error";
						break;
					case 4:
						statusText = "Not implemented";
						break;
					case 5:
						statusText = "Refused";
						break;
					default:
						statusText = "Unknown Error";
						break;
				}
				ReadName(a,offset,queryName);

				j(id, queryName.p(), "", 0, 0, rcode, statusText, flag);
			}
			else {
				int questionCount = jRj.FI(a,4,2);
				int answerCount = jRj.FI(a,6,2);
				int authorityCount = jRj.FI(a,8,2);
				int additionalCount = jRj.FI(a,10,2);

				if (answerCount == 0) {
					statusText = "No mail servers were found.";

					j(id, queryName.p(), "", 0, 0, 100, statusText, flag);
				}
				else {
					for (int q = 0; q < questionCount; q++) {
						offset = ReadName(a, offset, queryName) + 4;
					}

					string bestHost = "";
					int bestPreference = 65535;
					// When this reply answers the blocked request, actionState is parked at -1.
					// The per-record j calls then don't wake the waiter before every record is
					// read and preferredMailServer is set.
					bool deferSignal = (id != 0 && id == actionState);
					if (deferSignal) {
						actionState = -1;
					}

					for (int i = 0; i < answerCount; i++) {
						jbw exchange = new jbw();
						
						offset = ReadName(a, offset, exchange);

						// Each record needs 10 fixed bytes after its name: type, class, TTL and
						// data length.
						if (offset + 10 > a.Length) {
							break;
						}

						int type = jRj.FI(a, offset, 2);
						offset+= 2;
						int cls = jRj.FI(a, offset, 2);
						offset+= 2;
						int ttl = jRj.FI(a, offset, 4);
						offset+= 4;
						int dataLength = jRj.FI(a, offset, 2);
						offset+= 2;
						if (offset + dataLength > a.Length) {
							break;
						}
						if (type == 15 && cls == 1 && dataLength >= 2) {
							int preference = jRj.FI(a, offset, 2);
							exchange = new jbw();
							ReadName(a, offset + 2, exchange);

							// Strict less-than keeps the first of several equally preferred hosts.
							if (preference < bestPreference) {
								bestPreference = preference;
								bestHost = exchange.p();
							}

							j(id, queryName.p(), exchange.p(), preference, ttl, rcode, "OK", flag);
						}

						offset += dataLength;
					}

					preferredMailServer = bestHost;
					statusText = "OK";
					if (deferSignal && actionState == -1) {
						actionState = 0;
						jRX.M(uov);
					}
				}
			}
		}

		public virtual int Br() {
			return 0;
		}

		/// <summary>
		/// Clears actionState and signals uov only when a matches it, then raises the response
		/// event.
		/// </summary>
		public virtual void j(int a, string c, string r, int aa, int ae, int af, string ag, bool ah) {
			if (a == actionState) {
				actionState = 0;

				jRX.M(uov);
			}

			if (events != null) {
				events.FireResponse(a, c, r, aa, ae, af, ag, ah);
			}
		}

		/// <summary>
		/// Any error also ends a pending lookup.
		/// </summary>
		public override void nd(int a, string c) {
			actionState = 0;

			if (events != null) {
				events.FireError(a, c);
			}
		}
	}
}
