/*
 * Looks up the mail exchangers of a domain by sending a DNS MX query, with the port set to 53, and
 * parsing the reply datagram. HW builds the query from the part of its argument after the last '@'
 * and sends it. When a timeout is configured, HW then waits under the wgj lock until the receive
 * callback kG has parsed the reply. kG reports each MX record and each failure through d, which
 * forwards them to the owning component, and kG leaves the lowest-preference host in result.
 * pendingRequestId links sender and reply: it holds the awaited id, 0 when idle, and -1 while kG
 * works through a matching reply.
 */
namespace ipw240T  {
	using System;
	using System.Net.Sockets;
	using System.Threading;
	using System.Security.Cryptography;
	using nsoftware.ipworks;

	internal class Uwj : UZZ {
		#region Privates
		private string result = "";
		private string lastQuery = "";
		/// <summary>
		/// Id for the next query; it stays within 1..0x7FFF, advances after each send and can be
		/// set through HR.
		/// </summary>
		protected internal int ule = 1;
		private int pendingRequestId = 0;
		private string resultDescription = "";
		private Ujt ownerComponent = null;
		#endregion

		public Uwj(object owner, object control) : base(owner, control) {
			if (owner is Ujt) this.ownerComponent = (Ujt) owner;
			Initialize();
		}

		#region Overridden methods


		public override void DH() {
			Initialize();
		}
		#endregion


		#region Privates

		private void Initialize() {
			result = "";
			lastQuery = "";
			ule = 1;
			pendingRequestId = 0;
			resultDescription = "";

			Yk(60);

			try {
				Ht(53);
				// Off the Mono runtime, the nameserver comes from PollRegistryForWin7Nameservers
				// first and then from the two registry keys in turn. Any XUZ thrown here is
				// ignored, so construction still completes.
				if (System.Type.GetType("Mono.Runtime") == null && !PollRegistryForWin7Nameservers()) {
					if (!QueryRegistry("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters"))
						QueryRegistry("System\\CurrentControlSet\\Services\\VxD\\MSTCP");
				}
			} catch (XUZ) { }
			}

		private bool QueryRegistry(string strKey) {
			if(XUD.h())
			{
				string regDomain = XaE.o(strKey);
				if (regDomain.Length > 0) 
				{	
				// A registry value may list several servers separated by spaces or commas; only
				// the first is used.
				YL(regDomain.Split(new char[] {' ',','})[0]);
					return true;
				}
			}
			return false;
		}

		private bool PollRegistryForWin7Nameservers() {
			if(XUD.h())
			{
				string resolver = XaE.w();
				if (resolver != null) {
					YL(resolver);
					return true;
				}
			}
			return false;
		}
		#endregion

		public void HW(string query) {
			lock (wgj) {
				// A null or empty query cancels: it clears the results and the pending id, which
				// is how DW uses HW(null).
				if (query == null || query.Length == 0) {
					result = "";
					resultDescription = "";
					pendingRequestId = 0;

					try { 
						uM(false);
					} catch (XUZ) {}

					return;
				}

				// A second query while one is pending fails with 530 instead of replacing the
				// pending id.
				if (pendingRequestId != 0)
					throw new XUZ(530, "Busy performing current action.");
				// With tkm of 0 or less no id is recorded, so the wait loop below never runs and
				// HW returns right after sending.
				if (tkm > 0)
					pendingRequestId = ule;
			}

			result = "";
			resultDescription = "";

			this.lastQuery = query;
			byte[] byteQuery = XUq.bA(query);			
			int currentOffset;
			int length;

			int startDomain = query.LastIndexOf('@') + 1;

			byte[] buffer = new byte[13 + query.Length - startDomain + 5];
			int index = 0;

			buffer[index++] = (byte) (ule >> 8);
			buffer[index++] = (byte) (ule & 0xFF);
			// 0x01 0x00 sets only the recursion-desired flag; the next two bytes give a question
			// count of one.
			buffer[index++] = 0x01;
			buffer[index++] = 0x00;
			buffer[index++] = 0x00;
			buffer[index++] = 0x01;
			buffer[index++] = 0x00;  //Answer count
			buffer[index++] = 0x00;
			buffer[index++] = 0x00;  //Name server count
			buffer[index++] = 0x00;
			buffer[index++] = 0x00;  //Additional count
			buffer[index++] = 0x00;			

			do {		
				// Each pass writes one label as its length byte followed by the characters up to
				// the next dot, so example.com becomes 7 'example' 3 'com'.
				currentOffset = query.IndexOf('.', startDomain);

				if (currentOffset == -1) {
					length = query.Length - startDomain;
				} else {
					length = currentOffset - startDomain;
				}

				buffer[index++] = (byte) length;				
				XXY.w(byteQuery, startDomain, buffer, index, length);
				index += length;
				startDomain = currentOffset + 1;
			} while (currentOffset != -1);

			// Zero ends the name; the next two bytes give query type 15 (MX) and the two after
			// them class 1 (Internet).
			buffer[index++] = (byte) 0x00;
			buffer[index++] = (byte) 0x00;

			buffer[index++] = (byte) 0x0F;

			buffer[index++] = (byte) 0x00;
			buffer[index++] = (byte) 0x01;

			// Wrap at 15-bit boundary
			ule++;
			ule &= 0x7FFF;
			// For example 0x7FFF becomes 0x8000, masks to 0 and is bumped to 1, so id 0 is never
			// sent.
			if (ule == 0) ule++;

			try {
				long startTime = XXY.h();

				if (!Gu())
					uM(true);
				this.r(buffer);

				// Wait for DNS response to be received
				lock (wgj) {
					while(Gu() && pendingRequestId != 0)
					{
						// The deadline is fixed at send time, tkm*tko past startTime, so each
						// wake-up waits only for what is left; when nothing is left the call fails
						// with 201.
						int remaining = (int)(startTime + tkm*tko - XXY.h());
						if(remaining <= 0)
							throw new XUZ(201, "Timeout.");
						YP(remaining);
					}
				}
		
			} finally {
				lock (wgj) {
					// Cleared on every exit, including a timeout, so later queries are not
					// rejected as busy.
					pendingRequestId = 0;
				}
			}
		}

		internal override void DW() {
			HW(null);
		}

		public int J() { return hO(); }

		public void Ht(int portnum) { sN(portnum); }

		public string U() { return hN(); }

		public virtual void YL(string rservname) { aQ(rservname); }

		public bool g() { return (this.pendingRequestId == 0); }

		public string y() { return result; }

		public int b() {
			lock (wgj) {
				return ule;
			}
		}

		/// <summary>
		/// Ids outside 1..0x7FFF are rejected, the same range that the increment after each send
		/// keeps.
		/// </summary>
		public void HR(int requestId) { 
			lock (wgj) {
				if (requestId < 1 || requestId > 0x7FFF) 
					throw new XUZ(202, "RequestId out of range.");
				ule = requestId; 
			}
		}

		public virtual string DL() {
			return resultDescription;
		}

		/// <summary>
		/// Appends the dotted name found at offset to rr and returns where parsing should continue:
		/// just after the closing zero, or just after the first compression pointer met. Any read
		/// past the end returns buffer.Length, which makes the callers' later bounds checks fail.
		/// For 3 'c' 'o' 'm' 0 at offset 20 it returns 25; for a pointer 0xC0 0x0C at offset 30 it
		/// reads the name at 12 and returns 32.
		/// </summary>
		private int ParseName(byte[] buffer, int offset, XXq rr) {
			if (offset >= buffer.Length)
				return buffer.Length;

			int pos = 0; // position to continue parsing when a pointer is found 
			int jumps = 0; // number of pointers followed so far
			while (offset < buffer.Length && buffer[offset] != 0) {
				if ((buffer[offset] & 0xC0) > 0) {
					// pointer found -- follow it
					if (offset + 2 > buffer.Length || ++jumps > buffer.Length)
						return buffer.Length;
					if (pos == 0)
						pos = offset + 2; // skip pointer to next resource record
					offset = XUq.y(buffer, offset, 2) & 0x3FFF; // jump to indicated offset
				} else {
					// true label found
					if (offset + 1 + buffer[offset] > buffer.Length)
						return buffer.Length;
					if (rr.b() > 0)
						rr.OI('.');

					// grab it and continue
					rr.OI(XUq.CC(buffer, offset + 1, buffer[offset]));
					offset += buffer[offset] + 1;
				}
			}

			if (offset >= buffer.Length)
				return buffer.Length;

			// return position (after a pointer or) after null byte
			return (pos > 0) ? pos : (offset + 1);
		}


		/**
		*   *   Called by the DNS service when a datagram is received
		*      
		*/
		public override void kG(byte[] datagramData, string datagramAddress, int datagramPort) {
			XXq tmp = new XXq();
			// A datagram shorter than the 12-byte DNS header is dropped without any callback.
			if (datagramData.Length < 12) 
				return; // malformed datagram

			int requestId = XUq.y(datagramData, 0, 2); // get 16-bit request id
			// get response code
			int rcode = datagramData[3] & 0x0F;

			int offset = 12;

			bool authoritative = false;

			if (rcode != 0) {
				// Failure
				switch(rcode) {
					case 1: resultDescription = "Format error"; break;
					case 2: resultDescription = "Server failure"; break;
					case 3: resultDescription = "Name error"; break;
					case 4: resultDescription = "Not implemented"; break;
					case 5: resultDescription = "Refused"; break;
					default: resultDescription = "Unknown Error"; break;
				}
				// The question name is parsed only to give d an owner name for the error.
				ParseName(datagramData, offset, tmp);
				d(requestId, tmp.F(), "", 0, 0, rcode, resultDescription, authoritative);
			} else {
				// Success
				int questionCount = XUq.y(datagramData, 4, 2); // number of questions
				int answerCount = XUq.y(datagramData, 6, 2); // number of answers

				// A success with no answers is reported with code 100 and, through d, releases the
				// waiting HW call.
				if (answerCount == 0) {
					resultDescription = "No mail servers were found.";
					d(requestId, tmp.F(), "", 0, 0, 100, resultDescription, authoritative);
					return;
				}
				
				// Swallow questions
				for (int i = 0; i < questionCount; i++)
					offset = ParseName(datagramData, offset, tmp) + 4; 


				string mailExchange = "";
				int minPreference = 0xFFFF;
				// A matching reply parks pendingRequestId at -1, so the per-record d calls below
				// never match it and cannot release HW before result is set.
				bool deferSignal = (requestId != 0 && requestId == pendingRequestId);
				if (deferSignal) {
					pendingRequestId = -1;
				}
				for (int i = 0; i < answerCount; i++) {

					XXq name = new XXq();
					offset = ParseName(datagramData, offset, name);
					// Each answer needs 10 fixed bytes after its name: type, class, a 32-bit TTL
					// and the data length.
					if (offset + 10 > datagramData.Length)
						break;

					int recordType = XUq.y(datagramData, offset, 2); offset += 2;
					int recordClass = XUq.y(datagramData, offset, 2); offset += 2;
					int ttl = XUq.y(datagramData, offset, 4); offset += 4;
					int rdLen = XUq.y(datagramData, offset, 2); offset += 2;
					if (offset + rdLen > datagramData.Length)
						break;
					
					
					// Only Internet-class MX records with room for the 2-byte preference are used;
					// other records are stepped over by rdLen.
					if (recordType == 15 && recordClass == 1 && rdLen >= 2) {					
						int preference;
						preference = XUq.y(datagramData, offset, 2);
						XXq  hostName = new XXq();
						ParseName(datagramData, offset+2, hostName);
						// Strict less-than keeps the first of equal preferences; with preferences
						// 20 then 10, the second host becomes result.
						if (preference < minPreference)
						{
							minPreference = preference;
							mailExchange = hostName.F();
						}
						d(requestId, tmp.F(), hostName.F(), preference, ttl, rcode, "OK", authoritative);
					}

					offset += rdLen;
				}
			
			result = mailExchange;
			resultDescription = "OK";
			// Only now, with result filled, is the waiting HW call released.
			if (deferSignal && pendingRequestId == -1) {
				pendingRequestId = 0;
				XXa.OI(wgj);
			}
			}
		}

		public virtual int Du() {
			return 0;
		}

		/// <summary>
		/// Releases the waiter when the reported id is the pending one, then forwards the response
		/// to the owning component.
		/// </summary>
		public virtual void d(int requestId, string owner, String mailExchange, int preference, int ttl, int rcode, string description, bool authoritative) {
			if (requestId == pendingRequestId) {
				pendingRequestId = 0;
				XXa.OI(wgj);
			}

			if (ownerComponent != null)
				ownerComponent.FireResponse(requestId, owner, mailExchange, preference, ttl, rcode, description, authoritative);
		}

		/// <summary>
		/// Clearing the pending id lets HW's wait loop exit at its next check, so an error does not
		/// leave the component busy.
		/// </summary>
		public override void et(int errorCode, string message) {
			pendingRequestId = 0;

			if (ownerComponent != null)
				ownerComponent.FireError(errorCode, message);
		}

	}
}
