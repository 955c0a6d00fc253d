/*
 * Builds and parses SNMP messages for versions 1, 2c and 3 on top of ChunkBuffer, holding one
 * message's header, PDU and security fields as mutable state. EncodeRequest maps a request kind to
 * a PDU tag, writes either version and community or the v3 header and security parameters, encodes
 * the PDU and the agent's variable bindings, then encrypts and authenticates when the flags ask
 * for it. Incoming data goes through ParseHeader first, which resets the object and reads the
 * header and security parameters, and then through DecodeMessage, which decrypts when needed and
 * fills the PDU fields and bindings. SetSession must come before encoding or decoding, since both
 * read and write the agent's bindings, engine ids and counters. DescribeMessage renders whichever
 * message was last encoded or parsed as text.
 */
namespace Records {
using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	using Records;

	internal sealed class SnmpMessage : ClientBase
	{
		////////////////////////////////////////////////////////////////////////
		// Private Fields And Subroutines
		////////////////////////////////////////////////////////////////////////
		private SnmpAgent agent;
		/// <summary>
		/// Only used to seed RandomToken in BuildSecurityHeader; created once per message object.
		/// </summary>
		private RandomNumberGenerator random = RandomNumberGenerator.Create();
		public string TrapAgentAddress;
		public byte[] ContextName = EmptyArrays.ContentLength;
		public byte[] ContextEngineId = EmptyArrays.ContentLength;
		public string TrapEnterprise = "";
		public int Reserved = 0;
		public int Version;
		public int MessageFlags;
		internal int PduType;
		internal int ReportCode;
		/// <summary>
		/// DecodeMessage decrypts the scoped PDU only when this is 2; it sets 1 after a decryption
		/// failure, and Reset clears it to 0.
		/// </summary>
		internal int DecryptionState;
		internal int RequestId;
		internal byte[] Community = EmptyArrays.ContentLength;
		/// <summary>
		/// Salt counter for the privacy parameters. Reset leaves it alone, so once seeded it keeps
		/// counting up across every request built with this object.
		/// </summary>
		internal long RandomToken = 0;
		public int TrapGenericType;
		public int TrapSpecificType;
		public long TrapTimestamp;
		internal int ErrorStatus;
		internal int ErrorIndex;
		/// <summary>
		/// Written into each v3 header and then incremented. Reset never clears it, so ids keep
		/// rising across requests, and DescribeMessage subtracts one for outgoing messages.
		/// </summary>
		internal int MessageId;
		internal int MaxMessageSize;
		internal int NonRepeaters;
		internal int MaxRepetitions;
		internal int EngineBoots = 0;
		internal int EngineTime = 0;
		internal int SecurityModel;
		/// <summary>
		/// Kind passed to the last EncodeRequest. ParseHeader sets it back to -1, and
		/// DescribeMessage and DescribePdu treat any value of 0 or more as an outgoing message.
		/// </summary>
		internal int PendingPduType = -1;
		public string Tag = "";
		public string TrapOid;
		internal int AuthoritativeBoots;

		internal byte[] AuthenticationParameters;
		internal byte[] PrivacyParameters;
		/// <summary>
		/// When true, Reset leaves the agent's bindings alone and DecodeBindings fills
		/// LocalBindings instead; encoding and DescribePdu still read the agent's list.
		/// </summary>
		public bool UseSeparateBindings = false;
		public CertificateCollection LocalBindings = new CertificateCollection();
		private ChunkBuffer packet = new ChunkBuffer();

		// security
		public CryptoBase Security;
		internal int ExpectedResponse;
		internal int ReceivedResponse;

		/// <summary>
		/// The agent is still null here, so Reset skips its agent steps; MaxMessageSize keeps 16384
		/// until a later Reset after SetSession replaces it with agent.Wy().
		/// </summary>
		public SnmpMessage() : base(new object()) {
			agent = null;
			MessageId = 1;
			MessageFlags = 0;
			SecurityModel = 3;
			MaxMessageSize = 16384;
			Security = new CipherProvider();
			Reset(true);
		}

		/// <summary>
		/// Must be called before encoding or decoding, because BuildSecurityHeader, EncodeRequest,
		/// EncodePdu and DecodeBindings dereference the agent.
		/// </summary>
		public void SetSession(SnmpAgent session) {
			agent = session;
			Security.r(session);
		}

		// clear values that are common to requests and responses
		public void Reset(bool newRequest) {
			PduType = ReportCode = 0;

			if (agent != null) {
				// Skipped when UseSeparateBindings is set, because DecodeBindings then writes to
				// LocalBindings, which is cleared below instead.
				if (!UseSeparateBindings)
					agent.GetVarBindings().Clear();
				MaxMessageSize = agent.Wy();
			}

			LocalBindings.Clear();
			TrapEnterprise = ""; TrapGenericType = TrapSpecificType = 0; TrapTimestamp = 0;
			ErrorStatus = 0; ErrorIndex = 0; NonRepeaters = MaxRepetitions = 0;
			packet.K();
			AuthenticationParameters = PrivacyParameters = EmptyArrays.ContentLength;
			TrapAgentAddress = "";
			Community = SnmpAgent.PublicCommunity;
			// Version returns to 1 on every reset, so a caller sending v1 or v3 must set it again
			// after Reset.
			RequestId = 1; DecryptionState = 0; Version = 1; TrapOid = ""; AuthoritativeBoots = 0;

			// clear the security state only in the case of a new request
			if (newRequest) {
				Security.s();
			}

			ReceivedResponse = ExpectedResponse = -1;
		}

		public void SetRequestId(int requestId) {
			this.RequestId = requestId;
		}

		public int GetRequestId() {
			return this.RequestId;
		}
		/************************** ChunkBuffer-Builders ***********************/

		private ChunkBuffer BuildSecurityParameters(byte[] engineId, int boots, int time, byte[] userName, byte[] authParams, byte[] privParams) {
			ChunkBuffer fields = new ChunkBuffer();
			fields.sU(engineId);
			fields.sI(boots);
			fields.sI(time);
			fields.sU(userName);
			fields.sU(authParams);
			fields.sU(privParams);
			fields.Sb();

			ChunkBuffer wrapper = new ChunkBuffer();
			wrapper.sg(fields);
			wrapper.sl(4);

			return wrapper;
		}
		/// <summary>
		/// Chooses whose engine id and clock go into the message by pduKind, derives boots and
		/// time, advances RandomToken, sizes the authentication placeholder and fills
		/// PrivacyParameters, then returns the encoded security parameters. EncodeRequest and
		/// DescribeMessage later read EngineBoots, EngineTime, AuthenticationParameters and
		/// PrivacyParameters as set here.
		/// </summary>
		private ChunkBuffer BuildSecurityHeader(int pduKind) {
			long engineClock = 0;

			Security.kv();
			switch (pduKind) {
				// get-request, get-next-request, set-request, get-bulk-request, inform
				case 1: case 2: case 3: case 6: case 7:
					Security.n(agent.PeerEngineId);
					// With an empty Security.o the clock stays 0. Otherwise PeerEngineTime must be
					// non-zero or error 311 is thrown, so it has to be known before these kinds
					// are sent; the kind 9 discovery resets it to 0.
					if (Security.o.Length == 0)
						engineClock = 0;
					else {
						if (agent.PeerEngineTime == 0)
							throw new TlsException(311, "RemoteEngineTime must be known in order to complete the requested operation. Perform a discover first.");

						// Peer time plus the value of TextHelper.X(); the 64-bit sum is split into
						// boots and time below.
						engineClock = agent.PeerEngineTime + TextHelper.X();
					}
					break;

					// discovery
				case 8: case 9:
					Security.n(agent.PeerEngineId);
					engineClock = 0;
					break;

					// responses, traps and reports
				case 4: case 5: case 10: case 11:
					Security.n(agent.LocalEngineId);
					engineClock = TextHelper.X();
					break;
			}

			// Boots come from the upper 32 bits of engineClock and time from the lower 32, unless
			// the agent supplies override values other than -1. Example: engineClock
			// 0x0000000300000064 gives boots 3 and time 100.
			this.EngineBoots = 0;
			if (agent.GetResponseEngineBoots() == -1)
				this.EngineBoots = (int)(engineClock >> 32);
			else
				this.EngineBoots = agent.GetResponseEngineBoots();

			EngineTime = 0;
			if (agent.GetResponseEngineTime() == -1)
				EngineTime = (int)(engineClock & 0xffffffff);
			else
				EngineTime = agent.GetResponseEngineTime();

			// RandomToken is seeded from four random bytes masked to 0..int.MaxValue, and seeded
			// again whenever it is 0 or -1; each call then increments it, wrapping long.MaxValue
			// to long.MinValue. Example: a seed of 41 makes this header use 42 and the next one
			// 43.
			byte[] seed = new byte[4];
			while (RandomToken == 0 || RandomToken == -1) {
				random.GetBytes(seed);
				RandomToken = BitConverter.ToInt32(seed, 0) & int.MaxValue;
			}
			if (RandomToken == long.MaxValue) {
				RandomToken = long.MinValue;
			}
			else {
				RandomToken++;
			}
			// A zero-filled placeholder of the length Security.l() returns (12, 24 or 48).
			// EncodeRequest later finds this field in the encoded message and overwrites it with
			// the real value. Any other length leaves the field unchanged.
			if (Security.o.Length != 0) {
				if (Security.l() == 12) AuthenticationParameters = new byte[12];
				else if (Security.l() == 24) AuthenticationParameters = new byte[24];
				else if (Security.l() == 48) AuthenticationParameters = new byte[48];
			}

			// For drp 2, 4 or 5, PrivacyParameters becomes a 16-byte buffer with boots at offset
			// 0, time at 4 and the salt at 8, which EncodeRequest passes to Security.W, while only
			// the salt goes on the wire. DecodeMessage rebuilds the same layout from received
			// values. Other drp values use the salt alone for both.
			if (Security.c.Length != 0) {
				if ((Security.drp == 2) || (Security.drp == 4) || (Security.drp == 5)) {
					byte[] bootsBytes = TextHelper.NG(this.EngineBoots);
					byte[] timeBytes = TextHelper.NG(EngineTime);
					byte[] saltBytes = TextHelper.NU(RandomToken);
					PrivacyParameters = new byte[16];
					System.Array.Copy(bootsBytes, 0, PrivacyParameters, 0, bootsBytes.Length);
					System.Array.Copy(timeBytes, 0, PrivacyParameters, 4, timeBytes.Length);
					System.Array.Copy(saltBytes, 0, PrivacyParameters, 8, saltBytes.Length);
					return BuildSecurityParameters(Security.y, this.EngineBoots, EngineTime, Security.dro, AuthenticationParameters, saltBytes);
				}
				else {
					PrivacyParameters = TextHelper.NU(RandomToken);
				}
			}
			return BuildSecurityParameters(Security.y, this.EngineBoots, EngineTime, Security.dro, AuthenticationParameters, PrivacyParameters);
		}
		/// <summary>
		/// Kinds 8 and 9 (discovery) are sent with the get-request tag. A trap's tag depends on
		/// Version: 164 for v1, 167 for v2c and v3, and -1 for any other version; unknown kinds
		/// also give -1.
		/// </summary>
		private int GetPduTag(int pduKind) {
			switch (pduKind) {
				case 8:
				case 9:
				case 1: // get-request
					return 160;
				case 2: // get-next-request
					return 161;
				case 3: // set-request
					return 163;
				case 4: // get-response
					return 162;
				case 5: // trap or trap-v2
					switch (Version) {
						case 0:
							return 164;
						case 1:
							return 167;
						case 3:
							return 167;
					}
					break;
				case 6: // get-bulk-request
					return 165;
				case 7: // inform
					return 166;

				// report
				case 10: case 11: return 168;
			}
			return -1;
		}
		/// <summary>
		/// Returns the complete encoded message for the given kind, built from the current fields
		/// and the agent's bindings. The agent receives MessageId and RequestId before encoding
		/// increments them, so it holds the values actually sent.
		/// </summary>
		public byte[] EncodeRequest(int pduKind) {
			ChunkBuffer pdu = new ChunkBuffer();
			int tag = GetPduTag(pduKind);
			// Marks this object as holding an outgoing message for DescribeMessage.
			PendingPduType = pduKind;
			packet.K();
			agent.RequestMessageId = MessageId;
			agent.RequestId = this.RequestId;

			switch (Version) {
				case 0: // version1
				case 1: // version2c
					packet.sI(Version);
					packet.sU(Community);  // community
					pdu = EncodePdu(pdu, tag, false);
					packet.K(pdu.SF(), tag);
					break;
				case 3: // version 3
					ChunkBuffer header = new ChunkBuffer();
					ChunkBuffer scopedPdu = new ChunkBuffer();
					ChunkBuffer encrypted = new ChunkBuffer();
					bool withoutBindings = false;
					MessageFlags = 0;
					// Responses, traps and reports (4, 5, 10, 11) are sent without the reportable
					// flag; all other kinds get it.
					if (pduKind != 10 && pduKind != 11 && pduKind != 4 && pduKind != 5)
						MessageFlags = 4; // reportable

					// Engine-id discovery (8) and kind 11 never carry the auth or privacy flags.
					// Otherwise auth is set when Security.o is non-empty, and privacy as well when
					// Security.c is non-empty; privacy without auth throws 330.
					if (pduKind != 11 && pduKind != 8) {
						if (Security.o.Length != 0) {
							MessageFlags |= 1; // auth-enabled
							if (Security.c.Length != 0) {
								MessageFlags |= 2; // encryption
							}
						}
						else {
							if (Security.c.Length != 0) {
								throw new TlsException(330, "Encryption specified with no valid authentication password.");
							}
						}
					}

					packet.sI(Version);
					// Post-increment: the header carries the current id and MessageId moves on,
					// which DescribeMessage compensates for.
					header.sI(MessageId++);
					header.sI(MaxMessageSize);
					header.sU(new byte[] { (byte)MessageFlags });
					header.sI(SecurityModel); // security model
					header.Sb();
					packet.sg(header);

					// Captured before the security header and the key lookup, and written back
					// into Security.drq just before encryption.
					bool alternateKey = Security.drq;

					// Engine-id discovery sends all-empty security parameters and no bindings, and
					// clears both the agent's PeerEngineId and Security.y, so the context engine
					// id below is empty unless ContextEngineId is set.
					if (pduKind == 8) {
						// discover the engine id by sending empty request and receiving report
						agent.PeerEngineId = EmptyArrays.ContentLength;
						packet.sg(BuildSecurityParameters(EmptyArrays.ContentLength, 0, 0, EmptyArrays.ContentLength, EmptyArrays.ContentLength, EmptyArrays.ContentLength));
						Security.y = EmptyArrays.ContentLength;
						withoutBindings = true;
					}
					else if (pduKind == 9) { // discover engine time
						withoutBindings = true;
						agent.PeerEngineTime = 0;
						packet.sg(BuildSecurityHeader(pduKind));
					}
					else {
						packet.sg(BuildSecurityHeader(pduKind));
					}

					pdu = EncodePdu(pdu, tag, withoutBindings);
					if (ContextEngineId.Length != 0)
						scopedPdu.sU(ContextEngineId);
					else
						scopedPdu.sU(Security.y); // context-engine-id (if empty use engine-id)

					scopedPdu.sU(ContextName); // context-name
					scopedPdu.K(pdu.SF(), tag);
					scopedPdu.Sb();

					// get localized keys for user
					if (Security.r()) {
						int engineIndex = agent.FindEngineIndex(Security.y, Security.dro);
						if (engineIndex > -1) {
							Security.V(agent.EngineTable[engineIndex]);
							if (Security.v == 0) {
								if (pduKind == 11 || pduKind == 10 || pduKind == 4) {
									Security.v = AuthoritativeBoots;
								}
							}
						}
					}

					//encrypt scoped pdu
					if (((MessageFlags & 2) != 0) && (pduKind != 8)) {
						Security.drq = alternateKey;
						byte[] cipherText = Security.W(scopedPdu.SF(), PrivacyParameters);
						encrypted.sU(cipherText);
						packet.sg(encrypted);
					}
					else {
						packet.sg(scopedPdu);
					}

					break;
			}

			packet.Sb();

			// Authentication runs over the fully encoded message: Security.U computes the
			// parameters, locator.j gives the offset of a zero array as long as the placeholder,
			// and the result is copied there in place. When encrypted, 8 salt bytes are also
			// written two bytes past the end of that field.
			if (Version == 3 && ((MessageFlags & 1) != 0) && (pduKind != 8)) {
				// build hmac
				byte[] message = packet.SF();

				AuthenticationParameters = Security.U(message);

				ConnectionSettings locator = new ConnectionSettings().Q(message);
				byte[] authField = null;
				if (Security.l() == 12) authField = new byte[12];
				else if (Security.l() == 24) authField = new byte[24];
				else if (Security.l() == 48) authField = new byte[48];
				int offset = locator.j(authField);

				if ((MessageFlags & 2) != 0) {
					byte[] salt = TextHelper.NU(RandomToken);
					System.Array.Copy(salt, 0, message, offset + authField.Length + 2, 8);
				}
				System.Array.Copy(AuthenticationParameters, 0, message, offset, authField.Length);
				return message;
			}
			else {
				return packet.SF();
			}
		}
		/// <summary>
		/// For an outgoing message the tag comes from the last encoded kind, otherwise from the
		/// parsed PduType, which already holds a tag. Ids are shown minus one for outgoing messages
		/// because encoding post-incremented them. A Version other than 0, 1 or 3 yields only the
		/// tag line.
		/// </summary>
		public byte[] DescribeMessage() {
			int tag = (PendingPduType >= 0) ? GetPduTag(PendingPduType) : this.PduType;
			StringBuilder sb = new StringBuilder();
			bool outgoing = PendingPduType >= 0;
			if (PendingPduType == 8)
				sb.Append("[discover engine id] ");
			if (PendingPduType == 9)
				sb.Append("[discover engine time] ");
			switch (tag) {
				case 160:
					sb.Append("[get-request]\n"); break;
				case 161:
					sb.Append("[get-next-request]\n"); break;
				case 163:
					sb.Append("[set-request]\n"); break;
				case 166:
					sb.Append("[inform]\n"); break;
				case 168:
					sb.Append("[report]\n"); break;
				case 162:
					sb.Append("[get-response]\n"); break;
				case 164:
					sb.Append("[trap]\n"); break;
				case 167:
					sb.Append("[trap-v2]\n"); break;
				case 165:
					sb.Append("[get-bulk-request]\n"); break;
			}
			switch (Version) {
				case 0:
					sb.Append("msgVersion: snmpv1\n");
					sb.Append("msgCommunity: ").Append(TextHelper.Ub(this.Community)).Append("\n");
					DescribePdu(sb, tag, false);
					break;
				case 1:
					sb.Append("msgVersion: snmpv2c\n");
					sb.Append("msgCommunity: ").Append(TextHelper.Ub(this.Community)).Append("\n");
					DescribePdu(sb, tag, false);
					break;
				case 3:
					sb.Append("msgVersion      : snmpv3\n");
					sb.Append("msgID           : ").Append(outgoing ? MessageId - 1 : MessageId).Append("\n");
					sb.Append("msgMaxSize      : ").Append(MaxMessageSize).Append("\n");
					sb.Append("msgFlags        : ").Append(MessageFlags & 0xff)
						.Append("[").Append(((MessageFlags & 4) != 0 ? "Reportable(true)" : "Reportable(false)")).Append(((MessageFlags & 2) != 0 ? " Encrypted(true)" : " Encrypted(false)")).Append(((MessageFlags & 1) != 0 ? " Authenticated(true)]\n" : " Authenticated(false)]\n"))
						;
					sb.Append("msgSecurityModel: ").Append(SecurityModel).Append((SecurityModel == 3) ? " [USM]\n" : "\n");
					bool withoutBindings = false;
					// Engine-id discovery is shown with empty and zero security fields, matching
					// what EncodeRequest sends for kind 8.
					if (PendingPduType == 8) {
						sb.Append("msgAuthoritativeEngineID   : \n")
							.Append("msgAuthoritativeEngineBoots: 0\n")
							.Append("msgAuthoritativeEngineTime : 0\n")
							.Append("msgUserName                : \n")
							.Append("msgAuthenticationParameters: \n")
							.Append("msgPrivacyParameters       : \n");
						withoutBindings = true;
					}
					else if (PendingPduType == 9) {
						withoutBindings = true;
						sb.Append("msgAuthoritativeEngineID   : ").Append(TextHelper.UQ(Security.y)).Append("\n")
							.Append("msgAuthoritativeEngineBoots: ").Append(this.EngineBoots).Append("\n")
							.Append("msgAuthoritativeEngineTime : ").Append(EngineTime).Append("\n")
							.Append("msgUserName                : ").Append(TextHelper.Ub(Security.dro)).Append("\n")
							.Append("msgAuthenticationParameters: ").Append(TextHelper.UQ(AuthenticationParameters)).Append("\n")
							.Append("msgPrivacyParameters       : ").Append(TextHelper.UQ(PrivacyParameters)).Append("\n");
					}
					else {
						sb.Append("msgAuthoritativeEngineID   : ").Append(TextHelper.UQ(Security.y)).Append("\n")
							.Append("msgAuthoritativeEngineBoots: ").Append(this.EngineBoots).Append("\n")
							.Append("msgAuthoritativeEngineTime : ").Append(EngineTime).Append("\n")
							.Append("msgUserName                : ").Append(TextHelper.Ub(Security.dro)).Append("\n")
							.Append("msgAuthenticationParameters: ").Append(TextHelper.UQ(AuthenticationParameters)).Append("\n")
							.Append("msgPrivacyParameters       : ").Append(TextHelper.UQ(PrivacyParameters)).Append("\n");
					}
					sb.Append("--------------------------------\n");
					if (ContextEngineId.Length != 0) {
						sb.Append("contextEngineID: ").Append(TextHelper.UQ(ContextEngineId)).Append("\n");
					}
					else {
						sb.Append("contextEngineID: ").Append(TextHelper.UQ(Security.y)).Append("\n");
					}
					sb.Append("contextName : ").Append(TextHelper.Ub(ContextName)).Append("\n");
					DescribePdu(sb, tag, withoutBindings);
					break;
			}

			return TextHelper.Ut(sb.ToString());
		}
		/// <summary>
		/// Prints the tag-specific header fields, then every binding in the agent's list unless
		/// withoutBindings is set. Numeric types are shown through ParseLong, so a stored value
		/// that is not a number throws 328.
		/// </summary>
		private void DescribePdu(StringBuilder sb, int tag, bool withoutBindings) {
			bool outgoing = PendingPduType >= 0;
			switch (tag) {
				case 160: // get-request
				case 161: // get-next-request
				case 162: // get-response
				case 163: // set-request
				case 166: // inform
				case 167: // trap-v2
				case 168: // v3-report
					sb.Append("request-id  : ").Append(outgoing ? RequestId - 1 : RequestId).Append("\n");
					sb.Append("error-status: ").Append(this.ErrorStatus).Append("\n");
					sb.Append("error-index : ").Append(ErrorIndex).Append("\n");
					break;
				case 164:
					sb.Append("trap-enterprise   : ").Append(TrapEnterprise).Append("\n");
					sb.Append("trap-agent-address: ").Append(TrapAgentAddress).Append("\n");
					sb.Append("trap-generic-type : ").Append(TrapGenericType).Append("\n");
					sb.Append("trap-specific-type: ").Append(TrapSpecificType).Append("\n");
					sb.Append("trap-timestamp    : ").Append(TrapTimestamp).Append("\n");
					break;
				case 165: // get-bulk-request
					sb.Append("request-id     : ").Append(outgoing ? RequestId - 1 : RequestId).Append("\n");
					sb.Append("non-repeaters  : ").Append(NonRepeaters).Append("\n");
					sb.Append("max-repetitions: ").Append(MaxRepetitions).Append("\n");
					break;
			}
			if (withoutBindings) return;
			sb.Append("objects: ").Append(agent.GetVarBindings().Count).Append("\n");
			for (int i = 0; i < agent.GetVarBindings().Count; i++) {
				VariableBinding binding = (VariableBinding)agent.GetVarBindings()[i];
				sb.Append(i).Append(": ").Append(binding.M()).Append(" (").Append(binding.F()).Append(")\n");
				switch (binding.s()) {
					case 2:  // integer
					case 65: // counter
					case 66: // gauge
					case 67: // timeticks
					case 70: // counter64
					case 71: // unsigned integer
						sb.Append("   ").Append(ParseLong(binding.l())).Append("\n");
						break;
					case 64: // ip address
						sb.Append("   ").Append(TextHelper.Ul(binding.l())).Append("\n");
						break;
					case 4: // octet string
					case 6: // object identifier
						sb.Append("   ").Append(TextHelper.Ub(binding.l())).Append("\n");
						break;
					case 5:   // null
					case 128: // no such object
					case 129: // no such instance
					case 130: // end of mib view
						sb.Append("   <null>\n");
						break;
					default:
						sb.Append("   ").Append(TextHelper.UQ(binding.l())).Append("\n");
						break;

				}


			}
		}
		/// <summary>
		/// Resets pdu, records the tag as PduType, writes the tag-specific header and appends the
		/// encoded bindings. Every tag except the v1 trap writes RequestId and post-increments it;
		/// get-response and report keep the caller's ErrorStatus, while all other kinds zero it
		/// first.
		/// </summary>
		private ChunkBuffer EncodePdu(ChunkBuffer pdu, int tag, bool withoutBindings) {
			ChunkBuffer bindings = new ChunkBuffer();
			pdu.K();
			PduType = tag;
			switch (tag) {
				case 160: // get-request
				case 161: // get-next-request
					// Each binding is passed 5 through W before encoding; 5 is the case
					// EncodeBindings handles as null.
					for (int i = 0; i < agent.GetVarBindings().Count; i++) {
						((VariableBinding)agent.GetVarBindings()[i]).W(5);
					}
					ErrorStatus = 0;
					pdu.sI(RequestId++); pdu.sI(ErrorStatus); pdu.sI(ErrorIndex);
					break;
				case 163: // set-request
				case 166: // inform
					ErrorStatus = 0;
					pdu.sI(RequestId++); pdu.sI(ErrorStatus); pdu.sI(ErrorIndex);
					break;
				case 162: // get-response
				case 168: // v3-report
					pdu.sI(RequestId++); pdu.sI(ErrorStatus); pdu.sI(ErrorIndex);
					break;
				case 164: // newV1-trap
					ErrorStatus = 0;
					pdu.sJ(TrapEnterprise);
					if (TrapAgentAddress.Length == 0) {
						agent.SetTrapAddress(agent.Wf());
					}

					pdu.u(TrapAgentAddress, 64);
					pdu.sI(TrapGenericType); pdu.sI(TrapSpecificType);
					// Timestamps needing more than 32 bits use the long writer. Example:
					// 5000000000 >> 32 is 1, so p is used; 4000000000 >> 32 is 0, so T gets the
					// value cast to int.
					if (TrapTimestamp >> 32 != 0) {
						pdu.p(TrapTimestamp, 67);
					}
					else {
						pdu.T((int)TrapTimestamp, 67);
					}
					break;
				case 167: // newV2-trap
					ErrorStatus = 0;
					pdu.sI(RequestId++); pdu.sI(ErrorStatus); pdu.sI(ErrorIndex);
					break;
				case 165: // get-bulk-request
					ErrorStatus = 0;

					pdu.sI(RequestId++); pdu.sI(NonRepeaters); pdu.sI(MaxRepetitions);
					break;
			}
			bindings = EncodeBindings(bindings, withoutBindings);
			pdu.sg(bindings);

			return pdu;
		}
		/// <summary>
		/// Writes each agent binding as a sequence of its name followed by its value in the form
		/// its type selects. Numeric values are held as decimal text (see ToValueBytes) and parsed
		/// back to numbers here. With withoutBindings the result is an empty sequence.
		/// </summary>
		private ChunkBuffer EncodeBindings(ChunkBuffer bindings, bool withoutBindings) {
			ChunkBuffer item = new ChunkBuffer();
			if (withoutBindings) {
				bindings.Sb();
				return bindings;
			}
			for (int i = 0; i < agent.GetVarBindings().Count; i++) {
				item.K();
				item.sJ(((VariableBinding)agent.GetVarBindings()[i]).M());
				switch (((VariableBinding)agent.GetVarBindings()[i]).s()) {
					case 2: // integer
						item.T((int)ParseLong(((VariableBinding)agent.GetVarBindings()[i]).l()), ((VariableBinding)agent.GetVarBindings()[i]).s()); 
						break;
					case 65: // counter
					case 66: // gauge
					case 71: // unsigned integer
						item.I((int)ParseLong(((VariableBinding)agent.GetVarBindings()[i]).l()), ((VariableBinding)agent.GetVarBindings()[i]).s()); 
						break;
					case 67: // timeticks
						long ticks = ParseLong(((VariableBinding)agent.GetVarBindings()[i]).l());
						// Timeticks above 32 bits use the long writer, as the v1 trap timestamp
						// does; smaller values use I.
						if (ticks >> 32 != 0) {
							item.p(ticks, ((VariableBinding)agent.GetVarBindings()[i]).s());
						}
						else {
							item.I((int)ticks, ((VariableBinding)agent.GetVarBindings()[i]).s()); 
						}
						break;
					case 70: // counter64
						// Counter64 goes through ParseUnsignedLong so that values above
						// long.MaxValue are accepted.
						item.p(ParseUnsignedLong(((VariableBinding)agent.GetVarBindings()[i]).l()), ((VariableBinding)agent.GetVarBindings()[i]).s()); 
						break;
					case 64: // ip address
						item.u(TextHelper.Ul(((VariableBinding)agent.GetVarBindings()[i]).l()), ((VariableBinding)agent.GetVarBindings()[i]).s()); 
						break;
					case 5: // null
						item.sA(((VariableBinding)agent.GetVarBindings()[i]).s()); 
						break;
					case 4: // octet string
						item.M(((VariableBinding)agent.GetVarBindings()[i]).l(), ((VariableBinding)agent.GetVarBindings()[i]).s()); break;
					case 6: // object identifier
						item.sJ(TextHelper.Uy(((VariableBinding)agent.GetVarBindings()[i]).l())); 
						break;
					case 128: // no such object
					case 129: // no such instance
					case 130: // end of mib view
						item.sA(((VariableBinding)agent.GetVarBindings()[i]).s()); 
						break;
					default: 
						item.K(((VariableBinding)agent.GetVarBindings()[i]).l(), ((VariableBinding)agent.GetVarBindings()[i]).s()); break;
				}
				item.Sb();
				bindings.sg(item);
			}
			bindings.Sb();
			return bindings;
		}
		/// <summary>
		/// Replaces the contents of LocalBindings or the agent's list, chosen by
		/// UseSeparateBindings, with the received bindings, converting each value to the stored
		/// form EncodeBindings expects. At most agent.GetReceiveBufferSize() bindings are read, and
		/// the method returns null as soon as bindings.A(i) gives null, which ends a shorter list.
		/// </summary>
		private ChunkBuffer DecodeBindings(ChunkBuffer bindings) {
			ChunkBuffer item = new ChunkBuffer();

			// With overflow allowed, the 32-bit unsigned types are read with O(1) instead of B(1).
			bool allowOverflow = agent != null ? agent.IsCounterOverflowAllowed() : false;
			CertificateCollection target = (UseSeparateBindings) ? LocalBindings : agent.GetVarBindings();

			target.Clear();

			for (int i = 0; i < agent.GetReceiveBufferSize(); i++) {
				item = bindings.A(i);
				if (item == null) {
					return null;
				}
				VariableBinding binding = new VariableBinding();
				binding.B(item.Q(0));
				binding.W(item.X(1));
				switch (binding.s()) { 
					case 2: // integer
						binding.X(ToValueBytes(item.g(1))); 
						break;
					case 65: // counter
					case 66: // gauge
					case 71: // unsigned integer
						binding.X(ToValueBytes(allowOverflow ? item.O(1) : item.B(1)));
						break;
					case 67: // timeticks
						// A timeticks value that fails with error 446 is read again with E(1), the
						// same reader counter64 uses.
						try {
							binding.X(ToValueBytes(allowOverflow ? item.O(1) : item.B(1)));
						}
						catch (TlsException overflowError) {
							if (overflowError.K() == 446)
								binding.X(ToValueBytes(item.E(1)));
						} // possible long
						break;
				
					case 70: // counter64
						binding.X(ToUnsignedValueBytes(item.E(1))); 
						break;
					case 64: // ip address
						try {
							binding.X(TextHelper.ToBytes(item.K(1)));
						}
						catch (System.Exception) {
							throw new TlsException(303, "The value must be an IP address in dotted format.");
						}
						break;
					case 6: // object identifier
						binding.X(TextHelper.ToBytes(item.Q(1))); 
						break;
					case 5: // null
						packet.K(); binding.X(EmptyArrays.ContentLength); 
						break;
					// These three types are stored as readable error text rather than an empty
					// value.
					case 128:
						binding.X(TextHelper.UO("error: noSuchObject")); 
						break;
					case 129:
						binding.X(TextHelper.UO("error: noSuchInstance")); 
						break;
					case 130:
						binding.X(TextHelper.UO("error: endOfMibView")); 
						break;
					default: 
						binding.X(item.h(1)); 
						break;
				}
				target.Add(binding);
			}
			return bindings;
		}

		/******************* Parsers *************************/
		public void DecodeMessage(bool tryAlternative) {
			ChunkBuffer pdu = new ChunkBuffer();
			ChunkBuffer bindings = new ChunkBuffer();
			switch (Version) {
				case 0:
				case 1:
					Community = packet.h(1);
					pdu = packet.U(2);
					PduType = pdu.Q();
					break;
				case 3:

					ChunkBuffer scopedPdu = packet.U(3);

					byte[] contextEngineId, contextName;
					if (DecryptionState == 2) {
						try {
							// The IV mirrors BuildSecurityHeader's layout, using the boots, time
							// and privacy parameters that ParseHeader read.
							if ((Security.drp == 2) || (Security.drp == 4) || (Security.drp == 5)) {
								byte[] bootsBytes = TextHelper.NG(this.EngineBoots);
								byte[] timeBytes = TextHelper.NG(EngineTime);
								byte[] iv = new byte[16];
								System.Array.Copy(bootsBytes, 0, iv, 0, bootsBytes.Length);
								System.Array.Copy(timeBytes, 0, iv, 4, timeBytes.Length);
								System.Array.Copy(PrivacyParameters, 0, iv, 8, PrivacyParameters.Length);
								scopedPdu = new ChunkBuffer(Security.g(packet.h(3), iv));
							}
							else {
								scopedPdu = new ChunkBuffer(Security.g(packet.h(3), PrivacyParameters));
							}
							try {
								scopedPdu.F();
								// A result where T() is not 48 counts as a decode failure and can
								// trigger the retry below.
								if (!(scopedPdu.T() == 48)) throw new TlsException(446, "Decoding error.");
								contextEngineId = scopedPdu.h(0);
								contextName = scopedPdu.h(1);
								pdu = scopedPdu.U(2);
								PduType = pdu.Q();
							}
							catch (TlsException decodeError) {
								// For drp 4 or 5 with tryAlternative, Security.drq is flipped and
								// decryption retried once; the flip is not undone afterwards. A
								// second failure, like any other, falls to the outer catch.
								if (tryAlternative && ((Security.drp == 4) || (Security.drp == 5))) {
									// the engine might use the alternative. does not affect this request, but internal processing
									scopedPdu = packet.U(3);

									// switch status
									Security.drq = !Security.drq;
									byte[] bootsBytes = TextHelper.NG(this.EngineBoots);
									byte[] timeBytes = TextHelper.NG(EngineTime);
									byte[] iv = new byte[16];
									System.Array.Copy(bootsBytes, 0, iv, 0, bootsBytes.Length);
									System.Array.Copy(timeBytes, 0, iv, 4, timeBytes.Length);
									System.Array.Copy(PrivacyParameters, 0, iv, 8, PrivacyParameters.Length);
									scopedPdu = new ChunkBuffer(Security.g(packet.h(3), iv));
									scopedPdu.F();
									if (!(scopedPdu.T() == 48)) throw new TlsException(446, "Decoding error.");
									contextEngineId = scopedPdu.h(0);
									contextName = scopedPdu.h(1);
									pdu = scopedPdu.U(2);
									PduType = pdu.Q();
								}
								else {

									throw decodeError;
								}
							}
						}
						catch (System.Exception) {
							// Every decryption or decode failure increments the agent's processing
							// counter, stores it as a counter binding under a fixed OID, sets
							// ReportCode to 7 and throws 313.
							DecryptionState = 1;
							agent.SetProcessingFlags(agent.GetProcessingFlags() + 1);
							agent.SetCounterBinding("1.3.6.1.6.3.15.1.1.6.0", agent.GetProcessingFlags());
							ReportCode = 7;
							throw new TlsException(313, "Decryption of incoming packet failed (local user credentials are not the right ones or the packet is malformed).");
						}
					}
					else {
						scopedPdu = packet.U(3);
						contextEngineId = scopedPdu.h(0);
						contextName = scopedPdu.h(1);
						pdu = scopedPdu.U(2);
						PduType = pdu.Q();
					}
					ContextEngineId = TextHelper.Q(contextEngineId);
					ContextName = TextHelper.Q(contextName);

					break;
			}
			switch (PduType) {
				case 160: // get-request
				case 161: // get-next-request
				case 162: // get-response
				case 163: // set-request
				case 166: // inform
				case 168: // v3-report
					this.RequestId = pdu.g(0);
					ErrorStatus = pdu.g(1);
					this.ErrorIndex = pdu.g(2);
					bindings = pdu.U(3);
					break;
				case 165: // get-bulk-request
					this.RequestId = pdu.g(0);
					NonRepeaters = pdu.g(1);
					MaxRepetitions = pdu.g(2);
					bindings = pdu.U(3);
					break;
				case 164: // newV1-trap
					TrapEnterprise = pdu.Q(0);
					TrapAgentAddress = pdu.K(1);
					TrapGenericType = pdu.g(2);
					TrapSpecificType = pdu.g(3);
					// The v1 timestamp is first read with g(4); a negative result, or error 446,
					// makes it read again with E(4).
					try {
						TrapTimestamp = pdu.g(4);
						if (TrapTimestamp < 0) TrapTimestamp = pdu.E(4);
					}
					catch (TlsException timestampError) {
						if (timestampError.K() == 446) {
							TrapTimestamp = pdu.E(4);
						}
						else {
							throw timestampError;
						}
					}
					bindings = pdu.U(5);
					break;
				case 167: // newV2-trap
					this.RequestId = pdu.g(0);
					ErrorStatus = pdu.g(1);
					this.ErrorIndex = pdu.g(2);
					bindings = pdu.U(3);
					break;
			}
			DecodeBindings(bindings);
		}

		/// <summary>
		/// First step for any incoming message: marks the object as incoming, resets all
		/// per-message state including Security, and keeps data as the packet DecodeMessage reads.
		/// For v1 and v2c it stops after the version; for v3 it stores the header and the six
		/// security parameters and hands the engine id, boots and time to Security. Security models
		/// other than 3 throw 316, and other versions throw 305.
		/// </summary>
		public void ParseHeader(byte[] data) {
			PendingPduType = -1;
			ChunkBuffer header = new ChunkBuffer();
			ChunkBuffer securityParams = new ChunkBuffer();

			Reset(true);
			packet = new ChunkBuffer(data);
			packet.F(); // trim start
			Version = packet.g(0);

			switch (Version) {
				case 0:
				case 1:
					return;
				case 3:

					AuthenticationParameters = EmptyArrays.ContentLength;
					PrivacyParameters = EmptyArrays.ContentLength;
					header = packet.U(1);
					MessageId = header.g(0);
					MaxMessageSize = header.g(1);
					// Only the first byte of the flags field is kept.
					MessageFlags = header.h(2)[0];
					SecurityModel = header.g(3);
					if (!(SecurityModel == 3)) {
						throw new TlsException(316, "Security model used in incoming packed is not supported.");
					}

					securityParams = new ChunkBuffer(packet.h(2));
					securityParams.F();
					byte[] field;
					field = securityParams.h(0);
					Security.n(field);
					this.EngineBoots = (int)securityParams.B(1);
					EngineTime = (int)securityParams.B(2); 
					Security.r(this.EngineBoots, EngineTime);

					field = securityParams.h(3);
					Security.dro = field;
					AuthenticationParameters = securityParams.h(4);
					PrivacyParameters = securityParams.h(5);

					break;
				default:
					throw new TlsException(305, "Unsupported SNMP version (" + Version.ToString() + ").");
			}
		}
		/// <summary>
		/// For v1 the OID is built from the enterprise: under the fixed prefix in the code, generic
		/// type 2 gives that prefix plus ".3"; any other enterprise gets generic and specific
		/// appended, so "1.2.3" with 6 and 3 gives "1.2.3.6.3". Other versions look the value up in
		/// the agent's bindings under a fixed OID.
		/// </summary>
		public string GetTrapOid() {
			if (Version == 0) {
				TrapOid = TrapEnterprise;
				if (TrapEnterprise.Equals("1.3.6.1.6.3.1.1.5")){
					TrapOid += "."; TrapOid += (TrapGenericType + 1).ToString();
				}else{
					TrapOid += "."; TrapOid += TrapGenericType.ToString();
					TrapOid += "."; TrapOid += TrapSpecificType.ToString();
				}
			} else {
				TrapOid = agent.FindValue("1.3.6.1.6.3.1.1.4.1.0", true);
			}
			return TrapOid;
		}
		/// <summary>
		/// v1 returns the trap timestamp; otherwise the value is looked up in the agent's bindings,
		/// an empty result gives 0, and long.Parse throws on text that is not a number.
		/// </summary>
		public long GetUptime() {
			if (Version == 0) {
				return TrapTimestamp;
			}else {
				string uptime = agent.FindValue("1.3.6.1.2.1.1.3.0", true);
				if (uptime.Length==0) {
					return 0;
				}else
					return long.Parse(uptime);
			}
		}
		public string GetTrapAddress() {
			return TrapAgentAddress;
		}

		/************************** Conversion ***************************/
		private static long ParseLong(byte[] value) {
			string text = TextHelper.Ul(value);
			try {
				return Int64.Parse(text);
			} catch (System.FormatException) {
				throw new TlsException(328, "Value \"" + text + "\" could not be converted to a numeric value.");
			}
		}
		/// <summary>
		/// Any Int64.Parse failure, such as overflow, retries as UInt64 and casts to long, so
		/// values above long.MaxValue come back negative: 18446744073709551615 becomes -1.
		/// ToUnsignedValueBytes reverses this.
		/// </summary>
		private static long ParseUnsignedLong(byte[] value) {
			string text = TextHelper.Ul(value);
			try {
				return Int64.Parse(text);
			} catch (System.Exception) {
				try {
					return (long)UInt64.Parse(text);
				}catch (System.FormatException) {
					throw new TlsException(328, "Value \"" + text + "\" could not be converted to a numeric value.");
				}
			}
		}
		private static byte[] ToValueBytes(long value) {
			return TextHelper.ToBytes(value.ToString());
		}
		/// <summary>
		/// Example: -1 is formatted back as 18446744073709551615.
		/// </summary>
		private static byte[] ToUnsignedValueBytes(long value) {
			return TextHelper.ToBytes(((ulong)value).ToString());
		}
	}
} // namespace
