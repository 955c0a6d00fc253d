/*
 * Encodes outgoing SNMP messages and decodes incoming ones for versions 1, 2c and 3 with the
 * user-based security model, keeping per-message values in fields. g(operation) builds the header,
 * security parameters and PDU from the component's object list, encrypts the scoped PDU and
 * patches in an authentication digest when the flags require it. Incoming bytes go first to
 * h(packet), which decodes the outer message and security parameters, and then to c, which
 * decrypts when G is 2 and fills the object list. g() renders the last sent or decoded message as
 * text. L must attach a component before any of these run.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using nsoftware.async.DraviNix;

namespace ralvanex {
	internal sealed class Lnb:Lrm {
		private LJp component = null;
		/// <summary>
		/// Context name. It is written into every v3 scoped PDU and replaced by the received value
		/// in c.
		/// </summary>
		public byte[] gkk = LfJ.X;
		/// <summary>
		/// Context engine ID. When it is empty, outgoing messages use the authoritative engine ID
		/// gks.W instead.
		/// </summary>
		public byte[] gkl = LfJ.X;
		/// <summary>
		/// Agent address of a v1 trap. It is encoded with tag 0x40, filled from received traps and
		/// returned by b().
		/// </summary>
		public string l = "";
		public string gkh = "";
		/// <summary>
		/// v1 generic trap type. k() adds 1 to it for standard traps.
		/// </summary>
		public int q = 0;
		public int gki = 0;
		public long i = 0;
		/// <summary>
		/// Unused by the shown code beyond its initial value.
		/// </summary>
		public string X = "";
		public int O = 0;
		public string gkj = "";
		/// <summary>
		/// Message version: 0 means v1, 1 means v2c and 3 means v3. No other value is accepted on
		/// input.
		/// </summary>
		public int gkm = 1;
		/// <summary>
		/// msgFlags bits: 1 marks an authenticated message, 2 an encrypted one and 4 a reportable
		/// one. g(operation) recomputes the value, and h reads it from the first flags byte.
		/// </summary>
		public int gkn = 0;
		/// <summary>
		/// Tag of the last PDU built or parsed. g() falls back to it when P is negative.
		/// </summary>
		internal int gko = 0;
		internal int gkp = 0;
		/// <summary>
		/// When it is 2, c decrypts the scoped PDU. A decryption failure sets it to 1.
		/// </summary>
		internal int G = 0;
		/// <summary>
		/// Next request-id. BuildPdu post-increments it, so after sending, the text view shows
		/// gkq-1.
		/// </summary>
		internal int gkq = 1;
		internal int S = 0;
		internal int u = 0;
		/// <summary>
		/// msgID. The v3 header post-increments it, and y() never resets it, so IDs keep rising
		/// across messages.
		/// </summary>
		internal int a = 1;
		/// <summary>
		/// msgMaxSize. y() reloads it from component.Z() once a component is attached.
		/// </summary>
		internal int V = 8192;
		internal int N = 0;
		internal int j = 0;
		/// <summary>
		/// Security model. Incoming packets must carry 3, which g() labels USM.
		/// </summary>
		internal int gkr = 3;
		/// <summary>
		/// Copied into gks.i for outgoing traps and reports (operations 4, 10 and 11) when gks.i is
		/// still 0.
		/// </summary>
		internal int gkt = 0;
		public LnV gks = null;
		/// <summary>
		/// Authentication parameters. They are zero-filled placeholders of the digest length until
		/// g(operation) overwrites them with the computed digest.
		/// </summary>
		internal byte[] gku = LfJ.X;
		/// <summary>
		/// Privacy parameters. They hold either the 8-byte salt or, for glf 2, 4 or 5, the 16-byte
		/// boots/time/salt block.
		/// </summary>
		internal byte[] gkv = LfJ.X;
		private RandomNumberGenerator random = RandomNumberGenerator.Create();
		internal int B = 0;
		/// <summary>
		/// Salt counter. It is seeded once from a random value and incremented on every secured
		/// send.
		/// </summary>
		internal long gkx = 0;
		/// <summary>
		/// Engine boots (e) and engine time (gky) written into or read from the security
		/// parameters.
		/// </summary>
		internal int e = 0;
		internal int gky = 0;
		internal int gkw = -1;
		/// <summary>
		/// Last operation passed to g(operation). It is -1 after parsing, and g() uses this to tell
		/// sent messages from received ones.
		/// </summary>
		internal int P = -1;
		/// <summary>
		/// Community string for v1 and v2c. It is written on send and read back from index 1 in c.
		/// </summary>
		internal byte[] f = LfJ.X; //SNMPv3v1v2cMessage

		/// <summary>
		/// Receives parsed bindings instead of the component's list when gkz is true.
		/// </summary>
		public LnZ gla = new LnZ();
		/// <summary>
		/// When true, parsing goes to gla and y() leaves the component's list untouched.
		/// </summary>
		public bool gkz = false;
		/// <summary>
		/// Holds the outer message: it is built by g(operation) and replaced by the decoded packet
		/// in h.
		/// </summary>
		private LbX message = new LbX();
		/// <summary>
		/// The component is still null here, so y(true) skips reading component.Z(), and V stays
		/// 16384 until L attaches a component and a later reset runs.
		/// </summary>
		public Lnb() : base(new object()) {
			component = null;
			a = 1;
			gkn = 0;
			gkr = 3;
			V = 16384;
			gks = new LXd();
			y(true);
		}
		/// <summary>
		/// Must run before g, c or the text view, because they all dereference component. The same
		/// owner is handed to gks.
		/// </summary>
		public void L(LJp owner) {
			component = owner;
			gks.L(owner);
		}


		/// <summary>
		/// Resets per-message state before each new message. It keeps a, gkx, gkn and gkr, so msgID
		/// and salt continue across messages. gks.f() runs only when full is true.
		/// </summary>
		public void y(bool full) {
			gkp = gko = 0;
			if (component != null)
			{
				// A fresh request or response starts with an empty object list unless bindings are
				// being collected into gla.
				if (!gkz)
					component.A().Clear();
				V = component.Z();
			}
			gla.Clear();
			gkh = "";
			gki = q = 0;
			i = 0;
			S = 0;
			u = 0;
			j = N = 0;
			message.h();
			gku = gkv = LfJ.X;
			l = "";
			f = LJp.Y;
			gkq = 1;
			G = 0;
			gkm = 1;
			gkj = "";
			gkt = 0;
			if (full)
			{
				gks.f();
			}
			// P is not reset here; only h sets it to -1.
			gkw = B = -1;
		}
		/// <summary>
		/// Sets the request-id that the next PDU will carry.
		/// </summary>
		public void r(int requestId) {
			gkq = requestId;
		}
		public int d() {
			return gkq;
		}


		/// <summary>
		/// Encodes the six USM fields as a sequence and then nests that sequence in a second LbX
		/// marked with hd(4). This matches h, which reads message index 2 as an octet string and
		/// decodes it again.
		/// </summary>
		private LbX BuildSecurityParameters(byte[] engineId, int engineBoots, int engineTime, byte[] userName, byte[] authParams, byte[] privParams) {
			LbX parameters = new LbX();
			parameters.hr(engineId);
			parameters.hG(engineBoots);
			parameters.hG(engineTime);
			parameters.hr(userName);
			parameters.hr(authParams);
			parameters.hr(privParams);
			parameters.ha();
			LbX wrapper = new LbX();
			wrapper.ha(parameters);
			wrapper.hd(4);
			return wrapper;
		}


		/// <summary>
		/// Chooses the engine ID and clock by operation code. Get-type operations (1, 2, 3, 6, 7)
		/// use the discovered engine ID and require a known remote time when authenticating.
		/// Discovery (8, 9) uses clock 0. Traps and reports (4, 5, 10, 11) use component.s and the
		/// local clock.
		/// </summary>
		private LbX GetSecurityParameters(int operation) {
			long engineClock = 0;
			gks.LL();
			switch (operation) {
				case 1:
				case 2:
				case 3:
				case 6:
				case 7:
					gks.J(component.gin);
					if (!(gks.gle.Length==0)) {
						if (component.gio==0) {
							throw new Lfg(311, "RemoteEngineTime must be known in order to complete the requested operation. Perform a discover first.");
						}
						engineClock = component.gio + LfC.L();
					}
					break;
				case 8:
				case 9:
					gks.J(component.gin);
					engineClock = 0;
					break;
				case 4:
				case 5:
				case 10:
				case 11:
					gks.J(component.s);
					engineClock = LfC.L();
					break;
			}
			e = 0;
			// Unless component.m() or component.n() override them, boots are the high 32 bits of
			// the clock and time is the low 32 bits. For example, clock 0x0000000500000064 gives
			// e=5 and gky=100.
			if (component.m()==-1) e = (int)(engineClock >> 32);
			else e = component.m();
			gky = 0;
			if (component.n()==-1) gky = (int)(engineClock & 0xFFFFFFFFL);
			else gky = component.n();
			// The first call seeds a non-negative 31-bit random value. Each call then increments
			// it, so consecutive messages never reuse a salt. Only long.MaxValue wraps, to
			// long.MinValue.
			while (gkx==0 || gkx==-1) {
				byte[] randomBytes = new byte[4];
				random.GetBytes(randomBytes);
				gkx = BitConverter.ToInt32(randomBytes, 0) & int.MaxValue;
			}
			if (gkx == long.MaxValue) {
				gkx = long.MinValue;
			} else {
				gkx++;
			}

			// Reserves a zeroed slot of the digest length, 12, 24 or 48 bytes. g(operation) later
			// finds this slot in the encoded bytes and fills it.
			if (!(gks.gle.Length==0)) {
				if (gks.r()==12) gku = new byte[12];
				else if (gks.r()==24) gku = new byte[24];
				else if (gks.r()==48) gku = new byte[48];
			}

			if (!(gks.X.Length==0)) {

				// For glf 2, 4 and 5, a 16-byte block is built from boots at offset 0, time at
				// offset 4 and salt at offset 8. This block is kept in gkv for encryption, while
				// only the salt goes into the privacy parameters on the wire.
				if (gks.glf == 2 || gks.glf == 4 || gks.glf == 5) {

					byte[] bootsBytes = LfC.Lp(e);
					byte[] timeBytes = LfC.Lp(gky);
					byte[] saltBytes = LfC.LK(gkx);
					gkv = new byte[16];

					Lny.m(bootsBytes, 0, gkv, 0, bootsBytes.Length);
					Lny.m(timeBytes, 0, gkv, 4, timeBytes.Length);
					Lny.m(saltBytes, 0, gkv, 8, saltBytes.Length);

					return BuildSecurityParameters(gks.W, e, gky, gks.Q, gku, saltBytes);
				} else {
					gkv = LfC.LK(gkx);
				}
			}
			return BuildSecurityParameters(gks.W, e, gky, gks.Q, gku, gkv);
		}


		private int GetPduType(int operation) {
			switch (operation) {
			
				case 8: //discover engine id
					// Maps operation codes to PDU tags. For interpreting a trap, the tag depends
					// on version: v1 gives 0xA4, v2c and v3 give 0xA7. Any unmatched case returns
					// -1.
					return 0xA0; //get-request
				case 9: //discover engine time
					return 0xA0; //get-request
				case 1: //get
					return 0xA0; //get-request
				case 2: //getnext
					return 0xA1; //get-next-request
				case 3: //set
					return 0xA3; //set-request
				case 4: //send trap
					return 0xA2; //get-response
				case 5: //interpret trap
					switch (gkm) {
						case 0:
							return 0xA4;//trap
						case 1:
							return 0xA7;//trap-v2
						case 3:
							return 0xA7;//trap-v2
						default:
							break;
					}
					break;
				case 6: //getbulk
					return 0xA5; //get-bulk-request
				case 7: //info
					return 0xA6; //inform
				case 10: //sendreport
				case 11: //interpretreport
					return 0xA8; //report
			}
			return -1;
		}

		/*************Sends message******************/
		public byte[] g(int operation) {
			// Builds one outgoing message and returns its bytes. a and gkq are copied to
			// component.gik and gil before they are incremented, so the component sees the IDs
			// this message will carry.
			LbX pdu = new LbX();
			int pduType = GetPduType(operation);

			P = operation;

			message.h();
			component.gik = a;
			component.gil = gkq;

			switch(gkm) {
				case 0:
				case 1:
					message.hG(gkm);
					message.hr(f);
					pdu = BuildPdu(pdu, pduType, false);
					message.W(pdu.hV(), pduType);
					break;
				case 3:
					//SnmpMsgData ::= SEQUENCE {
					LbX header = new LbX();
					LbX scopedPdu = new LbX();
					LbX encryptedPdu = new LbX();
					bool discovery = false;
					gkn = 0;
					// Reportable is set for everything except traps and reports. Authentication
					// follows gks.gle and privacy follows gks.X, but only outside operations 8 and
					// 11. For example, a get with both passwords set gives gkn = 7, and privacy
					// without authentication throws 330.
					if (!(operation==10) && !(operation==11) && !(operation==4) && !(operation==5)) gkn = 4; //reportable
					if (!(operation==11) && !(operation==8)) {
						if (!(gks.gle.Length==0)) {
							gkn |= 1;
							if (!(gks.X.Length == 0)) {
								gkn |= 2;
							}
						} else {
							if (!(gks.X.Length == 0))
								throw new Lfg(330, "Encryption specified with no valid authentication password.");
						}
					}
					message.hG(gkm);
					// Post-increment: this message carries the old a, and g() shows a-1 for it
					// afterwards.
					header.hG(a++);
					header.hG(V);
					header.hr(new byte[]{ (byte)gkn });
					header.hG(gkr);
					header.ha();
					message.ha(header);

					// The value captured here is restored right before encryption, so encryption
					// uses gks.M as it was when this call began.
					bool savedPrivacyState = gks.M;
					// Engine-ID discovery clears the known engine ID, sends all-empty security
					// parameters, and, through the discovery flag, sends an empty binding list.
					if (operation == 8) { //discover engine id
						component.gin = LfJ.X;
						message.ha(BuildSecurityParameters(LfJ.X, 0, 0, LfJ.X, LfJ.X, LfJ.X));
						gks.W = LfJ.X;
						discovery = true;
					}
					else if (operation == 9) {  //discover engine time
						// Time discovery clears the remote time first, so GetSecurityParameters
						// takes the clock-0 branch without needing it.
						discovery = true;
						component.gio = 0;
						message.ha(GetSecurityParameters(operation));
					}
					else {
						message.ha(GetSecurityParameters(operation));
					}

					pdu = BuildPdu(pdu, pduType, discovery);

					// A non-empty context engine ID takes precedence over the authoritative engine
					// ID.
					if (!(gkl.Length == 0)) {
						scopedPdu.hr(gkl);
					}
					else {
						scopedPdu.hr(gks.W);
					}
					scopedPdu.hr(gkk);
					scopedPdu.W(pdu.hV(), pduType);
					scopedPdu.ha();

					// When gks.d() is true and the engine ID and user name pair is found in
					// component.giu, that entry is loaded into gks before encryption.
					if (gks.d()) {
						int userIndex = component.I(gks.W, gks.Q);
						if (userIndex > -1) {
							gks.f(component.giu[userIndex]);
							if (gks.i==0 && (operation == 11 || operation == 10 || operation == 4)) {
								gks.i = gkt;
							}
						}
					}

					// The encrypted scoped PDU is sent as a single wrapped value in place of the
					// plain one. Discovery of the engine ID is never encrypted.
					if (!((gkn & 2) == 0) && !(operation == 8)) {
						gks.M = savedPrivacyState;
						byte[] encrypted = gks.m(scopedPdu.hV(), gkv);
						encryptedPdu.hr(encrypted);
						message.ha(encryptedPdu);
					} else {
						message.ha(scopedPdu);
					}
					break;
			}

			// Closes the outer message sequence. This must happen before the digest is computed
			// over the finished bytes.
			message.ha();

			// The digest is computed over the whole encoded message, still holding the zeroed
			// slot. The slot's offset is then found with reader.I and overwritten in place.
			if (gkm == 3 && !((gkn & 1)==0) && !(operation == 8)) {
				byte[] packet = message.hV();
				gku = gks.y(packet);
				Lfy reader = new Lfy().b(packet);
				byte[] authPlaceholder = null;

				if (gks.r()==12) authPlaceholder = new byte[12];
				else if (gks.r()==24) authPlaceholder = new byte[24];
				else if (gks.r()==48) authPlaceholder = new byte[48];

				int authOffset = reader.I(authPlaceholder);
				if (!((gkn & 2) == 0)) {
					byte[] saltBytes = LfC.LK(gkx);
					// The privacy parameters sit right after the digest slot, past 2 further
					// bytes. For example, a 12-byte slot at offset 60 puts the 8 salt bytes at
					// offset 74.
					Lny.m(saltBytes, 0, packet, authOffset + authPlaceholder.Length + 2, 8);
				}
				Lny.m(gku, 0, packet, authOffset, authPlaceholder.Length);
				return packet;
			}
			return message.hV();
		}
		/***********for set*****************/
		public byte[] g() {
			// For a sent message the tag comes from the operation; after parsing (P = -1) it comes
			// from the decoded PDU.
			int pduType = (P >= 0 ? GetPduType(P) : gko);

			StringBuilder sb = new StringBuilder();
			bool sent = (P >= 0);

			if (P == 8) sb.Append("[discover engine id] ");
			if (P == 9) sb.Append("[discover engine time] ");

			switch (pduType) {
				case 0xA0: //get-request
					sb.Append("[get-request]\n");
					break;
				case 0xA1: //get-next-request
					sb.Append("[get-next-request]\n");
					break;
				case 0xA3: //set-request
					sb.Append("[set-request]\n");
					break;
				case 0xA6: //inform-request
					sb.Append("[inform]\n");
					break;
				case 0xA8: //report
					sb.Append("[report]\n");
					break;
				case 0xA2: //get-response
					sb.Append("[get-response]\n");
					break;
				case 0xA4: //trap
					sb.Append("[trap]\n");
					break;
				case 0xA7: //trap-v2
					sb.Append("[trap-v2]\n");
					break;
				case 0xA5: //get-bulk-request
					sb.Append("[get-bulk-request]\n");
					break;
			}

			switch (gkm) {
				case 0:
					sb.Append("msgVersion: snmpv1\n");
					sb.Append("msgCommunity: ").Append(LfC.LJ(f)).Append("\n");
					this.AppendPduInfo(sb, pduType, false);
					break;
				case 1:
					sb.Append("msgVersion: snmpv2c\n");
					sb.Append("msgCommunity: ").Append(LfC.LJ(f)).Append("\n");
					this.AppendPduInfo(sb, pduType, false);
					break;
				case 3:
					//SnmpV3Message
					sb.Append("msgVersion      : snmpv3\n");
					// Shows a-1 when sent, because the header already incremented a.
					sb.Append("msgID           : ").Append(sent? a-1: a).Append("\n");
					sb.Append("msgMaxSize      : ").Append(V).Append("\n");
					// Prints the flag byte and its three bits. For example, 7 prints as
					// Reportable, Encrypted and Authenticated all true.
					sb.Append("msgFlags        : ").Append(gkn & 0xff).Append("[").Append(((gkn & 4) != 0) ? "Reportable(true)" : "Reportable(false)").Append(((gkn & 2) != 0) ? " Encrypted(true)" : " Encrypted(false)").Append(((gkn & 1) != 0) ? " Authenticated(true)]\n" : " Authenticated(false)]\n");
					sb.Append("msgSecurityModel: ").Append(gkr).Append(((gkr == 3) ? " [USM]\n" : "\n"));
					bool discovery = false;
					// For engine-ID discovery, the fixed empty and zero values printed here match
					// what g(8) sent. Discovery also suppresses the object list.
					if (P == 8) {
						sb.Append("msgAuthoritativeEngineID   : \n").Append("msgAuthoritativeEngineBoots: 0\n").Append("msgAuthoritativeEngineTime : 0\n").Append("msgUserName                : \n").Append("msgAuthenticationParameters: \n").Append("msgPrivacyParameters       : \n");
						discovery = true;
					} else if (P == 9) {
						discovery = true;
						sb.Append("msgAuthoritativeEngineID   : ").Append(LfC.LH(gks.W)).Append("\n").Append("msgAuthoritativeEngineBoots: ").Append(e).Append("\n").Append("msgAuthoritativeEngineTime : ").Append(gky).Append("\n").Append("msgUserName                : ").Append(LfC.LJ(gks.Q)).Append("\n").Append("msgAuthenticationParameters: ").Append(LfC.LH(gku)).Append("\n").Append("msgPrivacyParameters       : ").Append(LfC.LH(gkv)).Append("\n");
					} else {
						sb.Append("msgAuthoritativeEngineID   : ").Append(LfC.LH(gks.W)).Append("\n").Append("msgAuthoritativeEngineBoots: ").Append(e).Append("\n").Append("msgAuthoritativeEngineTime : ").Append(gky).Append("\n").Append("msgUserName                : ").Append(LfC.LJ(gks.Q)).Append("\n").Append("msgAuthenticationParameters: ").Append(LfC.LH(gku)).Append("\n").Append("msgPrivacyParameters       : ").Append(LfC.LH(gkv)).Append("\n");
					}
					sb.Append("--------------------------------\n");
					if (!(gkl.Length == 0)) {
						sb.Append("contextEngineID: ").Append(LfC.LH(gkl)).Append("\n");
					} else {
						sb.Append("contextEngineID: ").Append(LfC.LH(gks.W)).Append("\n");
					}
					sb.Append("contextName : ").Append(LfC.LJ(gkk)).Append("\n");
					this.AppendPduInfo(sb, pduType, discovery);
				break;
			}
			return LfC.Lw(sb.ToString());
		}

		private void AppendPduInfo(StringBuilder text, int pduType, bool headerOnly) {
			// Prints the PDU header fields for the tag. Unless headerOnly is set, it then lists
			// every object with its OID, type and value formatted by type tag.
			bool sent = (P >= 0);
			switch (pduType) {
				case 0xA0:
				case 0xA1:
				case 0xA2:
				case 0xA3:
				case 0xA6:
				case 0xA8:
				case 0xA7:
					// Subtracts 1 for sent messages, because BuildPdu post-increments gkq.
					text.Append("request-id  : ").Append((sent)? gkq-1: gkq).Append("\n");
					text.Append("error-status: ").Append(S).Append("\n");
					text.Append("error-index : ").Append(u).Append("\n");
					break;
				case 0xA4:
					text.Append("trap-enterprise   : ").Append(gkh).Append("\n");
					text.Append("trap-agent-address: ").Append(l).Append("\n");
					text.Append("trap-generic-type : ").Append(q).Append("\n");
					text.Append("trap-specific-type: ").Append(gki).Append("\n");
					text.Append("trap-timestamp    : ").Append(i).Append("\n");
					break;
				case 0xA5:
					text.Append("request-id     : ").Append((sent)? gkq-1: gkq).Append("\n");
					text.Append("non-repeaters  : ").Append(N).Append("\n");
					text.Append("max-repetitions: ").Append(j).Append("\n");
					break;

			}
			if (headerOnly) return;

			// Requires an attached component, because the list is read from component.A().
			text.Append("objects: ").Append(component.A().Count).Append("\n");
			int index;
			for (index = 0; index < component.A().Count; index++) {
				Lnr item = (Lnr)component.A()[index];
				text.Append(index).Append(": ").Append(item.Hu()).Append(" (").Append(item.Ts()).Append(")\n");
				switch (item.Hz()) {
					case 0x02: //integer
					case 0x41: //counter
					case 0x42: //gauge
					case 0x43: //timeticks
					case 0x46: //counter64
					case 0x47: //uinteger
						// Numeric values are stored as decimal text and parsed back with ToLong,
						// which throws 328 on non-numeric text.
						text.Append("   ").Append(ToLong(item.TY())).Append("\n");
						break;
					case 0x40: //ipaddress
						text.Append("   ").Append(LfC.Ln(item.TY())).Append("\n");
						break;
					case 0x05: //null
					case 0x80: //noSuchObject
					case 0x81: //noSuchInstance
					case 0x82: //endOfMibView
						text.Append("   <null>\n");
						break;
					case 0x04: //octets
					case 0x06: //objectid
						text.Append("   ").Append(LfC.LJ(item.TY())).Append("\n");
						break;
					case 0x03: //bits
					case 0x44: //opaque
					case 0x45: //asn1oid
					default:
						text.Append("   ").Append(LfC.LH(item.TY())).Append("\n");
						break;
				}
			}
		}
		/**************get-request******************/
		private LbX BuildPdu(LbX pdu, int pduType, bool discovery) {
			// Fills the PDU body for the tag and records the tag in gko. Every tag except the v1
			// trap consumes a request-id. An unknown tag such as -1 writes only the bindings.
			LbX varBindings = new LbX();
			pdu.h();
			switch (gko = pduType) {
				case 0xA0: //get-request
				case 0xA1: //get-next-request
					// Gets and get-nexts send every object's value with type 5, overwriting any
					// value types already assigned.
					for (int index = 0; index < component.A().Count; index++) { //clear out any assigned values
						((Lnr)component.A()[index]).W(5);   //null
					}
					S = 0;
					pdu.hG(gkq++);
					pdu.hG(S);
					pdu.hG(u);
					break;
				case 0xA3: //set-request
				case 0xA6: //inform-request
					S = 0;
					pdu.hG(gkq++);
					pdu.hG(S);
					pdu.hG(u);
					break;
				case 0xA2: //get-response
				case 0xA8: //report
					// Responses and reports keep the current error-status S. Other PDUs reset it
					// to 0.
					pdu.hG(gkq++);
					pdu.hG(S);
					pdu.hG(u);
					break;
				case 0xA4: //trap
					S = 0;
					pdu.ht(gkh);
					// With no agent address set, component.E(component.tm()) is called before the
					// address is encoded.
					if (l.Length == 0)
					{
						component.E(component.tm());
					}
					pdu.f(l, 0x40);
					pdu.hG(q);
					pdu.hG(gki);
					// Uses the 64-bit encoder only when the value does not fit in 32 bits. For
					// example, 5000000000 goes to c, and 100 goes to Q as an int.
					if (i >> 32 != 0)
						pdu.c(i, 0x43);
					else
						pdu.Q((int)i, 0x43);
					
					break;
				case 0xA7: //trap-v2
					S = 0;
					pdu.hG(gkq++);
					pdu.hG(S);
					pdu.hG(u);
					break;
				case 0xA5: //get-bulk-request
					S = 0;
					pdu.hG(gkq++);
					pdu.hG(N);
					pdu.hG(j);
					break;
			}
			varBindings = AddVarBindings(varBindings, discovery);
			pdu.ha(varBindings);
			return pdu;
		}
		/****************adding oid and object to varbinding lass**********/
		private LbX AddVarBindings(LbX list, bool discovery) {
			// Writes one sequence per object, holding its OID and its value encoded by type. In
			// discovery mode the list is closed empty.
			LbX binding = new LbX();
			if (discovery) {
				list.ha();
				return list;
			}
			for (int i = 0; i < component.A().Count; i++) {
				binding.h();
				binding.ht(((Lnr)component.A()[i]).Hu());
				switch (((Lnr)component.A()[i]).Hz()) {
					case 2: //integer
						binding.Q((int)ToLong(((Lnr)component.A()[i]).TY()), ((Lnr)component.A()[i]).Hz());
						break;
					case 0x41: //counter
					case 0x42: //gauge
					case 0x47: //uinteger
						// The cast keeps the low 32 bits. For example, 4294967295 becomes -1 as an
						// int before d encodes it.
						binding.d((int)ToLong(((Lnr)component.A()[i]).TY()), ((Lnr)component.A()[i]).Hz());
						break;
					case 0x43: //timeticks
						long ticks = ToLong(((Lnr)component.A()[i]).TY());
						if (ticks >> 32 != 0)
							binding.c(ticks, ((Lnr)component.A()[i]).Hz());
						else
							binding.d((int)ticks, ((Lnr)component.A()[i]).Hz());
						break;
					case 0x46: //counter64
						// Accepts values above long.MaxValue. For example, 18446744073709551615
						// becomes the long -1 with the same bits.
						binding.c(ToUnsignedLong(((Lnr)component.A()[i]).TY()), ((Lnr)component.A()[i]).Hz());
						break;
					case 0x40: //ipaddress
						binding.f(LfC.Ln(((Lnr)component.A()[i]).TY()), ((Lnr)component.A()[i]).Hz());
						break;
					case 0x04: //octets
						binding.I(((Lnr)component.A()[i]).TY(), ((Lnr)component.A()[i]).Hz());
						break;
					case 0x06: //objectid
						binding.ht(LfC.Lu(((Lnr)component.A()[i]).TY()));
						break;
					case 0x05: //null
						// Null and exception types carry only their tag and no value.
						binding.hu(((Lnr)component.A()[i]).Hz());
						break;
					case 0x80: //noSuchObject
					case 0x81: //noSuchInstance
					case 0x82: //endOfMibView
						binding.hu(((Lnr)component.A()[i]).Hz());
						break;
				default:
					binding.W(((Lnr)component.A()[i]).TY(), ((Lnr)component.A()[i]).Hz());
					break;
				}
				binding.ha();
				list.ha(binding);
			}
			list.ha();
			return list;
		}
		/****************Handling message********************/
		private LbX ParseVarBindings(LbX list) {
			// Reads component.Cd() bindings into the target list, storing every value as bytes. It
			// stops and returns null at the first missing binding, keeping the bindings already
			// added.
			LbX binding = new LbX();
			// When component.k() is true, counters, gauges and timeticks are read with the
			// unsigned reader k; otherwise they are read with S.
			bool unsigned = (component != null && component.k());
			LnZ target = gkz ? gla : component.A();
			target.Clear();
			for (int index = 0; index < component.Cd(); index++) {
				binding = list.r(index);
				if (binding == null) {
					return null;
				}
				Lnr item = new Lnr();
				item.k(binding.Z(0));
				item.W(binding.hq(1));
				switch (item.Hz()) {
					case 2: //integer
						item.A(FromLong(binding.t(1)));
						break;
					case 0x41: //counter
					case 0x42: //gauge
					case 0x47: //uinteger
						item.A(FromLong(unsigned ? binding.k(1) : binding.S(1)));
						break;
					case 0x43: //timeticks
						try {
							item.A(FromLong(unsigned ? binding.k(1) : binding.S(1)));
						} catch (Lfg ex) {
							// On error 446, the timeticks value is reread with the 64-bit reader
							// x.
							if (ex.P() == 446) {
								item.A(FromLong(binding.x(1)));
								break;
							}
						}
						break;
					case 0x46: //counter64
						item.A(FromUnsignedLong(binding.x(1)));
						break;
					case 0x40: //ipaddress
						try {
							// Any failure to read an address becomes error 303.
							item.A(LfC.LX(binding.P(1)));
						} catch (Exception) {
							throw new Lfg(303, "The value must be an IP address in dotted format.");
						}
						break;
					case 0x06: //objectid
						item.A(LfC.LX(binding.Z(1)));
						break;
					case 0x05: //null
						message.h();
						item.A(LfJ.X);
						break;
					case 0x080: //noSuchObject
						item.A(LfC.LC("error: noSuchObject"));
						break;
					case 0x081: //noSuchInstance
						item.A(LfC.LC("error: noSuchInstance"));
						break;
					case 0x082: //endOfMIBView
						item.A(LfC.LC("error: endOfMibView"));
						break;
				default:
					item.A(binding.W(1));
					break;
				}
				target.Add(item);
			}
			return list;
		}
		/// <summary>
		/// Decodes the body of the message that h already parsed, so h must run first. It sets gko,
		/// the PDU header fields, the context values and the object list.
		/// </summary>
		public void c(bool retryPrivacy) {
			LbX pdu = new LbX();
			LbX varBindings = new LbX();
			switch (gkm) {
				case 0:
				case 1:
					f = message.W(1);
					pdu = message.c(2);
					gko = pdu.d();
					break;
				case 3:
					LbX scoped = new LbX();
					byte[] contextEngineId;
					byte[] contextName;
					scoped = message.c(3);
					// Decryption uses the received privacy parameters. For glf 2, 4 and 5, those
					// parameters are placed after boots and time to form a 16-byte IV.
					if (G==2) {
						try {
							if (gks.glf==2 || gks.glf==4 || gks.glf==5) {
								byte[] bootsBytes = LfC.Lp(e);
								byte[] timeBytes = LfC.Lp(gky);
								byte[] iv = new byte[16];
								Lny.m(bootsBytes, 0, iv, 0, bootsBytes.Length);
								Lny.m(timeBytes, 0, iv, 4, timeBytes.Length);
								Lny.m(gkv, 0, iv, 8, gkv.Length);

								scoped = new LbX(gks.E(message.W(3), iv));
							} else {
								scoped = new LbX(gks.E(message.W(3), gkv));
							}
							try {
								scoped.x();
								// A plaintext that does not start with tag 48 is treated as a
								// failed decryption.
								if (!(scoped.c()==48)) throw new Lfg(446, "Decoding error.");
								contextEngineId = scoped.W(0);
								contextName = scoped.W(1);
								pdu = scoped.c(2);
								gko = pdu.d();
							}catch (Lfg ex) {
								// With retryPrivacy and glf 4 or 5, gks.M is flipped and
								// decryption is retried once before giving up.
								if (retryPrivacy) {
									if (gks.glf == 4 || gks.glf == 5) {
										scoped = message.c(3);
										gks.M = !gks.M;
										byte[] bootsBytes = LfC.Lp(e);
										byte[] timeBytes = LfC.Lp(gky);
										byte[] iv = new byte[16];
										Lny.m(bootsBytes, 0, iv, 0, bootsBytes.Length);
										Lny.m(timeBytes, 0, iv, 4, timeBytes.Length);
										Lny.m(gkv, 0, iv, 8, gkv.Length);

										scoped = new LbX(gks.E(message.W(3), iv));
										scoped.x();
										if (!(scoped.c()==48)) throw new Lfg(446, "Decoding error.");
										contextEngineId = scoped.W(0);
										contextName = scoped.W(1);
										pdu = scoped.c(2);
										gko = pdu.d();
									} else {
										throw ex;
									}
								} else {
									throw ex;
								}
							}
						} catch(Exception) {
							// Every decryption failure ends here. The component counter is
							// incremented and published under the USM decryption-error statistics
							// OID, gkp is set to 7, and error 313 is thrown.
							G = 1;
							component.t(component.W()+1);
							component.v("1.3.6.1.6.3.15.1.1.6.0", component.W());
							gkp = 0x07;
							throw new Lfg(313, "Decryption of incoming packet failed (local user credentials are not the right ones or the packet is malformed).");
						}
					} else {
						// Unencrypted v3 messages read the scoped PDU directly.
						scoped = message.c(3);
						contextEngineId = scoped.W(0);
						contextName = scoped.W(1);
						pdu = scoped.c(2);
						gko = pdu.d();
					}
					// Received context values are stored so that a reply can echo them.
					gkl = LfC.r(contextEngineId);
					gkk = LfC.r(contextName);
					break;
			}
			switch (gko) {
				case 0xA0: //get-request
				case 0xA1: //get-next-request
				case 0xA2: //get-response
				case 0xA3: //set-request
				case 0xA6: //inform-request
				case 0xA8: //report
					gkq = pdu.t(0);
					S = pdu.t(1);
					u = pdu.t(2);
					varBindings = pdu.c(3);
					break;
				case 0xA5: //get-bulk-request
					gkq = pdu.t(0);
					N = pdu.t(1);
					j = pdu.t(2);
					varBindings = pdu.c(3);
					break;
				case 0xA4: //trap
					gkh = pdu.Z(0);
					l = pdu.P(1);
					q = pdu.t(2);
					gki = pdu.t(3);
					try {
						// When t yields a negative value or fails with 446, the timestamp is
						// reread with x.
						i = pdu.t(4);//timestamp can be 0xff
						if (i < 0) i = pdu.x(4); 
					} catch (Lfg ex) {
						if (ex.P() == 446) {
							i = pdu.x(4);
						} else {
							throw ex;
						}
					}
					varBindings = pdu.c(5);
					break;
				case 0xA7: //trap-v2
					gkq = pdu.t(0);
					S = pdu.t(1);
					u = pdu.t(2);
					varBindings = pdu.c(3);
					break;
			}
			this.ParseVarBindings(varBindings);
		}


		public void h(byte[] packet) {
			// P = -1 marks the message as received for g() and AppendPduInfo.
			P = -1;
			LbX header = new LbX();
			LbX securityParameters = new LbX();
			// A full reset, so values from a previous message do not survive. This also clears the
			// component's list unless gkz is set.
			y(true);
			message = new LbX(packet);
			message.x();
			gkm = message.t(0);
			switch(gkm) {
				case 0:
				case 1:
					// v1 and v2c need no further header parsing. c reads their community and PDU.
					return;
				case 3:
					gku = gkv = LfJ.X;
					header = message.c(1); //snmpmsgdata
					a = header.t(0);
					V = header.t(1);
					// Only the first byte of msgFlags is used.
					gkn = header.W(2)[0];
					gkr = header.t(3);
					if(!(gkr==3)) {
						throw new Lfg(316, "Security model used in incoming packed is not supported.");
					}

					securityParameters = new LbX(message.W(2)); //get usm packed into OCTET_STRING
					securityParameters.x();
					byte[] value;
					value = securityParameters.W(0);
					gks.J(value);
					e = (int)(securityParameters.S(1)); //engine boots
					gky = (int)(securityParameters.S(2)); //engine time
					// The received boots and time are passed to gks along with the engine ID.
					gks.r(e, gky);
					// user name
					value = securityParameters.W(3);
					gks.Q = value;
					// authentication parameters
					gku = securityParameters.W(4);
					// privacy parameters
					gkv = securityParameters.W(5);
					break;
				default:
					throw new Lfg(305, "Unsupported SNMP version (" + gkm + ").");
			}
		}
		/********************Number of enterprise response*************/
		public string k() {
			// For v1 traps the type is built from the enterprise OID. A standard trap appends the
			// generic type plus 1, so generic 0 gives "1.3.6.1.6.3.1.1.5.1". Any other enterprise
			// appends generic and specific types, for example "1.2.3" with 6 and 17 gives
			// "1.2.3.6.17".
			if (gkm == 0) {
				gkj = gkh;
				if (gkh.Equals("1.3.6.1.6.3.1.1.5")) {
					gkj = gkj + (".");
					gkj = gkj + ("" + (q + 1)); //Interpreting standard trap, generic trap may be set on 0 based whereas our snmp_trap function is 1 based. 
				}
				else {
					gkj = gkj + (".");
					gkj = gkj + ("" + q);
					gkj = gkj + (".");
					gkj = gkj + ("" + gki);
				}
			} else gkj = component.U("1.3.6.1.6.3.1.1.4.1.0", true); //snmptrapoid is used as keywork for the traptype
			return gkj;
		}
		/*****************Timestamp number of remoteservice traps*******/
		public long W() {
			// v1 returns the trap timestamp. Later versions parse the sysUpTime.0 binding,
			// returning 0 when it is missing; non-numeric text makes long.Parse throw.
			if (gkm == 0) {
				return i;
			} else {
				string upTime = component.U("1.3.6.1.2.1.1.3.0", true);
				if (upTime.Length == 0) {
					return 0;
				} else return long.Parse(upTime);
			}
		}
		/*************Remote Ip address*********************************/
		public string b() {
			return l;
		}

		/// <summary>
		/// Parses decimal text from the stored bytes. Only FormatException is turned into error
		/// 328.
		/// </summary>
		private static long ToLong(byte[] value) {
			string text = LfC.Ln(value);
			string wbuf = text;
			try {
				return (long)long.Parse(wbuf);
			} catch (FormatException) {
			}
			throw new Lfg(328, "Value \"" + text + "\" could not be converted to a numeric value.");
		}

		/// <summary>
		/// Tries signed parsing first and unsigned parsing second. Values above long.MaxValue keep
		/// their bits as negative longs, for example 18446744073709551615 gives -1.
		/// </summary>
		private static long ToUnsignedLong(byte[] value) {
			string text = LfC.Ln(value);
			string wbuf;
			try {
				wbuf = text;
				return (long)long.Parse(wbuf);
			} catch (Exception) {
				try {
					wbuf = text;
					return (long)ulong.Parse(wbuf);
				} catch (FormatException) {
				}
			}
			throw new Lfg(328, "Value \"" + text + "\" could not be converted to a numeric value.");
		}

		/// <summary>
		/// Stores numbers as decimal text bytes, the form ToLong reads back.
		/// </summary>
		private static byte[] FromLong(long value) {
			return LfC.LX(value.ToString());
		}

		/// <summary>
		/// Reverses ToUnsignedLong: -1 is written as "18446744073709551615".
		/// </summary>
		private static byte[] FromUnsignedLong(long value) {
			return LfC.LX(((ulong)value).ToString());
		}
	}
}
