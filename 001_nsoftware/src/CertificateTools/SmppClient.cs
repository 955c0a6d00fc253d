/*
 * Implements an SMS client over a TCP connection that speaks either SMPP or CIMD2, chosen by the
 * protocol field. Every public operation checks the protocol first, then builds a request (a
 * PduBuffer for SMPP, an SmppPdu for CIMD2), sends it and, when sends are synchronous, blocks on
 * syncLock until FireDataIn delivers the matching reply. FireDataIn runs on the receive side. It
 * reassembles SMPP frames from a 16-byte header plus body, or cuts CIMD2 packets out of a byte
 * stream. It answers incoming deliveries, link checks and status reports itself and hands replies
 * to waiting senders through shared fields. Text is encoded as GSM 7-bit (packed or one septet per
 * byte), CIMD2 escape text, UTF-16BE or raw bytes, and long messages are split with a six-byte
 * user data header or with SAR TLVs.
 */
using System;
namespace CertificateTools{
internal partial class SmppClient : TcpClientControl{
	/// <summary>
	/// Lookup table for the GSM 7-bit alphabet: the index is the septet value (0 to 127) and the
	/// entry is the character code it stands for. EncodeGsmChar searches it by value and
	/// DecodeGsm7Bit indexes it directly, so its order must not change.
	/// </summary>
	public static int[] gsmCharTable= new int[]{
		64,163,36,165,232,233,249,236,242,199,10,216,248,13,197,229,
		916,95,934,915,923,937,928,936,931,920,926,27,198,230,223,201,
		32,33,34,35,164,37,38,39,40,41,42,43,44,45,46,47,
		48,49,50,51,52,53,54,55,56,57,58,59,60,61,62,63,
		161,65,66,67,68,69,70,71,72,73,74,75,76,77,78,79,
		80,81,82,83,84,85,86,87,88,89,90,196,214,209,220,167,
		191,97,98,99,100,101,102,103,104,105,106,107,108,109,110,111,
		112,113,114,115,116,117,118,119,120,121,122,228,246,241,252,224};
	/// <summary>
	/// Second table for characters reached through the 0x1b escape septet, filled by the static
	/// constructor. Entries left at 0 have no character; EncodeGsmChar skips them.
	/// </summary>
	public static int[] gsmExtendedTable= new int [128];
	public const int ErrorProtocol =620;
	public const int ErrorConnected =621;
	public const int ErrorDisconnected =622;
	public const int ErrorInvalidValue =623;
	public const int ErrorUnsupportedVersion =624;
	public const int ErrorTooLong =625;
	public const int ErrorInvalidProtocol =626;
	public const int ErrorReserved =627;
	public const int ErrorInvalidMessageId =628;
	public const int FlagNone =0;
	public const int Flag4 =0x04;
	public const int Flag8 =0x08;
	public const int Flag10 =0x0a;
	public const int Mode0 =0;
	public const int Mode1 =1;
	public const int Mode2 =2;
	public const int Mode3 =3;
	public const int Size32 =32;
	private const int ProtocolAny = -1;
	private const int ProtocolSmpp = 0;
	private const int ProtocolCimd2 = 1;
	private const int ProtocolLimit = 2;
	/// <summary>
	/// Selects SMPP (0) or CIMD2 (1). CheckProtocol accepts values from -1 up to but not including
	/// 2 and rejects anything else.
	/// </summary>
	private int protocol;
	public const int BindTransceiver =  0;
	public const int BindTransmitter =  1;
	public const int BindReceiver =  2;
	/// <summary>
	/// Indexed by smppVersion (0 to 2, enforced by SetSmppVersion); the chosen byte is the version
	/// field written into the bind request.
	/// </summary>
	public static byte[] smppVersionCodes= new byte[]{0x50,0x34,0x33};
	/// <summary>
	/// True once Connect has bound or logged in. Setters for credentials and version refuse changes
	/// while it is set, and FireDisconnected clears it.
	/// </summary>
	private bool bound;
	public const int ServiceTypeDefault =0;
	public const int ServiceTypeCmt =1;
	public const int ServiceTypeCpt =2;
	public const int ServiceTypeVmn =3;
	public const int ServiceTypeVma =4;
	public const int ServiceTypeWap =5;
	public const int ServiceTypeUssd =6;
	public const int ServiceTypeCbs =7;
	public static string[] serviceTypeNames= new string[]{"","CMT","CPT","VMN","VMA","WAP","USSD","CBS"};
	private int serviceType;
	public const int TonUnknown = 0;
	public const int TonInternational = 1;
	public const int TonNational = 2;
	public const int TonNetworkSpecific = 3;
	public const int TonSubscriber = 4;
	public const int TonAlphanumeric = 5;
	public const int TonAbbreviated = 6;
	private int sourceTon;
	private int destinationTon;
	public const int NpiUnknown =0;
	public const int NpiIsdn =1;
	public const int NpiData =3;
	public const int NpiTelex =4;
	public const int NpiLandMobile =6;
	public const int NpiNational =8;
	public const int NpiPrivate =9;
	public const int NpiErmes =0x0a;
	public const int NpiInternet =0x0e;
	public const int NpiWapClient =0x12;
	private const int NpiMax =0xff;
	public const int RecipientTypeAddress =0;
	public const int RecipientTypeList =1;
	/// <summary>
	/// Destination flag values written before each submit_multi entry: 1 for a plain address, 2 for
	/// a list name, matching the literals SubmitSmpp writes.
	/// </summary>
	public static int[] destinationFlags= new int[]{1,2};
	public const int MessageModeDefault =0;
	public const int MessageModeDatagram =1;
	public const int MessageModeForward =2;
	public const int MessageModeStoreAndForward =3;
	private int messageMode;
	private const int MessageModeMask = 0x03;
	public const int MessageTypeDefault =  0;
	public const int MessageTypeDeliveryReceipt =  1;
	public const int MessageTypeNotification =  2;
	/// <summary>
	/// ESM class bits for each messageType index. BuildEsmClass ORs them in, and ParseEsmClass maps
	/// masked bits back to an index by searching this array.
	/// </summary>
	public static int[] esmClassModes= new int[]{0,0x04,0x20};
	private int messageType;
	/// <summary>
	/// Masks that cut the esm_class byte into its parts: mode in bits 0 to 1, message type bits,
	/// ANSI features in bits 3 to 4, and GSM features in bits 6 to 7.
	/// </summary>
	private const int MessageTypeMask =0x24;
	public const int AnsiNone =0;
	public const int AnsiDeliveryAck =1;
	public const int AnsiManualAck =2;
	public const int AnsiBoth =3;
	private int ansiFeatures;
	private const int AnsiFeaturesMask = 0x18;
	public const int GsmNone = 0;
	public const int GsmUdhi = 1;
	public const int GsmReplyPath = 2;
	public const int GsmUdhiAndReplyPath =3;
	private int gsmFeatures;
	private const int GsmFeaturesMask =0xc0;
	public const int McReceiptNone =0;
	public const int McReceiptAlways =1;
	public const int unusedParameter =2;
	public const int McReceiptOnSuccess =3;
	private int mcReceipt;
	public const int SmeAckNone =0;
	public const int SmeAckDelivery =1;
	public const int SmeAckManual =2;
	public const int SmeAckBoth =3;
	private int smeAckReceipt;
	private bool intermediateNotification;
	public const int ProtocolIdDefault = 0;
	public const int ProtocolIdTelematic = 1;
	public const int ProtocolIdReplace = 2;
	public const int ProtocolIdReturnCall = 3;
	/// <summary>
	/// Written as-is into the protocol id byte of submit_sm and as the protocol identifier
	/// parameter of CIMD2 submits.
	/// </summary>
	private int protocolId =ProtocolIdDefault;
	private const int DataCodingDefault = 0;
	private const int DataCodingIa5 = 1;
	private const int DataCodingBinary7 = 2;
	private const int DataCodingLatin1 = 3;
	private const int DataCodingBinary = 4;
	private const int DataCodingJis = 5;
	private const int DataCodingCyrillic = 6;
	private const int DataCodingHebrew = 7;
	private const int DataCodingUcs2 = 8;
	private const int DataCodingPictogram = 9;
	private const int DataCodingIso2022Jp = 10;
	private const int DataCodingReserved11 = 11;
	private const int DataCodingReserved12 = 12;
	private const int DataCodingKanji = 13;
	private const int DataCodingKsc5601 = 14;
	private int dataCoding;
	private const int OffsetLength = 0;
	private const int OffsetCommandId = 4;
	private const int OffsetStatus = 8;
	private const int OffsetSequence =0x0c;
	private const int OffsetBody =0x10;
	private int readCount;
	private int packetLength;
	/// <summary>
	/// Scratch request builder shared by every SMPP operation; each operation replaces it with a
	/// fresh PduBuffer before writing, so it carries nothing between calls.
	/// </summary>
	private PduBuffer pdu;
	private int commandId;
	private int commandStatus;
	private int responseSequence;
	/// <summary>
	/// SMPP frame header length; any frame whose length field is below 16 is rejected by
	/// FireDataIn.
	/// </summary>
	private const int HeaderSize =0x10;
	private const int ReadHeader = 0;
	private const int ReadBody = 1;
	private const int ReadDone   = 2;
	/// <summary>
	/// Receive state for SMPP framing: ReadHeader fills headerBuffer, ReadBody fills packetBuffer
	/// up to packetLength, and ReadDone dispatches the frame and goes back to ReadHeader.
	/// </summary>
	private int readState;
	/// <summary>
	/// Set by a sender before transmitting and cleared when the matching reply arrives. CIMD2 error
	/// or nack packets also clear it, so IsIdle reports false only while a synchronous request is
	/// outstanding.
	/// </summary>
	private bool waitingForResponse;
	/// <summary>
	/// Command id with the response bit set that FireDataIn must see before it treats a frame as
	/// the awaited reply.
	/// </summary>
	private int expectedCommandId;
	private static byte[] intBuffer= new byte[4];
	private const int LinkStateIdle = 0;
	private const int LinkStateBinding = 1;
	private const int LinkStateBound  = 2;
	private const int LinkStateUnbinding = 3;
	private int bindMode ;
	private const int CmdNoOperation = 0;
	private const int CmdBindReceiver = 1;
	private const int CmdBindTransmitter = 2;
	private const int CmdQuerySm = 3;
	private const int CmdSubmitSm = 4;
	private const int CmdDeliverSm = 5;
	private const int CmdUnbind = 6;
	private const int CmdReplaceSm = 7;
	private const int CmdCancelSm = 8;
	private const int CmdBindTransceiver = 9;
	private const int CmdEnquireLink = 21;
	private const int CmdSubmitMulti = 33;
	private const int CmdDataSm = 259;
	/// <summary>
	/// Top bit of the command id (0x80000000) marks a response; for example, a submit_sm reply
	/// carries 4 | ResponseFlag.
	/// </summary>
	private const int ResponseFlag =int.MinValue;
	private const string NameNoOperation ="No Operation";
	private const string NameBindReceiver ="Bind As Receiver";
	private const string NameBindTransmitter ="Bind As Transmitter";
	private const string NameQuerySm ="Query SM";
	private const string NameSubmitSm ="Submit SM";
	private const string NameDeliverSm ="Deliver SM";
	private const string NameUnbind ="Unbind";
	private const string NameReplaceSm ="Replace SM";
	private const string NameCancelSm ="Cancel SM";
	private const string NameBindTransceiver ="Bind As Transceiver";
	private const string NameEnquireLink ="Enquire Link";
	private const string NameSubmitMulti ="Submit Multi";
	private const string NameDataSm ="Data SM";
	private const int DirectionOut = 0;
	private const int DirectionIn = 1;
	private const int NoStatus = 0;
	private const int StatusOk = 0;
	private const int StatusInvalidMsgLength = 1;
	private const int StatusInvalidCmdLength = 2;
	private const int StatusInvalidCmdId = 3;
	private const int StatusInvalidBindStatus = 4;
	private const int StatusAlreadyBound  = 5;
	private const int StatusInvalidPriority = 6;
	private const int StatusInvalidRegisteredDelivery = 7;
	private const int StatusSystemError = 8;
	private const int StatusInvalidSourceAddress = 0x0a;
	private const int StatusInvalidDestAddress = 0x0b;
	private const int StatusInvalidMessageId = 0x0c;
	private const int StatusBindFailed = 0x0d;
	private const int StatusInvalidPassword = 0x0e;
	private const int StatusInvalidSystemId = 0x0f;
	private const int StatusCancelFailed = 17;
	private const int StatusReserved18 = 18;
	private const int StatusReplaceFailed = 19;
	private const int StatusQueueFull = 20;
	private const int StatusInvalidServiceType =21;
	private const int StatusInvalidRecipientCount = 51;
	private const int StatusInvalidDistributionList =52;
	private const int StatusInvalidDestFlag = 64;
	private const int StatusInvalidSubmitReplace = 66;
	private const int StatusInvalidEsmClass = 67;
	private const int StatusCannotSubmitToList = 68;
	private const int StatusSubmitFailed = 69;
	private const int StatusInvalidSourceTon = 72;
	private const int StatusInvalidSourceNpi = 73;
	private const int StatusInvalidDestTon = 80;
	private const int StatusInvalidDestNpi = 81;
	private const int StatusInvalidSystemType = 83;
	private const int StatusInvalidReplaceIfPresent = 84;
	private const int StatusInvalidMessageCount = 85;
	private const int StatusThrottled = 88;
	private const int StatusInvalidSchedule = 97;
	private const int StatusInvalidExpiry = 98;
	private const int StatusInvalidDefaultMessageId = 99;
	private const int StatusReceiverTemporary =100;
	private const int StatusReceiverPermanent =101;
	private const int StatusReceiverReject =102;
	private const int StatusQueryFailed =103;
	private const int StatusTlvError =192;
	private const int StatusTlvNotAllowed =193;
	private const int StatusInvalidTlvLength =194;
	private const int StatusMissingTlv =195;
	private const int StatusInvalidTlvValue =196;
	private const int StatusDeliveryFailure =254;
	private const int StatusUnknownError =255;
	private const int StatusServiceTypeUnauthorized =256;
	private const int StatusProhibited =257;
	private const int StatusServiceTypeUnavailable =258;
	private const int StatusServiceTypeDenied =259;
	private const int StatusInvalidDataCoding =260;
	private const int StatusInvalidSourceSubunit =261;
	private const int StatusInvalidDestSubunit =262;
	private const int StatusInvalidBroadcastFrequency =263;
	private const int StatusInvalidBroadcastAlias =264;
	private const int StatusInvalidBroadcastArea =265;
	private const int StatusInvalidBroadcastAreaCount =266;
	private const int StatusInvalidBroadcastContent =267;
	private const int StatusInvalidBroadcastClass =268;
	private const int StatusBroadcastFailed =269;
	private const int StatusBroadcastQueryFailed =270;
	private const int StatusBroadcastCancelFailed =271;
	private const int DefaultMaxSmsLength =140;
	private const int DefaultMaxCimdSmsLength =160;
	public const int CimdLogin =1;
	public const int CimdLogout =2;
	public const int CimdSubmit =3;
	public const int CimdEnquireStatus =4;
	public const int CimdDeliveryRequest =5;
	public const int CimdCancel =6;
	public const int CimdDeliverMessage  =20;
	public const int CimdDeliverStatusReport =23;
	public const int CimdSet =8;
	public const int CimdGet =9;
	public const int CimdAlive =40;
	public const int CimdGeneralError = 98;
	public const int CimdNack = 99;
	public const int ParamUserIdentity =10;
	public const int ParamPassword =11;
	public const int ParamSubaddress =12;
	public const int ParamDestinationAddress =21;
	public const int ParamOriginatingAddress =23;
	public const int ParamDataCodingScheme =30;
	public const int ParamUserDataHeader =32;
	public const int ParamUserData =33;
	public const int ParamUserDataBinary =34;
	public const int ParamMoreMessagesToSend =44;
	public const int ParamValidityRelative =50;
	public const int ParamValidityAbsolute =51;
	public const int ParamProtocolIdentifier =52;
	public const int ParamFirstDeliveryRelative =53;
	public const int ParamFirstDeliveryAbsolute =54;
	public const int ParamStatusReportRequest =56;
	public const int ParamCancelMode =59;
	public const int ParamServiceCentreTimestamp =60;
	public const int ParamStatusCode =61;
	public const int ParamStatusErrorCode =62;
	public const int ParamDischargeTime  =63;
	public const int ParamPriority =67;
	public const int ParamErrorCode =900;
	public const int ParamErrorText =901;
	/// <summary>
	/// Size of the concatenation header prepended to each split part: 05 00 03, then reference,
	/// part count and part number.
	/// </summary>
	private const int UdhLength =0x06;
	private const int SplitMethodUdh =0;
	private const int SplitMethodSar =1;
	private const int SplitMethodOther =2;
	private byte inSourceTon;
	private byte inSourceNpi;
	private byte inDestinationTon;
	private byte inDestinationNpi;
	private byte inEsmClass;
	private byte inProtocolId;
	private byte inPriority;
	private byte inRegisteredDelivery;
	private bool inReplaceIfPresent;
	private byte inDataCoding;
	private byte inDefaultMsgId;
	/// <summary>
	/// One-shot status that overrides the next reply sent for an incoming message; both SMPP and
	/// CIMD2 handlers reset it to 0 after using it.
	/// </summary>
	private int messageInError;
	private bool splitLargeMessages;
	private int splitMessageMethod;
	/// <summary>
	/// Concatenation reference, cycled by NextReference through 1 to 255 and then 0.
	/// </summary>
	private int referenceCounter;
	private int subAddress;
	private int statusReportRequest;
	private bool detectCimdUdh ;
	/// <summary>
	/// Trail format for OnPiTrail: 0 passes raw bytes, 1 hex text, 2 a hex dump; SetPduFormat
	/// limits it to 0 to 2.
	/// </summary>
	private int pduFormat;
	private bool useGsm7Bit ;
	private bool replaceIfPresent ;
	private ISmsEventListener listener;
	private string userId = "";
	private string password = "";
	private int smppVersion = 1;
	private string systemType = "";
	private int sourceNpi = 1;
	private int destinationNpi = 1;
	/// <summary>
	/// Recipients as NativeSmppRecipient objects. Type 0 entries are addresses and other types are
	/// distribution lists; their count decides between submit_sm and submit_multi.
	/// </summary>
	private Asn1Support.ObjectList recipients = new Asn1Support.ObjectList();
	private string validityPeriod = "";
	private string scheduleDeliveryTime = "";
	private string sourceAddress = "";
	private int messagePriority = 1;
	private bool binaryDataCoding = true;
	private string messageId = "";
	/// <summary>
	/// Holds the SMPP frame being reassembled. It starts at 16 bytes per frame and grows through
	/// EnsurePacketCapacity until it holds packetLength bytes.
	/// </summary>
	private byte[] packetBuffer = ByteConstants.EmptyBytes;
	/// <summary>
	/// Copy of the awaited reply frame, written by FireDataIn and read by SendPduInternal after the
	/// wait loop ends.
	/// </summary>
	private byte[] responseData = ByteConstants.EmptyBytes;
	/// <summary>
	/// Collects the 16 header bytes across reads; readCount tracks how many are filled.
	/// </summary>
	private byte[] headerBuffer = new byte[16];
	/// <summary>
	/// Next SMPP sequence number, reset to 1 on each new TCP connection. CIMD2 reuses it through
	/// NextCimdSequence, which wraps it at 128.
	/// </summary>
	private int sequenceNumber = 1;
	/// <summary>
	/// When false, sends return right after writing: SMPP returns the sequence number as text, and
	/// CIMD2 returns the packet sequence.
	/// </summary>
	private bool synchronousSend = true;
	private string addressRange = "";
	private string inServiceType = "";
	private string inSourceAddress = "";
	private string inDestinationAddress = "";
	private string inScheduledDelivery = "";
	private string inValidityPeriod = "";
	private string inMessage = "";
	private string inTimestamp = "";
	private string inReceiptedMessageId = "";
	/// <summary>
	/// Extra raw bytes appended to submits, supplied as text and turned into bytes with
	/// StringUtil.DecodeText(8, ...).
	/// </summary>
	private string customTlv = "";
	/// <summary>
	/// When false, submits are only built and returned as encoded text; no connection is opened and
	/// nothing is sent.
	/// </summary>
	private bool sendSubmitPdu = true;
	/// <summary>
	/// SAR TLV block for the current split message; its last byte is overwritten with each part's
	/// segment number. Empty when no SAR split is in progress.
	/// </summary>
	private byte[] sarTlvs = ByteConstants.EmptyBytes;
	/// <summary>
	/// Raw CIMD2 receive buffer; bytes stay here until a 0x03 closes a packet. CimdLoginRequest
	/// also searches it for the banner text.
	/// </summary>
	private ByteBuffer2 cimdBuffer = new ByteBuffer2();
	/// <summary>
	/// Queue of received CIMD2 packets that HandleCimdPacket did not consume, drained in arrival
	/// order by NextCimdPacket.
	/// </summary>
	private Asn1Support.ObjectList cimdPackets = new Asn1Support.ObjectList();
	/// <summary>
	/// When not empty, CIMD2 login waits until this text shows up in the receive buffer.
	/// </summary>
	private string waitForBanner = "";
	private int maxSmsLength = DefaultMaxSmsLength;
	private int maxCimdSmsLength = DefaultMaxCimdSmsLength;
	private string defaultEncoding = "";
	private bool useGsm7BitCompression = true;
	/// <summary>
	/// Fills the escape table; every index not set here stays 0, so EncodeGsmChar treats it as
	/// having no character.
	/// </summary>
	static SmppClient(){
		gsmExtendedTable[10] = 12;
		gsmExtendedTable[13] = 512;
		gsmExtendedTable[20] = 94;
		gsmExtendedTable[27] = 142;
		gsmExtendedTable[40] = 123;
		gsmExtendedTable[41] = 125;
		gsmExtendedTable[47] = 92;
		gsmExtendedTable[60] = 91;
		gsmExtendedTable[61] = 126;
		gsmExtendedTable[62] = 93;
		gsmExtendedTable[64] = 124;
		gsmExtendedTable[101] = 8364;
	}
	/// <summary>
	/// Returns one byte (the table index) for a base-alphabet character, or two bytes (0x1b then
	/// the index) for an escape character. For example, a character found at index i of
	/// gsmCharTable encodes as the single byte i. An empty array means the character has no GSM
	/// 7-bit form; EncodeGsm7Bit throws on that.
	/// </summary>
	public static byte[] EncodeGsmChar(int ch){
		for(int i = 0; i < gsmCharTable.Length; i++){
			if(ch == gsmCharTable[i]){
				return new byte[]{(byte)(i & 0xff)};
			}
		}
		// Checked only after the base table fails, so a character present in both tables always
		// gets the shorter one-byte form.
		for(int i = 0; i < gsmExtendedTable.Length; i++){
			if(gsmExtendedTable[i] > 0 && ch == gsmExtendedTable[i]){
				return new byte[]{0x1b, (byte)(i & 0xff)};
			}
		}
		return ByteConstants.EmptyBytes;
	}
	/// <summary>
	/// Defaults are applied before the listener is captured. A NativeException from ResetDefaults
	/// is swallowed, so construction still succeeds and the owner is still registered as the event
	/// listener when it implements ISmsEventListener.
	/// </summary>
	public SmppClient(
		object owner,
		object context)
	:
	base(owner, context)
	{try{
		ResetDefaults();
		}catch(NativeException){}
		if(owner is ISmsEventListener){
			listener = (ISmsEventListener)owner;
		}
	}
	public override void Reset(){
		ResetDefaults();
	}
	public override void RegisterEventSinks(object owner){
		if(owner is ISmsEventListener)
		{
			listener = (ISmsEventListener)owner;
		}
		base.RegisterEventSinks(owner);
	}
	/// <summary>
	/// Setting true runs the full Connect path (TCP connect plus bind or login); setting false
	/// unbinds and closes only when a connection exists.
	/// </summary>
	public override void SetConnected(bool value){
		if (value){
			Connect(userId,password);
		}else{
			if(IsConnected())
			{
				Disconnect();
			}
		}
	}
	/// <summary>
	/// True when no synchronous request is waiting for its reply.
	/// </summary>
	public bool IsIdle(){
		return ! waitingForResponse;
	}
	public void SetUserId(string value){
		if(bound){
			throw new NativeException(ErrorConnected,"You cannot change UserId while connected.");
		}
		userId = value;
	}
	public string GetUserId(){
		return userId;
	}
	public void SetPassword(string value){
		if(bound){
			throw new NativeException(ErrorConnected,"You cannot change Password while connected.");
		}
		password = value;
	}
	public string GetPassword(){
		return password;
	}
	public void SetServerHost(string host){
		SetRemoteHost(host);
	}
	public string GetSystemIdValue(){
		return GetRemoteHost();
	}
	/// <summary>
	/// Stores the value as the remote port of the base TCP client; GetSystemIdCode reads the same
	/// port back.
	/// </summary>
	public void SetSystemIdValue(int value){
		SetRemotePort(value);
	}
	public int GetSystemIdCode(){
		return GetRemotePort();
	}
	/// <summary>
	/// Accepts 0 to 2, which SendBind maps to transceiver, transmitter or receiver binds.
	/// </summary>
	public void SetBindMode(int mode){
		if(mode <0 || mode >= 3){
			throw new NativeException(202,"BindMode must be between 0 and 2.");
		}
		bindMode = mode;
	}
	public int GetBindMode(){
		return bindMode;
	}
	/// <summary>
	/// Clearing either bind flag always sets bindMode to 0 (transceiver), even if the other flag
	/// was set.
	/// </summary>
	public void SetBindAsTransmitter(bool boolValue){
		if(boolValue){
			bindMode = 1;
		}else{
			bindMode = 0;
		}
	}
	public bool IsBindAsTransmitter(){
		return bindMode ==  1;
	}
	public void SetBindAsReceiver(bool boolValue){
		if(boolValue){
			bindMode = 2;
		}else{
			bindMode = 0;
		}
	}
	public bool IsBindAsReceiver(){
		return bindMode ==  2;
	}
	/// <summary>
	/// Range 0 to 2 matches the length of smppVersionCodes, which SendBind indexes with this value.
	/// </summary>
	public void SetSmppVersion(int value){
		if(bound){
			throw new NativeException(ErrorConnected,"You cannot change SMPPVersion while connected.");
		}
		if(value <0 ||value >2){
			throw new NativeException(ErrorUnsupportedVersion,"Unsupported SMPPVersion.");
		}
		smppVersion = value;
	}
	public int GetSmppVersion(){
		return smppVersion;
	}
	public void SetMcReceipt(int value){
		if(value <0 || value >3){
			string message ="MC receipt must be between 0 and " + 
			3
			 +".";
			throw new NativeException(ErrorInvalidValue,message);
		}
		mcReceipt = value;
	}
	public int GetMcReceipt(){
		return mcReceipt;
	}
	public void SetSmeAckReceipt(int value){
		if(value <0 ||value >3){
			string message="SME acknowledgement receipt must be between 0 and " + 
			3
			+".";
			throw new NativeException(ErrorInvalidValue,message);
		}
		smeAckReceipt = value;
	}
	public int GetSmeAckReceipt(){
		return smeAckReceipt;
	}
	public void SetIntermediateNotification(bool boolValue){
		intermediateNotification=boolValue;
	}
	public bool GetIntermediateNotification(){
		return intermediateNotification;
	}
	public void SetValidityPeriod(string value){
		validityPeriod=value;
	}
	public string GetValidityPeriod(){
		return validityPeriod;
	}
	public void SetScheduleDeliveryTime(string value){
		scheduleDeliveryTime = value;
	}
	public string GetScheduleDeliveryTime(){
		return scheduleDeliveryTime;
	}
	public void SetMessagePriority(int value){
		if(value<0 || value>3){
			string message =
			"Message Priority must be between 0 and " + 
			3
			+".";
			throw new NativeException(ErrorInvalidValue,message);
		}
		messagePriority = value;
	}
	public int GetMessagePriority(){
		return messagePriority;
	}
	public string GetMessageId(){
		return messageId;
	}
	/// <summary>
	/// The index selects the service_type string from serviceTypeNames; 0 writes an empty string.
	/// </summary>
	public void SetServiceType(int value){
		if( value <0 ||value >= serviceTypeNames.Length){
			string message =
			"Service type must be between 0 and " + 
			(serviceTypeNames.Length - 1)
			+ ".";
			throw new NativeException(ErrorInvalidValue,message);
		}
		serviceType = value;
	}
	public int GetServiceType(){
		return serviceType;
	}
	/// <summary>
	/// The check counts string characters, not encoded bytes.
	/// </summary>
	public void SetSystemType(string value){
		if(value.Length >12){
			string message="System type cannot be longer than 12 bytes.";
			throw new NativeException(ErrorInvalidValue,message);
		}
		systemType = value;
	}
	public string GetSystemType(){
		return systemType;
	}
	/// <summary>
	/// Fills a null slot with an empty recipient before returning, so a valid index never yields
	/// null.
	/// </summary>
	public NativeSmppRecipient GetRecipient(int index){
		EnsureRecipient(index);
		return (NativeSmppRecipient)recipients[index];
	}
	internal void EnsureRecipient(int index){
		if(index<0 || index>=recipients.Count){
			throw new NativeException(202,"Invalid SMPPRecipientIndex.");
		}
		if(recipients[index] == null){
			recipients.SetElementAt(new NativeSmppRecipient(),index);
		}
	}
	public Asn1Support.ObjectList GetRecipients(){
		return recipients;
	}
	public void AddRecipient(NativeSmppRecipient recipient){
		recipients.Add(recipient);
	}
	public void RemoveRecipient(int index){
		recipients.RemoveAt(index);
	}
	/// <summary>
	/// Leaves exactly one type-0 recipient, which makes SubmitSmpp use submit_sm rather than
	/// submit_multi.
	/// </summary>
	public void SetSingleRecipient(string address){
		recipients.Clear();
		recipients.Add(new NativeSmppRecipient(address,0));
	}
	public string GetFirstRecipientAddress(){
		return GetRecipient(0).GetAddress();
	}
	public void SetMessageMode(int value){
		if(value <0 ||value >3){
			string message="MessageMode must be between 0 and " + 
			3
			+ ".";
			throw new NativeException(ErrorInvalidValue,message);
		}
		messageMode = value;
	}
	public int GetMessageMode(){
		return messageMode;
	}
	public void SetMessageType(int value){
		if(value <0 || value >2){
			string message="MessageType must be between 0 and " + 
			2
			+ ".";
			throw new NativeException(ErrorInvalidValue,message);
		}
		messageType = value;
	}
	public int GetMessageType(){
		return messageType;
	}
	public int GetGsmSpecificFeatures(){
		return gsmFeatures;
	}
	public void SetGsmSpecificFeatures(int value){
		if(value <0 || value >3){
			string message="GSMSpecificFeatures must be between 0 and " + 
			3
			+ ".";
			throw new NativeException(ErrorInvalidValue,message);
		}
		gsmFeatures = value;
	}
	public int GetAnsiSpecificFeatures(){
		return ansiFeatures;
	}
	public void SetAnsiSpecificFeatures(int value){
		if(value <0 || value >3){
			string message="ANSISpecificFeatures must be between 0 and " + 
			3
			+ ".";
			throw new NativeException(ErrorInvalidValue,message);
		}
		ansiFeatures = value;
	}
	public void SetPduFormat(int value){
		if(value <0 ||value >2){
			string message="PDUFormat must be between 0 and " + 
			2
			+ ".";
			throw new NativeException(ErrorInvalidValue,message);
		}
		pduFormat = value;
	}
	/// <summary>
	/// The text "localhost", in any case, is replaced by the base client's local host; any other
	/// value is returned unchanged.
	/// </summary>
	public string GetSourceHost(){
		if(StringUtil.EqualsIgnoreCase(sourceAddress, "localhost")){
			return GetLocalHost();
		}
		return sourceAddress;
	}
	public void SetSourceHost(string value){
		sourceAddress = value != null ? value : "";
	}
	public string GetAddressRange(){
		return addressRange;
	}
	public void SetAddressRange(string value){
		addressRange = value;
	}
	public int GetSourceTon(){
		return sourceTon;
	}
	public void SetSourceTon(int value){
		sourceTon = value;
	}
	public int GetSourceNpi(){
		return sourceNpi;
	}
	public void SetSourceNpi(int value){
		sourceNpi = value;
	}
	public int GetDestinationTon(){
		return destinationTon;
	}
	public void SetDestinationTon(int value){
		destinationTon = value;
	}
	public int GetDestinationNpi(){
		return destinationNpi;
	}
	public void SetDestinationNpi(int value){
		destinationNpi = value;
	}
	public int GetDataCoding(){
		return dataCoding;
	}
	public void SetDataCoding(int value){
		dataCoding = value;
	}
	public int GetProtocolId(){
		return protocolId;
	}
	public void SetProtocolId(int value){
		protocolId = value;
	}
	public string GetMessageInServiceType(){
		return inServiceType;
	}
	public byte GetMessageInSourceTon(){
		return inSourceTon;
	}
	public byte GetMessageInSourceNpi(){
		return inSourceNpi;
	}
	public string GetMessageInSourceAddress(){
		return inSourceAddress;
	}
	public byte GetMessageInDestinationTon(){
		return inDestinationTon;
	}
	public byte GetMessageInDestinationNpi(){
		return inDestinationNpi;
	}
	public string GetMessageInDestinationAddress(){
		return inDestinationAddress;
	}
	public byte GetMessageInEsmClass(){
		return inEsmClass;
	}
	public byte GetMessageInProtocolId(){
		return inProtocolId;
	}
	public byte GetMessageInPriority(){
		return inPriority;
	}
	public string GetMessageInScheduledDelivery(){
		return inScheduledDelivery;
	}
	public string GetMessageInValidityPeriod(){
		return inValidityPeriod;
	}
	public byte GetMessageInRegisteredDelivery(){
		return inRegisteredDelivery;
	}
	public bool GetMessageInReplaceIfPresent(){
		return inReplaceIfPresent;
	}
	public byte GetMessageInDataCoding(){
		return inDataCoding;
	}
	public byte GetMessageInDefaultMsgId(){
		return inDefaultMsgId;
	}
	public string GetMessageInText(){
		return inMessage;
	}
	public int GetProtocol(){
		return protocol;
	}
	public void SetProtocol(int value){
		protocol=value;
	}
	public bool GetUseGsm7Bit(){
		return useGsm7Bit;
	}
	public void SetUseGsm7Bit(bool boolValue){
		useGsm7Bit=boolValue;
	}
	/// <summary>
	/// Named-property dispatcher. For a get it returns the value as text; for a set it applies the
	/// value and returns "", except for action names that return a result. Names not matched here
	/// go to the base class. Names matched only with IsGet() fall through to the final empty return
	/// when set, so those values are read-only.
	/// </summary>
	protected internal override string ApplyOption(PropertyRequest request){
		if(request.NameIs("AddressRange")){
			if(request.IsGet()){
				return GetAddressRange();
			}
			SetAddressRange(request.GetValue());
		}
		else if(request.NameIs("SourceTON")){
			if(request.IsGet()){
				return GetSourceTon().ToString();
			}
			SetSourceTon(request.GetIntValue());
		}
		else if(request.NameIs("SourceNPI")){
			if(request.IsGet()){
				return GetSourceNpi().ToString();
			}
			SetSourceNpi(request.GetIntValue());
		}
		else if(request.NameIs("DestinationTON")){
			if(request.IsGet()){
				return GetDestinationTon().ToString();
			}
			SetDestinationTon(request.GetIntValue());
		}
		else if(request.NameIs("DestinationNPI")){
			if(request.IsGet()){
				return GetDestinationNpi().ToString();
			}
			SetDestinationNpi(request.GetIntValue());
		}
		else if(request.NameIs("ANSISpecificFeatures")){
			if(request.IsGet()){
				return GetAnsiSpecificFeatures().ToString();
			}
			SetAnsiSpecificFeatures(request.GetIntValue());
		}
		else if(request.NameIs("GSMSpecificFeatures")){
			if(request.IsGet()){
				return GetGsmSpecificFeatures().ToString();
			}
			SetGsmSpecificFeatures(request.GetIntValue());
		}
		else if(request.NameIs("MessageInError")){
			if(request.IsGet()){
				return messageInError.ToString();
			}
			messageInError = request.GetIntValue();
		}
		else if(request.NameIs("MessageMode")){
			if(request.IsGet()){
				return GetMessageMode().ToString();
			}
			SetMessageMode(request.GetIntValue());
		}
		else if(request.NameIs("MessageType")){
			if(request.IsGet()){
				return GetMessageType().ToString();
			}
			SetMessageType(request.GetIntValue());
		}
		else if(request.NameIs("ProtocolId")){
			if(request.IsGet()){
				return GetProtocolId().ToString();
			}
			SetProtocolId(request.GetIntValue());
		}
		else if(request.NameIs("DataCoding")){
			if(request.IsGet()){
				return GetDataCoding().ToString();
			}
			SetDataCoding(request.GetIntValue());
		}
		else if(request.NameIs("HexString")){
			if(request.IsGet()){
				return "";
			}
			// Decodes the text with StringUtil.Decode(8, ...) into raw bytes and submits them as
			// binary with header detection, returning the message id or ids.
			return SendMessageText(StringUtil.Decode(8, StringUtil.ToBytes(request.GetValue())), "", true, true);
		}
		else if(request.NameIs("MCReceipt")){
			if(request.IsGet()){
				return GetMcReceipt().ToString();
			}
			SetMcReceipt(request.GetIntValue());
		}
		else if(request.NameIs("SMEAcknowledgement")){
			if(request.IsGet()){
				return GetSmeAckReceipt().ToString();
			}
			SetSmeAckReceipt(request.GetIntValue());
		}
		else if(request.NameIs("IntermediateNotification")){
			if(request.IsGet()){
				return GetIntermediateNotification().ToString();
			}
			SetIntermediateNotification(request.GetBoolValue());
		}
		else if(request.NameIs("BindAsTransmitter")){
			if(request.IsGet()){
				return IsBindAsTransmitter().ToString();
			}
			SetBindAsTransmitter(request.GetBoolValue());
		}
		else if(request.NameIs("BindAsReceiver")){
			if(request.IsGet()){
				return IsBindAsReceiver().ToString();
			}
			SetBindAsReceiver(request.GetBoolValue());
		}
		else if(request.NameIs("SynchronousSendMessage") || request.NameIs("SynchronousSendCommand")){
			if(request.IsGet()){
				return synchronousSend.ToString();
			}
			synchronousSend = request.GetBoolValue();
		}
		else if(request.NameIs("MessageInServiceType") && request.IsGet()){
			return inServiceType;
		}
		else if(request.NameIs("MessageInSourceAddressTON") && request.IsGet()){
			return inSourceTon.ToString();
		}
		else if(request.NameIs("MessageInSourceAddressNPI") && request.IsGet()){
			return inSourceNpi.ToString();
		}
		else if(request.NameIs("MessageInSourceAddress") && request.IsGet()){
			return inSourceAddress;
		}
		else if(request.NameIs("MessageInDestinationAddressTON") && request.IsGet()){
			return inDestinationTon.ToString();
		}
		else if(request.NameIs("MessageInDestinationAddressNPI") && request.IsGet()){
			return inDestinationNpi.ToString();
		}
		else if(request.NameIs("MessageInDestinationAddress") && request.IsGet()){
			return inDestinationAddress;
		}
		else if(request.NameIs("MessageInESMClass") && request.IsGet()){
			return inEsmClass.ToString();
		}
		else if(request.NameIs("MessageInProtID") && request.IsGet()){
			return inProtocolId.ToString();
		}
		else if(request.NameIs("MessageInPriority") && request.IsGet()){
			return inPriority.ToString();
		}
		else if(request.NameIs("messageInScheduledDelivery") && request.IsGet()){
			return inScheduledDelivery;
		}
		else if(request.NameIs("MessageInValidityPeriod") && request.IsGet()){
			return inValidityPeriod;
		}
		else if(request.NameIs("MessageInRegisteredDelivery") && request.IsGet()){
			return inRegisteredDelivery.ToString();
		}
		else if(request.NameIs("MessageInReplaceIfPresent") && request.IsGet()){
			return inReplaceIfPresent.ToString();
		}
		else if(request.NameIs("MessageInDataCoding") && request.IsGet()){
			return inDataCoding.ToString();
		}
		else if(request.NameIs("MessageInSMDefaultMsgId") && request.IsGet()){
			return inDefaultMsgId.ToString();
		}
		else if(request.NameIs("MessageInMessage") && request.IsGet()){
			return inMessage;
		}
		else if(request.NameIs("MessageInTimestamp") && request.IsGet()){
			return inTimestamp;
		}
		else if(request.NameIs("MessageInReceiptedMessageId") && request.IsGet()){
			return inReceiptedMessageId;
		}
		else if(request.NameIs("CustomTLV")){
			if(request.IsGet()){
				return customTlv;
			}
			customTlv = request.GetValue();
		}
		else if(request.NameIs("SplitLargeMessages")){
			if(request.IsGet()){
				return splitLargeMessages.ToString();
			}
			splitLargeMessages = request.GetBoolValue();
		}
		else if(request.NameIs("DoSplitLargeMessages") && ! request.IsGet()){
			return SplitMessage(request.GetValue());
		}
		else if(request.NameIs("SplitMessageMethod")){
			if(request.IsGet()){
				return splitMessageMethod.ToString();
			}
			splitMessageMethod = request.GetIntValue();
		}
		else if(request.NameIs("ParseIncomingMessagePDU")){
			if(!request.IsGet()){
				ParseDeliverSm(StringUtil.Decode(8, StringUtil.ToBytes(request.GetValue())));
			}
		}
		else if(request.NameIs("SendSubmitPDU")){
			if(request.IsGet()){
				return sendSubmitPdu.ToString();
			}
			sendSubmitPdu = request.GetBoolValue();
		}
		else if(request.NameIs("SubAddr")){
			if(request.IsGet()){
				return subAddress.ToString();
			}
			subAddress = request.GetIntValue();
		}
		else if(request.NameIs("WaitForBanner")){
			if(request.IsGet()){
				return waitForBanner;
			}
			waitForBanner = request.GetValue();
		}
		else if(request.NameIs("StatusReportRequest")){
			if(request.IsGet()){
				return statusReportRequest.ToString();
			}
			statusReportRequest = request.GetIntValue();
		}
		else if(request.NameIs("MaxSMSLength")){
			if(request.IsGet()){
				return maxSmsLength.ToString();
			}
			maxSmsLength = request.GetIntValue();
		}
		else if(request.NameIs("MaxCIMDSMSLength")){
			if(request.IsGet()){
				return maxCimdSmsLength.ToString();
			}
			maxCimdSmsLength = request.GetIntValue();
		}
		else if(request.NameIs("DetectCIMDUDH")){
			if(request.IsGet()){
				return detectCimdUdh.ToString();
			}
			detectCimdUdh = request.GetBoolValue();
		}
		else if(request.NameIs("UseGSM7bitEncoding")){
			if(request.IsGet()){
				return useGsm7Bit.ToString();
			}
			useGsm7Bit = request.GetBoolValue();
		}
		else if(request.NameIs("UseGSM7bitEncodingCompression")){
			if(request.IsGet()){
				return useGsm7BitCompression.ToString();
			}
			useGsm7BitCompression = request.GetBoolValue();
		}
		else if(request.NameIs("binaryDataCoding")){
			if(request.IsGet()){
				return binaryDataCoding.ToString();
			}
			binaryDataCoding = request.GetBoolValue();
		}
		else if(request.NameIs("DefaultEncoding")){
			if(request.IsGet()){
				return defaultEncoding ?? "";
			}
			defaultEncoding = request.GetRawValue();
		}
		else if(request.NameIs("PDUFormat")){
			if(request.IsGet()){
				return pduFormat.ToString();
			}
			SetPduFormat(request.GetIntValue());
		}
		else if(request.NameIs("ReplaceIfPresent")){
			if(request.IsGet()){
				return replaceIfPresent.ToString();
			}
			replaceIfPresent = request.GetBoolValue();
		}
		else{
			return base.ApplyOption(request);
		}
		return "";
	}
	/// <summary>
	/// The 255 cap matches the single byte SubmitSmpp writes for the submit_multi destination
	/// count.
	/// </summary>
	public void AddRecipientWithType(int recipientType, string address){
		NativeSmppRecipient recipient;
		if(recipients.Count <  255){
			recipient = new NativeSmppRecipient(address, recipientType);
			recipients.Add(recipient);
		}else{
			string message="Cannot add recipient: already reached max recipient count.";
			throw new NativeException(ErrorInvalidValue,message);
		}
	}
	public override void Connect(){
		Connect(userId,password);
	}
	/// <summary>
	/// The credentials passed in are always stored, even when the client is already bound and
	/// nothing else happens. Inside the lock, a new TCP connection restarts sequence numbers at 1
	/// before the bind or login. bound is set only after that request succeeds, and FireConnected
	/// runs after it because FireConnected reports only while bound.
	/// </summary>
	public void Connect(string userId,string password){
		CheckProtocol(ProtocolAny);
		this.userId=userId;
		this.password=password;
		lock(syncLock){
			if(!bound){
				if(!IsConnected()){
					sequenceNumber = 1;
					base.SetConnected(true);
				}
				if(protocol == ProtocolSmpp){
					SendBind();
				}else if(protocol==ProtocolCimd2){
					CimdLoginRequest();
				}
				bound=true;
				FireConnected(0, "OK.");
			}
		}
	}
	/// <summary>
	/// Writes the bind fields in the order userId, password, systemType, version byte, source TON
	/// and NPI, and address range. It then waits for the reply of the bind command that matches
	/// bindMode.
	/// </summary>
	public void SendBind(){
		CheckProtocol(ProtocolSmpp);
		pdu = new PduBuffer();
		pdu.WriteCString(userId);
		pdu.WriteCString(password);
		pdu.WriteCString(systemType);
		pdu.WriteByte(smppVersionCodes[smppVersion]);
		pdu.WriteInt8(sourceTon);
		pdu.WriteInt8(sourceNpi);
		pdu.WriteCString(addressRange);
		switch(bindMode){
			case BindTransceiver:
				SendPduAndWait(CmdBindTransceiver,pdu);
				break;
			case BindTransmitter:
				SendPduAndWait(CmdBindTransmitter,pdu);
				break;
			case BindReceiver:
				SendPduAndWait(CmdBindReceiver,pdu);
				break;
		}
	}
	/// <summary>
	/// Passes ignoreDisconnect so a server that closes the link right after unbind does not raise
	/// ErrorDisconnected.
	/// </summary>
	public void SendUnbind(){
		CheckProtocol(ProtocolSmpp);
		SendPduInternal(CmdUnbind,null,true);
	}
	/// <summary>
	/// The finally block closes the socket and clears bound even when unbind or logout throws, so a
	/// failed goodbye never leaves the client half-connected.
	/// </summary>
	public override void Disconnect(){
		CheckProtocol(ProtocolAny);
		lock(syncLock){
			try{
				if(bound){
					if(protocol == ProtocolSmpp){
						SendUnbind();
					}else if(protocol == ProtocolCimd2){
						CimdLogoutRequest();
					}
				}
			}finally{
				if(IsConnected()){
					bound=false;
					base.SetConnected(false);
				}
			}
		}
	}
	public void SendEnquireLink(){
		CheckProtocol(ProtocolAny);
		lock(syncLock){
			if(protocol == ProtocolSmpp){
				SendPduAndWait(CmdEnquireLink,null);
			}else if(protocol == ProtocolCimd2){
				CimdAliveRequest();
			}
		}
	}
	/// <summary>
	/// Sends a caller-built body under the given command id. For SMPP with synchronous sends, the
	/// reply frame is returned; with asynchronous sends, an empty array is returned. CIMD2 goes
	/// through SendRawCimd.
	/// </summary>
	public byte[] SendRawPdu(int command, byte[] body){
		CheckProtocol(ProtocolAny);
		if(protocol == ProtocolSmpp){
			if(synchronousSend){
				return SendPduAndWait(command, new PduBuffer(body)).ToArray();
			}else{
				SendPduNoWait(command, new PduBuffer(body));
				return ByteConstants.EmptyBytes;
			}
		}else if(protocol ==ProtocolCimd2){
			return SendRawCimd(command, body);
		}
		return ByteConstants.EmptyBytes;
	}
	protected internal PduBuffer SendPduAndWait(int command, PduBuffer body){
		return SendPduInternal(command, body, false);
	}
	/// <summary>
	/// Records the expected reply id and clears responseSequence to -1 before sending, so a stale
	/// reply cannot end the wait. The sequence is captured before SendPduWithSequence increments
	/// the counter, which makes it equal to sequenceNumber - 1, the value FireDataIn checks. The
	/// loop returns when the reply arrives or the link drops; a drop throws unless ignoreDisconnect
	/// is set. The result is built from the copied reply frame.
	/// </summary>
	protected internal PduBuffer SendPduInternal(int command, PduBuffer body, bool ignoreDisconnect){
		CheckProtocol(ProtocolSmpp);
		waitingForResponse=true;
		expectedCommandId = command |  ResponseFlag;
		ResetSession4();
		responseSequence=-1;
		int sequence = sequenceNumber;
		SendPduWithSequence(command, 0, body);
		lock(syncLock){
			while(waitingForResponse && IsConnected()){
				WaitRemaining();
				// The wait ends only when FireDataIn has stored this request's sequence number; a
				// wake-up for another reason loops again.
				waitingForResponse = !(responseSequence == sequence);
				ThreadWaiter.PulseAll(syncLock);
			}
			if(! IsConnected() && ! ignoreDisconnect){
				throw new NativeException(ErrorDisconnected,"Server disconnected before responding.");
			}
		}
		return new PduBuffer(responseData);
	}
	/// <summary>
	/// Consumes a sequence number but records no expected reply, so any answer goes to FireDataIn's
	/// unsolicited branch.
	/// </summary>
	protected internal void SendPduNoWait(int command, PduBuffer body){
		WritePdu(command,sequenceNumber++,0,body);
	}
	protected internal void SendPduWithSequence(int command,int status,PduBuffer body){
		WritePdu(command,sequenceNumber++,status,body);
	}
	/// <summary>
	/// Fills the first 16 bytes of the array with length, command, status and sequence. With no
	/// body, the frame is a bare 16-byte header. The trail shows a masked copy of bind frames when
	/// password masking is on, while the unmasked bytes are what gets sent.
	/// </summary>
	protected internal void WritePdu(int command,int sequence,int status,PduBuffer body){
		byte[] data = body != null ? body.ToArray() : new byte[16];
		StringUtil.PutInt(data.Length, data, 0, 4);
		StringUtil.PutInt(command, data, 4, 4);
		StringUtil.PutInt(status, data, 8, 4);
		StringUtil.PutInt(sequence, data, 12, 4);
		string commandName = DescribeCommand(command);
		string statusText = DescribeStatus(status);
		if(ShouldMaskPasswords()){
			if(command == CmdBindTransceiver || command == CmdBindTransmitter || command == CmdBindReceiver){
				byte[] masked = MaskSmppPassword(data);
				OnPiTrail(DirectionOut, masked, masked.Length, command,commandName,statusText,sequence);
			}else{
				OnPiTrail(DirectionOut, data, data.Length, command,commandName,statusText,sequence);
			}
		}else
			OnPiTrail(DirectionOut, data, data.Length, command,commandName,statusText,sequence);
		SendBytes(data, 2);
	}
	/// <summary>
	/// Builds a message from text instead of raw bytes, with UDH detection controlled by
	/// detectCimdUdh, and returns the message id or ids.
	/// </summary>
	public string BuildMessageText(string text){
		return SendMessageText(null,text,false, detectCimdUdh);
	}
	/// <summary>
	/// Treats each input byte as one unpacked septet masked to 7 bits and maps it through
	/// gsmCharTable. A 0x1b byte takes the next byte from gsmExtendedTable instead. A trailing 0x1b
	/// with no following byte is dropped.
	/// </summary>
	static string DecodeGsm7Bit(byte[]
	 data, int offset, int len, int bitOffset, bool useMSB){
		byte[] septets =
		StringUtil.SubArray(data, offset, len);
		System.Text.StringBuilder builder = 
		new System.Text.StringBuilder();
		for(int i=0; i <septets.Length; i++){
			byte value = septets[i];
			if(value == 0x1b){
				i++;
				if(i >= septets.Length) break;
				value = (byte)(septets[i] & 0x7f);
				int extended =
				gsmExtendedTable[value];
				builder.Append((char)extended);
			}else{
				int ch =gsmCharTable[value & 0x7f];
				builder.Append((char)(ch));
			}
		}
		return builder.ToString();
	}
	/// <summary>
	/// Converts up to count characters from start into septets; the buffer is sized at two bytes
	/// per character because escape characters need two. Without packing, maxBytes (when above 0)
	/// stops before a character would overflow, and consumed[0] reports how many characters fit.
	/// With packing, the limit and the count are handled by PackSeptets instead.
	/// </summary>
	static byte[] EncodeGsm7Bit(string text, int start, int count,
	int bitOffset, int maxBytes, int[] consumed, bool pack){
		byte[] buffer = new byte[count * 2];
		int length = 0;
		int i;
		consumed[0]=0;
		for(i = start ; (i < text.Length)
		 && (i < start + count); i++){
			byte[] encoded =
			EncodeGsmChar(text[i]);
			if(encoded ==null || encoded.Length ==0){
				throw new NativeException("Cannot encode char in 7 bits:" + 
				text[i]);
			}
			if(! pack && maxBytes > 0 &&
			(length + encoded.Length) > maxBytes){
				break;
			}
			consumed[0]++;
			Asn1Support.ArrayUtil.Copy(encoded, 0, buffer, length, encoded.Length);
			length += encoded.Length;
		}
		byte[] septets = new byte[length];
		Asn1Support.ArrayUtil.Copy(buffer, 0, septets , 0, length);
		if(! pack){
			return septets;
		}
		return PackSeptets(septets, bitOffset, maxBytes, consumed);
	}
	/// <summary>
	/// Packs 7-bit septets into octets, least significant bits first; 8 septets become 7 bytes.
	/// bitOffset is where the first septet starts, so packed text can follow a header. With an
	/// offset of 1, the first septet fills bits 1 to 7 of the first byte. availableBits caps the
	/// output at maxBytes; a maxBytes of 0 or less removes the cap. consumed[0] counts characters,
	/// not septets, because escape septets are not counted alone.
	/// </summary>
	static byte[] PackSeptets(byte[] septets, int bitOffset, 
	int maxBytes, int[] consumed){
		byte[] packed = new byte[septets.Length];
		int packedLength = 0;
		consumed[0] = 0;
		int availableBits= (maxBytes * 8) - bitOffset;
		if(maxBytes <= 0){
			availableBits = int.MaxValue;
		}
		int usedBits = 0;
		int shift = bitOffset;
		byte carry = 0;
		int pendingBits =0;
		for(int i = 0; i < septets.Length; i++){
			byte septet = septets[i];
			// Bits still free after what is written and what is pending in carry. An escape pair
			// needs 14 bits so that it is never split across a part boundary.
			int remainingBits = availableBits - usedBits - pendingBits;
			if(septet == 0x1b){
				if(remainingBits <14){
					break;
				}
			}else{
				if(remainingBits <7){
					break;
				}
				consumed[0]++;
			}
			// When the shift reaches 0, no bits are pending, so the septet is held whole in carry
			// and the next one completes the byte.
			if(shift == 0){
				carry = septet;
				shift = 7;
				pendingBits = 7;
			}else{
				// Writes one byte from the new septet shifted into the free high bits plus the
				// leftover carry, and keeps the septet's remaining high bits as the next carry.
				// For example, with shift 7 the septet's lowest bit lands in bit 7 and its other
				// six bits carry forward.
				int currentShift = shift;
				byte value = (byte)((septet <<
				currentShift & (0xff)) | carry);
				packed[packedLength] = value;
				packedLength++;
				carry = (byte)((septet) >> (8 - currentShift));
				pendingBits = currentShift - 1;
				shift--;
				// The first output byte uses only 8 - bitOffset bits of the budget, because the
				// leading bits belong to whatever precedes the text.
				if(i == 0){
					usedBits += 8 - bitOffset;
				}else{
					usedBits += 8;
				}
			}
		}
		// Flushes the last partly filled byte; without it the final septet's upper bits would be
		// lost.
		if(pendingBits > 0){
			byte last = 0;
			last = (byte)(((last) |
			carry) & (0xff));
			packed[packedLength]=last;
			packedLength++;
		}
		return StringUtil.SubArray(packed, 0 ,packedLength);
	}
	/// <summary>
	/// Converts text to CIMD2 transport text. Characters outside plain ASCII become an underscore
	/// followed by two marker characters. Characters from the GSM escape set are written as the
	/// escape sequence followed by their base form. Any character not listed is copied unchanged.
	/// </summary>
	byte[] EncodeCimdText(string text , int start , int end){
		TextBuffer buffer = new TextBuffer();
		for(int i = start ; i < end; i++){
			char ch = text[i];
			switch((int)ch){
				case 64:  buffer.Append("_Oa"); continue;
				case 163: buffer.Append("_L-"); continue;
				case 165: buffer.Append("_Y-"); continue;
				case 232: buffer.Append("_e`"); continue;
				case 233: buffer.Append("_e'");  continue;
				case 249: buffer.Append("_u`"); continue;
				case 236: buffer.Append("_i`"); continue;
				case 242: buffer.Append("_o`"); continue;
				case 199: buffer.Append("_C,");  continue;
				case 216: buffer.Append("_O/"); continue;
				case 248: buffer.Append("_o/"); continue;
				case 197: buffer.Append("_A*"); continue;
				case 229: buffer.Append("_a*"); continue;
				case 916: buffer.Append("_gd"); continue;
				case 95 : buffer.Append("_--");  continue;
				case 934: buffer.Append("_gf"); continue;
				case 915: buffer.Append("_gg"); continue;
				case 923: buffer.Append("_gl"); continue;
				case 937: buffer.Append("_go"); continue;
				case 928: buffer.Append("_gp"); continue;
				case 936: buffer.Append("_gi");  continue;
				case 931: buffer.Append("_gs"); continue;
				case 920: buffer.Append("_gt"); continue;
				case 926: buffer.Append("_gx"); continue;
				case 27:  buffer.Append("_XX");  continue;
				case 198: buffer.Append("_AE"); continue;
				case 230: buffer.Append("_ae"); continue;
				case 223: buffer.Append("_ss"); continue;
				case 201: buffer.Append("_E'"); continue;
				case 34: buffer.Append("_qq"); continue;
				case 164: buffer.Append("_ox"); continue;
				case 161: buffer.Append("_!!"); continue;
				case 196: buffer.Append("_A\""); continue;
				case 214: buffer.Append("_O\""); continue;
				case 209: buffer.Append("_N~"); continue;
				case 220: buffer.Append("_U\""); continue;
				case 167: buffer.Append("_so"); continue;
				case 191: buffer.Append("_??"); continue;
				case 228: buffer.Append("_a\""); continue;
				case 246: buffer.Append("_o\""); continue;
				case 241: buffer.Append("_n~"); continue;
				case 252: buffer.Append("_u\""); continue;
				case 224: buffer.Append("_a`"); continue;
				case 94: buffer.Append("_XX_gl"); continue;
				case 123: buffer.Append("_XX("); continue;
				case 124: buffer.Append("_XX_!!"); continue;
				case 125: buffer.Append("_XX)"); continue;
				case 92 : buffer.Append("_XX/");  continue;
				case 91: buffer.Append("_XX<"); continue;
				case 126: buffer.Append("_XX="); continue;
				case 93: buffer.Append("_XX>"); continue;
				case 8364: buffer.Append("_XXe"); continue;
				default : buffer.AppendChar(ch); break;
			}
		}
		return buffer.ToBytes();
	}
	/// <summary>
	/// Order of choice: GSM 7-bit when enabled (packed if compression is on), then CIMD2 escape
	/// text for non-binary CIMD2 sends, then UTF-16BE when dataCoding is UCS2, and otherwise
	/// StringUtil.ToBytes.
	/// </summary>
	byte[] EncodeMessage(bool binary, string text){
		if(useGsm7Bit){
			int[] consumed = new int[1];
			return EncodeGsm7Bit(text, 0, text.Length,
			0, 0, consumed, useGsm7BitCompression);
		}
		if(protocol ==ProtocolCimd2 && ! binary){
			return EncodeCimdText(text, 0, text.Length);
		}
		if(dataCoding == DataCodingUcs2){
			return StringUtil.GetBytes(text, "UTF-16BE");
		}
		return StringUtil.ToBytes(text);
	}
	/// <summary>
	/// Returns "" when the encoded text fits in one message. Otherwise it returns the parts as
	/// "header,body" pairs joined by ";", each half encoded with StringUtil.EncodeRange(8, ...).
	/// </summary>
	string SplitMessage(string text){
		byte[] encoded = EncodeMessage(false, text);
		int maxLength = protocol == ProtocolCimd2 ? maxCimdSmsLength : maxSmsLength;
		if(encoded.Length <= maxLength){
			return "";
		}
		byte reference = (byte)NextReference();
		Asn1Support.ObjectList parts = new Asn1Support.ObjectList();
		// CIMD2 always uses the six-byte header, and SMPP uses it when splitMessageMethod is 0;
		// otherwise parts carry no header.
		bool useUdh = (protocol == ProtocolCimd2 || 
		splitMessageMethod ==  0);
		int headerLength =useUdh ? 6: 0;
		if(useGsm7Bit){
			SplitGsm7Bit(text, maxLength, reference, useUdh,
			useGsm7BitCompression, parts);
		}else{
			// Ceiling division. For example, 300 bytes with 140 per message and a 6-byte header
			// gives 134 bytes per part, and (300 + 133) / 134 gives 3 parts.
			int partSize= maxLength - headerLength;
			int partCount = (int)
			( (encoded.Length + partSize - 1.0) / partSize );
			if(partCount > 0xff ){
				throw new NativeException(ErrorTooLong, "Message part count cannot be longer than 0x0FF.");
			}
			int offset=0;
			for(int partIndex = 0; partIndex < partCount; partIndex++){
				int chunk =System.Math.Min(encoded.Length - offset, maxLength -headerLength);
				byte[] part = new byte [headerLength + chunk];
				if( headerLength>0){
					part[0] = 0x05; part[1] =0x00; part[2] =0x03; part[3] = reference;
					part[4] = (byte)partCount;	part[5] = (byte)(partIndex +1);
				}
				Asn1Support.ArrayUtil.Copy(encoded , offset, part, headerLength, chunk);
				offset += chunk;
				parts.Add(part);
			}
		}
		TextBuffer result = new TextBuffer();
		for(int i =0; i < parts.Count; i++){
			byte[] part = (byte[])parts[i];
			string header = StringUtil.BytesToText(
			StringUtil.EncodeRange(8, part, 0, headerLength));
			string body = StringUtil.BytesToText(
			StringUtil.EncodeRange(8, part, headerLength, part.Length - headerLength));
			result.Append(header + "," + body );
			if(i != parts.Count-1){
				result.Append(";");
			}
		}
		return result.GetText();
	}
	/// <summary>
	/// Encodes part by part from the text instead of slicing bytes, so an escape pair never splits.
	/// Each part holds as many characters as fit in maxLength minus the header. The total count is
	/// unknown until the end, so header byte 4 is written as 0 and filled in for every part after
	/// the loop.
	/// </summary>
	static void SplitGsm7Bit(string text, int maxLength, byte reference, bool useUdh,
	bool pack, Asn1Support.ObjectList parts){
		int headerLength = useUdh ? 6 : 0;
		// Fill bits align the packed text after the header: 6 header bytes are 48 bits, 48 % 7 =
		// 6, so 7 - 6 = 1 fill bit.
		int fillBits = useUdh ? 7 - (headerLength *8) % 7 : 0;
		int offset = 0;
		int partNumber = 1;
		while(offset < text.Length){
			int[] consumed = new int[1];
			byte[] encoded = EncodeGsm7Bit(text, offset, text.Length - offset,
			fillBits, maxLength - headerLength, consumed, pack);
			offset += consumed[0];
			byte[] part = new byte [headerLength + encoded.Length];
			if( headerLength>0){
				part[0] = 0x05; part[1] =0x00; part[2] =0x03; part[3] = reference;
				part[4] = 0x00;	part[5] = (byte)partNumber;
			}
			partNumber++;
			Asn1Support.ArrayUtil.Copy(encoded, 0, part, headerLength , encoded.Length);
			parts.Add(part);
			if(parts.Count >  0xff ){
				throw new NativeException(ErrorTooLong, "Message part count cannot be longer than 0x0FF.");
			}
		}
		if(useUdh){
			for(int i = 0; i < parts.Count ; i++){
				((byte[])parts[i])[4] = (byte)(parts.Count & 0xff);
			}
		}
	}
	/// <summary>
	/// Encodes text unless raw bytes are given, then sends it either as one message or, when
	/// splitting is on and the data exceeds the limit, as numbered parts. The message ids of the
	/// parts are joined with spaces, and that string also becomes messageId.
	/// </summary>
	string SendMessageText(byte[] rawData, string text,
	bool binary, bool detectUdh){
		CheckProtocol(ProtocolAny);
		byte[] data = 
		rawData == null ? EncodeMessage(binary, text) : rawData;
		string result = "";
		sarTlvs = ByteConstants.EmptyBytes;
		// For CIMD2 binary sends the limit is halved, so a 160 limit becomes 80 bytes.
		int maxLength = protocol == ProtocolCimd2 ?
		(binary ? maxCimdSmsLength /2 : maxCimdSmsLength) : maxSmsLength;
		if(splitLargeMessages && sendSubmitPdu && data.Length > maxLength){
			int esmOverride = 0;
			// For SMPP with the header method, esmOverride 1 makes BuildEsmClass set the GSM UDHI
			// bits for every part.
			if(protocol == ProtocolSmpp && splitMessageMethod == 0){
				esmOverride = 1;
			}
			byte reference = (byte)NextReference();
			bool useUdh = (protocol == ProtocolCimd2 ||
			 splitMessageMethod ==  0);
			int headerLength =useUdh ? 6: 0;
			// Rounds up. For example, 300 bytes with 140 per part and no header gives 2 parts, and
			// since 2 * 140 = 280 < 300 the count becomes 3.
			int partCount =data.Length / (
			maxLength - headerLength);
			if(partCount * (maxLength -headerLength) < data.Length){
				partCount++;
			}
			Asn1Support.ObjectList parts = new Asn1Support.ObjectList();
			// In GSM 7-bit mode the count computed from byte length is replaced by the real number
			// of parts SplitGsm7Bit produced.
			if(useGsm7Bit){
				SplitGsm7Bit(text, maxLength, reference, useUdh,
				useGsm7BitCompression, parts);
				partCount = parts.Count;
			}
			if(partCount > 0xff ){
				throw new NativeException(ErrorTooLong, "Message part count cannot be longer than 0x0FF.");
			}
			// SAR layout: reference TLV (2-byte value), total segments TLV (1 byte), and segment
			// number TLV whose 1-byte value is last, so each part overwrites only the final byte.
			if(! useUdh){
				ByteBuffer2 tlvs = new ByteBuffer2();
				tlvs.Append(StringUtil.IntToBytes(0x020c, 2));
				tlvs.Append(StringUtil.IntToBytes(0x02, 2));
				tlvs.Append(StringUtil.IntToBytes(reference, 2));
				tlvs.Append(StringUtil.IntToBytes(0x020e, 2));
				tlvs.Append(StringUtil.IntToBytes(0x01, 2));
				tlvs.Append(StringUtil.IntToBytes(partCount, 1));
				tlvs.Append(StringUtil.IntToBytes(0x020f, 2));
				tlvs.Append(StringUtil.IntToBytes(0x01, 2));
				tlvs.Append(StringUtil.IntToBytes(0, 1));
				sarTlvs = tlvs.ToArray();
			}
			int offset=0;
			for(int partIndex = 0; partIndex < partCount; partIndex++){
				byte[] part = null;
				if(useGsm7Bit){
					part = (byte[])parts[partIndex];
				}else{
					int chunk =System.Math.Min(data.Length - offset, maxLength -headerLength);
					part = new byte [chunk + headerLength];
					if(useUdh){
						part[0] = 0x05; part[1] =0x00; part[2] =0x03; part[3] = reference;
						part[4] = (byte)partCount;	part[5] = (byte)(partIndex +1);
					}else{
						sarTlvs[sarTlvs.Length - 1] = (byte)(partIndex + 1);
					}
					// Copies this part's slice at partIndex times the part size; for the final
					// part, the array length limits the copy to the remaining bytes.
					ThreadWaiter.ArrayCopy(data, partIndex * (maxLength - headerLength), part, headerLength, part.Length - headerLength);
					offset += chunk;
				}
				result +=SendSingleMessage(part, binary, true, esmOverride);
				if(partIndex != partCount -1){
					result += " ";
				}
			}
			messageId = result;
		}else{
			result = SendMessageBytes(data, binary, detectUdh);
		}
		return result;
	}
	/// <summary>
	/// Returns 1 to 255 in turn, then 0 after 255, because 256 wraps to 0. The lock keeps
	/// concurrent splits from getting the same reference.
	/// </summary>
	int NextReference(){
		lock(syncLock){
			referenceCounter++;
			if(referenceCounter > 255){	referenceCounter = 0; }
			return referenceCounter;
		}
	}
	string SendMessageBytes(byte[] data, bool binary, bool detectUdh){
		return SendSingleMessage(data, binary, detectUdh, 0);
	}
	/// <summary>
	/// When not yet bound and the PDU will really be sent, it connects for this one message and
	/// disconnects in the finally block, even on failure. When sendSubmitPdu is false, no
	/// connection is made because the PDU is only encoded.
	/// </summary>
	string SendSingleMessage(byte[] data, bool binary, bool detectUdh, int esmOverride){
		CheckProtocol(ProtocolAny);
		bool autoConnect = ! bound;
		try{
			if(autoConnect && sendSubmitPdu){Connect(userId,password);}
			if(protocol == ProtocolSmpp){
				return SubmitSmpp(data, esmOverride);
			}else if(protocol ==ProtocolCimd2){
				return CimdSubmitMessage(data, binary,detectUdh);
			}
		}finally{
			if(autoConnect && sendSubmitPdu){ Disconnect(); }
		}
		return "";
	}
	/// <summary>
	/// Writes service type, source TON, NPI and address, then the destination part, then esm class,
	/// protocol id, priority, schedule, validity, registered delivery, replace flag, data coding
	/// and default message id. Bodies over 254 bytes go into the 0x0424 TLV with a zero
	/// short-message length. The method returns either the encoded PDU text, the sequence number,
	/// or the message id from the reply.
	/// </summary>
	string SubmitSmpp(byte[] data, int esmOverride){
		CheckProtocol(ProtocolSmpp);
		if(data.Length > 65535){
			throw new NativeException(ErrorTooLong,"Message body too long: cannot be longer than " +
			65535 +".");
		}
		pdu = new PduBuffer();
		pdu.WriteCString(serviceTypeNames[serviceType]);
		pdu.WriteInt8(sourceTon);
		pdu.WriteInt8(sourceNpi);
		pdu.WriteCString(GetSourceHost());
		int command;
		// Only a single type-0 recipient uses submit_sm; several recipients, or any list
		// recipient, switch to submit_multi with a count byte and per-entry destination flags.
		if(recipients.Count ==1 && GetRecipient(0).GetRecipientType() == 0){
			command = CmdSubmitSm;
			pdu.WriteInt8(destinationTon);
			pdu.WriteInt8(destinationNpi);
			pdu.WriteCString(GetRecipient(0).GetAddress());
		}else{
			command = CmdSubmitMulti;
			pdu.WriteInt8(recipients.Count);
			for(int i = 0; i < recipients.Count; i++){
				if(GetRecipient(i).GetRecipientType() == 0){
					pdu.WriteInt8(1);
					pdu.WriteInt8(destinationTon);
					pdu.WriteInt8(destinationNpi);
					pdu.WriteCString(GetRecipient(i).GetAddress());
				}else{
					pdu.WriteInt8(2);
					pdu.WriteCString(GetRecipient(i).GetAddress());
				}
			}
		}
		pdu.WriteInt8(BuildEsmClass(esmOverride));
		pdu.WriteInt8(GetProtocolId());
		pdu.WriteInt8(messagePriority);
		pdu.WriteCString(scheduleDeliveryTime);
		pdu.WriteCString(validityPeriod);
		pdu.WriteByte(GetRegisteredDelivery());
		pdu.WriteBool(replaceIfPresent);
		int coding =dataCoding;
		// With default coding, GSM 7-bit and compression on, bit 0x20 is set; for example, coding
		// 0 becomes 0x20.
		if(coding == 0 &&useGsm7Bit && useGsm7BitCompression){
			coding |= 0x20;
		}
		pdu.WriteInt8(coding);
		pdu.WriteInt8(0);
		if(data.Length > 254){
			pdu.WriteInt8(0);
			pdu.WriteTlv(0x0424, data);
		}else{
			pdu.WriteShortMessage(data);
		}
		// SAR TLVs are written only under the SAR method (1) and only while SendMessageText has a
		// split in progress.
		if(splitMessageMethod == 1 && sarTlvs != null &&
		sarTlvs.Length >0){
			pdu.WriteRaw(sarTlvs);
		}
		if(customTlv.Length >0){
			pdu.WriteRaw(StringUtil.ToBytes(StringUtil.DecodeText(8, customTlv)));
		}
		// The header slots of the array get length, command and sequence; the status slot is left
		// as PduBuffer produced it. The sequence number is still consumed even though nothing is
		// sent.
		if(!sendSubmitPdu){
			byte[] body = pdu.ToArray();
			StringUtil.PutInt(body.Length, body, 0, 4);
			StringUtil.PutInt(command, body, 4, 4);
			StringUtil.PutInt(sequenceNumber++, body, 12, 4);
			return StringUtil.BytesToString(StringUtil.Encode(8, body) );
		}else if(!synchronousSend){
			int sequence = sequenceNumber;
			SendPduWithSequence(command, 0, pdu);
			return sequence.ToString();
		}else{
			PduBuffer response = SendPduAndWait(command,pdu);
			if(response.Length() == 0){
				throw new NativeException(ErrorDisconnected, "Server disconnected before responding.");
			}
			messageId = response.ReadCString();
			// Reads the submit_multi failure list: each entry is TON, NPI, address and a 4-byte
			// status. Each one raises a separate Error event, while the call itself still returns
			// the message id.
			if(command ==  CmdSubmitMulti){
				int failedCount = response.ReadByte();
				for( int i = 0; i < failedCount; i++ ){
					response.ReadByte();
					response.ReadByte();
					string address = response.ReadCString();
					int errorStatus = response.ReadInt();
					string message =
					"Message submission failed for \"" +
					address + "\": " + DescribeStatus(errorStatus) + ".";
					FireError(ErrorProtocol, message);
				}
			}
		}
		return messageId;
	}
	/// <summary>
	/// Like SendSingleMessage, but it always connects when unbound and does so inside syncLock,
	/// disconnecting in the finally block.
	/// </summary>
	public string SendDataMessage(byte[] data){
		CheckProtocol(ProtocolAny);
		bool autoConnect = false;
		lock(syncLock){
			try{
				autoConnect = ! bound;
				if(autoConnect){
					Connect(userId,password);
				}
				if(protocol == ProtocolSmpp){
					return SubmitDataSm(data);
				}else if(protocol ==ProtocolCimd2){
					return CimdSubmitData(data);
				}
			}finally{
				if(autoConnect){ Disconnect(); }
			}
		}
		return "";
	}
	/// <summary>
	/// Writes data_sm fields with the body always in TLV 1060 (0x0424), after any custom TLV bytes,
	/// and returns the message id read from the reply.
	/// </summary>
	string SubmitDataSm(byte[] data){
		if(data.Length > 65535){
			throw new NativeException(ErrorTooLong,
			"Data body too long: cannot be longer than " +
			65535 + ".");
		}
		lock(syncLock){
			pdu = new PduBuffer();
			pdu.WriteCString(serviceTypeNames[serviceType]);
			pdu.WriteInt8(sourceTon);
			pdu.WriteInt8(sourceNpi);
			pdu.WriteCString(GetSourceHost()); //Source Addr
			pdu.WriteInt8(destinationTon);
			pdu.WriteInt8(destinationNpi);
			pdu.WriteCString(GetRecipient(0).GetAddress()); //Dest Addr
			pdu.WriteInt8(GetEsmClass());
			pdu.WriteByte(GetRegisteredDelivery());
			pdu.WriteInt8(2);
			if(customTlv.Length >0){
				pdu.WriteRaw(
				StringUtil.ToBytes(
				StringUtil.DecodeText(8, customTlv)));
			}
			pdu.WriteTlv(1060, data);
			PduBuffer response =  SendPduAndWait(CmdDataSm ,pdu);
			messageId = response.ReadCString();//message id
		}
		return messageId;
	}
	/// <summary>
	/// Sends the query for the current protocol and reports the result through OnMessageStatus. For
	/// SMPP, the message id in the event is the one echoed by the server. CIMD2 ids must have the
	/// "address:timestamp" form built by CimdSubmitMessage, with the colon after at least one
	/// character.
	/// </summary>
	public void QueryMessageStatus(string messageId){
		CheckProtocol(ProtocolAny);
		lock(syncLock){
			string finalDate ="";
			int status =0;
			int errorCode =0;
			if(protocol == ProtocolSmpp){
				pdu = new PduBuffer();
				pdu.WriteCString(messageId);
				pdu.WriteInt8(sourceTon);
				pdu.WriteInt8(sourceNpi);
				pdu.WriteCString(GetSourceHost());
				PduBuffer response = SendPduAndWait(CmdQuerySm, pdu);
				messageId = response.ReadCString();
				finalDate = response.ReadCString();
				status = response.ReadByte();
				errorCode = response.ReadByte();
			}else if(protocol == ProtocolCimd2){
				if(messageId == null || messageId.IndexOf(":", System.StringComparison.Ordinal) <= 0){
					throw new NativeException(ErrorInvalidMessageId,
					"Invalid CIMD2 message id. Format is <Destination address>:<Service centre time stamp>.");
				}
				SmppPdu request = new SmppPdu(CimdEnquireStatus,NextCimdSequence());
				int separator = messageId.IndexOf(":", System.StringComparison.Ordinal);
				request.AddString(ParamDestinationAddress, StringUtil.Substring(messageId, 0, separator) );
				request.AddString(ParamServiceCentreTimestamp, StringUtil.SubstringFrom(messageId, separator +1));
				SmppPdu response = SendCimdAndWait(request, false);
				CheckCimdResponse(response, true);
				// Reads the status reply parameters in any order: status code, error code and
				// discharge time are kept, and all others are skipped.
				while(response.HasMoreParameters()){
					int parameter = response.NextParameter();
					if(parameter == ParamStatusCode){
						status = response.IntValue();
					}else if(parameter == ParamStatusErrorCode){
						errorCode = response.IntValue();
					}else if(parameter == ParamDischargeTime){
						finalDate = response.StringValue();
					}else{
						response.SkipValue();
					}
				}
			}
			OnMessageStatus(messageId, status, errorCode, finalDate);
		}
	}
	/// <summary>
	/// The SMPP cancel targets the first recipient's address. The CIMD2 cancel builds its mode from
	/// the id's form in CimdCancelRequest.
	/// </summary>
	public void CancelMessage(string messageId){
		CheckProtocol(ProtocolAny);
		lock(syncLock){
			if(protocol == ProtocolSmpp){
				pdu = new PduBuffer();
				pdu.WriteCString(serviceTypeNames[serviceType]);
				pdu.WriteCString(messageId);
				pdu.WriteInt8(sourceTon);
				pdu.WriteInt8(sourceNpi);
				pdu.WriteCString(GetSourceHost());
				pdu.WriteInt8(destinationTon);
				pdu.WriteInt8(destinationNpi);
				pdu.WriteCString(GetRecipient(0).GetAddress());
				SendPduAndWait(CmdCancelSm, pdu);
			}else if(protocol ==ProtocolCimd2){
				CimdCancelRequest(messageId);
			}
		}
	}
	/// <summary>
	/// The 255 limit counts characters of text, while the body sent is StringUtil.ToBytes(text).
	/// Empty schedule and validity strings are written, and the replace flag is false.
	/// </summary>
	public void ReplaceMessage(string messageId, string text){
		CheckProtocol(ProtocolSmpp);
		if(text.Length > 255){
			throw new NativeException(ErrorTooLong,
			"Message body too long: cannot be longer than " + 255
			+ ".");
		}
		lock(syncLock){
			pdu = new PduBuffer();
			pdu.WriteCString(messageId);
			pdu.WriteInt8(sourceTon);
			pdu.WriteInt8(sourceNpi);
			pdu.WriteCString(GetSourceHost());
			pdu.WriteCString("");
			pdu.WriteCString("");
			pdu.WriteByte(GetRegisteredDelivery());
			pdu.WriteBool(false);
			pdu.WriteShortMessage(StringUtil.ToBytes(text));
			SendPduAndWait(CmdReplaceSm, pdu);
		}
	}
	/// <summary>
	/// Restores connection defaults (empty host, port 2775 through SetSystemIdValue), clears queued
	/// CIMD2 packets and recipients, and resets the encoding switches. Of the two retry counts set,
	/// 60 is the one that stays.
	/// </summary>
	void ResetDefaults(){
		SetCommandBuffer(ByteConstants.EmptyBytes);
		SetRetryCount(10);
		SetServerHost("");
		SetSystemIdValue(2775);
		SetRetryCount(60);
		cimdPackets.Clear();
		useGsm7Bit = false;
		useGsm7BitCompression = true;
		binaryDataCoding = true;
		recipients.Clear();
		defaultEncoding = "";
	}
	/// <summary>
	/// Receive entry point. CIMD2 bytes are appended to cimdBuffer and cut into packets at each
	/// 0x03. SMPP bytes drive the header/body state machine, which may finish several frames in one
	/// call, or carry a partial frame over to the next call through readState, readCount and
	/// packetBuffer.
	/// </summary>
	public override void FireDataIn(byte[] data, bool endOfLine){
		int position=0;
		int remaining = data.Length;
		if(protocol == ProtocolCimd2){
			if(remaining >0){
				for(position = 0; position < remaining; position++){
					cimdBuffer.AppendByte(data[position]);
					// A 0x03 closes a packet. The packet is traced, cleared from the buffer, and
					// either handled at once or queued for a waiting sender.
					if(data[position] == 0x03){
						SmppPdu packet =
						new SmppPdu(cimdBuffer.ToArray());
						OnPiTrail(DirectionIn,
						cimdBuffer.ToArray(),
						cimdBuffer.Length(),
						packet.GetOperation(),
						packet.GetOperationName(),
						packet.GetErrorText(),
						packet.GetSequence());
						cimdBuffer.Clear();
						if(!HandleCimdPacket(packet)){
							cimdPackets.Add(packet);
						}
					}else if(data[position] == 0x02){
						// A 0x02 marks a packet start, so any bytes received before it are
						// reported as other data and dropped.
						FlushNonPacketData();
					}
				}
				return;
			}
		}
		int count = 0;
		while(remaining > 0){
			// Copies only as many bytes as the header still needs, so a header split across reads
			// is joined correctly.
			if(readState == ReadHeader && remaining > 0){
				count = System.Math.Min(headerBuffer.Length - readCount,
				remaining);
				Asn1Support.ArrayUtil.Copy(data, position, headerBuffer, readCount, count);
				readCount +=count;
				position +=count;
				remaining -=count;
				if(readCount == headerBuffer.Length){
					int length =
					StringUtil.GetInt(headerBuffer, 0, 4);
					// A length below 16 cannot hold a header. The state resets and the rest of
					// this read is discarded, so framing restarts at the next read.
					if(length < HeaderSize){
						readState=ReadHeader;
						readCount=0;
						OnError(new NativeException(ErrorProtocol,
						"SMPP protocol error: invalid command length " + length + "."));
						return;
					}
					// The length field includes the header, so a frame of length 16 has an empty
					// body and completes at once.
					packetLength = length;
					packetBuffer = new byte[HeaderSize];
					Asn1Support.ArrayUtil.Copy(headerBuffer, 0, packetBuffer, 0, readCount);
					readState=ReadBody;
				}
			}
			if(readState == ReadBody && remaining >0){
				count = System.Math.Min(packetLength - readCount,
				remaining);
				// Grows the buffer before copying; each read copies at most packetLength -
				// readCount bytes, so a frame never takes bytes from the next one.
				EnsurePacketCapacity(readCount + count);
				Asn1Support.ArrayUtil.Copy(data, position, packetBuffer, readCount, count);
				readCount +=count;
				position +=count;
				remaining -=count;
			}
			if(readState == ReadBody && readCount == packetLength){
				readState =ReadDone;
			}
			if(readState == ReadDone){
				int length =
				StringUtil.GetInt(packetBuffer, 0, 4);
				commandId =
				StringUtil.GetInt(packetBuffer, 4, 4);
				commandStatus =
				StringUtil.GetInt(packetBuffer, 8, 4);
				int sequence =
				StringUtil.GetInt(packetBuffer, 12, 4);
				string commandName = DescribeCommand(commandId);
				string statusText = DescribeStatus(commandStatus);
				OnPiTrail(DirectionIn, packetBuffer, length, commandId,commandName,statusText,sequence);
				try{
					// A non-zero status only raises an error. responseSequence is not set, so a
					// sender waiting for this reply keeps waiting.
					if(commandStatus !=0){
						string message =
						"SMPP protocol error: " + DescribeStatus(commandStatus) + ".";
						OnError(new NativeException(ErrorProtocol,message));
					}else if(waitingForResponse && commandId == expectedCommandId &&
					sequence == sequenceNumber -1){
						// A match needs the expected reply id and the last sequence sent. The
						// frame is cloned because packetBuffer is reused for the next frame.
						responseSequence=sequence;
						responseData = StringUtil.Clone(packetBuffer);
						ThreadWaiter.PulseAll(syncLock);
					}else{
						if(commandId == CmdDeliverSm){
							// The outgoing esm class settings are saved because ParseDeliverSm
							// overwrites them from the incoming message; the finally block
							// restores them.
							int esmClass = GetEsmClass();
							try{
								int result=ParseDeliverSm(packetBuffer);
								pdu = new PduBuffer();
								pdu.WriteInt8(0);
								// The reply status is messageInError when set (then cleared),
								// otherwise the code from parsing or the listener, and 0 when both
								// are 0.
								if(messageInError != 0 ||
								result != 0){
									int status=messageInError;
									messageInError = 0;
									if(status == 0){
										status = result;
									}
									WritePdu(ResponseFlag | CmdDeliverSm, sequence, status, pdu);
								}else{
									WritePdu(ResponseFlag | CmdDeliverSm, sequence, 0, pdu);
								}
								// Clears the pending error after a successful reply.
								OnError(null);
							}finally{
								ParseEsmClass(esmClass);
							}
						}else if(commandId == CmdEnquireLink){
							// Link checks from the server are answered at once with an empty
							// reply.
							WritePdu(ResponseFlag | CmdEnquireLink, sequence, 0, null);
						}else{
							// Other unsolicited frames are stored as the last response, but they
							// do not release a waiting sender, whose expected sequence does not
							// match.
							responseSequence=sequence;
							responseData =
							StringUtil.Clone(packetBuffer);
						}
					}
				}catch(NativeException ex){OnError(ex);}
				// Resets for the next frame while the loop keeps going over any bytes left in this
				// read.
				readState=ReadHeader;
				readCount=0;
			}
		}
	}
	/// <summary>
	/// Doubles the buffer but never beyond packetLength. For example, with packetLength 100 and 16
	/// bytes held, a need for 100 gives min(100, max(32, 100)) = 100. Only the readCount bytes
	/// already filled are copied.
	/// </summary>
	private void EnsurePacketCapacity(int required){
		if(packetBuffer.Length >= required){
			return;
		}
		int size = (int)System.Math.Min((long)packetLength,
		System.Math.Max((long)packetBuffer.Length * 2, (long)required));
		byte[] grown = new byte[size];
		Asn1Support.ArrayUtil.Copy(packetBuffer, 0, grown, 0, readCount);
		packetBuffer = grown;
	}
	/// <summary>
	/// Reads deliver_sm fields into the MessageIn fields in order. It decodes the short message,
	/// reads trailing TLVs, fires MessageIn, and returns the response code the listener left, or
	/// 254 when the base has a pending exception.
	/// </summary>
	int ParseDeliverSm(byte[] packet){
		PduBuffer reader = new PduBuffer(packet);
		inServiceType = reader.ReadCString();
		inSourceTon = reader.ReadByte();
		inSourceNpi =reader.ReadByte();
		inSourceAddress = reader.ReadCString();
		inDestinationTon = reader.ReadByte();
		inDestinationNpi = reader.ReadByte();
		inDestinationAddress = reader.ReadCString();
		inEsmClass = reader.ReadByte();
		inProtocolId = reader.ReadByte();
		inPriority = reader.ReadByte();
		inScheduledDelivery = reader.ReadCString();
		inValidityPeriod = reader.ReadCString();
		inRegisteredDelivery = reader.ReadByte();
		inReplaceIfPresent = reader.ReadBool();
		inDataCoding = reader.ReadByte();
		inDefaultMsgId = reader.ReadByte();
		// Bit 0x04 selects Latin-1 and bit 0x08 UCS-2, and defaultEncoding can force either.
		// Latin-1 is tested first, so coding 0x0C decodes as Latin-1. Compression counts only when
		// bit 0x20 is set and the top bit is clear.
		bool is8Bit = (0x4 & inDataCoding) == 0x4 ||
		StringUtil.EqualsIgnoreCase(defaultEncoding, "8bit");
		bool isUcs2 = (0x8 & inDataCoding) == 0x8 ||
		StringUtil.EqualsIgnoreCase(defaultEncoding, "ucs2");
		bool isCompressed = (0x20 & inDataCoding) == 0x20 &&
		(inDataCoding >> 7) ==  0;
		// Sets gsmFeatures from the incoming esm class, which decides the UDH branch just below.
		ParseEsmClass(inEsmClass);
		int partNumber =0;
		int partCount=0;
		int reference = 0;
		byte[] shortMessage = reader.ReadShortMessage();
		// With UDHI set, a concatenation header is read for reference, count and number. Any other
		// header is skipped using its length byte, and a header that does not fit leaves the text
		// empty.
		if(gsmFeatures ==GsmUdhi){
			if(shortMessage != null && shortMessage.Length >=6 &&
			shortMessage[0] == 0x05 &&
			shortMessage[1] == 0x00 &&
			shortMessage[2] == 0x03){
				reference = shortMessage[3];
				partCount = shortMessage[4];
				partNumber = shortMessage[5];
				if(is8Bit){
					inMessage = StringUtil.DecodeLatin1(shortMessage, 6, shortMessage.Length - 6);
				}else if(isUcs2){
					inMessage = StringUtil.DecodeBytes(shortMessage, 6, shortMessage.Length - 6, "UTF-16BE");
				}else{
					inMessage = DecodeGsm7Bit(shortMessage, 6, shortMessage.Length - 6, 0, isCompressed);
				}
			}else if(shortMessage != null && shortMessage.Length > 0 && shortMessage[0] < shortMessage.Length){
				// The first byte is the header length excluding itself; for example, a first byte
				// of 5 skips 6 bytes.
				int udhLength = shortMessage[0] + 1;
				if(is8Bit){
					inMessage = StringUtil.DecodeLatin1(shortMessage, udhLength, shortMessage.Length - udhLength);
				}else if(isUcs2){
					inMessage = StringUtil.DecodeBytes(shortMessage, udhLength, shortMessage.Length - udhLength, "UTF-16BE");
				}else{
					inMessage = DecodeGsm7Bit(shortMessage, udhLength, shortMessage.Length - udhLength, 0, isCompressed);
				}
			}else{
				inMessage = "";
			}
		}else if(is8Bit){
			inMessage = StringUtil.DecodeLatin1(shortMessage, 0, shortMessage.Length);
		}else if(isUcs2){
			inMessage = StringUtil.DecodeBytes(shortMessage, 0, shortMessage.Length, "UTF-16BE");
		}else{
			inMessage = DecodeGsm7Bit(shortMessage, 0, shortMessage.Length, 0, isCompressed);
		}
		inReceiptedMessageId="";
		while(reader.HasMore()){
			short tag = reader.ReadShort();
			short length = reader.ReadShort();
			// The payload TLV is used only when the short message gave no text. SAR TLVs override
			// the header values read earlier.
			if(inMessage.Length ==0 && tag == 0x0424){
				inMessage = StringUtil.BytesToString(reader.ReadBytes(length));
			}else if(tag == 0x001E){
				inReceiptedMessageId = StringUtil.BytesToString(reader.ReadBytes(length));
			}else if(tag == 0x020C){//sar msg ref
				reference = reader.ReadShort();
			}else if(tag == 0x020f){//sar segment number
				partNumber = reader.ReadByte();
			}else if(tag == 0x020e){//sar total segments
				partCount = reader.ReadByte();
			}else{
				reader.Skip(length);
			}
		}
		int[] responseCode = new int[1];
		// The code starts at 254 when the base has a recorded exception; the listener may change
		// it through the array.
		if(lastException !=null){
			responseCode[0] = 254;
		}
		OnMessageIn(inSourceAddress, inScheduledDelivery, inValidityPeriod, inMessage, partNumber, partCount,
		reference, inDestinationAddress, responseCode);
		return responseCode[0];
	}
	public override void FireConnectionStatus(string connectionEvent,
	int statusCode, string description, string extra){
		if(listener != null){
			listener.FireConnectionStatus(connectionEvent, statusCode, description);
		}
	}
	/// <summary>
	/// Fires only while bound, so Connect sets bound before calling this.
	/// </summary>
	public override void FireConnected(int statusCode, string description){
		if(listener != null && bound){
			listener.FireConnected(statusCode, description);
		}
	}
	/// <summary>
	/// Any disconnect clears bound, so the next send or Connect binds again.
	/// </summary>
	public override void FireDisconnected(int statusCode, string description){
		bound =false;
		if(listener != null){
			listener.FireDisconnected(statusCode, description);
		}
	}
	public override void FireReadyToSend(){
		if(listener != null){
			listener.FireReadyToSend();
		}
	}
	public override void FireError(int errorCode, string description){
		if(listener != null){
			listener.FireError(errorCode,description);
		}
	}
	/// <summary>
	/// When pduFormat is 1 or 2, the bytes are formatted into text before reaching the listener.
	/// Nothing is sent when no listener is registered.
	/// </summary>
	public virtual void OnPiTrail(int direction, byte[] data, 
	int size, int command, string commandName, string statusText, 
	int seq){
		if(listener != null){
			if(pduFormat != 0){
				TextBuffer formatted = new TextBuffer();
				if(pduFormat == 1){
					formatted.AppendHex(data);
				}else if(pduFormat == 2){
					formatted.AppendHexDump(data);
				}
				data = formatted.ToBytes();
			}
			listener.FirePITrail(direction, data, size, command, 
			commandName, statusText, seq);
		}
	}
	public virtual void OnMessageIn(string sourceAddress, 
	string scheduledDelivery, string validityPeriod, 
	string message, int partNumber, int partCount, int reference,
	string destinationAddress, int[] responseCode){
		if(listener != null){
			listener.FireMessageIn(sourceAddress, scheduledDelivery, 
			validityPeriod, message, partNumber, partCount, reference,
			destinationAddress, responseCode);
		}
	}
	public virtual void OnMessageStatus(string messageId, 
	int status, int errorCode, string finalDate){
		if(listener != null){
			listener.FireMessageStatus(messageId, status,
			errorCode, finalDate);
		}
	}
	/// <summary>
	/// When a banner is configured, it waits under the timeout until that text appears in the
	/// receive buffer. It then clears the queue so old packets cannot match, and sends user,
	/// password and subaddress, throwing on an error reply.
	/// </summary>
	void CimdLoginRequest(){
		CheckProtocol(ProtocolCimd2);
		if(! (  waitForBanner == null || waitForBanner.Length == 0)){
			StampTimeout();
			while( cimdBuffer.IndexOf(
			StringUtil.ToLatin1Bytes(waitForBanner)) < 0){
				WaitRemaining();
			}
		}
		cimdPackets.Clear();
		SmppPdu packet = new SmppPdu(CimdLogin, NextCimdSequence());
		packet.AddString(ParamUserIdentity, userId);
		packet.AddString(ParamPassword, password);
		packet.AddInt(ParamSubaddress, subAddress);
		CheckCimdResponse(SendCimdAndWait(packet, false), true);
	}
	/// <summary>
	/// Any error recorded by the base is raised first; then a missing reply, or an error reply when
	/// checkError is set, throws ErrorProtocol.
	/// </summary>
	void CheckCimdResponse(SmppPdu packet, bool checkError){
		CheckPendingError();
		if(packet == null){
			throw new NativeException(ErrorProtocol, "No response from server.");
		}
		if(checkError && packet.IsError()){
			throw new NativeException(ErrorProtocol, packet.GetErrorCode() + ": " + packet.GetErrorText());
		}
	}
	/// <summary>
	/// Logout tolerates a disconnect; a null reply means the link dropped and is not treated as an
	/// error.
	/// </summary>
	void CimdLogoutRequest(){
		CheckProtocol(ProtocolCimd2);
		SmppPdu packet = SendCimdCommand(CimdLogout, true);
		if(packet != null){
			CheckCimdResponse(packet, true);
		}
	}
	void CimdAliveRequest(){
		CheckProtocol(ProtocolCimd2);
		CheckCimdResponse(SendCimdCommand(CimdAlive, false), true);
	}
	/// <summary>
	/// Builds a CIMD2 submit from the source address, each type-0 recipient (list recipients are
	/// skipped), protocol id, priority, first delivery, validity and status report request. A
	/// detected user data header goes in its own parameter, and the body goes in as text or binary.
	/// The return value follows the same three modes as SubmitSmpp; synchronous sends return the
	/// message ids.
	/// </summary>
	string CimdSubmitMessage(byte[] data, bool binary, bool detectUdh){
		CheckProtocol(ProtocolCimd2);
		SmppPdu packet = new SmppPdu(CimdSubmit ,NextCimdSequence());
		if(GetSourceHost() != null && GetSourceHost().Length >0){
			packet.AddString(ParamOriginatingAddress, GetSourceHost());
		}
		for(int i = 0; i < recipients.Count; i++){
			if(GetRecipient(i).GetRecipientType() == 0){
				packet.AddString(ParamDestinationAddress, GetRecipient(i).GetAddress());
			}
		}
		packet.AddInt(ParamProtocolIdentifier, GetProtocolId());
		AddPriority(packet);
		AddFirstDeliveryTime(packet);
		AddValidityPeriod(packet);
		packet.AddInt(ParamStatusReportRequest, statusReportRequest);
		byte[] body = null;
		bool hasUdh = false;
		// Walks the header's elements from byte 1 and accepts the data as having a header only
		// when the walk ends exactly at the declared length. For 05 00 03 r c n, the index goes 1,
		// then 2 + 3 + 1 = 6, and after stepping back 5 equals data[0].
		if(detectUdh && data.Length > data[0] && data[0] >0){
			int index = 1;
			for(; index < data[0]; index++,
			index+= data[index]+1){
			}
			index--;
			hasUdh = index >=2 && index == data[0];
 		}
		if(hasUdh && data.Length > data[0]){
			byte[] udh = new byte[data[0]+1];
			ThreadWaiter.ArrayCopy(data, 0, udh, 0, udh.Length);
			body = new byte[data.Length - udh.Length];
			ThreadWaiter.ArrayCopy(data, udh.Length, body, 0, body.Length);
			packet.AddBytes(ParamUserDataHeader, StringUtil.Encode(8, udh));
			// For a concatenation element (id 0), more-messages is 0 when part number equals part
			// count; for example, part 3 of 3 gives 0, and part 1 of 3 gives 1.
			for(int i = 1;i < udh.Length;
			i += udh[i+1]+1,i++){
				if(udh[i] == 0){
					packet.AddInt(ParamMoreMessagesToSend,
					(udh[i+3] == udh[i+4])?0:1);
					break;
				}
			}
		}else{
			body = data;
		}
		// A non-zero data coding is sent explicitly, and then binaryDataCoding alone decides
		// between the binary and text parameters.
		if(dataCoding !=  0){
			packet.AddInt(ParamDataCodingScheme, dataCoding);
			binary = binaryDataCoding;
		}
		if(binary){
			packet.AddBytes(ParamUserDataBinary, StringUtil.Encode(8, body));
		}else{
			packet.AddBytes(ParamUserData, body);
		}
		if(customTlv.Length >0){
			packet.AppendRaw(StringUtil.ToBytes(StringUtil.DecodeText(8, customTlv)));
		}
		if(!sendSubmitPdu){
			return StringUtil.BytesToString(StringUtil.Encode(8, packet.ToArray()));
		}else if(! synchronousSend){
			int sequence=packet.GetSequence();
			SendCimdPacket(packet);
			return sequence.ToString();
		}else{
			// Error replies are not thrown here, because per-recipient errors are reported one by
			// one below.
			SmppPdu response = SendCimdAndWait(packet, false);
			CheckCimdResponse(response, false);
		   messageId="";
			while(response.HasMoreParameters()){
				int parameter = response.NextParameter();
				// Each destination address is followed by either an error code (one Error event)
				// or a service centre timestamp, which adds "address:timestamp" to the
				// space-separated id list.
				if(parameter == ParamDestinationAddress){
					string address = response.StringValue();
					parameter = response.NextParameter();
					if(parameter == ParamErrorCode){
						string message =
						"Message submission failed for \"" +
						address + "\": " +
						SmppPdu.DescribeError(response.IntValue()) + ".";
						FireError(ErrorProtocol, message);
					}else if(parameter == ParamServiceCentreTimestamp){
						messageId +=
						address + ":" + response.StringValue()+" ";
					}else{
						response.SkipValue();
					}
				}else{
					// An error code without a leading address fails the whole submit.
					if(parameter == ParamErrorCode){
						throw new NativeException(ErrorProtocol,
						response.GetErrorCode() + ": " + response.GetErrorText());
					}
					response.SkipValue();
				}
			}
			if(messageId.Length >0){
				messageId = messageId.Trim();
			}
		}
		return messageId;
	}
	/// <summary>
	/// A value of up to 3 characters is sent as relative first delivery, a longer one as absolute.
	/// AddValidityPeriod applies the same length rule.
	/// </summary>
	void AddFirstDeliveryTime(SmppPdu packet){
		if(GetScheduleDeliveryTime() != null && GetScheduleDeliveryTime().Length > 0){
			if(GetScheduleDeliveryTime().Length <=3){
				packet.AddString(ParamFirstDeliveryRelative, GetScheduleDeliveryTime());
			}else{
				packet.AddString(ParamFirstDeliveryAbsolute, GetScheduleDeliveryTime());
			}
		}
	}
	void AddValidityPeriod(SmppPdu packet){
		if(GetValidityPeriod() != null && GetValidityPeriod().Length > 0){
			if(GetValidityPeriod().Length <=3){
				packet.AddString(ParamValidityRelative, GetValidityPeriod());
			}else{
				packet.AddString(ParamValidityAbsolute, GetValidityPeriod());
			}
		}
	}
	/// <summary>
	/// Maps priority 0 to 9, 2 to 3 and 3 to 1; priority 1, the default, adds no parameter.
	/// </summary>
	void AddPriority(SmppPdu packet){
		switch(GetMessagePriority()){
			case 0:
				packet.AddInt(ParamPriority, 9);
				break;
			case 2:
				packet.AddInt(ParamPriority, 3);
				break;
			case 3:
				packet.AddInt(ParamPriority, 1);
				break;
			default:break;
		}
	}
	/// <summary>
	/// Forces a fixed data coding and synchronous send for one binary submit with header detection,
	/// then restores both settings in the finally block, even if the send throws.
	/// </summary>
	string CimdSubmitData(byte[] data){
		int savedDataCoding = dataCoding;
		bool savedSynchronous = synchronousSend;
		try{
			dataCoding = 245;
			synchronousSend = true;
			return SendMessageBytes(data, true, true);
		}finally{
			dataCoding = savedDataCoding;
			synchronousSend = savedSynchronous;
		}
	}
	/// <summary>
	/// An empty id sends cancel mode 1. An "address:timestamp" id with the colon after the first
	/// character sends mode 2 with both parts. Any other id sends mode 0 with the whole id as the
	/// address.
	/// </summary>
	void CimdCancelRequest(string messageId){
		SmppPdu packet = new SmppPdu(CimdCancel, NextCimdSequence());
		if(messageId == null || messageId.Length <=0){
			packet.AddInt(ParamCancelMode, 1);
		}else if(messageId.IndexOf(":", System.StringComparison.Ordinal) >0){
			packet.AddInt(ParamCancelMode, 2);
			int separator = messageId.IndexOf(":", System.StringComparison.Ordinal);
			packet.AddString(ParamDestinationAddress, StringUtil.Substring(messageId, 0, separator) );
			packet.AddString(ParamServiceCentreTimestamp, StringUtil.SubstringFrom(messageId, separator +1));
		}else{
			packet.AddInt(ParamCancelMode, 0);
			packet.AddString(ParamDestinationAddress, messageId);
		}
		CheckCimdResponse(SendCimdAndWait(packet ,false), true);
	}
	/// <summary>
	/// Synchronous raw sends return the reply bytes. A logout (operation 2) tolerates the link
	/// dropping, and a null reply gives an empty array.
	/// </summary>
	byte[] SendRawCimd(int operation, byte[] data){
		SmppPdu packet = new SmppPdu(operation, NextCimdSequence());
		if(data != null){
			packet.SetData(data);
		}
		if(synchronousSend){
			SmppPdu response = SendCimdAndWait(packet, operation ==2);
			if(response != null){
				return response.ToArray();
			}
		}else{
			SendCimdPacket(packet);
		}
		return ByteConstants.EmptyBytes;
	}
	SmppPdu SendCimdCommand(int operation, bool ignoreDisconnect){
		return SendCimdAndWait(new SmppPdu(operation ,NextCimdSequence()), ignoreDisconnect);
	}
	/// <summary>
	/// Sends and then takes packets off the queue until one answers this request. Unrelated packets
	/// are handed to HandleCimdPacket. A general error or nack clears waitingForResponse, which
	/// ends the loop and returns that packet. With ignoreDisconnect, a drop returns null. The
	/// finally block always clears the flag and wakes other waiters.
	/// </summary>
	SmppPdu SendCimdAndWait(SmppPdu packet, bool ignoreDisconnect){
		waitingForResponse=true;
		SmppPdu response = null;
		ResetSession4();
		SendCimdPacket(packet);
		lock(syncLock){
			try{
				while(waitingForResponse){
					response = NextCimdPacket( ignoreDisconnect);
					if(response != null){
						if(packet.IsResponseTo( response)){
							break;
						}
						HandleCimdPacket(response);
					}
				}
			}finally{
				waitingForResponse = false;
				ThreadWaiter.PulseAll(syncLock);
			}
		}
		return response;
	}
	/// <summary>
	/// Builds the packet bytes and first flushes any stray received bytes so the trail keeps its
	/// order. The trail shows a masked login when masking is on, while the real bytes are sent.
	/// </summary>
	void SendCimdPacket(SmppPdu packet){
		packet.Build();
		byte[] data = packet.ToArray();
		FlushNonPacketData();
		if(ShouldMaskPasswords() && packet.GetOperation() == CimdLogin){
			byte[] masked = MaskCimdPassword(data);
			OnPiTrail(DirectionOut, masked, masked.Length, packet.GetOperation(), packet.GetOperationName(),
			packet.GetErrorText(), packet.GetSequence());
		}else{
			OnPiTrail(DirectionOut, data, data.Length, packet.GetOperation(), packet.GetOperationName(),
			packet.GetErrorText(), packet.GetSequence());
		}
		SendBytes(data, 2);
	}
	/// <summary>
	/// Acts only when the buffer holds more than one byte and does not start with 0x02. Everything
	/// before the first 0x02, or the whole buffer when there is none, is traced as "Other Data" and
	/// removed.
	/// </summary>
	void FlushNonPacketData(){
		if(cimdBuffer.Length() > 1 && cimdBuffer.ByteAt(0) != 0x02){
			int index = 0;
			for(; index < cimdBuffer.Length(); index++){
				if(cimdBuffer.ByteAt(index) == 0x02){
					break;
				}
			}
			OnPiTrail(DirectionIn, cimdBuffer.Slice(0 ,index), index, -1, "Other Data","",-1);
			cimdBuffer.Remove(0, index);
		}
	}
	/// <summary>
	/// Works on a copy. It skips the first C string (the user id, written first by SendBind) and
	/// replaces each byte of the next string with '*' up to its terminator.
	/// </summary>
	byte[] MaskSmppPassword(byte[] packet){
		byte[] data = new byte[packet.Length];
		Asn1Support.ArrayUtil.Copy(packet, 0, data, 0, data.Length);
		PduBuffer reader = new PduBuffer(data);
		reader.ReadCString();
		while (reader.ReadByte() != 0){
			data[reader.Position()-1]  = 0x2a;//'*'
		}
		return data;
	}
	/// <summary>
	/// Works on a copy. After the first value and 3 more bytes, if the next byte is 58, each byte
	/// up to the next 0x09 is replaced with '*'.
	/// </summary>
	byte[] MaskCimdPassword(byte[] packet){
		byte[] data = new byte[packet.Length];
		Asn1Support.ArrayUtil.Copy(packet, 0, data, 0, data.Length);
		SmppPdu reader = new SmppPdu(data);
		reader.StringValue();
		reader.Skip(3);
		if(reader.ReadByte() == 58){
			while (reader.ReadByte() != 0x09){
				data[reader.Position()-1]  = 0x2a;//'*'
			}
		}
		return data;
	}
	/// <summary>
	/// Blocks until a packet is queued. If the link drops while waiting, it either returns null and
	/// clears waitingForResponse, or throws ErrorDisconnected. The head packet is removed in the
	/// finally block after being read.
	/// </summary>
	SmppPdu NextCimdPacket(bool ignoreDisconnect){
		SmppPdu packet;
		lock(syncLock){
			while(cimdPackets.Count == 0){
				WaitRemaining();
				if(! IsConnected()){
					if(ignoreDisconnect){
						waitingForResponse = false;
						packet = null;
						return packet;
					}else{
						throw new NativeException(ErrorDisconnected, "Server disconnected before responding.");
					}
				}
			}
			try{
				packet = (SmppPdu)cimdPackets[0];
				return packet;
			}finally{
				cimdPackets.RemoveAt(0);
			}
		}
	}
	/// <summary>
	/// Returns true when the packet was handled here (errors, incoming messages, status reports,
	/// alive checks), which keeps it out of the queue. Any other operation returns false so a
	/// waiting sender can receive it.
	/// </summary>
	bool HandleCimdPacket(SmppPdu packet){
		SmppPdu response = null;
		int operation = packet.GetOperation();
		switch(operation){
			case CimdGeneralError:
				waitingForResponse =false;
				OnError(new NativeException(ErrorProtocol, packet.GetErrorCode() + ": " + packet.GetErrorText()));
				break;
			case CimdNack:
				waitingForResponse =false;
				OnError(new NativeException(ErrorProtocol, "Nack error: " + packet.StringValue()));
				break;
			// Resets the coding, collects the message parameters and takes reference, count and
			// number from the last four header bytes when the byte before them is 0x03. It fires
			// MessageIn and replies, adding an error code from messageInError, or otherwise from
			// the listener.
			case CimdDeliverMessage:
				int partNumber = 0;
				int partCount = 0;
				int reference = 0;
				inDataCoding = 0;
				byte[] binaryData = null;
				while(packet.HasMoreParameters()){
					int parameter = packet.NextParameter();
					if(parameter == ParamDestinationAddress){
						inDestinationAddress = packet.StringValue();
					}else if(parameter == ParamOriginatingAddress){
						inSourceAddress = packet.StringValue();
					}else if(parameter == ParamServiceCentreTimestamp){
						inTimestamp = packet.StringValue();
					}else if(parameter == ParamUserDataHeader){
						byte[] udh = packet.BytesValue();
						if(udh != null && udh.Length >= 6 &&
						udh[udh.Length - 4] == 0x03){
							reference = udh[udh.Length - 3];
							partCount = udh[udh.Length - 2];
							partNumber = udh[udh.Length - 1];
						}
					}else if(parameter == ParamUserData){
						inMessage = packet.StringValue();
					}else if(parameter == ParamUserDataBinary){
						binaryData = packet.BytesValue();
					}else if(parameter == ParamProtocolIdentifier){
						inProtocolId = (byte)packet.IntValue();
					}else if(parameter == ParamDataCodingScheme){
						inDataCoding = (byte)packet.IntValue();
					}else{
						packet.SkipValue();
					}
				}
				// Binary user data replaces any text value, decoded as UTF-16 when the coding is
				// UCS2 and as plain bytes otherwise.
				if(binaryData != null){
					if(inDataCoding == DataCodingUcs2){
						inMessage = StringUtil.ToEncodedString(binaryData, "UTF-16");
					}else{
						inMessage = StringUtil.BytesToString(binaryData);
					}
				}
				int[] responseCode = new int[1];
				OnMessageIn(inSourceAddress, "", "", inMessage, partNumber, partCount,
				reference, inDestinationAddress, responseCode);
				response = packet.CreateResponse();
				if(messageInError != 0 || responseCode[0] != 0){
					int status = messageInError;
					messageInError = 0;
					if(status == 0){
						status = responseCode[0];
					}
					response.AddInt(ParamErrorCode, status);
				}
				SendCimdPacket(response);
				break;
			// Rebuilds the message id in the "address:timestamp" form used by submits and queries.
			// The leading space from the address step is removed by Trim.
			case CimdDeliverStatusReport:
				String finalDate = "";
				int statusCode=0;
				int errorCode=0;
				String messageId ="";
				while(packet.HasMoreParameters()){
					int parameter= packet.NextParameter();
					if(parameter== ParamDestinationAddress){
						messageId += " " + packet.StringValue();
					}else if(parameter== ParamServiceCentreTimestamp){
						messageId += ":" + packet.StringValue();
					}else if(parameter== ParamStatusCode){
						statusCode = packet.IntValue();
					}else if(parameter== ParamStatusErrorCode){
						errorCode = packet.IntValue();
					}else if(parameter== ParamDischargeTime){
						finalDate = packet.StringValue();
					}else{
						packet.SkipValue();
					}
				}
				OnMessageStatus(messageId.Trim(), statusCode, errorCode,  finalDate);

				response = packet.CreateResponse();
				if(messageInError != 0){
					response.AddInt(ParamErrorCode, messageInError);
					messageInError = 0;
				}
				SendCimdPacket(response);
				break;
			case CimdAlive:
				response = packet.CreateResponse();
				SendCimdPacket(response);
				break;
			default:
				return false;
		}
		return true;
	}
	/// <summary>
	/// Yields odd sequence numbers 1, 3, 5 … 255. Once the counter passes 128, it restarts at 1, so
	/// the value after 255 is 1 again.
	/// </summary>
	int NextCimdSequence(){
		if(sequenceNumber > 128 || sequenceNumber <1){
			sequenceNumber = 1;
		}
		return sequenceNumber++ * 2 -1; 
	}
	/// <summary>
	/// Invalid protocol values always throw. ProtocolAny accepts any valid value, and any other
	/// requirement needs an exact match.
	/// </summary>
	void CheckProtocol(int required){
		if(protocol < ProtocolAny || protocol >=ProtocolLimit){
			throw new NativeException(ErrorInvalidProtocol,"Invalid protocol.");
		}
		if(required ==  ProtocolAny){
			return;
		}
		if(protocol != required){
			throw new NativeException(ErrorInvalidProtocol,"This feature is not supported for current protocol.");
		}
	}
	int GetEsmClass(){
		return BuildEsmClass(0);
	}
	/// <summary>
	/// Combines mode bits 0 to 1, message type bits, ANSI features shifted to bits 3 to 4, and GSM
	/// features shifted to bits 6 to 7; a positive override replaces gsmFeatures. For example, mode
	/// 3, type 1, ANSI 0 and GSM 1 give 3 | 0x04 | 0x40 = 0x47.
	/// </summary>
	int BuildEsmClass(int gsmOverride){
		int gsm = gsmOverride > 0 ? gsmOverride
		: gsmFeatures;
		int esmClass = messageMode;
		int typeBits = esmClassModes[messageType];
		esmClass |= typeBits;
		esmClass |= ( ansiFeatures << 3);
		esmClass |= ( gsm << 6 );
		return esmClass;
	}
	/// <summary>
	/// Reverses BuildEsmClass and overwrites the outgoing settings: 0x47 gives GSM 1, ANSI 0, type
	/// 1 and mode 3. Type bits not found in esmClassModes leave messageType unchanged.
	/// </summary>
	void ParseEsmClass(int value){
		gsmFeatures = ( value & GsmFeaturesMask) >> 6;
		ansiFeatures= (value & AnsiFeaturesMask) >> 3;
		int typeBits = (value & MessageTypeMask);
		for(int i=0 ; i < esmClassModes.Length ;
		i++){
			if(typeBits == esmClassModes[i]){
				messageType = i;
				break;
			}
		}
		messageMode = (value & (MessageModeMask));
	}
	/// <summary>
	/// MC receipt goes in bits 0 to 1, SME acknowledgement in bits 2 to 3 and intermediate
	/// notification in bit 4. For example, 1, 2 and true give 1 | 8 | 16 = 25.
	/// </summary>
	byte GetRegisteredDelivery(){
		return (byte) (((byte)(mcReceipt & 0x03)) | 
		((byte)(smeAckReceipt & 0x03) << 2) |
		((byte)((intermediateNotification ? 1 : 0) << 4))) ;
	}
	/// <summary>
	/// Turns an SMPP command status into text for errors and the trail; unknown codes get a generic
	/// description.
	/// </summary>
	string DescribeStatus(int status){
		switch(status){
			case 0x0: return "no error";
			case 0x1: return "message length is invalid";
			case 0x2: return "command length is invalid";
			case 0x3: return "command id is invalid";
			case 0x4: return "invalid bind status";
			case 0x5: return "already bound";
			case 0x6: return "invalid priority value";
			case 0x7: return "invalid registered delivery value";
			case 0x8: return "MC error (system unavailable)";
			case 0xa: return "invalid source address";
			case 0xb: return "invalid destination address";
			case 0xc: return "invalid message id";
			case 0xd: return "bind operation failed";
			case 0xe: return "invalid password";
			case 0xf: return "invalid user id";
			case 0x11: return "cancel operation failed";
			case 0x13: return "replace operation failed";
			case 0x14: return "message queue full";
			case 0x15: return "invalid service type";
			case 0x33: return "invalid number of recipients";
			case 0x34: return "invalid distribution list name";
			case 0x40: return "invalid recipient type";
			case 0x42: return "submit with replace option invalid";
			case 0x43: return "invalid esm class";
			case 0x44: return "cannot submit to distribution list";
			case 0x45: return "submit operation failed";
			case 0x48: return "invalid source TON (Type Of Number)";
			case 0x49: return "invalid source NPI (Numbering Plan Indicator)";
			case 0x50: return "invalid destination TON (Type Of Number)";
			case 0x51: return "invalid destination NPI (Numbering Plan Indicator)";
			case 0x53: return "invalid system type";
			case 0x54: return "invalid replace if present value";
			case 0x55: return "invalid number of messages";
			case 0x58: return "message throttled (exceeded message limit)";
			case 0x61: return "invalid scheduled delivery value";
			case 0x62: return "invalid expiration date";
			case 0x63: return "invalid message id";
			case 100: return "receiver temporary application error (retry message)";
			case 101: return "receiver permanent application error (do not retry message)";
			case 102: return "receiver reject error (message rejected)";
			case 0x67: return "query operation failed";
			case 0xc0: return "error in TLV options";
			case 0xc1: return "TLV not allowed for this PDU";
			case 0xc2: return "invalid TLV length";
			case 0xc3: return "missing an expected TLV";
			case 0xc4: return "invalid TLV value";
			case 0xfe: return "delivery failure";
			case 0xff: return "unknown error";
			case 0x100: return "unauthorized use of service type";
			case 0x101: return "operation prohibited due to use";
			case 0x102: return "service type unavailable";
			case 0x103: return "service type denied due to use";
			case 0x104: return "invalid data coding scheme";
			case 0x105: return "invalid source address sub unit";
			case 0x106: return "invalid destination address sub unit";
			case 0x107: return "invalid broadcast frequency interval";
			case 0x108: return "invalid broadcast alias name";
			case 0x109: return "invalid broadcast area format";
			case 0x10A: return "invalid number of broadcast areas";
			case 0x10B: return "invalid broadcast content type";
			case 0x10C: return "invalid broadcast message class";
			case 0x10D: return "broadcast operation failed";
			case 0x10E: return "query broadcast operation failed";
			case 0x10F: return "cancel broadcast operation failed";
		}
		return "no error description available";
	}
	/// <summary>
	/// Clears the response bit before naming the command and then appends " Response"; for example,
	/// 4 | ResponseFlag gives "Submit SM Response".
	/// </summary>
	string DescribeCommand(int command){
		string name = "";
		bool isResponse = (command & ResponseFlag) == ResponseFlag;
		if(isResponse){
			command &= int.MaxValue;
		}
		switch(command){
			case 0x0: name = NameNoOperation; break;
			case 0x1: name = NameBindReceiver; break;
			case 0x2: name = NameBindTransmitter; break;
			case 0x3: name = NameQuerySm; break;
			case 0x4: name = NameSubmitSm; break;
			case 0x5: name = NameDeliverSm; break;
			case 0x6: name = NameUnbind; break;
			case 0x7: name = NameReplaceSm; break;
			case 0x8: name = NameCancelSm; break;
			case 0x9: name = NameBindTransceiver; break;
			case 0x15: name = NameEnquireLink; break;
			case 0x21: name = NameSubmitMulti; break;
			case 0x103: name = NameDataSm; break;
			default: name = "Unrecognized command"; break;
		}
		if(isResponse){
			name += " Response";
		}
		return name;
	}
	}
}
