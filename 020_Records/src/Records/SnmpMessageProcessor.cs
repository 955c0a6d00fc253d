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

		private const int VersionSnmpV1 = 0;
		private const int VersionSnmpV2c = 1;
		private const int VersionSnmpV3 = 3;
		private const int SecMdlUSM = 3;

		private const int KMsgFlagAuth = 1;
		private const int KMsgFlagPriv = 2;
		private const int KMsgFlagReportable = 4;

		private const int PDUGetRequest = 160;
		private const int PDUGetNextRequest = 161;
		private const int PDUGetResponse = 162;
		private const int PDUSetRequest = 163;
		private const int PDUTrapV1 = 164;
		private const int PDUGetBulkRequest = 165;
		private const int PDUInformRequest = 166;
		private const int PDUTrapV2 = 167;
		private const int PDUReport = 168;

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
		internal int DecryptionState;
		internal int RequestId;
		internal int ErrorStatus;
		internal int ErrorIndex;
		internal int MessageId;
		internal int MaxMessageSize;
		internal int NonRepeaters;
		internal int MaxRepetitions;
		internal int SecurityModel;
		public CryptoProviderBase securityModel;
		internal int DefaultSecurityLevel;
		internal byte[] AuthenticationParameters;
		internal byte[] PrivacyParameters;
		internal int VarBindIndex;
		internal int VarBindLimit;
		private RandomNumberGenerator random = RandomNumberGenerator.Create();
		public byte[] ContextName = ComponentSettings.f;
		public byte[] ContextEngineId = ComponentSettings.f;
		public string Label = "";
		public int Tag = 0;
		internal byte[] Community = ComponentSettings.f;
		internal long RequestToken = 0L;
		internal int EngineBoots = 0;
		internal int EngineTime = 0;
		internal int LastRequest = -1;
		public bool ReuseVarBinds = false;
		public ConnectionList CachedVarBinds = new ConnectionList();
		private BerBuffer messageBuffer = new BerBuffer();

		#endregion

		#region Constructors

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

		public void SetTransport(SnmpSession transport) 
		{
			session = transport;
			securityModel.M(transport);
		}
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
      
			messageBuffer.B();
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
				securityModel.Y();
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

		private BerBuffer BuildSecurityParameters(byte[] engineId, int boots, int time, byte[] userName, byte[] authParams, byte[] privParams) 
		{
			BerBuffer parameters = new BerBuffer();
			parameters.Wy(engineId);
			parameters.WX(boots);
			parameters.WX(time);
			parameters.Wy(userName);
			parameters.Wy(authParams);
			parameters.Wy(privParams);
			parameters.WJ();

			BerBuffer wrapper = new BerBuffer();
			wrapper.WJ(parameters);
			wrapper.z(4);

			return wrapper;
		}

		private BerBuffer BuildV3Header(int kind)
		{
			long timeValue = 0;
			securityModel.M();

			switch(kind)
			{
			case KMSG_GET_REQ:
			case KMSG_GETNEXT_REQ:
			case KMSG_SET_REQ:
			case KMSG_GETBULK_REQ:
			case KMSG_INFORM:
				securityModel.Q(session.RemoteEngineId);
				if(securityModel.gok.Length != 0)
				{
					if(session.RemoteEngineTime == 0)
					{
						throw new EngineException(311, "RemoteEngineTime must be known in order to complete the requested operation. Perform a discover first.");
					}
					timeValue = session.RemoteEngineTime + ByteArrayHelper.X();
					
				}
				break;

			case KMSG_DISCOVER_ID:
			case KMSG_DISCOVER_TIME:
				securityModel.Q(session.RemoteEngineId);
				timeValue = 0;
				break;

			case KMSG_RESPONSE:
			case KMSG_TRAP:
			case KMSG_REPORT:
			case KMSG_REPORT_UNAUTH:
				securityModel.Q(session.LocalEngineId);
				timeValue = ByteArrayHelper.X();
				break;
			}
			EngineBoots = session.GetResponseEngineBoots() == -1 ? (int) (timeValue >> 32 ) : session.GetResponseEngineBoots();
			EngineTime = session.GetResponseEngineTime() == -1 ? (int) (timeValue & 0xFFFFFFFF) : session.GetResponseEngineTime();

			while(RequestToken == 0 || RequestToken == -1)
			{
				byte[] randomBytes = new byte[4];
				random.GetBytes(randomBytes);
				RequestToken = BitConverter.ToInt32(randomBytes, 0) & Int32.MaxValue;
			}
			if(RequestToken == Int64.MaxValue)
			{
				RequestToken = Int64.MinValue;
			}
			else
				RequestToken++;

			if(securityModel.gok.Length != 0)
			{//authentication is used
				if(securityModel.A() == 12)
					AuthenticationParameters = new byte[12]; 
				else if(securityModel.A() == 24)
					AuthenticationParameters = new byte[24]; 
				else if(securityModel.A() == 48)
					AuthenticationParameters = new byte[48]; 
			}

			if(securityModel.R.Length != 0)
			{
				if(securityModel.H == 2 || securityModel.H == 4 || securityModel.H == 5)
				{
					byte[] b1 = ByteArrayHelper.wg(EngineBoots);
					byte[] b2 = ByteArrayHelper.wg(EngineTime);
					byte[] b3 = ByteArrayHelper.wJ(RequestToken);

					//privacy params = engine boots + engine time + salt
					//see RFCs for details
					PrivacyParameters = new byte[16];
					IdGenerator.X(b1, 0, PrivacyParameters, 0, b1.Length);
					IdGenerator.X(b2, 0, PrivacyParameters, 4, b2.Length);
					IdGenerator.X(b3, 0, PrivacyParameters, 8, b3.Length);
					return BuildSecurityParameters(securityModel.K, EngineBoots, EngineTime, securityModel.D, AuthenticationParameters, b3);
				}
				PrivacyParameters = ByteArrayHelper.wJ(RequestToken); //needed for encryption
			}
			return BuildSecurityParameters(securityModel.K, EngineBoots, EngineTime, securityModel.D, AuthenticationParameters, PrivacyParameters);

		}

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

		public byte[] EncodeMessage(int kind)
		{

			BerBuffer ps = new BerBuffer();
			int PT = GetPduType(kind); //packet type

			LastRequest = kind;
			messageBuffer.B();

			session.MessageId = this.MessageId;
			session.RequestId = this.RequestId;

			switch(MessageVersion)
			{
				case VersionSnmpV1:
				case VersionSnmpV2c:
					messageBuffer.WX(MessageVersion);
					messageBuffer.Wy(Community);
					ps = EncodePdu(ps, PT, false);
					messageBuffer.C(ps.WM(), PT);
					break;
				case VersionSnmpV3:
					//flags
					BerBuffer eps = new BerBuffer();
					BerBuffer uspm = new BerBuffer();
					BerBuffer epsc = new BerBuffer();

					bool encrypted = false;
					MessageFlags = 0;

					if(kind != KMSG_REPORT_UNAUTH && kind != KMSG_REPORT && kind != KMSG_RESPONSE && kind != KMSG_TRAP)
					{
						MessageFlags = KMsgFlagReportable;
					}
					if(kind != KMSG_REPORT_UNAUTH && kind != KMSG_DISCOVER_ID)
					{
						if(securityModel.gok.Length != 0)
						{
							MessageFlags |= KMsgFlagAuth;
							if(securityModel.R.Length != 0)
								MessageFlags |= KMsgFlagPriv;
						}
						else if(securityModel.R.Length != 0)//authentication is not configured
							throw new EngineException(330, "Encryption specified with no valid authentication password.");
					}

					messageBuffer.WX(MessageVersion);
					//header data
					eps.WX(this.MessageId++);
					eps.WX(MaxMessageSize);
					eps.Wy(new byte[] { (byte)MessageFlags });
					eps.WX(SecurityModel);
					eps.WJ(); 
					messageBuffer.WJ(eps);


					//scoped PDU & User-based security model
					bool keyExtension = securityModel.gol;

					if(kind == KMSG_DISCOVER_ID)
					{ //assemble message for engine id discovery
						
						session.RemoteEngineId = ComponentSettings.f;
						messageBuffer.WJ(BuildSecurityParameters(ComponentSettings.f, 0, 0, ComponentSettings.f, ComponentSettings.f, ComponentSettings.f)); //security parameters
						securityModel.K = ComponentSettings.f;
						encrypted = true;
					}
					else if(kind == KMSG_DISCOVER_TIME)
					{ //assemble message for engine time discovery
						encrypted = true;
						//get valid starting point for time synchronization
						session.RemoteEngineTime = 0;
	
						messageBuffer.WJ(BuildV3Header(kind));
					}
					else
					{//regular message
						messageBuffer.WJ(BuildV3Header(kind));
					}

					//encode scoped PDU
					ps = EncodePdu(ps, PT, encrypted);

					//context engine/name
					if(ContextEngineId.Length != 0)
					{
						epsc.Wy(ContextEngineId);
					}
					else
					{
						epsc.Wy(securityModel.K);
					}
					epsc.Wy(ContextName);
					epsc.C(ps.WM(), PT);
					epsc.WJ();

					//encrypt scoped pdu if necessary
					if(securityModel.O())
					{
						int indx = session.FindUserIndex(securityModel.K, securityModel.D);
						if(indx > -1)
						{//matching record found - use it
							securityModel.A(session.EngineEntries[indx]);
							if(securityModel.a == 0 && (kind == KMSG_REPORT_UNAUTH || kind == KMSG_REPORT || kind == KMSG_RESPONSE))
							{
								securityModel.a = DefaultSecurityLevel;
							}
						}	
					}
					if((MessageFlags & KMsgFlagPriv) != 0 && kind != KMSG_DISCOVER_ID)
					{//encrypt
						securityModel.gol = keyExtension;
						byte[] bEnc = securityModel.j(epsc.WM(), PrivacyParameters);
						uspm.Wy(bEnc); 
						messageBuffer.WJ(uspm);
					}
					else
					{//don't encrypt
						messageBuffer.WJ(epsc);
					}
					break;
			}
			messageBuffer.WJ();

			if(MessageVersion == VersionSnmpV3 && (MessageFlags & KMsgFlagAuth) != 0 && kind != KMSG_DISCOVER_ID)
			{
				//calculate authentication parameters
				byte[] outBuf = messageBuffer.WM();
				
				AuthenticationParameters = securityModel.X(outBuf);

				ByteHelper sp = new ByteHelper().F(outBuf);

				byte[] AP = null;
				if(securityModel.A() == 12)
					AP = new byte[12]; 
				else if(securityModel.A() == 24)
					AP = new byte[24]; 
				else if(securityModel.A() == 48)
					AP = new byte[48]; 

				int APOffset = sp.W(AP);
				if((MessageFlags & KMsgFlagPriv) != 0)
				{//encrypted
					byte[] b1 = ByteArrayHelper.wJ(RequestToken);
					IdGenerator.X(b1, 0, outBuf, APOffset + AP.Length + 2, 8);
				}
				IdGenerator.X(AuthenticationParameters, 0, outBuf, APOffset, AP.Length);

				return outBuf;
			}

			return messageBuffer.WM();

		}
				
		/// <summary>
		/// Generates the SNMP message.
		/// </summary>
		public byte[] FormatMessage()
		{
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

					bool ed = false;
					if(LastRequest == KMSG_DISCOVER_ID)
					{
						buf.Append("msgAuthoritativeEngineID   : \n").Append("msgAuthoritativeEngineBoots: 0\n").Append("msgAuthoritativeEngineTime : 0\n").Append("msgUserName                : \n").Append("msgAuthenticationParameters: \n").Append("msgPrivacyParameters       : \n");
						ed = true;
					}
					else if(LastRequest == KMSG_DISCOVER_TIME)
					{
						ed = true; 
						buf.Append("msgAuthoritativeEngineID   : ").Append(ByteArrayHelper.wQ(securityModel.K)).Append("\n").Append("msgAuthoritativeEngineBoots: ").Append(EngineBoots).Append("\n").Append("msgAuthoritativeEngineTime : ").Append(EngineTime).Append("\n").Append("msgUserName                : ").Append(ByteArrayHelper.wB(securityModel.D)).Append("\n").Append("msgAuthenticationParameters: ").Append(ByteArrayHelper.wQ(AuthenticationParameters)).Append("\n").Append("msgPrivacyParameters       : ").Append(ByteArrayHelper.wQ(PrivacyParameters)).Append("\n");
					}
					else
					{ 
						buf.Append("msgAuthoritativeEngineID   : ").Append(ByteArrayHelper.wQ(securityModel.K)).Append("\n").Append("msgAuthoritativeEngineBoots: ").Append(EngineBoots).Append("\n").Append("msgAuthoritativeEngineTime : ").Append(EngineTime).Append("\n").Append("msgUserName                : ").Append(ByteArrayHelper.wB(securityModel.D)).Append("\n").Append("msgAuthenticationParameters: ").Append(ByteArrayHelper.wQ(AuthenticationParameters)).Append("\n").Append("msgPrivacyParameters       : ").Append(ByteArrayHelper.wQ(PrivacyParameters)).Append("\n");
					}
					buf.Append("--------------------------------\n");
            
					if(ContextEngineId.Length != 0)
					{ //specified context engine ID
						buf.Append("contextEngineID: ").Append(ByteArrayHelper.wQ(ContextEngineId)).Append("\n");
					}
					else
					{ //use authoritative engine ID
						buf.Append("contextEngineID: ").Append(ByteArrayHelper.wQ(securityModel.K)).Append("\n");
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
						buf.Append("   ").Append(ByteArrayHelper.wQ(o.GetValue())).Append("\n");
						break;
				}
			}
		} // append_pdu

		/// <summary>
		/// Encodes the PDU fields of the given type followed by the varbind list.
		/// </summary>
		private BerBuffer EncodePdu(BerBuffer buffer, int pduType, bool encrypted)
		{
			BerBuffer sqE = new BerBuffer();
			buffer.B();
			
			switch (PduType = pduType)
			{
				case PDUGetRequest :
				case PDUGetNextRequest :
					foreach(VarBind o in session.GetVarBinds())
						o.SetObjectType(ASN1Null);//make sure we don't have any stale result data
					ErrorStatus = 0;
					buffer.WX(RequestId++);
					buffer.WX(ErrorStatus);
					buffer.WX(ErrorIndex);
					break;
				case PDUSetRequest :
				case PDUInformRequest :
					//clear values
					ErrorStatus = 0;
					buffer.WX(RequestId++);
					buffer.WX(ErrorStatus);
					buffer.WX(ErrorIndex);
					break;
				case PDUGetResponse :
				case PDUReport :
					//encode request ID and error-status fields in PDU
					buffer.WX(RequestId++);
					buffer.WX(ErrorStatus);
					buffer.WX(ErrorIndex);
					break;
				case PDUTrapV1 :
					ErrorStatus = 0;
					buffer.Wt(TrapEnterprise);

					if(TrapAgentAddress.Length == 0)
					{//manager retrieves his own address to include as trap-address
						session.SetTrapAgentAddress(session.GetLocalHost());
					}
					//otherwise use preset address (only possible for sending traps)
					buffer.X(TrapAgentAddress, ASN1IPAddress);
					buffer.WX(TrapGenericType);
					buffer.WX(TrapSpecificType);
					if (TrapTimestamp >> 32 != 0)
						buffer.j(TrapTimestamp, ASN1TimeTicks);
					else
						buffer.l((int) TrapTimestamp, ASN1TimeTicks);
					break;
				case PDUTrapV2:
					//clear out values
					ErrorStatus = 0;
					buffer.WX(RequestId++);
					buffer.WX(ErrorStatus);
					buffer.WX(ErrorIndex);
					break;
				case PDUGetBulkRequest :
					//clear values
					ErrorStatus = 0;
					//encode request ID and error-status fields in PDU
					buffer.WX(RequestId++);
					buffer.WX(NonRepeaters);
					buffer.WX(MaxRepetitions);
					break;
			}
			
			//varbind list
			sqE = EncodeVarBinds(sqE, encrypted);
			buffer.WJ(sqE);

			return buffer;
		} // append_pdu

		private BerBuffer EncodeVarBinds(BerBuffer buffer, bool encrypted)
		{
			BerBuffer sqr = new BerBuffer();
			if (encrypted)
			{
				buffer.WJ();
				return buffer;
			}

			for (int i = 0; i < session.GetVarBinds().Count; i++)
			{
				//vbhead
				sqr.B();
				sqr.Wt(((VarBind) session.GetVarBinds()[i]).GetOid());

				switch (((VarBind) session.GetVarBinds()[i]).GetObjectType())
				{
					case ASN1Integer:
						sqr.l((int) ParseLong(((VarBind) session.GetVarBinds()[i]).GetValue()), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1Counter:
					case ASN1Gauge:
					case ASN1UInteger32:
						sqr.n((int) ParseLong(((VarBind) session.GetVarBinds()[i]).GetValue()), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1TimeTicks:
						long timeTick = ParseLong(((VarBind) session.GetVarBinds()[i]).GetValue());
						if (timeTick >> 32 != 0)
							sqr.j(timeTick, ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						else
							sqr.n((int) timeTick, ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1Counter64:
						sqr.j(ParseUnsignedLong(((VarBind) session.GetVarBinds()[i]).GetValue()), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1IPAddress:
						sqr.X(ByteArrayHelper.wh(((VarBind) session.GetVarBinds()[i]).GetValue()), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1Null:
						sqr.Wf(((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1OctetString:
						sqr.i(((VarBind) session.GetVarBinds()[i]).GetValue(), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					case ASN1OID:
						sqr.Wt(ByteArrayHelper.wE(((VarBind) session.GetVarBinds()[i]).GetValue()));
						break;
					case ASN1NoSuchObjectError:
					case ASN1NoSuchInstanceError:
					case ASN1EndOfMibViewError:
						sqr.Wf(((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
					default:
						sqr.C(((VarBind) session.GetVarBinds()[i]).GetValue(), ((VarBind) session.GetVarBinds()[i]).GetObjectType());
						break;
				}
				sqr.WJ();
				buffer.WJ(sqr);
			}
			buffer.WJ();
			return buffer;
		}

		private BerBuffer DecodeVarBinds(BerBuffer buffer)
		{
			BerBuffer sqr = new BerBuffer();
			bool allowOverflow = (session != null && session.IsCounterOverflowAllowed() == true);
			
			ConnectionList vl = ReuseVarBinds ? CachedVarBinds : session.GetVarBinds();
			vl.Clear();
			
			for (int i = 0; i < session.GetMaxPacketSize(); i++)
			{
				sqr = buffer.M(i);
				if (sqr == null)
				{
					return null;
				}

				VarBind varBind = new VarBind();
				varBind.SetOid(sqr.r(0));
				varBind.SetObjectType(sqr.C(1));

				switch (varBind.GetObjectType())
				{
					case ASN1Integer:
						varBind.SetValue(ToBytes(sqr.s(1)));
						break;
					case ASN1Counter:
					case ASN1Gauge:
					case ASN1UInteger32:
						varBind.SetValue(ToBytes(allowOverflow ? sqr.U(1) : sqr.l(1)));
						break;
					case ASN1TimeTicks:
						try
						{
							varBind.SetValue(ToBytes(allowOverflow ? sqr.U(1) : sqr.l(1)));
						}
						catch(EngineException ex)
						{
							if(ex.M() == 446) //decoding error
							{
								varBind.SetValue(ToBytes(sqr.E(1)));
							}
						}
						break;
					case ASN1Counter64:
						varBind.SetValue(ToUnsignedBytes(sqr.E(1)));
						break;
					case ASN1IPAddress:
						try
						{
							varBind.SetValue(ByteArrayHelper.wu(sqr.n(1)));
						}
						catch (Exception)
						{
							throw new EngineException(303, "The value must be an IP address in dotted format.");
						}
						break;
					case ASN1OID:
						varBind.SetValue(ByteArrayHelper.wu(sqr.r(1)));
						break;
					case ASN1Null:
						messageBuffer.B();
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
						varBind.SetValue(sqr.O(1));
						break;
				}
				vl.Add(varBind);
			}
			return buffer;
		}

		public void DecodeResponse(bool tryAlternateKey)
		{
			BerBuffer pdu = new BerBuffer();
			BerBuffer varBinds = new BerBuffer();
			switch (MessageVersion)
			{
				case VersionSnmpV1:
				case VersionSnmpV2c:
					//get community string
					Community = messageBuffer.O(1);

					//get PDU
					pdu = messageBuffer.X(2);
					PduType = pdu.W();
					break;
				case VersionSnmpV3:
					//get PDU
					BerBuffer scopedPdu = new BerBuffer();
					scopedPdu = messageBuffer.X(3);
					
					byte[] contextEngineId;
					byte[] contextName;

					if(DecryptionState == 2)
					{
						try
						{ //try the packet again
							if(securityModel.H == 2 || securityModel.H == 4 || securityModel.H == 5)
							{
								byte[] b1 = ByteArrayHelper.wg(EngineBoots);
								byte[] b2 = ByteArrayHelper.wg(EngineTime);
								
								byte[] b3 = new byte[16];
								IdGenerator.X(b1, 0, b3, 0, b1.Length);
								IdGenerator.X(b2, 0, b3, 4, b2.Length);
								IdGenerator.X(PrivacyParameters, 0, b3, 8, PrivacyParameters.Length);
								//privacy params for encrypted message are engine boots + engine time + salt
								//see RFCs for details
								scopedPdu = new BerBuffer(securityModel.W(messageBuffer.O(3), b3));
							}
							else
							{
								scopedPdu = new BerBuffer(securityModel.W(messageBuffer.O(3), PrivacyParameters));
							}
							try
							{//this will test whether the decryption is valid
								scopedPdu.E();
								if(scopedPdu.X() != ASN1Sequence)
									throw new EngineException(446, "Decoding error.");	

								contextEngineId = scopedPdu.O(0);
								contextName = scopedPdu.O(1);
								
								pdu = scopedPdu.X(2);
								PduType = pdu.W();

							}
							catch(EngineException exc)
							{
								if(tryAlternateKey && (securityModel.H == 4 || securityModel.H == 5))
								{//test the alternative algorithm (Blumenthal vs. Reeder)
									scopedPdu = messageBuffer.X(3);
									securityModel.gol = !securityModel.gol;
									byte[] b1 = ByteArrayHelper.wg(EngineBoots);
									byte[] b2 = ByteArrayHelper.wg(EngineTime);
									
									byte[] b3 = new byte[16];
									IdGenerator.X(b1, 0, b3, 0, b1.Length);
									IdGenerator.X(b2, 0, b3, 4, b2.Length);
									IdGenerator.X(PrivacyParameters, 0, b3, 8, PrivacyParameters.Length);
									//privacy params for encrypted message are engine boots + engine time + salt
									//see RFCs for details
									scopedPdu = new BerBuffer(securityModel.W(messageBuffer.O(3), b3));
									
									scopedPdu.E();
									if(scopedPdu.X() != ASN1Sequence)
										throw new EngineException(446, "Decoding error.");	
				
									contextEngineId = scopedPdu.O(0);
									contextName = scopedPdu.O(1);
								
									pdu = scopedPdu.X(2);
									PduType = pdu.W();
				
								}
								else
									throw exc;
							}
						}
						catch(Exception)
						{//decryption attempt failed - complete the error processing
							DecryptionState = 1;
							session.SetConfigFlags(session.GetConfigFlags() + 1);
							session.SetSingleVarBind("1.3.6.1.6.3.15.1.1.6.0", session.GetConfigFlags());
							ResultCode = 7;
							throw new EngineException(313, "Decryption of incoming packet failed (local user credentials are not the right ones or the packet is malformed).");
						}
				

					}
					else
					{//regular part
						scopedPdu = messageBuffer.X(3);
					
						contextEngineId = scopedPdu.O(0);
						contextName = scopedPdu.O(1);
					
						pdu = scopedPdu.X(2);
						PduType = pdu.W();
					}
					ContextEngineId = ByteArrayHelper.A(contextEngineId);
					ContextName = ByteArrayHelper.A(contextName);

					break;
			}

			switch (PduType)
			{
				case PDUGetResponse:
				case PDUGetRequest :
				case PDUGetNextRequest :
				case PDUSetRequest :
				case PDUInformRequest :
				case PDUReport :
					RequestId = pdu.s(0);
					ErrorStatus = pdu.s(1);
					ErrorIndex = pdu.s(2);
					varBinds = pdu.X(3);
					break;
				case PDUGetBulkRequest :
					RequestId = pdu.s(0);
					NonRepeaters = pdu.s(1);
					MaxRepetitions = pdu.s(2);
					varBinds = pdu.X(3);
					break;
				case PDUTrapV1 :
					TrapEnterprise = pdu.r(0);
					TrapAgentAddress = pdu.n(1);
					TrapGenericType = pdu.s(2);
					TrapSpecificType = pdu.s(3);
					try
					{
						TrapTimestamp = pdu.s(4);
						if(TrapTimestamp < 0)
							TrapTimestamp = pdu.E(4);
					}
					catch(EngineException ex)
					{//we could have received a value in non-integer representation
						if(ex.M() == 446)
						{
							TrapTimestamp = pdu.E(4);
						}
						else
						{
							throw(ex);
						}
					}
					varBinds = pdu.X(5);
					break;
				case PDUTrapV2 :
					RequestId = pdu.s(0);
					ErrorStatus = pdu.s(1);
					ErrorIndex = pdu.s(2);
					varBinds = pdu.X(3);
					break;
			}
			
			DecodeVarBinds(varBinds);
		}

		public void ParseMessage(byte[] data)
		{
			LastRequest = -1;
			BerBuffer so = new BerBuffer();
			BerBuffer abu = new BerBuffer();
			
			Reset(true);

			messageBuffer = new BerBuffer(data);
			messageBuffer.E();

			MessageVersion = messageBuffer.s(0);
			switch (MessageVersion)
			{
				case VersionSnmpV1:
				case VersionSnmpV2c:
					break;
				case VersionSnmpV3:
					AuthenticationParameters = PrivacyParameters = ComponentSettings.f ;
					
					//get message and security parameters
					so = messageBuffer.X(1);
					MessageId = so.s(0);
					MaxMessageSize = so.s(1);
					MessageFlags = so.O(2)[0];
					SecurityModel = so.s(3);
					if (SecurityModel != SecMdlUSM)
					{
						throw new EngineException(316, "Security model used in incoming packed is not supported.");
					}
					abu = new BerBuffer(messageBuffer.O(2));
					abu.E();
					
					byte[] p;
					p = abu.O(0);
					securityModel.Q(p);
					
					EngineBoots = (int)abu.l(1);
					EngineTime = (int)abu.l(2);
					
					//keep time refs up-to-date
					securityModel.F(EngineBoots, EngineTime); 
			
					p = abu.O(3);
					
					securityModel.D = p;
					AuthenticationParameters = abu.O(4); //authentication params
					PrivacyParameters = abu.O(5); //privacy params

					break;
				default :
					throw new EngineException(305, "Unsupported SNMP version (" + MessageVersion + ").");
			}
		}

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

		private static byte[] ToBytes(long i)
		{
			return (ByteArrayHelper.wu(i.ToString()));
		}

		private static byte[] ToUnsignedBytes(long i)
		{
			return ByteArrayHelper.wu(((ulong)i).ToString());
		}

		#endregion // Private Methods

	}

	internal sealed class SnmpV1Session : AgentEngine
	{
		public SnmpV1Session(object owner, object context) : base(owner, context)
		{
			UseTcp(true);
		}
		
	}

	internal sealed class SnmpV2Session : SnmpCore
	{
		public SnmpV2Session(object owner, object context) : base(owner, context)
		{
			UseTcp(true);
		}
	}

	internal sealed class SnmpV3Session : SnmpResponseBase
	{
		public SnmpV3Session(object owner, object context) : base(owner, context)
		{
			UseTcp(true);
		}
	}
}
