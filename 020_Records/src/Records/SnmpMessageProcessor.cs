/*
 * Builds and parses SNMP v1, v2c and v3 messages in BER form for a session set through
 * SetTransport, and renders a text dump of the last message. EncodeMessage writes the version
 * header and either the community or the v3 security parameters. It then adds a PDU from EncodePdu
 * with the varbinds from EncodeVarBinds, and for authenticated v3 messages patches the computed
 * digest into the finished bytes. On receipt ParseMessage must run first: it resets state and
 * reads the outer message and the v3 security parameters into fields. DecodeResponse then reads,
 * and if needed decrypts, the PDU, and DecodeVarBinds fills the session's or the cached varbind
 * list. Request and message ids, engine boots and time, and the salt counter are fields shared
 * across these calls, so encoding advances them and the dump reads them back.
 */
#region ExternalDependencies
using System.IO;
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
#endregion

#pragma warning disable 1591

namespace Records
{
	/// <summary>
	/// Encodes and decodes SNMP messages.
	/// </summary>
	internal sealed class SnmpMessageProcessor : ISnmpTimeoutSource
	{
		#region Constants

		/// <summary>
		/// Internal message kinds passed to EncodeMessage; GetPduType maps each to a wire PDU tag,
		/// and the v3 code uses them to pick engine id, timing and message flags. LastRequest keeps
		/// the kind last encoded.
		/// </summary>
		private const int KMSG_GET_REQ = 1;
		private const int KMSG_GETNEXT_REQ = 2;
		private const int KMSG_SET_REQ = 3;
		private const int KMSG_RESPONSE = 4;
		private const int KMSG_TRAP = 5;
		private const int KMSG_GETBULK_REQ = 6;
		private const int KMSG_INFORM = 7;
		private const int KMSG_DISCOVER_ID = 8;
		private const int KMSG_DISCOVER_TIME = 9;
		private const int KMSG_REPORT = 10;
		private const int KMSG_REPORT_UNAUTH = 11;

		/// <summary>
		/// Values written in the version field; v3 is 3, so there is no 2, and any other value
		/// makes ParseMessage throw 305. SecMdlUSM is the only security model ParseMessage accepts.
		/// </summary>
		private const int VersionSnmpV1 = 0;
		private const int VersionSnmpV2c = 1;
		private const int VersionSnmpV3 = 3;
		private const int SecMdlUSM = 3;

		/// <summary>
		/// Bits of the one-byte v3 msgFlags; an authenticated, encrypted get request carries 1 | 2
		/// | 4 = 7.
		/// </summary>
		private const int KMsgFlagAuth = 1;
		private const int KMsgFlagPriv = 2;
		private const int KMsgFlagReportable = 4;

		/// <summary>
		/// PDU tags as context-specific constructed BER tags, 160 being 0xA0; EncodeMessage writes
		/// the PDU body under one of these tags and DecodeResponse switches on the tag it reads
		/// back.
		/// </summary>
		private const int PDUGetRequest = 160;
		private const int PDUGetNextRequest = 161;
		private const int PDUGetResponse = 162;
		private const int PDUSetRequest = 163;
		private const int PDUTrapV1 = 164;
		private const int PDUGetBulkRequest = 165;
		private const int PDUInformRequest = 166;
		private const int PDUTrapV2 = 167;
		private const int PDUReport = 168;

		/// <summary>
		/// BER universal tags (2 to 6, and 48 for a sequence), SNMP application tags (64 to 71) and
		/// the three exception tags 128 to 130 that a varbind can carry instead of a value.
		/// </summary>
		private const int ASN1Integer = 2;
		private const int ASN1BitString = 3;
		private const int ASN1OctetString = 4;
		private const int ASN1Null = 5;
		private const int ASN1OID = 6;
		private const int ASN1Sequence = 48;
		private const int ASN1IPAddress = 64;
		private const int ASN1Counter = 65;
		private const int ASN1Gauge = 66;
		private const int ASN1TimeTicks = 67;
		private const int ASN1Opaque = 68;
		private const int ASN1NsapAddress = 69;
		private const int ASN1Counter64 = 70;
		private const int ASN1UInteger32 = 71;
		private const int ASN1NoSuchObjectError = 128;
		private const int ASN1NoSuchInstanceError = 129;
		private const int ASN1EndOfMibViewError = 130;

		#endregion

		#region Fields

		/// <summary>
		/// Transport and varbind store; null until SetTransport, and Reset treats null as the trap
		/// receiver case.
		/// </summary>
		private SnmpSession session;
		public string TrapAgentAddress;
		public string TrapEnterprise;
		public int TrapGenericType;
		public int TrapSpecificType;
		public long TrapTimestamp;
		public string TrapOid;
		public int MessageVersion;
		public int MessageFlags;
		internal int PduType;
		internal int ResultCode;
		/// <summary>
		/// 0 after Reset; DecodeResponse decrypts only when it is 2 and sets it to 1 when
		/// decryption fails.
		/// </summary>
		internal int DecryptionState;
		internal int RequestId;
		internal int ErrorStatus;
		internal int ErrorIndex;
		internal int MessageId;
		internal int MaxMessageSize;
		internal int NonRepeaters;
		internal int MaxRepetitions;
		internal int SecurityModel;
		/// <summary>
		/// Holds credentials, engine id and the crypto used for v3 authentication and encryption;
		/// created in the constructor and cleared by Reset(true).
		/// </summary>
		public CryptoProviderBase securityModel;
		internal int DefaultSecurityLevel;
		internal byte[] AuthenticationParameters;
		internal byte[] PrivacyParameters;
		internal int VarBindIndex;
		internal int VarBindLimit;
		private RandomNumberGenerator random = RandomNumberGenerator.Create();
		/// <summary>
		/// Both context fields start from ComponentSettings.f; EncodeMessage falls back to the
		/// security model's engine id when ContextEngineId has length zero, and DecodeResponse
		/// overwrites both from each v3 scoped PDU.
		/// </summary>
		public byte[] ContextName = ComponentSettings.f;
		public byte[] ContextEngineId = ComponentSettings.f;
		public string Label = "";
		public int Tag = 0;
		internal byte[] Community = ComponentSettings.f;
		/// <summary>
		/// Running salt for v3 privacy; BuildV3Header seeds it randomly while it is 0 or -1 and
		/// then increments it once per header.
		/// </summary>
		internal long RequestToken = 0L;
		internal int EngineBoots = 0;
		internal int EngineTime = 0;
		/// <summary>
		/// Kind passed to the last EncodeMessage, or -1 after ParseMessage; FormatMessage and
		/// AppendPdu use it to tell a sent message, whose ids have already advanced, from a
		/// received one.
		/// </summary>
		internal int LastRequest = -1;
		/// <summary>
		/// When true, Reset leaves the session's varbinds alone and DecodeVarBinds fills
		/// CachedVarBinds instead of the session list.
		/// </summary>
		public bool ReuseVarBinds = false;
		public ConnectionList CachedVarBinds = new ConnectionList();
		/// <summary>
		/// The message being built or the one last parsed; DecodeResponse reads its elements after
		/// ParseMessage has replaced it.
		/// </summary>
		private BerBuffer messageBuffer = new BerBuffer();

		#endregion

		#region Constructors

		/// <summary>
		/// Sets v3 defaults before calling Reset; since session is still null at that point, Reset
		/// keeps the 16384 size set here and skips the varbind clearing.
		/// </summary>
		public SnmpMessageProcessor() : base(new object())
		{
			
			session = null;

			MessageId = 1;
			MessageFlags = 0;
			SecurityModel = SecMdlUSM;

			MaxMessageSize = 16384;

			securityModel = new CryptoProvider();

			Reset(true);
			
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Must be called before EncodeMessage, DecodeResponse or DecodeVarBinds, which dereference
		/// session; the security model is given the same session.
		/// </summary>
		public void SetTransport(SnmpSession transport) 
		{
			session = transport;
			securityModel.SetSession(transport);
		}
		/// <summary>
		/// Returns per-message state to defaults: PDU, trap, error, bulk and v3 parameter fields,
		/// message version 1 (v2c) and request id 1. With a session it clears the session varbinds
		/// unless ReuseVarBinds is set, and takes MaxMessageSize from the session's buffer size;
		/// CachedVarBinds is cleared either way. MessageId, MessageFlags and RequestToken are not
		/// touched, so v3 message ids and the salt keep advancing across resets. Credentials are
		/// cleared only when resetSecurity is true.
		/// </summary>
		public void Reset(bool resetSecurity) 
		{
			ResultCode = PduType = 0;

			if (session != null)  //may be null if we are a trap receiver
			{
				if(!ReuseVarBinds)
					session.GetVarBinds().Clear();

				MaxMessageSize = ((AgentLifecycle)session).GetBufferSize();
			}
			
			CachedVarBinds.Clear();
			
			TrapEnterprise = "";
			TrapGenericType = TrapSpecificType = 0;
			TrapTimestamp = 0L;

			ErrorStatus = 0;
			ErrorIndex = 0;

			MaxRepetitions = NonRepeaters = 0;
      
			messageBuffer.Reset();
			AuthenticationParameters = PrivacyParameters = ComponentSettings.f;
			TrapAgentAddress = "";
			Community = SnmpSession.DefaultCommunity;
			RequestId = 1;
			DecryptionState = 0;
			MessageVersion = 1;
      
			TrapOid = "";
			DefaultSecurityLevel = 0;

			if(resetSecurity)
			{
				securityModel.Clear();
			}
			VarBindLimit = VarBindIndex = -1;
		} // Reset

		public void SetRequestId(int requestId)
		{
			RequestId = requestId;
		}

		public int GetRequestId() 
		{
			return RequestId;
		}
      
		#endregion
      
		#region Private Methods

		/// <summary>
		/// Encodes USM security parameters as a sequence of engine id, boots, time, user name,
		/// authentication and privacy parameters. The sequence is then wrapped again under tag 4,
		/// so the whole of it is carried as one octet string in the v3 message.
		/// </summary>
		private BerBuffer BuildSecurityParameters(byte[] engineId, int boots, int time, byte[] userName, byte[] authParams, byte[] privParams) 
		{
			BerBuffer parameters = new BerBuffer();
			parameters.WriteOctetString(engineId);
			parameters.WriteInteger(boots);
			parameters.WriteInteger(time);
			parameters.WriteOctetString(userName);
			parameters.WriteOctetString(authParams);
			parameters.WriteOctetString(privParams);
			parameters.WrapSequence();

			BerBuffer wrapper = new BerBuffer();
			wrapper.WriteBuffer(parameters);
			wrapper.Wrap(4);

			return wrapper;
		}

		/// <summary>
		/// Prepares the v3 security parameters for a message kind. It picks the engine id (remote
		/// for requests and discovery, local for responses, traps and reports) and works out boots
		/// and time. It then advances the salt counter, sizes an authentication placeholder and
		/// fills the privacy parameters before calling BuildSecurityParameters. EncodeMessage reads
		/// the resulting AuthenticationParameters and PrivacyParameters fields again for digest
		/// patching and encryption.
		/// </summary>
		private BerBuffer BuildV3Header(int kind)
		{
			long timeValue = 0;
			securityModel.ClearVerifiedProtocol();

			switch(kind)
			{
			case KMSG_GET_REQ:
			case KMSG_GETNEXT_REQ:
			case KMSG_SET_REQ:
			case KMSG_GETBULK_REQ:
			case KMSG_INFORM:
				securityModel.SetEngineId(session.RemoteEngineId);
				// With authentication the clock must be synchronized, so a remote time of 0 fails
				// with 311; otherwise the time value is the stored remote time plus the local
				// engine clock.
				if(securityModel.AuthPassword.Length != 0)
				{
					if(session.RemoteEngineTime == 0)
					{
						throw new EngineException(311, "RemoteEngineTime must be known in order to complete the requested operation. Perform a discover first.");
					}
					timeValue = session.RemoteEngineTime + ByteArrayHelper.GetLocalEngineClock();
					
				}
				break;

			case KMSG_DISCOVER_ID:
			case KMSG_DISCOVER_TIME:
				securityModel.SetEngineId(session.RemoteEngineId);
				timeValue = 0;
				break;

			case KMSG_RESPONSE:
			case KMSG_TRAP:
			case KMSG_REPORT:
			case KMSG_REPORT_UNAUTH:
				securityModel.SetEngineId(session.LocalEngineId);
				timeValue = ByteArrayHelper.GetLocalEngineClock();
				break;
			}
			// The combined 64-bit time value splits into boots in the high 32 bits and time in the
			// low 32 bits, unless the session supplies explicit values (anything but -1). For
			// example, (2 << 32) + 500 gives boots 2 and time 500.
			EngineBoots = session.GetResponseEngineBoots() == -1 ? (int) (timeValue >> 32 ) : session.GetResponseEngineBoots();
			EngineTime = session.GetResponseEngineTime() == -1 ? (int) (timeValue & 0xFFFFFFFF) : session.GetResponseEngineTime();

			// Both 0 and -1 mean the counter has not been seeded; the random seed is masked with
			// Int32.MaxValue, so it is non-negative.
			while(RequestToken == 0 || RequestToken == -1)
			{
				byte[] randomBytes = new byte[4];
				random.GetBytes(randomBytes);
				RequestToken = BitConverter.ToInt32(randomBytes, 0) & Int32.MaxValue;
			}
			// Increments the counter, wrapping from Int64.MaxValue to Int64.MinValue instead of
			// overflowing.
			if(RequestToken == Int64.MaxValue)
			{
				RequestToken = Int64.MinValue;
			}
			else
				RequestToken++;

			// Writes a placeholder of the digest length (12, 24 or 48 bytes) so the message
			// reaches its final size; EncodeMessage later finds this placeholder in the encoded
			// bytes and overwrites it with the real digest. Any other length leaves the previous
			// value in place.
			if(securityModel.AuthPassword.Length != 0)
			{//authentication is used
				if(securityModel.GetAuthParamsLength() == 12)
					AuthenticationParameters = new byte[12]; 
				else if(securityModel.GetAuthParamsLength() == 24)
					AuthenticationParameters = new byte[24]; 
				else if(securityModel.GetAuthParamsLength() == 48)
					AuthenticationParameters = new byte[48]; 
			}

			if(securityModel.PrivPassword.Length != 0)
			{
				// For privacy protocols 2, 4 and 5, the 16 bytes kept locally hold boots at offset
				// 0, time at offset 4 and the 8-byte salt at offset 8, while only the salt (b3) is
				// sent in the security parameters.
				if(securityModel.PrivProtocol == 2 || securityModel.PrivProtocol == 4 || securityModel.PrivProtocol == 5)
				{
					byte[] b1 = ByteArrayHelper.IntToBytes(EngineBoots);
					byte[] b2 = ByteArrayHelper.IntToBytes(EngineTime);
					byte[] b3 = ByteArrayHelper.LongToBytes(RequestToken);

					//privacy params = engine boots + engine time + salt
					//see RFCs for details
					PrivacyParameters = new byte[16];
					IdGenerator.CopyArray(b1, 0, PrivacyParameters, 0, b1.Length);
					IdGenerator.CopyArray(b2, 0, PrivacyParameters, 4, b2.Length);
					IdGenerator.CopyArray(b3, 0, PrivacyParameters, 8, b3.Length);
					return BuildSecurityParameters(securityModel.EngineId, EngineBoots, EngineTime, securityModel.UserName, AuthenticationParameters, b3);
				}
				// Other privacy protocols use the salt bytes alone, both locally and in the
				// security parameters.
				PrivacyParameters = ByteArrayHelper.LongToBytes(RequestToken); //needed for encryption
			}
			return BuildSecurityParameters(securityModel.EngineId, EngineBoots, EngineTime, securityModel.UserName, AuthenticationParameters, PrivacyParameters);

		}

		/// <summary>
		/// Maps a message kind to its PDU tag. Both discovery kinds are sent as a get request. A
		/// trap becomes a v1 or a v2 trap according to MessageVersion; any unlisted kind, or a trap
		/// under another version, returns -1.
		/// </summary>
		private int GetPduType(int kind) 
		{
			switch (kind)
			{
				case KMSG_DISCOVER_ID:
				case KMSG_DISCOVER_TIME:
				case KMSG_GET_REQ:
					return PDUGetRequest;
				case KMSG_GETNEXT_REQ:
					return PDUGetNextRequest;
				case KMSG_SET_REQ:
					return PDUSetRequest;
				case KMSG_RESPONSE:
					return PDUGetResponse;
				case KMSG_TRAP:
					if (MessageVersion == VersionSnmpV1)
						return PDUTrapV1;
					else if (MessageVersion == VersionSnmpV2c || MessageVersion == VersionSnmpV3)
						return PDUTrapV2;
					break;
				case KMSG_GETBULK_REQ:
					return PDUGetBulkRequest;
				case KMSG_INFORM:
					return PDUInformRequest;
				case KMSG_REPORT:
				case KMSG_REPORT_UNAUTH:
					return PDUReport;
			}
			return -1;
		} // packet_type

		#endregion

		#region Internal Methods

		/// <summary>
		/// Serializes the current state into a complete message for the given kind. v1 and v2c
		/// write version, community and PDU. v3 writes version, a header sequence, security
		/// parameters and the scoped PDU, which is encrypted into an octet string when the privacy
		/// flag is set. The outer sequence is wrapped last; for authenticated v3 messages the
		/// digest is computed over those bytes and written into them. RequestId advances by one per
		/// call (except for v1 traps), and for v3 so does MessageId.
		/// </summary>
		public byte[] EncodeMessage(int kind)
		{

			BerBuffer ps = new BerBuffer();
			int PT = GetPduType(kind); //packet type

			LastRequest = kind;
			messageBuffer.Reset();

			// The session receives the ids before they are incremented, which are the ones written
			// into this message.
			session.MessageId = this.MessageId;
			session.RequestId = this.RequestId;

			switch(MessageVersion)
			{
				case VersionSnmpV1:
				case VersionSnmpV2c:
					messageBuffer.WriteInteger(MessageVersion);
					messageBuffer.WriteOctetString(Community);
					ps = EncodePdu(ps, PT, false);
					messageBuffer.WriteElement(ps.ToArray(), PT);
					break;
				case VersionSnmpV3:
					//flags
					BerBuffer eps = new BerBuffer();
					BerBuffer uspm = new BerBuffer();
					BerBuffer epsc = new BerBuffer();

					bool encrypted = false;
					MessageFlags = 0;

					// Responses, traps and reports never ask for a report back; every other kind
					// is marked reportable.
					if(kind != KMSG_REPORT_UNAUTH && kind != KMSG_REPORT && kind != KMSG_RESPONSE && kind != KMSG_TRAP)
					{
						MessageFlags = KMsgFlagReportable;
					}
					// Engine id discovery and unauthenticated reports carry neither the auth nor
					// the priv flag. Otherwise auth is set when an auth password exists and priv
					// is added only on top of it, so a priv password alone fails with 330.
					if(kind != KMSG_REPORT_UNAUTH && kind != KMSG_DISCOVER_ID)
					{
						if(securityModel.AuthPassword.Length != 0)
						{
							MessageFlags |= KMsgFlagAuth;
							if(securityModel.PrivPassword.Length != 0)
								MessageFlags |= KMsgFlagPriv;
						}
						else if(securityModel.PrivPassword.Length != 0)//authentication is not configured
							throw new EngineException(330, "Encryption specified with no valid authentication password.");
					}

					messageBuffer.WriteInteger(MessageVersion);
					//header data
					eps.WriteInteger(this.MessageId++);
					eps.WriteInteger(MaxMessageSize);
					eps.WriteOctetString(new byte[] { (byte)MessageFlags });
					eps.WriteInteger(SecurityModel);
					eps.WrapSequence(); 
					messageBuffer.WriteBuffer(eps);


					//scoped PDU & User-based security model
					bool keyExtension = securityModel.LocalizedKeyExtension;

					// Engine id discovery clears the remote engine id and sends security
					// parameters built from ComponentSettings.f with boots and time 0. Setting
					// encrypted here only tells EncodePdu to send an empty varbind list.
					if(kind == KMSG_DISCOVER_ID)
					{ //assemble message for engine id discovery
						
						session.RemoteEngineId = ComponentSettings.f;
						messageBuffer.WriteBuffer(BuildSecurityParameters(ComponentSettings.f, 0, 0, ComponentSettings.f, ComponentSettings.f, ComponentSettings.f)); //security parameters
						securityModel.EngineId = ComponentSettings.f;
						encrypted = true;
					}
					else if(kind == KMSG_DISCOVER_TIME)
					{ //assemble message for engine time discovery
						// Time discovery also sends no varbinds; the remote time is zeroed before
						// BuildV3Header, which also uses time 0 for this kind.
						encrypted = true;
						//get valid starting point for time synchronization
						session.RemoteEngineTime = 0;
	
						messageBuffer.WriteBuffer(BuildV3Header(kind));
					}
					else
					{//regular message
						messageBuffer.WriteBuffer(BuildV3Header(kind));
					}

					//encode scoped PDU
					ps = EncodePdu(ps, PT, encrypted);

					//context engine/name
					if(ContextEngineId.Length != 0)
					{
						epsc.WriteOctetString(ContextEngineId);
					}
					else
					{
						epsc.WriteOctetString(securityModel.EngineId);
					}
					epsc.WriteOctetString(ContextName);
					epsc.WriteElement(ps.ToArray(), PT);
					epsc.WrapSequence();

					//encrypt scoped pdu if necessary
					if(securityModel.HasUser())
					{
						// If the session has a stored record for this engine id and user, its
						// settings replace the security model's. Responses and reports whose
						// record has auth protocol 0 fall back to DefaultSecurityLevel.
						int indx = session.FindUserIndex(securityModel.EngineId, securityModel.UserName);
						if(indx > -1)
						{//matching record found - use it
							securityModel.CopyFrom(session.EngineEntries[indx]);
							if(securityModel.ConfiguredAuthProtocol == 0 && (kind == KMSG_REPORT_UNAUTH || kind == KMSG_REPORT || kind == KMSG_RESPONSE))
							{
								securityModel.ConfiguredAuthProtocol = DefaultSecurityLevel;
							}
						}	
					}
					// Encryption covers the whole encoded scoped PDU sequence, using the privacy
					// parameters BuildV3Header just set, and the ciphertext is written as an octet
					// string.
					if((MessageFlags & KMsgFlagPriv) != 0 && kind != KMSG_DISCOVER_ID)
					{//encrypt
						securityModel.LocalizedKeyExtension = keyExtension;
						byte[] bEnc = securityModel.Encrypt(epsc.ToArray(), PrivacyParameters);
						uspm.WriteOctetString(bEnc); 
						messageBuffer.WriteBuffer(uspm);
					}
					else
					{//don't encrypt
						messageBuffer.WriteBuffer(epsc);
					}
					break;
			}
			messageBuffer.WrapSequence();

			// Authentication is applied to the finished bytes. The digest is computed over the
			// message with the placeholder still in it, the placeholder is located with IndexOf on
			// a fresh array of the same length, and the digest is copied over it.
			if(MessageVersion == VersionSnmpV3 && (MessageFlags & KMsgFlagAuth) != 0 && kind != KMSG_DISCOVER_ID)
			{
				//calculate authentication parameters
				byte[] outBuf = messageBuffer.ToArray();
				
				AuthenticationParameters = securityModel.ComputeAuthParams(outBuf);

				ByteHelper sp = new ByteHelper().SetData(outBuf);

				byte[] AP = null;
				if(securityModel.GetAuthParamsLength() == 12)
					AP = new byte[12]; 
				else if(securityModel.GetAuthParamsLength() == 24)
					AP = new byte[24]; 
				else if(securityModel.GetAuthParamsLength() == 48)
					AP = new byte[48]; 

				int APOffset = sp.IndexOf(AP);
				// With encryption the salt bytes are written at APOffset + AP.Length + 2, skipping
				// the tag and length bytes of the privacy parameters octet string that follows;
				// for a 12-byte digest at offset 60 the salt starts at 74.
				if((MessageFlags & KMsgFlagPriv) != 0)
				{//encrypted
					byte[] b1 = ByteArrayHelper.LongToBytes(RequestToken);
					IdGenerator.CopyArray(b1, 0, outBuf, APOffset + AP.Length + 2, 8);
				}
				IdGenerator.CopyArray(AuthenticationParameters, 0, outBuf, APOffset, AP.Length);

				return outBuf;
			}

			// Unauthenticated v3 messages, and all v1 and v2c messages, are returned exactly as
			// encoded.
			return messageBuffer.ToArray();

		}
				
		/// <summary>
		/// Generates the SNMP message.
		/// </summary>
		public byte[] FormatMessage()
		{
			// After an EncodeMessage the type comes from LastRequest; after ParseMessage it is the
			// decoded PduType. disc marks the sent case, in which MessageId has already advanced,
			// so the shown id is MessageId - 1.
			int type = LastRequest >= 0 ? GetPduType(LastRequest) : PduType;

			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			bool disc = (LastRequest >= 0);

			if(LastRequest == KMSG_DISCOVER_ID)
				buf.Append("[discover engine id] ");
			if(LastRequest == KMSG_DISCOVER_TIME)
				buf.Append("[discover engine time] ");
			switch (type)
			{
				case PDUGetRequest :
					buf.Append("[get-request]\n");
					break;
				case PDUGetNextRequest :
					buf.Append("[get-next-request]\n");
					break;
				case PDUSetRequest :
					buf.Append("[set-request]\n");
					break;
				case PDUInformRequest :
					buf.Append("[inform]\n");
					break;
				case PDUReport :
					buf.Append("[report]\n");
					break;
				case PDUGetResponse :
					buf.Append("[get-response]\n");
					break;
				case PDUTrapV1 :
					buf.Append("[trap]\n");
					break;
				case PDUTrapV2 :
					buf.Append("[trap-v2]\n");
					break;
				case PDUGetBulkRequest :
					buf.Append("[get-bulk-request]\n");
					break;
			}

			switch (MessageVersion)
			{
				case VersionSnmpV1 :
					buf.Append("msgVersion: snmpv1\n");
					buf.Append("msgCommunity: ").Append(ByteArrayHelper.wB(Community)).Append("\n");
					this.AppendPdu(buf, type, false);
					break;
				case VersionSnmpV2c:
					buf.Append("msgVersion: snmpv2c\n");
					buf.Append("msgCommunity: ").Append(ByteArrayHelper.wB(Community)).Append("\n");
					this.AppendPdu(buf, type, false);
					break;
				case VersionSnmpV3:
					buf.Append("msgVersion      : snmpv3\n");
					buf.Append("msgID           : ").Append(disc ? MessageId - 1 : MessageId).Append("\n");
					buf.Append("msgMaxSize      : ").Append(MaxMessageSize).Append("\n");
					buf.Append("msgFlags        : ").Append(MessageFlags & 0xFF);
					buf.Append("[").Append((MessageFlags & KMsgFlagReportable) != 0 ? "Reportable(true)" : "Reportable(false)").Append((MessageFlags & KMsgFlagPriv) != 0 ? " Encrypted(true)" : " Encrypted(false)").Append((MessageFlags & KMsgFlagAuth) != 0 ? " Authenticated(true)]\n" : " Authenticated(false)]\n");
					buf.Append("msgSecurityModel: ").Append(SecurityModel).Append(SecurityModel == SecMdlUSM ? " [USM]\n" : "\n");

					// ed is set for both discovery kinds so that AppendPdu leaves out the
					// varbinds, matching the empty list EncodePdu sends for them; engine id
					// discovery prints fixed zero parameters rather than the fields.
					bool ed = false;
					if(LastRequest == KMSG_DISCOVER_ID)
					{
						buf.Append("msgAuthoritativeEngineID   : \n").Append("msgAuthoritativeEngineBoots: 0\n").Append("msgAuthoritativeEngineTime : 0\n").Append("msgUserName                : \n").Append("msgAuthenticationParameters: \n").Append("msgPrivacyParameters       : \n");
						ed = true;
					}
					else if(LastRequest == KMSG_DISCOVER_TIME)
					{
						ed = true; 
						buf.Append("msgAuthoritativeEngineID   : ").Append(ByteArrayHelper.ToHex(securityModel.EngineId)).Append("\n").Append("msgAuthoritativeEngineBoots: ").Append(EngineBoots).Append("\n").Append("msgAuthoritativeEngineTime : ").Append(EngineTime).Append("\n").Append("msgUserName                : ").Append(ByteArrayHelper.wB(securityModel.UserName)).Append("\n").Append("msgAuthenticationParameters: ").Append(ByteArrayHelper.ToHex(AuthenticationParameters)).Append("\n").Append("msgPrivacyParameters       : ").Append(ByteArrayHelper.ToHex(PrivacyParameters)).Append("\n");
					}
					else
					{ 
						buf.Append("msgAuthoritativeEngineID   : ").Append(ByteArrayHelper.ToHex(securityModel.EngineId)).Append("\n").Append("msgAuthoritativeEngineBoots: ").Append(EngineBoots).Append("\n").Append("msgAuthoritativeEngineTime : ").Append(EngineTime).Append("\n").Append("msgUserName                : ").Append(ByteArrayHelper.wB(securityModel.UserName)).Append("\n").Append("msgAuthenticationParameters: ").Append(ByteArrayHelper.ToHex(AuthenticationParameters)).Append("\n").Append("msgPrivacyParameters       : ").Append(ByteArrayHelper.ToHex(PrivacyParameters)).Append("\n");
					}
					buf.Append("--------------------------------\n");
            
					if(ContextEngineId.Length != 0)
					{ //specified context engine ID
						buf.Append("contextEngineID: ").Append(ByteArrayHelper.ToHex(ContextEngineId)).Append("\n");
					}
					else
					{ //use authoritative engine ID
						buf.Append("contextEngineID: ").Append(ByteArrayHelper.ToHex(securityModel.EngineId)).Append("\n");
					}
					buf.Append("contextName : ").Append(ByteArrayHelper.wB(ContextName)).Append("\n");

					this.AppendPdu(buf, type, ed); 
					break;
			}
			
			return ByteArrayHelper.wS(buf.ToString());
		} // generate

		///<summary>
		/// Appends the PDU data of the message to the text dump.
		///</summary>
		private void AppendPdu(System.Text.StringBuilder buf, int type, bool skipVarBinds)
		{
			// sent is true after EncodeMessage, whose PDU encoding already moved RequestId past
			// the value it wrote, so the shown request id is RequestId - 1; for a parsed message
			// it is shown as decoded.
			bool sent = LastRequest >= 0;
			switch (type)
			{
				case PDUGetRequest :
				case PDUGetNextRequest :
				case PDUGetResponse :
				case PDUSetRequest :
				case PDUInformRequest :
				case PDUTrapV2:
				case PDUReport:
					buf.Append("request-id  : ").Append(sent ? RequestId - 1 : RequestId).Append("\n");
					buf.Append("error-status: ").Append(ErrorStatus).Append("\n");
					buf.Append("error-index : ").Append(ErrorIndex).Append("\n");
					break;
				// A v1 trap has no request id or error fields, so its trap fields are printed
				// instead.
				case PDUTrapV1 :
					buf.Append("trap-enterprise   : ").Append(TrapEnterprise).Append("\n");
					buf.Append("trap-agent-address: ").Append(TrapAgentAddress).Append("\n");
					buf.Append("trap-generic-type : ").Append(TrapGenericType).Append("\n");
					buf.Append("trap-specific-type: ").Append(TrapSpecificType).Append("\n");
					buf.Append("trap-timestamp    : ").Append(TrapTimestamp).Append("\n");
					break;
				case PDUGetBulkRequest :
					buf.Append("request-id     : ").Append(sent ? RequestId - 1 : RequestId).Append("\n");
					buf.Append("non-repeaters  : ").Append(NonRepeaters).Append("\n");
					buf.Append("max-repetitions: ").Append(MaxRepetitions).Append("\n");
					break;
			}

			if(skipVarBinds)
				return;
			// Each varbind prints its index, OID and type name and then its value: the null and
			// exception tags as <null>, numeric tags through ParseLong, IP addresses through
			// ByteArrayHelper.wh, strings and OIDs through ByteArrayHelper.wB, and other tags as
			// hex.
			buf.Append("objects: ").Append(session.GetVarBinds().Count).Append("\n");
			for(int i = 0; i < session.GetVarBinds().Count; i++)
			{
				VarBind o = (VarBind) session.GetVarBinds()[i];
				buf.Append(i).Append(": ").Append(o.GetOid()).Append(" (").Append(o.GetTypeName()).Append(")\n");
				switch (o.GetObjectType())
				{
					case ASN1Null:
					case ASN1NoSuchObjectError:
					case ASN1NoSuchInstanceError:
					case ASN1EndOfMibViewError:
						buf.Append("   <null>\n");
						break;
					case ASN1Integer:
					case ASN1Counter:
					case ASN1Gauge:
					case ASN1TimeTicks:
					case ASN1Counter64:
					case ASN1UInteger32:
						buf.Append("   ").Append(ParseLong(o.GetValue())).Append("\n");
						break;
					case ASN1IPAddress:
						buf.Append("   ").Append(ByteArrayHelper.wh(o.GetValue())).Append("\n");
						break;
					case ASN1OctetString:
					case ASN1OID:
						buf.Append("   ").Append(ByteArrayHelper.wB(o.GetValue())).Append("\n");
						break;
					default:
						buf.Append("   ").Append(ByteArrayHelper.ToHex(o.GetValue())).Append("\n");
						break;
				}
			}
		} // append_pdu

		/// <summary>
		/// Encodes the PDU fields of the given type followed by the varbind list.
		/// </summary>
		private BerBuffer EncodePdu(BerBuffer buffer, int pduType, bool encrypted)
		{
			// Clears the given buffer and writes the PDU body for pduType, storing the type in
			// PduType as the switch is evaluated. Every type except the v1 trap writes the request
			// id (post-incremented), followed by error status and index, or by non-repeaters and
			// max-repetitions for get-bulk. The varbind list follows, and the caller adds the
			// outer PDU tag.
			BerBuffer sqE = new BerBuffer();
			buffer.Reset();
			
			switch (PduType = pduType)
			{
				case PDUGetRequest :
				case PDUGetNextRequest :
					// Get and get-next reset each varbind's type to Null, so a value left from a
					// previous response is sent as an empty placeholder rather than as data.
					foreach(VarBind o in session.GetVarBinds())
						o.SetObjectType(ASN1Null);//make sure we don't have any stale result data
					ErrorStatus = 0;
					buffer.WriteInteger(RequestId++);
					buffer.WriteInteger(ErrorStatus);
					buffer.WriteInteger(ErrorIndex);
					break;
				case PDUSetRequest :
				case PDUInformRequest :
					//clear values
					ErrorStatus = 0;
					buffer.WriteInteger(RequestId++);
					buffer.WriteInteger(ErrorStatus);
					buffer.WriteInteger(ErrorIndex);
					break;
				case PDUGetResponse :
				case PDUReport :
					//encode request ID and error-status fields in PDU
					buffer.WriteInteger(RequestId++);
					buffer.WriteInteger(ErrorStatus);
					buffer.WriteInteger(ErrorIndex);
					break;
				case PDUTrapV1 :
					ErrorStatus = 0;
					buffer.WriteOid(TrapEnterprise);

					if(TrapAgentAddress.Length == 0)
					{//manager retrieves his own address to include as trap-address
						session.SetTrapAgentAddress(session.GetLocalHost());
					}
					//otherwise use preset address (only possible for sending traps)
					buffer.WriteIpAddress(TrapAgentAddress, ASN1IPAddress);
					buffer.WriteInteger(TrapGenericType);
					buffer.WriteInteger(TrapSpecificType);
					// A timestamp with any bit set above the low 32 is written as an unsigned
					// 64-bit value; otherwise it goes as a 32-bit TimeTicks value.
					if (TrapTimestamp >> 32 != 0)
						buffer.WriteUnsignedLong(TrapTimestamp, ASN1TimeTicks);
					else
						buffer.WriteSigned((int) TrapTimestamp, ASN1TimeTicks);
					break;
				case PDUTrapV2:
					//clear out values
					ErrorStatus = 0;
					buffer.WriteInteger(RequestId++);
					buffer.WriteInteger(ErrorStatus);
					buffer.WriteInteger(ErrorIndex);
					break;
				// Get-bulk reuses the two error slots for NonRepeaters and MaxRepetitions.
				case PDUGetBulkRequest :
					//clear values
					ErrorStatus = 0;
					//encode request ID and error-status fields in PDU
					buffer.WriteInteger(RequestId++);
					buffer.WriteInteger(NonRepeaters);
					buffer.WriteInteger(MaxRepetitions);
					break;
			}
			
			//varbind list
			sqE = EncodeVarBinds(sqE, encrypted);
			buffer.WriteBuffer(sqE);

			return buffer;
		} // append_pdu

		/// <summary>
		/// Writes the session's varbinds as a sequence of pairs, each an OID followed by a value
		/// encoded according to its type tag; numeric values are held as bytes and parsed as
		/// decimal text. When encrypted is true the buffer is wrapped as a sequence without adding
		/// any varbind, giving an empty list.
		/// </summary>
		private BerBuffer EncodeVarBinds(BerBuffer buffer, bool encrypted)
		{
			BerBuffer sqr = new BerBuffer();
			if (encrypted)
			{
				buffer.WrapSequence();
				return buffer;
			}

			for (int i = 0; i < session.GetVarBinds().Count; i++)
			{
				//vbhead
				sqr.Reset();
				sqr.WriteOid(((VarBind) session.GetVarBinds()[i]).GetOid());

				switch (((VarBind) session.GetVarBinds()[i]).GetObjectType())
				{
					case ASN1Integer:
						// Integer is written signed; Counter, Gauge and UInteger32 are cast to int
						// and written through WriteUnsigned.
						sqr.WriteSigned((int) ParseLong(((VarBind) session.GetVarBinds()[i]).GetValue()), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1Counter:
					case ASN1Gauge:
					case ASN1UInteger32:
						sqr.WriteUnsigned((int) ParseLong(((VarBind) session.GetVarBinds()[i]).GetValue()), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1TimeTicks:
						long timeTick = ParseLong(((VarBind) session.GetVarBinds()[i]).GetValue());
						// TimeTicks needing more than 32 bits go through WriteUnsignedLong, and
						// smaller values through WriteUnsigned; for example, 5000000000 shifted
						// right by 32 gives 1.
						if (timeTick >> 32 != 0)
							sqr.WriteUnsignedLong(timeTick, ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						else
							sqr.WriteUnsigned((int) timeTick, ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1Counter64:
						// Counter64 is parsed with ParseUnsignedLong so that text above
						// Int64.MaxValue can still be encoded.
						sqr.WriteUnsignedLong(ParseUnsignedLong(((VarBind) session.GetVarBinds()[i]).GetValue()), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1IPAddress:
						sqr.WriteIpAddress(ByteArrayHelper.wh(((VarBind) session.GetVarBinds()[i]).GetValue()), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1Null:
						sqr.WriteEmpty(((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1OctetString:
						sqr.WriteBytes(((VarBind) session.GetVarBinds()[i]).GetValue(), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1OID:
						sqr.WriteOid(ByteArrayHelper.wE(((VarBind) session.GetVarBinds()[i]).GetValue()));
						break;
					case ASN1NoSuchObjectError:
					case ASN1NoSuchInstanceError:
					case ASN1EndOfMibViewError:
						sqr.WriteEmpty(((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					// Unknown tags write the raw value bytes under their own tag.
					default:
						sqr.WriteElement(((VarBind) session.GetVarBinds()[i]).GetValue(), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
				}
				sqr.WrapSequence();
				buffer.WriteBuffer(sqr);
			}
			buffer.WrapSequence();
			return buffer;
		}

		/// <summary>
		/// Rebuilds the target list (CachedVarBinds when ReuseVarBinds is set, else the session's)
		/// from the varbind sequence, reading element i as an OID at index 0 and a tagged value at
		/// index 1. Values are stored as bytes: numbers as decimal text via ToBytes, and exception
		/// tags as fixed error strings. The loop stops at the first missing element, returning
		/// null, or after the session's maximum packet size in elements.
		/// </summary>
		private BerBuffer DecodeVarBinds(BerBuffer buffer)
		{
			BerBuffer sqr = new BerBuffer();
			// With overflow allowed, 32-bit counters, gauges and time ticks are read through
			// ReadCounter32 rather than ReadUInt32.
			bool allowOverflow = (session != null && session.IsCounterOverflowAllowed() == true);
			
			ConnectionList vl = ReuseVarBinds ? CachedVarBinds : session.GetVarBinds();
			vl.Clear();
			
			for (int i = 0; i < session.GetMaxPacketSize(); i++)
			{
				sqr = buffer.FindElement(i);
				if (sqr == null)
				{
					return null;
				}

				VarBind varBind = new VarBind();
				varBind.SetOid(sqr.ReadOid(0));
				varBind.SetObjectType(sqr.GetItemTag(1));

				switch (varBind.GetObjectType())
				{
					case ASN1Integer:
						varBind.SetValue(ToBytes(sqr.ReadInt(1)));
						break;
					case ASN1Counter:
					case ASN1Gauge:
					case ASN1UInteger32:
						varBind.SetValue(ToBytes(allowOverflow ? sqr.ReadCounter32(1) : sqr.ReadUInt32(1)));
						break;
					case ASN1TimeTicks:
						try
						{
							varBind.SetValue(ToBytes(allowOverflow ? sqr.ReadCounter32(1) : sqr.ReadUInt32(1)));
						}
						catch(EngineException ex)
						{
							// A decoding error (446) on a TimeTicks value is retried as a 64-bit
							// unsigned read.
							if(ex.M() == 446) //decoding error
							{
								varBind.SetValue(ToBytes(sqr.ReadUInt64(1)));
							}
						}
						break;
					case ASN1Counter64:
						// Counter64 is stored through ToUnsignedBytes, so a value read into a
						// negative long is kept as its unsigned decimal.
						varBind.SetValue(ToUnsignedBytes(sqr.ReadUInt64(1)));
						break;
					case ASN1IPAddress:
						try
						{
							varBind.SetValue(ByteArrayHelper.wu(sqr.ReadIpAddress(1)));
						}
						catch (Exception)
						{
							// Any read failure of an IP address is reported as error 303.
							throw new EngineException(303, "The value must be an IP address in dotted format.");
						}
						break;
					case ASN1OID:
						varBind.SetValue(ByteArrayHelper.wu(sqr.ReadOid(1)));
						break;
					case ASN1Null:
						messageBuffer.Reset();
						varBind.SetValue(ComponentSettings.f);
						break;
					case ASN1NoSuchObjectError:
						varBind.SetValue(ByteArrayHelper.wl("error: noSuchObject"));
						break;
					case ASN1NoSuchInstanceError:
						varBind.SetValue(ByteArrayHelper.wl("error: noSuchInstance"));
						break;
					case ASN1EndOfMibViewError :
						varBind.SetValue(ByteArrayHelper.wl("error: endOfMibView"));
						break;
					default :
						varBind.SetValue(sqr.ReadBytes(1));
						break;
				}
				vl.Add(varBind);
			}
			return buffer;
		}

		/// <summary>
		/// Reads the PDU from the message that ParseMessage parsed. For v1 and v2c the community is
		/// element 1 and the PDU element 2; for v3 the scoped PDU is element 3, holding context
		/// engine id, context name and the PDU. When DecryptionState is 2 the scoped PDU is
		/// decrypted first. The PDU fields are then read by tag, and DecodeVarBinds fills the
		/// varbind list. tryAlternateKey allows a second decryption attempt with the opposite
		/// LocalizedKeyExtension setting.
		/// </summary>
		public void DecodeResponse(bool tryAlternateKey)
		{
			BerBuffer pdu = new BerBuffer();
			BerBuffer varBinds = new BerBuffer();
			switch (MessageVersion)
			{
				case VersionSnmpV1:
				case VersionSnmpV2c:
					//get community string
					Community = messageBuffer.ReadBytes(1);

					//get PDU
					pdu = messageBuffer.GetElement(2);
					PduType = pdu.GetTag();
					break;
				case VersionSnmpV3:
					//get PDU
					BerBuffer scopedPdu = new BerBuffer();
					scopedPdu = messageBuffer.GetElement(3);
					
					byte[] contextEngineId;
					byte[] contextName;

					if(DecryptionState == 2)
					{
						try
						{ //try the packet again
							// For protocols 2, 4 and 5 the decryption parameters are rebuilt in
							// the 16-byte layout of boots, time and received salt, using
							// EngineBoots and EngineTime from ParseMessage; other protocols
							// decrypt with the received privacy parameters alone.
							if(securityModel.PrivProtocol == 2 || securityModel.PrivProtocol == 4 || securityModel.PrivProtocol == 5)
							{
								byte[] b1 = ByteArrayHelper.IntToBytes(EngineBoots);
								byte[] b2 = ByteArrayHelper.IntToBytes(EngineTime);
								
								byte[] b3 = new byte[16];
								IdGenerator.CopyArray(b1, 0, b3, 0, b1.Length);
								IdGenerator.CopyArray(b2, 0, b3, 4, b2.Length);
								IdGenerator.CopyArray(PrivacyParameters, 0, b3, 8, PrivacyParameters.Length);
								//privacy params for encrypted message are engine boots + engine time + salt
								//see RFCs for details
								scopedPdu = new BerBuffer(securityModel.Decrypt(messageBuffer.ReadBytes(3), b3));
							}
							else
							{
								scopedPdu = new BerBuffer(securityModel.Decrypt(messageBuffer.ReadBytes(3), PrivacyParameters));
							}
							try
							{//this will test whether the decryption is valid
								// The decrypted bytes are parsed and must start with a sequence;
								// anything else raises 446 and leads to the retry or the failure
								// path.
								scopedPdu.Parse();
								if(scopedPdu.GetParsedTag() != ASN1Sequence)
									throw new EngineException(446, "Decoding error.");	

								contextEngineId = scopedPdu.ReadBytes(0);
								contextName = scopedPdu.ReadBytes(1);
								
								pdu = scopedPdu.GetElement(2);
								PduType = pdu.GetTag();

							}
							catch(EngineException exc)
							{
								// Only for protocols 4 and 5, and only when the caller allows it,
								// decryption is tried once more with LocalizedKeyExtension
								// flipped; the flipped value stays set if that attempt succeeds.
								if(tryAlternateKey && (securityModel.PrivProtocol == 4 || securityModel.PrivProtocol == 5))
								{//test the alternative algorithm (Blumenthal vs. Reeder)
									scopedPdu = messageBuffer.GetElement(3);
									securityModel.LocalizedKeyExtension = !securityModel.LocalizedKeyExtension;
									byte[] b1 = ByteArrayHelper.IntToBytes(EngineBoots);
									byte[] b2 = ByteArrayHelper.IntToBytes(EngineTime);
									
									byte[] b3 = new byte[16];
									IdGenerator.CopyArray(b1, 0, b3, 0, b1.Length);
									IdGenerator.CopyArray(b2, 0, b3, 4, b2.Length);
									IdGenerator.CopyArray(PrivacyParameters, 0, b3, 8, PrivacyParameters.Length);
									//privacy params for encrypted message are engine boots + engine time + salt
									//see RFCs for details
									scopedPdu = new BerBuffer(securityModel.Decrypt(messageBuffer.ReadBytes(3), b3));
									
									scopedPdu.Parse();
									if(scopedPdu.GetParsedTag() != ASN1Sequence)
										throw new EngineException(446, "Decoding error.");	
				
									contextEngineId = scopedPdu.ReadBytes(0);
									contextName = scopedPdu.ReadBytes(1);
								
									pdu = scopedPdu.GetElement(2);
									PduType = pdu.GetTag();
				
								}
								else
									throw exc;
							}
						}
						catch(Exception)
						{//decryption attempt failed - complete the error processing
							// Any failure of decryption or of the retry ends here. The state
							// becomes 1, the counter from GetConfigFlags is incremented and placed
							// in a single varbind, ResultCode is set to 7 and error 313 is thrown
							// in place of the original exception.
							DecryptionState = 1;
							session.SetConfigFlags(session.GetConfigFlags() + 1);
							session.SetSingleVarBind("1.3.6.1.6.3.15.1.1.6.0", session.GetConfigFlags());
							ResultCode = 7;
							throw new EngineException(313, "Decryption of incoming packet failed (local user credentials are not the right ones or the packet is malformed).");
						}
				

					}
					else
					{//regular part
						scopedPdu = messageBuffer.GetElement(3);
					
						contextEngineId = scopedPdu.ReadBytes(0);
						contextName = scopedPdu.ReadBytes(1);
					
						pdu = scopedPdu.GetElement(2);
						PduType = pdu.GetTag();
					}
					// Both context values are taken from the decoded scoped PDU, so they describe
					// the message just received.
					ContextEngineId = ByteArrayHelper.A(contextEngineId);
					ContextName = ByteArrayHelper.A(contextName);

					break;
			}

			// Requests, responses, reports and v2 traps share one layout: request id, error
			// status, error index, then varbinds at index 3. Get-bulk has non-repeaters and
			// max-repetitions in the error slots. An unlisted tag leaves varBinds as the new empty
			// buffer.
			switch (PduType)
			{
				case PDUGetResponse:
				case PDUGetRequest :
				case PDUGetNextRequest :
				case PDUSetRequest :
				case PDUInformRequest :
				case PDUReport :
					RequestId = pdu.ReadInt(0);
					ErrorStatus = pdu.ReadInt(1);
					ErrorIndex = pdu.ReadInt(2);
					varBinds = pdu.GetElement(3);
					break;
				case PDUGetBulkRequest :
					RequestId = pdu.ReadInt(0);
					NonRepeaters = pdu.ReadInt(1);
					MaxRepetitions = pdu.ReadInt(2);
					varBinds = pdu.GetElement(3);
					break;
				case PDUTrapV1 :
					TrapEnterprise = pdu.ReadOid(0);
					TrapAgentAddress = pdu.ReadIpAddress(1);
					TrapGenericType = pdu.ReadInt(2);
					TrapSpecificType = pdu.ReadInt(3);
					try
					{
						// The timestamp is read as a signed int first. A negative result, such as
						// 3000000000 read into 32 signed bits, is reread as unsigned 64-bit, as is
						// a value that raises decoding error 446; other errors propagate.
						TrapTimestamp = pdu.ReadInt(4);
						if(TrapTimestamp < 0)
							TrapTimestamp = pdu.ReadUInt64(4);
					}
					catch(EngineException ex)
					{//we could have received a value in non-integer representation
						if(ex.M() == 446)
						{
							TrapTimestamp = pdu.ReadUInt64(4);
						}
						else
						{
							throw(ex);
						}
					}
					varBinds = pdu.GetElement(5);
					break;
				case PDUTrapV2 :
					RequestId = pdu.ReadInt(0);
					ErrorStatus = pdu.ReadInt(1);
					ErrorIndex = pdu.ReadInt(2);
					varBinds = pdu.GetElement(3);
					break;
			}
			
			DecodeVarBinds(varBinds);
		}

		/// <summary>
		/// Starts receipt of a message. It clears the previous state with Reset(true), marks the
		/// processor as holding a received message (LastRequest -1) and parses the outer sequence,
		/// whose element 0 is the version. For v3 it reads the header sequence at element 1 and the
		/// security parameters octet string at element 2, which is parsed again as its own
		/// sequence. The PDU itself is left for DecodeResponse.
		/// </summary>
		public void ParseMessage(byte[] data)
		{
			LastRequest = -1;
			BerBuffer so = new BerBuffer();
			BerBuffer abu = new BerBuffer();
			
			Reset(true);

			messageBuffer = new BerBuffer(data);
			messageBuffer.Parse();

			MessageVersion = messageBuffer.ReadInt(0);
			switch (MessageVersion)
			{
				case VersionSnmpV1:
				case VersionSnmpV2c:
					break;
				case VersionSnmpV3:
					AuthenticationParameters = PrivacyParameters = ComponentSettings.f ;
					
					//get message and security parameters
					so = messageBuffer.GetElement(1);
					MessageId = so.ReadInt(0);
					MaxMessageSize = so.ReadInt(1);
					// Only the first byte of the flags octet string is used.
					MessageFlags = so.ReadBytes(2)[0];
					SecurityModel = so.ReadInt(3);
					if (SecurityModel != SecMdlUSM)
					{
						throw new EngineException(316, "Security model used in incoming packed is not supported.");
					}
					abu = new BerBuffer(messageBuffer.ReadBytes(2));
					abu.Parse();
					
					byte[] p;
					p = abu.ReadBytes(0);
					securityModel.SetEngineId(p);
					
					// Boots and time are read unsigned and cast to int, and the security model's
					// clock is updated from them right away.
					EngineBoots = (int)abu.ReadUInt32(1);
					EngineTime = (int)abu.ReadUInt32(2);
					
					//keep time refs up-to-date
					securityModel.SetEngineClock(EngineBoots, EngineTime); 
			
					p = abu.ReadBytes(3);
					
					securityModel.UserName = p;
					AuthenticationParameters = abu.ReadBytes(4); //authentication params
					PrivacyParameters = abu.ReadBytes(5); //privacy params

					break;
				default :
					throw new EngineException(305, "Unsupported SNMP version (" + MessageVersion + ").");
			}
		}

		/// <summary>
		/// For v1 the OID is built from the trap fields. With the enterprise value compared here,
		/// generic type 0 gives that enterprise followed by ".1"; for any other enterprise, for
		/// example 1.2.3 with generic 6 and specific 3, the result is 1.2.3.6.3. For v2c and v3 the
		/// value is looked up among the session's varbinds.
		/// </summary>
		public string GetTrapOid()
		{
			if (MessageVersion == VersionSnmpV1)
			{
				TrapOid = TrapEnterprise;
				if (TrapEnterprise.Equals("1.3.6.1.6.3.1.1.5"))
				{
					TrapOid += ".";
					TrapOid += (TrapGenericType + 1).ToString();
				}
				else
				{
					TrapOid += ".";
					TrapOid += TrapGenericType.ToString();
					TrapOid += ".";
					TrapOid += TrapSpecificType.ToString();
				}
			}
			else
			{
				TrapOid = session.FindOidValue("1.3.6.1.6.3.1.1.4.1.0", true);
			}
			return TrapOid;
		}

		/// <summary>
		/// v1 returns the trap's timestamp; other versions parse the value found among the
		/// session's varbinds, returning 0 when it is empty, and long.Parse throws on text that is
		/// not a number.
		/// </summary>
		public long GetSysUpTime()
		{
			if (MessageVersion == VersionSnmpV1)
			{
				return TrapTimestamp;
			}
			else
			{
				string T = session.FindOidValue("1.3.6.1.2.1.1.3.0", true);

				if (T.Length == 0)
				{
					return 0;
				}
				else
					return long.Parse(T);
			}
		}

		public string GetTrapAgentAddress()
		{
			return TrapAgentAddress;
		}

		/// <summary>
		/// Numeric varbind values are held as bytes; the string ByteArrayHelper.wh returns for them
		/// must parse as a long, otherwise error 328 quotes the text.
		/// </summary>
		private static long ParseLong(byte[] i)
		{
			string blob = ByteArrayHelper.wh(i);
			try
			{
				return long.Parse(blob);
			}
			catch (FormatException)
			{
				throw new EngineException(328, "Value \"" + blob + "\" could not be converted to a numeric value.");
			}
		}

		/// <summary>
		/// Tries long first and, on any failure, ulong, casting the result to long, so
		/// 18446744073709551615 becomes -1 before it reaches WriteUnsignedLong. Only a
		/// FormatException from the ulong attempt becomes error 328.
		/// </summary>
		private static long ParseUnsignedLong(byte[] i)
		{
			string blob = ByteArrayHelper.wh(i);
			try
			{
				return long.Parse(blob);
			}
			catch(System.Exception)
			{
				try
				{
					return (long)ulong.Parse(blob);
				}
				catch (FormatException)
				{
					throw new EngineException(328, "Value \"" + blob + "\" could not be converted to a numeric value.");
				}
			}
		}

		/// <summary>
		/// Stores a number as the bytes ByteArrayHelper.wu gives for its decimal text; -5 becomes
		/// the text "-5".
		/// </summary>
		private static byte[] ToBytes(long i)
		{
			return (ByteArrayHelper.wu(i.ToString()));
		}

		/// <summary>
		/// Reinterprets the long as unsigned before formatting, so -1 becomes
		/// "18446744073709551615".
		/// </summary>
		private static byte[] ToUnsignedBytes(long i)
		{
			return ByteArrayHelper.wu(((ulong)i).ToString());
		}

		#endregion // Private Methods

	}

	/// <summary>
	/// Passes owner and context to the base and switches TCP on with UseTcp(true) at construction.
	/// </summary>
	internal sealed class SnmpV1Session : AgentEngine
	{
		public SnmpV1Session(object owner, object context) : base(owner, context)
		{
			UseTcp(true);
		}
		
	}

	/// <summary>
	/// Same pattern as SnmpV1Session, over SnmpCore.
	/// </summary>
	internal sealed class SnmpV2Session : SnmpCore
	{
		public SnmpV2Session(object owner, object context) : base(owner, context)
		{
			UseTcp(true);
		}
	}

	/// <summary>
	/// Same pattern as SnmpV1Session, over SnmpResponseBase.
	/// </summary>
	internal sealed class SnmpV3Session : SnmpResponseBase
	{
		public SnmpV3Session(object owner, object context) : base(owner, context)
		{
			UseTcp(true);
		}
	}
}
