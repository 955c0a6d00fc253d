/*
 * Builds, sends and parses SNMP-style datagrams. A table of up to 64 variables (names, type codes
 * and byte values) is filled through one-based index setters. DoAction encodes that table with
 * BuildVariableList into a PDU with version and community and sends it, binding a port for the
 * send if none is bound. Incoming datagrams go to the a(byte[], ipw50v, int) override. It decodes
 * the header fields, refills the same table from the varbinds and raises the event chosen by the
 * PDU tag. One action runs at a time through currentAction under a lock on ho, and events reach
 * the owner only when it is an ipw50bi.
 */
using System;

using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ipw50bf : ipw50bd {
		internal const int agq = 1;
		internal const int agr = 2;
		internal const int ags = 3;
		internal const int agt = 4;
		internal const int agu = 5;
		internal const int agv = 10;
		internal const int agw = 6;
		internal const int agx = 16;
		internal const int agy = 17;
		internal const int agz = 0;
		internal const int aha = 64;
		internal const int ahb = 128;
		internal const int ahc = 192;
		internal const int ahd = 0;
		internal const int ahe = 32;
		internal const int ahf = 128;
		internal const int ahg = 31;
		internal const int ahh = 128;
		internal const int ahi = 0;
		internal const int ahj = 1;
		internal const int ahk = 160;
		internal const int ahl = 161;
		internal const int ahm = 162;
		internal const int ahn = 163;
		internal const int y = 164;
		internal const int z = 165;
		internal const int aa = 166;
		internal const int ab = 167;
		internal const int ac = 64;
		internal const int ad = 65;
		internal const int ae = 66;
		internal const int af = 67;
		internal const int ag = 68;
		internal const int ah = 69;
		internal const int ai = 70;
		internal const int aj = 71;
		private const int ActionReset = 0;
		private const int ActionGetRequest = 1;
		private const int ActionGetNextRequest = 2;
		private const int ActionSetRequest = 3;
		private const int ActionGetResponse = 4;
		private const int ActionTrap = 5;
		private const int ActionGetBulkRequest = 6;
		private const int ActionInform = 7;
		private const int TypeInteger = 2;
		private const int TypeOctetString = 4;
		private const int TypeNull = 5;
		private const int TypeObjectId = 6;
		private const int TypeIpAddress = 64;
		private const int TypeCounter = 65;
		private const int TypeGauge = 66;
		private const int TypeTimeTicks = 67;
		private const int TypeOpaque = 68;
		private const int TypeNsapAddress = 69;
		private const int TypeCounter64 = 70;
		private const int TypeUnsignedInteger32 = 71;
		private const int TrapColdStart = 0;
		private const int TrapWarmStart = 1;
		private const int TrapLinkDown = 2;
		private const int TrapLinkUp = 3;
		private const int TrapAuthenticationFailure = 4;
		private const int TrapEgpNeighborLoss = 5;
		private const int TrapEnterpriseSpecific = 6;
		private const int MaxVariables = 64;
		private const int SnmpPort = 161;
		private const int TrapPort = 162;
		private int currentAction = 0;
		private ipw50v community = ipw50v.a("public");
		private int errorIndex = 0;
		private int errorStatus = 0;
		private int requestId = 0;
		private int variableCount = 0;
		private ipw50v[] variableNames = new ipw50v[64];
		private int[] variableTypes = new int[64];
		private byte[][] variableValues = new byte[64][];
		private ipw50v agentAddress = ipw50v.a("");
		private ipw50v enterprise = ipw50v.a("");
		private int genericTrap = 0;
		private int specificTrap = 0;
		private int timeStamp = 0;
		private int versionIndex = 0;
		private int nonRepeaters = 0;
		private int maxRepetitions = 0;
		internal ipw50bi bv = null;

		/// <summary>
		/// Port setup errors are ignored. Every slot starts with an empty name, type 4 and an empty
		/// value, the same defaults that q(int) restores.
		/// </summary>
		public ipw50bf(object owner, object context) : base(owner, context) {
			if (owner is ipw50bi) {
				bv = (ipw50bi) owner;
			}
			try {
				x(SnmpPort);
			}
			catch (ipw50ax) {
			}
			for (int i = 0; i < 64; i++) {
				variableNames[i] = ipw50v.a("");
				variableTypes[i] = 4;
				variableValues[i] = new byte[0];
			}
		}

		public void x() {
			k(0);
		}

		public void q() {
			k(6);
		}

		public void d() {
			k(2);
		}

		public void j() {
			k(1);
		}

		public void t() {
			k(4);
		}

		public void i() {
			k(7);
		}

		public void v() {
			k(3);
		}

		public void c() {
			k(5);
		}

		/// <summary>
		/// The version is stored zero-based and written into each message. p(int) clamps it to
		/// 1..2, so p(5) stores index 1 and b() returns 2.
		/// </summary>
		public int b() {
			int result = versionIndex + 1;
			return result;
		}

		public void p(int version) {
			if (version > 2) {
				version = 2;
			}
			if (version < 1) {
				version = 1;
			}
			versionIndex = version - 1;
		}

		public int p() {
			int result = maxRepetitions;
			return result;
		}

		public void h(int value) {
			// Values below 1 become 0.
			maxRepetitions = value > 0 ? value : 0;
		}

		public int w() {
			int result = nonRepeaters;
			return result;
		}

		public void e(int value) {
			nonRepeaters = value;
		}

		public int n() {
			int result = currentAction;
			return result;
		}

		public void k(int action) {
			DoAction(action);
		}

		/// <summary>
		/// Only the check-and-set of currentAction is locked, so a second action during a send
		/// fails with 307. Action 0 is done entirely inside the lock: it empties the table with
		/// q(0) and clears the error and trap fields. Its return still passes through the finally,
		/// which unlocks.
		/// </summary>
		private void DoAction(int action) {
			ipw50bv message, pdu;
			int pduType;
			bool portBound;
			object lockObject;
			System.Threading.Monitor.Enter(lockObject = this.ho);
			try {
				if (currentAction != 0) {
					throw new ipw50ax(307);
				}
				currentAction = action;
				if (action == 0) {
					q(0);
					errorIndex = errorStatus = 0;
					agentAddress = ipw50v.a("");
					enterprise = ipw50v.a("");
					specificTrap = genericTrap = 0;
					timeStamp = 0;
					return ;
				}
			}
			finally {
				System.Threading.Monitor.Exit(lockObject);
			}
			message = new ipw50bv();
			pdu = new ipw50bv();
			pduType = 0;
			portBound = false;
			try {
				switch (action) {
					case 1:
					case 2:
					case 3:
					case 4:
					case 7:
						// A get request sets every bound variable to type 5, which
						// BuildVariableList encodes as an empty value.
						if (action == 1) {
							for (int i = 0; i < variableCount; i++) {
								variableTypes[i] = 5;
							}
						}
						// When aa() is 0, a port is bound only for this send, and portBound tells
						// the finally to unbind it with y(0).
						if (aa() == 0) {
							y(SnmpPort);
							portBound = true;
						}
						// The id is written first and then incremented: if requestId is 7, then 7
						// is sent and 8 is stored.
						pdu.j(requestId++);
						pdu.j(errorStatus);
						pdu.j(errorIndex);
						break;
					case 5:
						if (aa() == 0) {
							y(TrapPort);
							portBound = true;
						}
						// Version index 0 traps carry enterprise, agent address (tag 64), generic
						// and specific codes and a time stamp (tag 67). Later versions use the
						// request header instead.
						if (versionIndex == 0) {
							pdu.b(enterprise);
							pdu.b(agentAddress, 64);
							pdu.j(genericTrap);
							pdu.j(specificTrap);
							pdu.c(timeStamp, 67);
						}
						else {
							pdu.j(requestId++);
							pdu.j(errorStatus);
							pdu.j(errorIndex);
						}
						break;
					case 6:
						if (aa() == 0) {
							y(SnmpPort);
							portBound = true;
						}
						// Bulk requests put nonRepeaters and maxRepetitions where other requests
						// put error status and index.
						pdu.j(requestId++);
						pdu.j(nonRepeaters);
						pdu.j(maxRepetitions);
						break;
					default:
						throw new ipw50ax(6304);
				}
				// The varbind list follows the header fields. The outer message then gets the
				// version index and community bytes, and the PDU is added under its type tag.
				pdu.f(BuildVariableList().b());
				message.j(versionIndex);
				message.e(ipw50bm.c(community));
				switch (action) {
					case 1:
						pduType = 160;
						break;
					case 2:
						pduType = 161;
						break;
					case 3:
						pduType = 163;
						break;
					case 4:
						pduType = 162;
						break;
					case 5:
						// Traps use tag y for version index 0 and tag ab for version index 1.
						pduType = (versionIndex == 0) ? y : ab;
						break;
					case 6:
						pduType = z;
						break;
					case 7:
						pduType = aa;
						break;
				}
				message.a(pdu.b(), pduType);
				message.q();
				if (!ak())
					base.e(true);
				// The encoded bytes go first to the packet hook, with the address from y(), and
				// are then sent by base.b.
				this.a(message.b(), ipw50v.a(y()));
				base.b(message.b());
			}
			finally {
				// Unbinding errors are ignored. The slot is released under the lock even when
				// encoding or sending threw.
				if (portBound) {
					try {
						y(0);
					}
					catch (ipw50ax) {
					}
				}
				System.Threading.Monitor.Enter(lockObject = this.ho);
				try {
					currentAction = 0;
				}
				finally {
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		public ipw50v g() {
			ipw50v result = community;
			return result;
		}

		public void b(ipw50v value) {
			community = value != null ? value : ipw50q.l;
		}

		public int m() {
			int result = errorIndex;
			return result;
		}

		public void d(int value) {
			errorIndex = value;
		}

		public int h() {
			int result = errorStatus;
			return result;
		}

		public void i(int value) {
			errorStatus = value;
		}

		public int u() {
			int result = variableCount;
			return result;
		}

		/// <summary>
		/// Counts above 64 fail with 6302. Slots from count to 63 are reset, so q(2) keeps slots 0
		/// and 1 and clears the rest.
		/// </summary>
		public void q(int count) {
			if (count > 64) {
				throw new ipw50ax(6302);
			}
			variableCount = count;
			for (int i = count; i < 64; i++) {
				variableNames[i] = ipw50v.a("");
				variableTypes[i] = 4;
				variableValues[i] = new byte[0];
			}
		}

		/// <summary>
		/// Indexes are one-based, from 1 to variableCount. The getters return defaults for
		/// out-of-range indexes, while the setters call CheckIndex and throw 6301.
		/// </summary>
		private bool IsValidIndex(int index) {
			bool result = index > 0 && !(index > variableCount);
			return result;
		}

		private void CheckIndex(int index) {
			if (index > variableCount || index < 1) {
				throw new ipw50ax(6301);
			}
		}

		public ipw50v n(int index) {
			ipw50v result = IsValidIndex(index) ? variableNames[index - 1] : ipw50q.l;
			return result;
		}

		public void a(int index, ipw50v name) {
			CheckIndex(index);
			variableNames[index - 1] = name != null ? name : ipw50q.l;
		}

		public int o(int index) {
			int result = IsValidIndex(index) ? variableTypes[index - 1] : 0;
			return result;
		}

		public void a(int index, int type) {
			CheckIndex(index);
			variableTypes[index - 1] = type;
		}

		public byte[] l(int index) {
			byte[] result = IsValidIndex(index) ? variableValues[index - 1] : ipw50q.j;
			return result;
		}

		/// <summary>
		/// The value is stored in a new array of the same length, and null stores ipw50q.j.
		/// </summary>
		public void a(int index, byte[] value) {
			CheckIndex(index);
			if (value == null) {
				variableValues[index - 1] = ipw50q.j;
			}
			else {
				variableValues[index - 1] = new byte[value.Length];
				ipw50s.a(value, 0, variableValues[index - 1], 0, value.Length);
			}
		}

		/// <summary>
		/// Stores exactly length bytes taken from value starting at offset.
		/// </summary>
		public void a(int index, byte[] value, int offset, int length) {
			CheckIndex(index);
			if (value == null) {
				variableValues[index - 1] = ipw50q.j;
			}
			else {
				variableValues[index - 1] = new byte[length];
				ipw50s.a(value, offset, variableValues[index - 1], 0, length);
			}
		}

		public int o() {
			int result = requestId;
			return result;
		}

		public void f(int value) {
			requestId = value;
		}

		public ipw50v f() {
			ipw50v result = agentAddress;
			return result;
		}

		public void c(ipw50v value) {
			agentAddress = value != null ? value : ipw50q.l;
		}

		public ipw50v r() {
			ipw50v result = enterprise;
			return result;
		}

		public void a(ipw50v value) {
			enterprise = value != null ? value : ipw50q.l;
		}

		public int s() {
			int result = genericTrap;
			return result;
		}

		public void j(int value) {
			genericTrap = value;
		}

		public int k() {
			int result = specificTrap;
			return result;
		}

		public void m(int value) {
			specificTrap = value;
		}

		public int l() {
			int result = timeStamp;
			return result;
		}

		public void g(int value) {
			timeStamp = value;
		}

		/// <summary>
		/// Hands the raw bytes to the packet hook, then reads the message. Only version 0 or 1 is
		/// accepted, otherwise it throws 305. Next it reads the community and the PDU, whose tag
		/// picks the header layout, and an unknown tag throws 306. Any ipw50ax from decoding or
		/// from a handler is reported through a(ipw50ax) and does not escape.
		/// </summary>
		public override void a(byte[] data, ipw50v remoteAddress, int remotePort) {
			ipw50bv message = new ipw50bv(data);
			ipw50bv pdu, varBinds;
			int pduType;
			int pduRequestId = 0, pduErrorStatus = 0, pduErrorIndex = 0;
			ipw50v pduCommunity = ipw50v.a(""), trapEnterprise = ipw50v.a(""), trapAgentAddress = ipw50v.a("");
			int trapGeneric = 0, trapSpecific = 0, trapTimeStamp = 0, bulkNonRepeaters = 0, bulkMaxRepetitions = 0;
			a(data, remoteAddress);
			try {
				message.p();
				message.p(0);
				if (message.af != 0 && message.af != 1) {
					throw new ipw50ax(305);
				}
				int version = message.af;
				message.b(1);
				pduCommunity = ipw50bm.a(message.ah);
				message.e(2);
				pdu = message.al;
				pduType = pdu.ac;
				switch (pduType) {
					// Tags 160–163 and 166 carry request id, error status and error index, then
					// the varbinds at position 3.
					case 160:
					case 161:
					case 162:
					case 163:
					case 166:
						pdu.p(0);
						pduRequestId = pdu.af;
						pdu.p(1);
						pduErrorStatus = pdu.af;
						pdu.p(2);
						pduErrorIndex = pdu.af;
						pdu.e(3);
						varBinds = pdu.al;
						break;
					// Tag 165 carries non-repeaters and max-repetitions in place of error status
					// and index.
					case 165:
						pdu.p(0);
						pduRequestId = pdu.af;
						pdu.p(1);
						bulkNonRepeaters = pdu.af;
						pdu.p(2);
						bulkMaxRepetitions = pdu.af;
						pdu.e(3);
						varBinds = pdu.al;
						break;
					case 164:
					case 167:
						// Version 0 reads the trap layout: enterprise, agent address, generic,
						// specific and time stamp, with the varbinds at position 5.
						if (version == 0) {
							pdu.i(0);
							trapEnterprise = pdu.ak;
							pdu.l(1);
							trapAgentAddress = pdu.am;
							pdu.p(2);
							trapGeneric = pdu.af;
							pdu.p(3);
							trapSpecific = pdu.af;
							pdu.p(4);
							trapTimeStamp = pdu.af;
							pdu.e(5);
							varBinds = pdu.al;
						}
						else {
							pdu.p(0);
							pduRequestId = pdu.af;
							pdu.p(1);
							pduErrorStatus = pdu.af;
							pdu.p(2);
							pduErrorIndex = pdu.af;
							pdu.e(3);
							varBinds = pdu.al;
						}
						break;
					default:
						throw new ipw50ax(306);
				}
				// The table is refilled before any handler runs, so handlers can read the received
				// variables through the index getters.
				a(varBinds);
				switch (pduType) {
					case 160:
						b(pduRequestId, pduCommunity, remoteAddress, remotePort);
						break;
					case 161:
						c(pduRequestId, pduCommunity, remoteAddress, remotePort);
						break;
					case 162:
						c(pduRequestId, pduCommunity, pduErrorStatus, pduErrorIndex, remoteAddress, remotePort);
						break;
					case 166:
						b(pduRequestId, pduCommunity, pduErrorStatus, pduErrorIndex, remoteAddress, remotePort);
						break;
					case 163:
						a(pduRequestId, pduCommunity, remoteAddress, remotePort);
						break;
					case 165:
						a(pduRequestId, pduCommunity, bulkNonRepeaters, bulkMaxRepetitions, remoteAddress, remotePort);
						break;
					case 164:
					case 167:
						if (version == 0) {
							a(pduCommunity, trapEnterprise, trapAgentAddress, trapGeneric, trapSpecific, trapTimeStamp, remoteAddress, remotePort);
						}
						else {
							// Traps from version 1 reuse the trap event. They pass empty
							// enterprise and agent address, the error status and index in the
							// generic and specific slots, and 0 as the time stamp.
							a(pduCommunity, ipw50v.a(""), ipw50v.a(""), pduErrorStatus, pduErrorIndex, 0, remoteAddress, remotePort);
						}
						break;
				}
			}
			catch (ipw50ax ex) {
				this.a(ex);
			}
		}

		/// <summary>
		/// Numbers are kept as their decimal text in bytes, so 42 becomes the bytes of "42".
		/// BytesToLong reverses this and turns a FormatException into ipw50ax.
		/// </summary>
		private static byte[] NumberToBytes(ulong value) {
			byte[] result = ipw50bm.c(ipw50v.a(value.ToString()));
			return result;
		}

		private static byte[] NumberToBytes(long value) {
			byte[] result = ipw50bm.c(ipw50v.a(value.ToString()));
			return result;
		}

		private static long BytesToLong(byte[] value) {
			try {
				return Int64.Parse(ipw50v.a(ipw50bm.a(value)));
			}
			catch (System.FormatException ex) {
				throw new ipw50ax(ex);
			}
		}

		/// <summary>
		/// Encodes the first variableCount slots, each as a name followed by a value whose encoder
		/// depends on the type code. Type 2 goes through entry.c. Types 65–67 and 71 go through
		/// entry.a with an int, and type 70 with a long. Types 64 and 6 are encoded from text, type
		/// 5 as an empty value, and type 4 and unknown types as raw bytes with their tag. Numeric
		/// values must be decimal text, or BytesToLong throws.
		/// </summary>
		private ipw50bv BuildVariableList() {
			ipw50bv list = new ipw50bv();
			int i;
			ipw50bv entry;
			int type;
			byte[] value;
			ipw50bv result;
			for (i = 0; i < variableCount; i++) {
				entry = new ipw50bv();
				entry.b(variableNames[i]);
				type = variableTypes[i];
				value = variableValues[i];
				switch (type) {
					case 2:
						// The cast to int keeps the low 32 bits, so 4294967297 is encoded as 1.
						entry.c(((int) BytesToLong(value)), type);
						break;
					case 65:
					case 66:
					case 67:
					case 71:
						entry.a(((int) BytesToLong(value)), type);
						break;
					case 70:
						entry.a(BytesToLong(value), type);
						break;
					case 64:
						entry.b(ipw50bm.a(value), type);
						break;
					case 5:
						entry.d(type);
						break;
					case 4:
						entry.b(value, type);
						break;
					case 6:
						entry.a(ipw50bm.a(value), type);
						break;
					default:
						entry.a(value, type);
						break;
				}
				entry.q();
				list.f(entry.b());
			}
			list.q();
			result = list;
			return result;
		}


		/// <summary>
		/// Entries are read by position until reading one fails with code 447. That leaves
		/// variableCount at the number of entries read, and any other code is rethrown. At most 64
		/// entries are taken.
		/// </summary>
		internal void a(ipw50bv varBinds) {
			variableCount = 0;
			for (; variableCount < 64; variableCount++) {
				ipw50bv entry;
				try {
					varBinds.e(variableCount);
					entry = varBinds.al;
				}
				catch (ipw50ax ex) {
					if (ex.b() == 447) {
						break;
					}
					throw ex;
				}
				entry.i(0);
				variableNames[variableCount] = entry.ak;
				entry.b(1);
				variableTypes[variableCount] = entry.ac;
				// Every value is stored as bytes: numbers as decimal text, type 6 and type 64 as
				// text bytes, type 5 as empty, and other types as the raw content from entry.ah.
				switch (entry.ac) {
					case 2:
						entry.p(1);
						variableValues[variableCount] = NumberToBytes(entry.af);
						break;
					case 65:
					case 66:
					case 67:
					case 71:
						entry.f(1);
						variableValues[variableCount] = NumberToBytes(entry.ae);
						break;
					case 70:
						entry.h(1);
						variableValues[variableCount] = NumberToBytes(entry.ag);
						break;
					case 5:
						variableValues[variableCount] = new byte[0];
						break;
					case 6:
						entry.i(1);
						variableValues[variableCount] = ipw50bm.c(entry.ak);
						break;
					case 64:
						// A type 64 entry needs entry.ad to be 4, otherwise it throws 6303.
						if (entry.ad != 4) {
							throw new ipw50ax(6303);
						}
						entry.l(1);
						variableValues[variableCount] = ipw50bm.c(entry.am);
						break;
					default:
						variableValues[variableCount] = entry.ah;
						break;
				}
			}
		}

		/// <summary>
		/// The forwarders below call the owner only when it is an ipw50bi. Their names do not match
		/// the owner's one for one; for example, b with error fields calls bv.c.
		/// </summary>
		public virtual void a(byte[] packet, ipw50v remoteAddress) {
			if (bv != null) {
				bv.a(packet, remoteAddress);
			}
		}

		public virtual void b(int messageId, ipw50v messageCommunity, int messageErrorStatus, int messageErrorIndex, ipw50v remoteAddress, int remotePort) {
			if (bv != null) {
				bv.c(messageId, messageCommunity, messageErrorStatus, messageErrorIndex, remoteAddress, remotePort);
			}
		}

		public virtual void a(int messageId, ipw50v messageCommunity, int bulkNonRepeaters, int bulkMaxRepetitions, ipw50v remoteAddress, int remotePort) {
			if (bv != null) {
				bv.a(messageId, messageCommunity, bulkNonRepeaters, bulkMaxRepetitions, remoteAddress, remotePort);
			}
		}

		public virtual void c(int messageId, ipw50v messageCommunity, ipw50v remoteAddress, int remotePort) {
			if (bv != null) {
				bv.a(messageId, messageCommunity, remoteAddress, remotePort);
			}
		}

		public virtual void b(int messageId, ipw50v messageCommunity, ipw50v remoteAddress, int remotePort) {
			if (bv != null) {
				bv.b(messageId, messageCommunity, remoteAddress, remotePort);
			}
		}

		public virtual void c(int messageId, ipw50v messageCommunity, int messageErrorStatus, int messageErrorIndex, ipw50v remoteAddress, int remotePort) {
			if (bv != null) {
				bv.b(messageId, messageCommunity, messageErrorStatus, messageErrorIndex, remoteAddress, remotePort);
			}
		}

		public virtual void e() {
			if (bv != null) {
				bv.a();
			}
		}

		public virtual void a(int messageId, ipw50v messageCommunity, ipw50v remoteAddress, int remotePort) {
			if (bv != null) {
				bv.c(messageId, messageCommunity, remoteAddress, remotePort);
			}
		}

		public virtual void a(ipw50v messageCommunity, ipw50v trapEnterprise, ipw50v trapAgentAddress, int trapGeneric, int trapSpecific, int trapTimeStamp, ipw50v remoteAddress, int remotePort) {
			if (bv != null) {
				bv.a(messageCommunity, trapEnterprise, trapAgentAddress, trapGeneric, trapSpecific, trapTimeStamp, remoteAddress, remotePort);
			}
		}

		public override void a(ipw50ax error) {
			if (bv != null) {
				bv.a(error.b(), error.c());
			}
		}
	}
}
