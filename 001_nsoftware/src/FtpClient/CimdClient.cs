/*
 * Holds the configuration and message-encoding helpers for a short-message client session, built
 * on SessionBase. Public constants name error codes, bind modes, service types, codings, operation
 * and parameter numbers, and the fields behind them are reached through setters that check ranges
 * and throw OAuthException on bad input. Credential and version setters also refuse changes while
 * isBound is set. Recipients live in an ObjectList whose empty slots are filled on first read. The
 * static constructor builds two character tables that EncodeGsmChar, DecodeGsm7Bit and
 * EncodeGsm7Bit share to convert text to and from 7-bit GSM bytes.
 */
using System;
using System.Runtime;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

#pragma warning disable 1591

namespace FtpClient
{
	using FtpLogging;
	internal partial class CimdClient : SessionBase
	{
		/// <summary>
		/// Maps a 7-bit GSM code to a character code: the array index is the GSM byte and the
		/// element is the character. EncodeGsmChar searches it by value and DecodeGsm7Bit indexes
		/// it by byte.
		/// </summary>
		public static int[] GsmToSmppCharMap;
		/// <summary>
		/// Second table for characters that need the 27 escape byte: index is the byte after the
		/// escape, value is the character code, and 0 marks an unused slot.
		/// </summary>
		public static int[] GsmEscapeMap;
		/// <summary>
		/// Error codes 620 to 628 passed to OAuthException by the validating setters below.
		/// </summary>
		public const int ErrorNoResponse = 620;
		public const int ErrorConnected = 621;
		public const int ErrorBusy = 622;
		public const int ErrorInvalidValue = 623;
		public const int ErrorUnsupportedVersion = 624;
		public const int ErrorPartCount = 625;
		public const int ErrorProtocol = 626;
		public const int ErrorCannotAddRecipient = 627;
		public const int ErrorCannotRemoveRecipient = 628;
		public const int InterfaceVersion0 = 0;
		public const int InterfaceVersion4 = 4;
		public const int InterfaceVersion8 = 8;
		public const int InterfaceVersion10 = 10;
		/// <summary>
		/// Bind modes 0 to 2; BindModeCount is one past the last valid value and matches the upper
		/// bound SetBindMode enforces.
		/// </summary>
		public const int BindTransmitter = 0;
		public const int BindReceiver = 1;
		public const int BindTransceiver = 2;
		public const int BindModeCount = 3;
		public const int BindNotConfigured = 32;
		/// <summary>
		/// Values for an internal connection state.
		/// </summary>
		private const int StateUnknown = -1;
		private const int StateIdle = 0;
		private const int StateConnecting = 1;
		private const int StateConnected = 2;
		private int protocolVersion = 0;
		public const int TelematicRaw = 0;
		public const int TelematicUtf8 = 1;
		public const int TelematicUcs2 = 2;
		public static byte[] DefaultDataCoding;
		private bool isBound = false;
		public const int ServiceDefault = 0;
		public const int ServiceCmt = 1;
		public const int ServiceCpt = 2;
		public const int ServiceVmn = 3;
		public const int ServiceVma = 4;
		public const int ServiceWap = 5;
		public const int ServiceUssd = 6;
		public const int ServiceCbs = 7;
		public static string[] ServiceTypes;
		private int serviceType2 = 0;
		public const int NetworkFeatureNone = 0;
		public const int NetworkFeaturePrepaid = 1;
		public const int NetworkFeatureVoiceMail = 2;
		public const int NetworkFeatureNotifyAttempts = 3;
		public const int NetworkFeatureDeliveryNotification = 4;
		public const int NetworkFeatureConcatenation = 5;
		public const int NetworkFeatureIpAddress = 6;
		private int sequenceCounter = 0;
		private int messageFormat = 0;
		/// <summary>
		/// Data coding numbers.
		/// </summary>
		public const int CodingDefault = 0;
		public const int CodingIa5 = 1;
		public const int CodingLatin1 = 3;
		public const int CodingBinary = 4;
		public const int CodingCyrillic = 6;
		public const int CodingUcs2 = 8;
		public const int CodingPictogram = 9;
		public const int CodingIso2022Jp = 10;
		public const int CodingKsc5601 = 14;
		public const int CodingExtended = 18;
		/// <summary>
		/// Recipient ceiling; AddRecipientWithLimit compares against the literal 255, which equals
		/// this value.
		/// </summary>
		private const int MaxRecipients = 255;
		public const int SessionIdle = 0;
		public const int SessionBound = 1;
		public static int[] SupportedVersions;
		public const int ModeListen = 0;
		public const int ModeConnect = 1;
		public const int ModeBind = 2;
		public const int ModeRebind = 3;
		private int encodingBits = 0;
		/// <summary>
		/// Shared upper bound (inclusive) for SetMcReceipt, SetSmeAckReceipt and
		/// SetMessagePriority, so each accepts 0 to 3.
		/// </summary>
		private const int MaxReceiptValue = 3;
		public const int MessageModeDefault = 0;
		public const int MessageModeDatagram = 1;
		public const int MessageModeForward = 2;
		public static int[] SpeedTable;
		private int messageType = 0;
		private const int SpeedMask = 36;
		public const int MessageTypeNormal = 0;
		public const int MessageTypeDeliveryAck = 1;
		public const int MessageTypeUserAck = 2;
		public const int MessageTypeConversation = 3;
		private int deliveryMode = 0;
		private const int ModeMask = 24;
		public const int GsmFeatureNone = 0;
		public const int GsmFeatureUdhi = 1;
		public const int GsmFeatureReplyPath = 2;
		public const int GsmFeatureUdhiReplyPath = 3;
		private int sessionMode = 0;
		private const int GsmFeatureMask = 192;
		public const int ProtocolNone = 0;
		public const int ProtocolSmpp = 1;
		public const int ProtocolShortMessage = 2;
		public const int ProtocolBoth = 3;
		private int priority = 0;
		public const int AckNone = 0;
		public const int AckUser = 1;
		public const int AckDelivery = 2;
		public const int AckBoth = 3;
		private int registeredDelivery = 0;
		private bool replaceIfPresent = false;
		public const int RoutingNone = 0;
		public const int RoutingOffNet = 1;
		public const int RoutingOnNet = 2;
		public const int RoutingMapped = 3;
		private int serverVersion = 0;
		private const int OptionalDestSubaddress = 0;
		private const int OptionalMsMsgWaitFacilities = 1;
		private const int OptionalAlertOnDelivery = 2;
		private const int OptionalMsStatus = 3;
		private const int OptionalHgmlcStatus = 4;
		private const int OptionalVgmlcStatus = 5;
		private const int OptionalServingNetwork = 6;
		private const int OptionalMscAddress = 7;
		private const int OptionalVendorId = 8;
		private const int OptionalVendorName = 9;
		private const int OptionalOwner = 10;
		private const int OptionalLcsIndicator = 11;
		private const int OptionalCallingNumber = 12;
		private const int OptionalCalledNumber = 13;
		private const int OptionalStartupOption = 14;
		private int encodingMode = 0;
		/// <summary>
		/// Byte offsets of four consecutive 4-byte header fields; HeaderSize is their total, 4 × 4
		/// = 16.
		/// </summary>
		private const int HeaderOffsetLength = 0;
		private const int HeaderOffsetCommand = 4;
		private const int HeaderOffsetStatus = 8;
		private const int HeaderOffsetSequence = 12;
		private const int HeaderSize = 16;
		private int reservedValue = 0;
		private CimdPacket currentPdu;
		private int recipientCounter = 0;
		private int sentCounter = 0;
		private int processCounter = 0;
		private const int GsmFeatureBit = 16;
		private const int OrderSequential = 0;
		private const int OrderRandom = 1;
		private const int OrderReserved = 2;
		private int sendOrder = 0;
		private bool busy;
		private int currentCommand = 0;
		private static byte[] ReservedBuffer;
		private const int DirectionEsmeToMc = 0;
		private const int DirectionInbound = 1;
		private const int DirectionSmeToMc = 2;
		private const int DirectionMcToEsme = 3;
		private int bindMode;
		/// <summary>
		/// Command identifiers; a response carries the same identifier with ResponseBit set.
		/// </summary>
		private const int CommandGenericNack = 0;
		private const int CommandBindReceiver = 1;
		private const int CommandBindTransmitter = 2;
		private const int CommandQuerySm = 3;
		private const int CommandSubmitSm = 4;
		private const int CommandDeliverSm = 5;
		private const int CommandUnbind = 6;
		private const int CommandReplaceSm = 7;
		private const int CommandCancelSm = 8;
		private const int CommandBindTransceiver = 9;
		private const int CommandEnquireLink = 21;
		private const int CommandSubmitMulti = 33;
		private const int CommandDataSm = 259;
		/// <summary>
		/// The top bit of a 32-bit int (0x80000000), written as int.MinValue because the constant
		/// is signed.
		/// </summary>
		private const int ResponseBit = -2147483648;
		/// <summary>
		/// Display names matching the command identifiers above.
		/// </summary>
		private const string NoOperationName = "No Operation";
		private const string BindReceiverName = "Bind As Receiver";
		private const string BindTransmitterName = "Bind As Transmitter";
		private const string QuerySmName = "Query SM";
		private const string SubmitSmName = "Submit SM";
		private const string DeliverSmName = "Deliver SM";
		private const string UnbindName = "Unbind";
		private const string ReplaceSmName = "Replace SM";
		private const string CancelSmName = "Cancel SM";
		private const string BindTransceiverName = "Bind As Transceiver";
		private const string EnquireLinkName = "Enquire Link";

		private const string SubmitMultiName = "Submit Multi";
		private const string DataSmName = "Data SM";
		private const int FlagOff = 0;
		private const int FlagOn = 1;
		private const int DefaultOffset = 0;
		/// <summary>
		/// Field identifiers.
		/// </summary>
		private const int FieldPayload = 0;
		private const int FieldReceiverAddress = 1;
		private const int FieldOriginalReceiver = 2;
		private const int FieldUcs2 = 3;
		private const int FieldEms8Bit = 4;
		private const int FieldEms7Bit = 5;
		private const int FieldEmsMultilingual = 6;
		private const int FieldEmsCharCount = 7;
		private const int FieldWaitIndication = 8;
		private const int FieldWaitType = 10;
		private const int FieldWaitCount = 11;
		private const int FieldOriginalRecipient = 12;
		private const int FieldSegmentNumber = 13;
		private const int FieldSarMsgRefNum = 14;
		private const int FieldSarTotalSegments = 15;
		private const int FieldSarSegmentSeqnum = 17;
		private const int FieldReceiptState = 18;
		private const int FieldPayloadType = 19;
		private const int FieldOverWap = 20;
		private const int FieldSourcePort = 21;
		private const int FieldSessionAbortReason = 51;
		private const int FieldSendResult = 52;
		private const int FieldUssdType = 64;
		private const int FieldUssdOperation = 66;
		private const int FieldUssdReceiverType = 67;
		private const int FieldWdpUdh = 68;
		private const int FieldIdpUdh = 69;
		private const int FieldAriUdh = 72;
		private const int FieldCharMap = 73;
		private const int FieldConversionError = 80;
		private const int FieldUserOptions = 81;
		private const int FieldContentType = 83;
		private const int FieldCommandStatus = 84;
		private const int FieldUssdServiceOp = 85;
		private const int FieldSmsChar = 88;
		private const int FieldSmsCharTableSize = 97;
		private const int FieldSmscUdh = 98;
		private const int FieldToSmscUdh = 99;
		private const int FieldSmscHeaderType = 100;
		private const int FieldLastRecipientRead = 101;
		private const int FieldQueryStatus = 102;
		private const int FieldMessageState = 103;
		private const int FieldTruncation = 192;
		private const int FieldMessageClass = 193;
		private const int FieldConnectionUsed = 194;
		private const int FieldListeningPort = 195;
		private const int FieldPortNumber = 196;
		private const int DeliveryFailureStatus = 254;
		private const int FieldInvalidMode = 255;
		private const int FieldMissingService = 256;
		private const int LanInit = 257;
		private const int LanPayload = 258;
		private const int LanConfig = 259;
		private const int LanResult = 260;
		private const int LanSend = 261;
		private const int LanReceive = 262;
		private const int LanError = 263;
		private const int UssdGsmCode = 264;
		private const int UssdMsp = 265;
		private const int MapAsciiEncoding = 266;
		private const int MapSmsEncoding = 267;
		private const int MapConcatenation = 268;
		private const int MapSarConcatenation = 269;
		private const int MapUdhConcatenation = 270;
		private const int MapRefNumIncrement = 271;
		/// <summary>
		/// Defaults for maxPartSize and maxShortPartSize further down.
		/// </summary>
		private const int GsmMaxMessageLength = 140;
		private const int AnsiMaxMessageLength = 160;
		/// <summary>
		/// Operation codes.
		/// </summary>
		public const int OpLogin = 1;
		public const int OpLogout = 2;
		public const int OpSubmit = 3;
		public const int OpEnquireStatus = 4;
		public const int OpDeliveryRequest = 5;
		public const int OpCancel = 6;
		public const int OpDeliverMessage = 20;
		public const int OpDeliverStatusReport = 23;
		public const int OpSet = 8;
		public const int OpGet = 9;
		public const int OpAlive = 40;
		public const int OpGeneralError = 98;
		public const int OpNack = 99;
		/// <summary>
		/// Parameter numbers.
		/// </summary>
		public const int ParamUserIdentity = 10;
		public const int ParamPassword = 11;
		public const int ParamSubaddress = 12;
		public const int ParamDestinationAddress = 21;
		public const int ParamOriginatingAddress = 23;
		public const int AddressTag = 30;
		public const int ParamDataCodingScheme = 32;
		public const int ParamUserData = 33;
		public const int ParamUserDataBinary = 34;
		public const int ParamMoreMessages = 44;
		public const int AddressParam = 50;
		public const int ParamValidityAbsolute = 51;
		public const int ParamProtocolIdentifier = 52;
		public const int ShortMessageParam = 53;
		public const int LongMessageParam = 54;
		public const int ParamReplyPath = 56;
		public const int ParamStatusReportRequest = 59;
		public const int TimeoutSeconds = 60;
		public const int ParamCancelMode = 61;
		public const int ParamServiceCentreTimestamp = 62;
		public const int ParamStatusCode = 63;
		public const int ParamStatusErrorCode = 67;
		public const int ParamErrorCode = 900;
		public const int ParamErrorText = 901;
		private const int UdhLength = 6;
		private byte sourceTon;
		private byte sourceNpi;
		private byte destTon;
		private byte destNpi;
		private byte esmClass;
		private byte protocolId;
		private byte priorityFlag;
		private byte registeredDeliveryFlag;
		private bool replaceFlag;
		private byte dataCodingScheme;
		private byte smDefaultMsgId;
		private int messageLength;
		private bool moreMessages;
		private int concatMode;
		private int sequenceNumber;
		private int partCount;
		private int partIndex;
		/// <summary>
		/// Runs once before any member is used, so both character tables are ready before
		/// EncodeGsmChar or the decode and encode helpers run.
		/// </summary>
		static CimdClient()
		{
			GsmToSmppCharMap = new int[]{64, 163, 36, 165, 232, 233, 249, 236, 242,
											199, 10, 216, 248, 13, 197, 229, 916, 95, 934, 915,
											923, 937, 928, 936, 931, 920, 926, 27, 198, 230, 223,
											201, 32, 33, 34, 35, 164, 37, 38, 39,
											40, 41, 42, 43, 44, 45, 46, 47, 48,
											49, 50, 51, 52, 53, 54, 55, 56, 57,
											58, 59, 60, 61, 62, 63, 161, 65, 66,
											67, 68, 69, 70, 71, 72, 73, 74, 75,
											76, 77, 78, 79, 80, 81, 82, 83, 84,
											85, 86, 87, 88, 89, 90, 196, 214, 209,
											220, 167, 191, 97, 98, 99, 100, 101, 102,
											103, 104, 105, 106, 107, 108, 109, 110, 111,
											112, 113, 114, 115, 116, 117, 118, 119, 120,
											121, 122, 228, 246, 241, 252, 224};
			// Every slot starts at 0; only the indexes assigned below become valid escape codes.
			GsmEscapeMap = new int[128];
			DefaultDataCoding = new byte[]{80, 52, 51};
			ServiceTypes = new string[]{"", "CMT", "CPT", "VMN", "VMA", "WAP", "USSD", "CBS"};
			SupportedVersions = new int[]{1, 2};
			SpeedTable = new int[]{0, 4, 32};
			ReservedBuffer = new byte[4];
			GsmEscapeMap[10] = 12;
			GsmEscapeMap[13] = 512;
			GsmEscapeMap[20] = 94;
			GsmEscapeMap[27] = 142;
			GsmEscapeMap[40] = 123;
			GsmEscapeMap[41] = 125;
			GsmEscapeMap[47] = 92;
			GsmEscapeMap[60] = 91;
			GsmEscapeMap[61] = 126;
			GsmEscapeMap[62] = 93;
			GsmEscapeMap[64] = 124;
			GsmEscapeMap[101] = 8364;
		}
		/// <summary>
		/// Returns one byte, the table index, when ch is in GsmToSmppCharMap, or the pair {27,
		/// index} when ch is in GsmEscapeMap. The plain table is searched first, so a code found in
		/// both gets the shorter form. For example, a ch equal to GsmEscapeMap[40] yields {27, 40}.
		/// With no match it returns Defaults.Standard, and EncodeGsm7Bit treats a null or empty
		/// result as unencodable.
		/// </summary>
		public static byte[] EncodeGsmChar(int ch) {
			for (int index = 0; index < GsmToSmppCharMap.Length; index++)
			{
				if (ch == GsmToSmppCharMap[index])
					return new byte[]{(byte) (index & 0xff)};
			}
			for (int escapeIndex = 0; escapeIndex < GsmEscapeMap.Length; escapeIndex++)
			{
				// The > 0 test keeps the zero-filled unused slots from matching a character code
				// of 0.
				if (GsmEscapeMap[escapeIndex] > 0 && ch == GsmEscapeMap[escapeIndex])
					return new byte[]{27, (byte) (escapeIndex & 0xff)};
			}
			return Defaults.Standard;
		}

		private string userId = "";
		private string password = "";
		private int smppVersion = 1;
		private string systemType = "";
		private int connectMode = 1;
		private int sessionState = 1;
		private ObjectList recipients = new ObjectList();
		private string sourceValue = "";
		private string destinationValue = "";
		private string host = "";
		private int messagePriority = 1;
		private bool isConnected = true;
		private const int VisibilityDefault = 0;
		private const int VisibilityHidden = 1;
		private const int VisibilityUnconfigured = 2;
		private string shortMessageValue = "";
		private byte[] sessionKey = Defaults.Standard;
		private byte[] sessionIv = Defaults.Standard;
		private byte[] sessionBuffer = new byte[16];
		private int nextSlot = 1;
		private bool bigEndian = true;
		private string addressRange = "";
		private string serviceType = "";
		private string destinationAddress = "";
		private string destinationAddress2 = "";
		private string scheduledTime = "";
		private string validityPeriod = "";
		private string shortMessage = "";
		private string messagePayload = "";
		private string messageId = "";
		private string finalDate = "";
		private bool autoAck = true;
		private byte[] rawPdu = Defaults.Standard;
		private ByteCollector headerInfo = new ByteCollector();
		private ObjectList outQueue = new ObjectList();
		private string lastResponse = "";
		private int maxPartSize = GsmMaxMessageLength;
		private int maxShortPartSize = AnsiMaxMessageLength;
		private string charsetName = "";
		private bool useDefaultAlphabet = true;
		private bool closing = false;
		private int trailFormat = 0;
		private bool isListening = false;
		private bool listenerActive = false;
		private SmppEventSink eventSink = null;
		/// <summary>
		/// Any OAuthException from ResetSession is swallowed, so construction always goes on to
		/// capture the sink.
		/// </summary>
		public CimdClient(object sink, object context) : base(sink, context)
		{
			try
			{
				ResetSession();
			}
			catch (OAuthException)
			{
			}
			// The typed sink is kept only when the object is an SmppEventSink; otherwise eventSink
			// stays null while the base class still receives the sink.
			if (sink is SmppEventSink)
			{
				this.eventSink = (SmppEventSink)sink;
			}
		}
		/// <summary>
		/// When the handler is not an SmppEventSink, the previous typed sink is left in place, but
		/// the base class is always given the new handler.
		/// </summary>
		public override void SetEventHandler(object handler)
		{
			if (handler is SmppEventSink)
			{
				this.eventSink = (SmppEventSink)handler;
			}
			base.SetEventHandler(handler);
		}
		/// <summary>
		/// True until busy is set; busy defaults to false.
		/// </summary>
		public bool IsIdle()
		{
			return !this.busy;
		}
		/// <summary>
		/// Throws ErrorConnected (621) while bound; otherwise stores the value as given, including
		/// null.
		/// </summary>
		public void SetUserId(string value)
		{
			if (this.isBound == true)
				throw new OAuthException(ErrorConnected, "You cannot change UserId while connected.");
			this.userId = value;
		}
		public string GetUserId()
		{
			return this.userId;
		}
		public void SetPassword(string value)
		{
			if (this.isBound == true)
				throw new OAuthException(ErrorConnected, "You cannot change Password while connected.");
			this.password = value;
		}
		public string GetPassword()
		{
			return this.password;
		}
		/// <summary>
		/// Host and port are held by the base class; these methods only forward to it.
		/// </summary>
		public void SetConnectionHost(string value)
		{
			this.SetConnectionHostCore(value);
		}
		public string GetConnectionHost()
		{
			return this.GetConnectionHostCore();
		}
		public void SetConnectionPort(int value)
		{
			this.SetConnectionPortCore(value);
		}
		public int GetConnectionPort()
		{
			return this.GetConnectionPortCore();
		}
		/// <summary>
		/// Accepts 0 to 2 inclusive and throws code 202 for anything else, for example 3.
		/// </summary>
		public void SetBindMode(int value)
		{
			if (value < 0 || value >= 3)
			{
				throw new OAuthException(202, "BindMode must be between 0 and 2.");
			}
			this.bindMode = value;
		}
		public int GetBindMode()
		{
			return this.bindMode;
		}
		/// <summary>
		/// Passing false always selects transmitter mode, even when the current mode is
		/// transceiver.
		/// </summary>
		public void SetReceiverMode(bool value)
		{
			if (value)
				this.bindMode = BindReceiver;
			else
				this.bindMode = BindTransmitter;
		}
		/// <summary>
		/// True only for the exact receiver mode, so a transceiver binding returns false.
		/// </summary>
		public bool IsReceiverMode()
		{
			return this.bindMode == BindReceiver;
		}
		/// <summary>
		/// Passing false falls back to transmitter mode, not to the previous mode.
		/// </summary>
		public void SetTransceiverMode(bool value)
		{
			if (value)
				this.bindMode = BindTransceiver;
			else
				this.bindMode = BindTransmitter;
		}
		public bool IsTransceiverMode()
		{
			return this.bindMode == BindTransceiver;
		}
		/// <summary>
		/// The bound check runs first, so while bound even a valid value throws ErrorConnected
		/// rather than being range-checked.
		/// </summary>
		public void SetSmppVersion(int value)
		{
			if (this.isBound == true)
				throw new OAuthException(ErrorConnected, "You cannot change SMPPVersion while connected.");
			// Accepts 0, 1 and 2; for example 3 throws ErrorUnsupportedVersion (624).
			if (value < 0 || value > 2)
				throw new OAuthException(ErrorUnsupportedVersion, "Unsupported SMPPVersion.");
			this.smppVersion = value;
		}
		public int GetSmppVersion()
		{
			return this.smppVersion;
		}
		/// <summary>
		/// Stored in the priority field, not in messagePriority; for example 4 throws
		/// ErrorInvalidValue with the text "between 0 and 3."
		/// </summary>
		public void SetMcReceipt(int value)
		{
			if (value < 0 || value > MaxReceiptValue)
			{
				string message = "MC receipt must be between 0 and " + System.Convert.ToString(MaxReceiptValue) + ".";
				throw new OAuthException(ErrorInvalidValue, message);
			}
			this.priority = value;
		}
		public int GetMcReceipt()
		{
			return this.priority;
		}
		/// <summary>
		/// Range 0 to 3; the value is stored in registeredDelivery.
		/// </summary>
		public void SetSmeAckReceipt(int value)
		{
			if (value < 0 || value > MaxReceiptValue)
			{
				string message = "SME acknowledgement receipt must be between 0 and " + System.Convert.ToString(MaxReceiptValue) + ".";
				throw new OAuthException(ErrorInvalidValue, message);
			}
			this.registeredDelivery = value;
		}
		public int GetSmeAckReceipt()
		{
			return this.registeredDelivery;
		}
		public void SetReplaceIfPresent(bool value)
		{
			this.replaceIfPresent = value;
		}
		public bool GetReplaceIfPresent()
		{
			return this.replaceIfPresent;
		}
		public void SetSourceAddress(string value)
		{
			this.sourceValue = value;
		}
		public string GetSourceAddress()
		{
			return this.sourceValue;
		}
		/// <summary>
		/// Stores into destinationValue, which is separate from the destinationAddress field read
		/// by GetDestinationAddressField.
		/// </summary>
		public void SetDestinationAddress(string value)
		{
			this.destinationValue = value;
		}
		public string GetDestinationAddress()
		{
			return this.destinationValue;
		}
		/// <summary>
		/// Same 0 to 3 check as the receipt setters, but kept in its own messagePriority field,
		/// which starts at 1.
		/// </summary>
		public void SetMessagePriority(int value)
		{
			if (value < 0 || value > MaxReceiptValue)
			{
				string message = "Message Priority must be between 0 and " + System.Convert.ToString(MaxReceiptValue) + ".";
				throw new OAuthException(ErrorInvalidValue, message);
			}
			this.messagePriority = value;
		}
		public int GetMessagePriority()
		{
			return this.messagePriority;
		}
		public string GetShortMessageValue()
		{
			return this.shortMessageValue;
		}
		/// <summary>
		/// Stores the number itself; the string returned by GetServiceTypeName comes from the
		/// separate serviceType field.
		/// </summary>
		public void SetServiceType(int value)
		{
			if (value < ServiceDefault || value > ServiceTypes.Length)
			{
				string message = "Service type must be between 0 and " + System.Convert.ToString(ServiceTypes.Length) + ".";
				throw new OAuthException(ErrorInvalidValue, message);
			}
			this.serviceType2 = value;
		}
		public int GetServiceType()
		{
			return this.serviceType2;
		}
		/// <summary>
		/// Checks value.Length, which counts UTF-16 characters; a null value throws
		/// NullReferenceException before the check.
		/// </summary>
		public void SetSystemType(string value)
		{
			if (value.Length > 12)
			{
				string message = "System type cannot be longer than 12 bytes.";
				throw new OAuthException(ErrorInvalidValue, message);
			}
			this.systemType = value;
		}
		public string GetSystemType()
		{
			return this.systemType;
		}
		/// <summary>
		/// Returns the live element from the list; EnsureRecipient guarantees that it is not null.
		/// </summary>
		public DestinationAddress GetRecipient(int index)
		{
			this.EnsureRecipient(index);
			return (DestinationAddress)this.recipients[index];
		}
		/// <summary>
		/// Throws 202 when index is outside 0 to Count−1, and replaces a null slot with an empty
		/// DestinationAddress so later reads find an object.
		/// </summary>
		internal void EnsureRecipient(int index)
		{
			if (index < 0 || index >= this.recipients.Count)
			{
				throw new OAuthException(202, "Invalid SMPPRecipientIndex.");
			}
			if (this.recipients[index] == null)
				this.recipients.SetItem(new DestinationAddress(), index);
		}
		/// <summary>
		/// Returns the list itself, so callers that change it change this session's recipients.
		/// </summary>
		public ObjectList GetRecipients()
		{
			return this.recipients;
		}
		/// <summary>
		/// No count limit or null check here, unlike AddRecipientWithLimit.
		/// </summary>
		public void AddRecipient(DestinationAddress recipient)
		{
			this.recipients.Add(recipient);
		}
		/// <summary>
		/// Forwards straight to ObjectList.RemoveAt without the index check used by
		/// EnsureRecipient.
		/// </summary>
		public void RemoveRecipient(int index)
		{
			this.recipients.RemoveAt(index);
		}
		/// <summary>
		/// Replaces the whole list with one recipient whose type is ServiceDefault (0).
		/// </summary>
		public void SetSingleRecipient(string address)
		{
			this.recipients.Clear();
			this.recipients.Add(new DestinationAddress(address, ServiceDefault));
		}
		/// <summary>
		/// Throws 202 when the recipient list is empty, because GetRecipient(0) checks the index.
		/// </summary>
		public string GetFirstRecipientAddress()
		{
			return this.GetRecipient(0).GetAddress();
		}
		/// <summary>
		/// Bounds are MessageModeDefault (0) and ProtocolBoth (3); the value is stored in
		/// encodingBits.
		/// </summary>
		public void SetMessageMode(int value)
		{
			if (value < MessageModeDefault || value > ProtocolBoth)
			{
				string message = "MessageMode must be between 0 and " + System.Convert.ToString(ProtocolBoth) + ".";
				throw new OAuthException(ErrorInvalidValue, message);
			}
			this.encodingBits = value;
		}
		public int GetMessageMode()
		{
			return this.encodingBits;
		}
		/// <summary>
		/// Upper bound is MessageTypeUserAck (2), so MessageTypeConversation (3) is rejected with
		/// ErrorInvalidValue.
		/// </summary>
		public void SetMessageType(int value)
		{
			if (value < 0 || value > MessageTypeUserAck)
			{
				string message = "MessageType must be between 0 and " + System.Convert.ToString(MessageTypeUserAck) + ".";
				throw new OAuthException(ErrorInvalidValue, message);
			}
			this.messageType = value;
		}
		public int GetMessageType()
		{
			return this.messageType;
		}
		public int GetGsmSpecificFeatures()
		{
			return this.sessionMode;
		}
		/// <summary>
		/// Accepts GsmFeatureNone through GsmFeatureUdhiReplyPath (0 to 3); stored in sessionMode.
		/// </summary>
		public void SetGsmSpecificFeatures(int value)
		{
			if (value < GsmFeatureNone || value > GsmFeatureUdhiReplyPath)
			{
				string message = "GSMSpecificFeatures must be between 0 and " + System.Convert.ToString(GsmFeatureUdhiReplyPath) + ".";
				throw new OAuthException(ErrorInvalidValue, message);
			}
			this.sessionMode = value;
		}
		public int GetAnsiSpecificFeatures()
		{
			return this.deliveryMode;
		}
		/// <summary>
		/// Range 0 to 3 written as literals; stored in deliveryMode.
		/// </summary>
		public void SetAnsiSpecificFeatures(int value)
		{
			if (value < 0 || value > 3)
			{
				string message = "ANSISpecificFeatures must be between 0 and " + System.Convert.ToString(3) + ".";
				throw new OAuthException(ErrorInvalidValue, message);
			}
			this.deliveryMode = value;
		}
		/// <summary>
		/// Accepts 0 to 2, so ProtocolBoth (3) is rejected; stored in trailFormat.
		/// </summary>
		public void SetPduFormat(int value)
		{
			if (value < ProtocolNone || value > ProtocolShortMessage)
			{
				string message = "PDUFormat must be between 0 and " + System.Convert.ToString(ProtocolShortMessage) + ".";
				throw new OAuthException(ErrorInvalidValue, message);
			}
			this.trailFormat = value;
		}
		/// <summary>
		/// A host of "localhost" in any letter case is resolved through ResolveLocalAddress; any
		/// other value is returned exactly as stored.
		/// </summary>
		public string GetLocalHostAddress()
		{
			if (StringUtil.EqualsIgnoreCase(this.host, "localhost"))
				return this.ResolveLocalAddress();
			return this.host;
		}
		/// <summary>
		/// Null becomes "", so host never holds null once set.
		/// </summary>
		public void SetHost(string value)
		{
			this.host = (value == null ? "" : value);
		}
		public string GetAddressRange()
		{
			return this.addressRange;
		}
		public void SetAddressRange(string value)
		{
			this.addressRange = value;
		}
		/// <summary>
		/// This setter and the plain accessors after it store and return values with no range or
		/// bound checks.
		/// </summary>
		public int GetSequenceCounter()
		{
			return this.sequenceCounter;
		}
		public void SetSequenceCounter(int value)
		{
			this.sequenceCounter = value;
		}
		public int GetConnectMode()
		{
			return this.connectMode;
		}
		public void SetConnectMode(int value)
		{
			this.connectMode = value;
		}
		public int GetMessageFormat()
		{
			return this.messageFormat;
		}
		public void SetMessageFormat(int value)
		{
			this.messageFormat = value;
		}
		public int GetSessionState()
		{
			return this.sessionState;
		}
		public void SetSessionState(int value)
		{
			this.sessionState = value;
		}
		public int GetEncodingMode()
		{
			return this.encodingMode;
		}
		public void SetEncodingMode(int value)
		{
			this.encodingMode = value;
		}
		public int GetServerVersion()
		{
			return this.serverVersion;
		}
		public void SetServerVersion(int value)
		{
			this.serverVersion = value;
		}
		public string GetServiceTypeName()
		{
			return this.serviceType;
		}
		/// <summary>
		/// Read-only accessors for the message fields; none of the methods in this class body
		/// assign them.
		/// </summary>
		public byte GetSourceTon()
		{
			return this.sourceTon;
		}
		public byte GetSourceNpi()
		{
			return this.sourceNpi;
		}
		public string GetDestinationAddressField()
		{
			return this.destinationAddress;
		}
		public byte GetDestTon()
		{
			return this.destTon;
		}
		public byte GetDestNpi()
		{
			return this.destNpi;
		}
		public string GetDestinationAddress2()
		{
			return this.destinationAddress2;
		}
		public byte GetEsmClass()
		{
			return this.esmClass;
		}
		public byte GetProtocolId()
		{
			return this.protocolId;
		}
		public byte GetPriorityFlag()
		{
			return this.priorityFlag;
		}
		public string GetScheduledTime()
		{
			return this.scheduledTime;
		}
		public string GetValidityPeriod()
		{
			return this.validityPeriod;
		}
		public byte GetRegisteredDeliveryFlag()
		{
			return this.registeredDeliveryFlag;
		}
		public bool GetReplaceFlag()
		{
			return this.replaceFlag;
		}
		public byte GetDataCodingScheme()
		{
			return this.dataCodingScheme;
		}
		public byte GetSmDefaultMsgId()
		{
			return this.smDefaultMsgId;
		}
		public string GetShortMessage()
		{
			return this.shortMessage;
		}
		public int GetProtocolVersion()
		{
			return this.protocolVersion;
		}
		public void SetProtocolVersion(int value)
		{
			this.protocolVersion = value;
		}
		public bool IsListening()
		{
			return this.isListening;
		}
		public void SetListening(bool value)
		{
			this.isListening = value;
		}
		/// <summary>
		/// Adds only while fewer than 255 recipients are held; for example, the 256th call throws
		/// ErrorInvalidValue and leaves the list unchanged.
		/// </summary>
		public void AddRecipientWithLimit(int type, string address)
		{
			DestinationAddress recipient;
			if (this.recipients.Count < 255)
			{
				recipient = new DestinationAddress(address, type);
				this.recipients.Add(recipient);
			}
			else
			{
				string message = "Cannot add recipient: already reached max recipient count.";
				throw new OAuthException(ErrorInvalidValue, message);
			}
		}
		/// <summary>
		/// Works on a copy of the range. Each byte is masked to 7 bits and mapped through
		/// GsmToSmppCharMap, and a 27 makes the next byte index GsmEscapeMap instead. For example,
		/// bytes {27, 40} decode to the single character (char)GsmEscapeMap[40].
		/// </summary>
		private static string DecodeGsm7Bit(byte[] data, int offset, int length, int padding, bool packed)
		{
			byte[] bytes = StringUtil.CopyRange(data, offset, length);
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			for (int i = 0; i < bytes.Length; i++)
			{
				byte b = (byte)(bytes[i] & 0x7F);
				// The escape byte uses up the byte after it; if the escape is the last byte, the
				// loop ends and the escape adds nothing to the output.
				if (b == 27)
				{
					i++;
					if (i >= bytes.Length)
						break;
					b = (byte)(bytes[i] & 0x7F);
					// An escape index whose slot is 0 appends character 0.
					int escaped = GsmEscapeMap[b];
					builder.Append((char)escaped);
				}
				else
				{
					int mapped = GsmToSmppCharMap[b];
					builder.Append((char)mapped);
				}
			}
			return (builder.ToString());
		}
		/// <summary>
		/// Encodes at most count characters from start, stopping at the end of text if that comes
		/// first, and reports through consumed[0] how many characters were taken. When pack is
		/// false and maxBytes &gt; 0, output is capped at maxBytes. When pack is true, the unpacked
		/// bytes, padding, maxBytes and consumed are handed to PackSeptets.
		/// </summary>
		private static byte[] EncodeGsm7Bit(string text, int start, int count, int padding, int maxBytes, int[] consumed, bool pack)
		{
			// Each character encodes to at most two bytes, so count × 2 bytes always holds the
			// unpacked output.
			byte[] buffer = new byte[count * 2];
			int length = 0;
			int pos = start;
			// Reset before the loop so the count reflects only this call.
			consumed[0] = 0;
			for (; pos < text.Length && pos < start + count; pos++)
			{
				byte[] encoded = EncodeGsmChar(text[pos]);
				// An unencodable character aborts the whole call with OAuthException; no partial
				// result is returned.
				if (encoded == null || encoded.Length == 0)
					throw new OAuthException("Cannot encode char in 7 bits:" + (text[pos]));
				// The cap is applied to whole characters, so an escape pair is never split. For
				// example, with maxBytes 3, two single-byte characters followed by an escaped one
				// give length 2 + 2 = 4 > 3, so the loop stops with consumed 2 and a 2-byte
				// result.
				if (pack == false && maxBytes > 0)
				{
					if (length + encoded.Length > maxBytes)
					{
						break;
					}
				}
				// Counted only after the size check passes, so consumed[0] matches the bytes
				// copied.
				consumed[0]++;
				System.Array.Copy(encoded, 0, buffer, length, encoded.Length);
				length += encoded.Length;
			}
			// Trims the buffer to the bytes actually written.
			byte[] result = StringUtil.CopyRange(buffer, 0, length);
			if (!pack)
				return result;
			return PackSeptets(result, padding, maxBytes, consumed);
		}
	}
}
