/*
 * Holds the settings and GSM text helpers for an SMPP session that runs over the ProxyTunnel base
 * connection. Most setters check their value against a fixed range and throw MailException, and
 * several refuse any change while isConnected is set. Destination recipients live in the
 * pendingParts list; GetRecipient creates an empty Recipient in a slot that is null. Text is
 * encoded with two static tables: GsmCharCodes for single-byte codes and GsmExtCharCodes for codes
 * that follow the escape byte 27. EncodeGsm7 calls EncodeGsmChar for each character and can hand
 * the result to PackSeptets, while DecodeGsm7 maps one code per byte back through the same tables.
 */
using System;
using System.Text;
namespace TlsHandshake {
    internal partial class SmppSession : ProxyTunnel {
        /// <summary>
        /// Lookup table where the array index is the GSM code and the element is the character
        /// value it maps to. EncodeGsmChar searches it linearly and returns the index of the first
        /// match. DecodeGsm7 reads it with code &amp; 127, so the index it uses always stays
        /// between 0 and 127.
        /// </summary>
        public static int[] GsmCharCodes = new int[]{64, 163, 36, 165, 232, 233, 249, 236, 242, 199, 10, 216, 248, 13, 197, 229, 916, 95, 934, 915, 923, 937, 928, 936, 931, 920, 926, 27, 198, 230, 223, 201, 32, 33, 34, 35, 164, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63, 161, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 196, 214, 209, 220, 167, 191, 97, 98, 99, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122, 228, 246, 241, 252, 224};
        /// <summary>
        /// Extension table for codes that follow the escape byte 27, again indexed by code. A zero
        /// element means no character is assigned at that code, and EncodeGsmChar skips zero
        /// elements. Only the static constructor fills in nonzero values.
        /// </summary>
        public static int[] GsmExtCharCodes = new int[128];
        /// <summary>
        /// Error codes passed to MailException by the setters below: 621 when a value is changed
        /// while connected, 623 for an out-of-range value, and 624 for an unsupported SMPP version.
        /// </summary>
        public const int ErrorNoResponse = 620;
        public const int ErrorAlreadyConnected = 621;
        public const int ErrorNotConnected = 622;
        public const int ErrorInvalidValue = 623;
        public const int ErrorUnsupportedVersion = 624;
        public const int ErrorBindFailed = 625;
        public const int ErrorInvalidProtocol = 626;
        public const int ErrorSendFailed = 627;
        public const int ErrorReceiveFailed = 628;
        public const int CommandLengthOffset = 0;
        public const int CommandIdOffset = 4;
        public const int CommandStatusOffset = 8;
        public const int SequenceNumberOffset = 10;
        public const int StateClosed2 = 0;
        public const int StateOpen2 = 1;
        public const int StateBound = 2;
        public const int StateUnbinding = 3;
        public const int MaxNameLength = 32;
        private const int NotSet = -1;
        private const int StateIdle = 0;
        private const int StateConnecting = 1;
        private const int StateConnected = 2;
        /// <summary>
        /// Backing field for the sequence number and read and written only through
        /// GetSequenceNumber and SetSequenceNumber, despite its name.
        /// </summary>
        private int Protocol;
        public const int ModeTransmitter = 0;
        public const int ModeReceiver = 1;
        public const int ModeTransceiver = 2;
        public static byte[] ExtraCharCodes = new byte[]{80, 52, 51};
        /// <summary>
        /// Checked by SetUserId, SetPassword and SetSmppVersion, which throw ErrorAlreadyConnected
        /// while it is true.
        /// </summary>
        private bool isConnected;
        public const int ServiceTypeNone = 0;
        public const int ProtocolPdu = 1;
        public const int ServiceTypeCpt = 2;
        public const int ServiceTypeVmn = 3;
        public const int ServiceTypeVma = 4;
        public const int ServiceTypeWap = 5;
        public const int ServiceTypeUssd = 6;
        public const int ServiceTypeCbs = 7;
        /// <summary>
        /// Indexed by the ServiceType constants, so index 0 (ServiceTypeNone) is the empty string
        /// and index 7 is the last name. SetServiceType uses this array's Length as its upper
        /// bound.
        /// </summary>
        public static string[] ServiceTypeNames = new string[]{"", "CMT", "CPT", "VMN", "VMA", "WAP", "USSD", "CBS"};
        private int serviceType;
        public const int ProcessState0 = 0;
        public const int ProcessState1 = 1;
        public const int ProcessState2 = 2;
        public const int ProcessState3 = 3;
        public const int ProcessState4 = 4;
        public const int ProcessState5 = 5;
        public const int ProcessState6 = 6;
        private int sourceTon;
        private int destTon;
        public const int PriorityLevel0 = 0;
        public const int PriorityLevel1 = 1;
        public const int PriorityLevel3 = 3;
        public const int PriorityLevel4 = 4;
        public const int PriorityLevel6 = 6;
        public const int PriorityLevel8 = 8;
        public const int PriorityLevel9 = 9;
        public const int PriorityLevel10 = 10;
        public const int PriorityLevel14 = 14;
        public const int PriorityLevel18 = 18;
        private const int MaxPriority = 255;
        public const int ModeNone = 0;
        public const int ModeDefault = 1;
        public static int[] DefaultSpeeds = new int[]{1, 2};
        public const int MessageModeDefault = 0;
        public const int MessageModeStore = 1;
        public const int MessageModeForward = 2;
        public const int MessageModeDatagram = 3;
        /// <summary>
        /// Holds the value accepted by SetMessageMode, which is range-checked to 0..3.
        /// </summary>
        private int TypeBits;
        private const int MaxMessageMode = 3;
        public const int MessageTypeDefault = 0;
        public const int MessageTypeSms = 1;
        public const int MessageTypeCancel = 2;
        public static int[] DefaultModes = new int[]{0, 4, 32};
        /// <summary>
        /// Holds the message type from SetMessageType, range-checked to 0..2.
        /// </summary>
        private int ValidityIndex;
        private const int MaxMessageType = 36;
        public const int GsmFeatureNone = 0;
        public const int GsmFeatureUdhi = 1;
        public const int GsmFeatureReplyPath = 2;
        public const int GsmFeatureBoth = 3;
        /// <summary>
        /// Holds the ANSI-specific features value from SetAnsiFeatures, 0..3.
        /// </summary>
        private int ValidityFormat;
        private const int MaxAnsiFeatures = 24;
        public const int FeatureNone = 0;
        public const int FeatureOne = 1;
        public const int FeatureTwo = 2;
        public const int FeatureThree = 3;
        /// <summary>
        /// Holds the GSM-specific features value from SetGsmFeatures, 0..3, which matches
        /// GsmFeatureNone through GsmFeatureBoth.
        /// </summary>
        private int ReplyPathBits;
        private const int MaxGsmFeatures = 192;
        public const int ReceiptDefault = 0;
        public const int ReceiptOne = 1;
        public const int ReceiptTwo = 2;
        public const int ReceiptThree = 3;
        /// <summary>
        /// Holds the MC receipt setting from SetMcReceipt, 0..3.
        /// </summary>
        private int Alphabet;
        public const int SmeAckNone = 0;
        public const int SmeAckOne = 1;
        public const int SmeAckTwo = 2;
        public const int SmeAckThree = 3;
        /// <summary>
        /// Holds the SME acknowledgement receipt setting from SetSmeAckReceipt, 0..3.
        /// </summary>
        private int MessageClass;
        /// <summary>
        /// Backs SetIntermediateNotification and GetIntermediateNotification. No range check
        /// applies because it is a plain flag.
        /// </summary>
        private bool HasUserDataHeader;
        public const int PduFormat0 = 0;
        public const int PduFormat1 = 1;
        public const int PduFormat2 = 2;
        public const int PduFormat3 = 3;
        private int protocolId;
        private const int OptNone = 0;
        private const int OptTagOne = 1;
        private const int OptTagTwo = 2;
        private const int OptTagThree = 3;
        private const int OptTagFour = 4;
        private const int OptTagFive = 5;
        private const int OptTagSix = 6;
        private const int OptTagSeven = 7;
        private const int OptTagEight = 8;
        private const int OptTagNine = 9;
        private const int OptTagTen = 10;
        private const int OptTagEleven = 11;
        private const int OptTagTwelve = 12;
        private const int OptTagThirteen = 13;
        private const int OptTagFourteen = 14;
        /// <summary>
        /// Holds the esm_class value exactly as SetEsmClass receives it, with no range check.
        /// </summary>
        private int EncodingCode;
        private const int EsmNone = 0;
        private const int EsmFour = 4;
        private const int EsmEight = 8;
        private const int EsmTwelve = 12;
        private const int EsmSixteen = 16;
        private int registeredDelivery;
        private PacketBuffer responseTlvs;
        private int dataCoding;
        private int smDefaultMsgId;
        private int MaxDataCoding;
        private const int MaxSegmentCount = 16;
        private const int SegmentNone = 0;
        private const int SegmentOne = 1;
        private const int SegmentTwo = 2;
        private int segmentIndex;
        private bool isDisposed;
        private int segmentLength;
        private static byte[] EmptyBuffer = new byte[4];
        private const int EncodingDefault = 0;
        private const int EncodingIa5 = 1;
        private const int EncodingOctet = 2;
        private const int EncodingLatin = 3;
        private int bindMode;
        private const int EncodingNone = 0;
        private const int EncodingGsm7 = 1;
        private const int EncodingLatin1 = 2;
        private const int EncodingCyrillic = 3;
        private const int EncodingHebrew = 4;
        private const int EncodingUcs2Alt = 5;
        private const int EncodingKsc = 6;
        private const int EncodingJis = 7;
        private const int EncodingUcs2 = 8;
        private const int EncodingMax = 9;
        private const int ErrorNoSuchValue = 21;
        private const int ErrorBadArgument = 33;
        private const int ErrorBadCommand = 259;
        private const int ErrorMinInt = -2147483648;
        private const string CommandNameNoOperation = "No Operation";
        private const string BindAsReceiverName = "Bind As Receiver";
        private const string BindAsTransmitterName = "Bind As Transmitter";
        private const string CommandNameQuerySm = "Query SM";
        private const string CommandNameSubmitSm = "Submit SM";
        private const string CommandNameDeliverSm = "Deliver SM";
        private const string CommandNameUnbind = "Unbind";
        private const string CommandNameReplaceSm = "Replace SM";
        private const string CancelSmName = "Cancel SM";
        private const string BindAsTransceiverName = "Bind As Transceiver";
        private const string CommandNameEnquireLink = "Enquire Link";
        private const string CommandNameSubmitMulti = "Submit Multi";
        private const string CommandNameDataSm = "Data SM";
        private const int StatusOk = 0;
        private const int StatusOne = 1;
        private const int StatusNone = 0;
        private const int CommandStatusOk = 0;
        private const int CommandStatusInvalidLength = 1;
        private const int CommandStatusInvalidCommandId = 2;
        private const int CommandStatusInvalidBindStatus = 3;
        private const int CommandStatusAlreadyBound = 4;
        private const int CommandStatusInvalidPriority = 5;
        private const int CommandStatusInvalidSourceAddress = 6;
        private const int CommandStatusInvalidDestAddress = 7;
        private const int CommandStatusInvalidMessageId = 8;
        private const int CommandStatusBindFailed = 10;
        private const int CommandStatusInvalidPassword = 11;
        private const int CommandStatusInvalidSystemId = 12;
        private const int CommandStatusCancelFailed = 13;
        private const int CommandStatusReplaceFailed = 14;
        private const int CommandStatusMessageQueueFull = 15;
        private const int CommandStatusInvalidServiceType = 17;
        private const int CommandStatusInvalidNumberOfDests = 18;
        private const int CommandStatusInvalidDistributionList = 19;
        private const int CommandStatusInvalidDestFlag = 20;
        private const int CommandStatusInvalidSubmitMultiFlag = 21;
        private const int CommandStatusSubmitFailed = 51;
        private const int CommandStatusInvalidSchedule = 52;
        private const int CommandStatusInvalidExpiry = 64;
        private const int CommandStatusInvalidDefaultMsgId = 66;
        private const int CommandStatusInvalidMessageLength = 67;
        private const int CommandStatusInvalidCommandLength = 68;
        private const int CommandStatusInvalidReplace = 69;
        private const int CommandStatusInvalidDataCoding = 72;
        private const int CommandStatusInvalidMessageType = 73;
        private const int CommandStatusSystemError = 80;
        private const int CommandStatusInvalidEsmClass = 81;
        private const int CommandStatusInvalidRegisteredDelivery = 83;
        private const int CommandStatusInvalidSmeAck = 84;
        private const int CommandStatusInvalidTlv = 85;
        private const int CommandStatusInvalidReceiptFlag = 88;
        private const int CommandStatusInvalidGsmFeature = 97;
        private const int CommandStatusInvalidPduFormat = 98;
        private const int CommandStatusInvalidSegment = 99;
        private const int CommandStatusInvalidUdhiFlag = 100;
        private const int CommandStatusInvalidSequence = 101;
        private const int CommandStatusInvalidLimit = 102;
        private const int CommandStatusInvalidParameter = 103;
        private const int CommandStatusInvalidOptional = 192;
        private const int CommandStatusInvalidTon = 193;
        private const int CommandStatusInvalidNpi = 194;
        private const int CommandStatusInvalidAddressRange = 195;
        private const int CommandStatusInvalidDelivery = 196;
        private const int CommandStatusInvalidVersion = 254;
        private const int CommandStatusMaxRecipients = 255;
        private const int CommandStatusReserved = 256;
        private const int CommandStatusUnknownError = 257;
        private const int CommandStatusThrottled = 258;
        private const int CommandStatusRejected = 259;
        private const int CommandStatusDenied = 260;
        private const int CommandStatusTimeout = 261;
        private const int CommandStatusUnavailable = 262;
        private const int CommandStatusUnsupported = 263;
        private const int CommandStatusBusy = 264;
        private const int CommandStatusQueued = 265;
        private const int CommandStatusDelivered = 266;
        private const int CommandStatusExpired = 267;
        private const int CommandStatusDeleted = 268;
        private const int CommandStatusUndeliverable = 269;
        private const int CommandStatusAccepted = 270;
        private const int CommandStatusRecalled = 271;
        private const int MaxTlvLengthA = 140;
        private const int MaxTlvLengthB = 160;
        public const int BindTypeOne = 1;
        public const int BindTypeTwo = 2;
        public const int BindTypeThree = 3;
        public const int BindTypeFour = 4;
        public const int BindTypeFive = 5;
        public const int BindTypeSix = 6;
        public const int TlvTagTwenty = 20;
        public const int TlvTagTwentyThree = 23;
        public const int TlvTagEight = 8;
        public const int TlvTagNine = 9;
        public const int TlvTagForty = 40;
        public const int TlvTagNinetyEight = 98;
        public const int TlvTagNinetyNine = 99;
        public const int TlvTagTen = 10;
        public const int TlvTagEleven = 11;
        public const int TlvTagTwelve = 12;
        public const int TlvTagTwentyOne = 21;
        public const int TlvTagTwentyThreeAlt = 23;
        public const int TlvTagThirty = 30;
        public const int TlvTagThirtyTwo = 32;
        public const int TlvTagThirtyThree = 33;
        public const int TlvTagThirtyFour = 34;
        public const int TlvTagFortyFour = 44;
        public const int ShortSubjectCode = 50;
        public const int TlvTagFiftyOne = 51;
        public const int TlvTagFiftyTwo = 52;
        public const int ShortFrameCode = 53;
        public const int LongFrameCode = 54;
        public const int TlvTagFiftySix = 56;
        public const int TlvTagFiftyNine = 59;
        public const int ResetCommand = 60;
        public const int TlvTagSixtyOne = 61;
        public const int TlvTagSixtyTwo = 62;
        public const int TlvTagSixtyThree = 63;
        public const int TlvTagSixtySeven = 67;
        public const int TlvTagNineHundred = 900;
        public const int TlvTagNineHundredOne = 901;
        private const int MaxNameBytes = 6;
        private const int AddressTonUnknown = 0;
        private const int AddressTonInternational = 1;
        private const int AddressTonNational = 2;
        private byte dataCodingScheme;
        private byte smDefaultMsgIdByte;
        private byte priorityByte;
        private byte replaceByte;
        private byte sourceNpiByte;
        private byte destNpiByte;
        private byte registeredByte;
        private byte smeAckByte;
        private bool isCompressed;
        private byte udhiByte;
        private byte segmentByte;
        private int timeoutMs;
        private bool isAsync;
        private int ConcatMode;
        private int SequenceCounter;
        private int retryCount;
        private int windowSize;
        private bool useSsl;
        private int pduFormatValue;
        /// <summary>
        /// Backs IsTracing and SetTracing.
        /// </summary>
        private bool UseSegmentedEncoding;
        private bool isLogging;
        /// <summary>
        /// Set from the owner whenever the owner implements ErrorSink, both in the constructor and
        /// in SetOwner. It stays null otherwise.
        /// </summary>
        private ErrorSink ErrorHandler;
        private string userId = "";
        private string password = "";
        /// <summary>
        /// Defaults to 1. SetSmppVersion accepts only 0..2 and only while the session is not
        /// connected.
        /// </summary>
        private int smppVersion = 1;
        private string systemType = "";
        private int sourceNpi = 1;
        private int destNpi = 1;
        /// <summary>
        /// The recipient list behind GetRecipient, AddRecipient and the related members. Slots may
        /// hold null until EnsureRecipient fills them. Only AddRecipientChecked enforces the limit
        /// of 255 entries.
        /// </summary>
        private Common.ObjectList pendingParts = new Common.ObjectList();
        private string scheduleDeliveryTime = "";
        private string addressRange = "";
        private string serverHost = "";
        private int priority = 1;
        private bool IsReady = true;
        private string sourceAddress = "";
        /// <summary>
        /// Starts out as the same shared LicenseChecker.Empty array that EncodeGsmChar returns when
        /// a lookup fails.
        /// </summary>
        private byte[] messageIdBytes = LicenseChecker.Empty;
        private byte[] messageBytes = LicenseChecker.Empty;
        private byte[] encryptionKey = new byte[16];
        private int ReferenceCounter = 1;
        private bool isAutoReconnect = true;
        private string sourceAddressValue = "";
        private string serviceTypeValue = "";
        private string destinationAddress = "";
        private string destinationAddressAlt = "";
        private string messageIdText = "";
        private string sourceNameText = "";
        private string destNameText = "";
        private string userDataText = "";
        private string shortMessageText = "";
        private string scheduleTimeText = "";
        private bool isSecure = true;
        private byte[] responseBytes = LicenseChecker.Empty;
        private ByteBuffer smppDataRequest = new ByteBuffer();
        private Common.ObjectList receivedParts = new Common.ObjectList();
        private string passwordAlt = "";
        /// <summary>
        /// 140 octets of packed user data carry 160 seven-bit characters, because 160 * 7 = 1120
        /// bits = 140 * 8. That is why this limit and MaxPartLengthText differ.
        /// </summary>
        private int MaxPartLengthPdu = 140;
        private int MaxPartLengthText = 160;
        private string lastResponse = "";
        /// <summary>
        /// Defaults to true.
        /// </summary>
        private bool UseGsm7Packing = true;
        /// <summary>
        /// ResetModem runs inside a try block that discards MailException, so a failure there does
        /// not stop construction. The owner is then checked for ErrorSink so that ErrorHandler is
        /// set from the start.
        /// </summary>
        public SmppSession(object owner, object host) : base(owner, host) {
            try {
                ResetModem();
            } catch (MailException) {
            }
            if (owner is ErrorSink) {
                ErrorHandler = (ErrorSink)owner;
            }
        }
        /// <summary>
        /// Fills the escape table once before first use. Any index not assigned here stays 0, and
        /// both EncodeGsmChar and DecodeGsm7 depend on that zero to mean "no character".
        /// </summary>
        static SmppSession() {
            GsmExtCharCodes[10] = 12;
            GsmExtCharCodes[13] = 512;
            GsmExtCharCodes[20] = 94;
            GsmExtCharCodes[27] = 142;
            GsmExtCharCodes[40] = 123;
            GsmExtCharCodes[41] = 125;
            GsmExtCharCodes[47] = 92;
            GsmExtCharCodes[60] = 91;
            GsmExtCharCodes[61] = 126;
            GsmExtCharCodes[62] = 93;
            GsmExtCharCodes[64] = 124;
            GsmExtCharCodes[101] = 8364;
        }
        /// <summary>
        /// Returns one byte when the character is in GsmCharCodes, or two bytes (27 followed by the
        /// index) when it is only in GsmExtCharCodes. For example, 123 is not in the base table,
        /// but GsmExtCharCodes[40] is 123, so the result is {27, 40}. The base table is searched
        /// first, so a value found in both tables gets the single-byte form. If neither table
        /// matches, LicenseChecker.Empty is returned, and EncodeGsm7 treats that as an unencodable
        /// character.
        /// </summary>
        public static byte[] EncodeGsmChar(int ch) {
            for (int i = 0; i < GsmCharCodes.Length; i++) {
                if (ch == GsmCharCodes[i]) {
                    return new byte[]{(byte)(i & 255)};
                }
            }
            for (int i = 0; i < GsmExtCharCodes.Length; i++) {
                // The > 0 test stops a character value of 0 from matching every unassigned slot in
                // the extension table.
                if (GsmExtCharCodes[i] > 0 && ch == GsmExtCharCodes[i]) {
                    return new byte[]{27, (byte)(i & 255)};
                }
            }
            return LicenseChecker.Empty;
        }
        /// <summary>
        /// Updates ErrorHandler before passing the owner to the base class, so a new ErrorSink
        /// owner takes effect immediately. An owner that is not an ErrorSink leaves the previous
        /// handler in place.
        /// </summary>
        public override void SetOwner(object owner) {
            if (owner is ErrorSink) {
                ErrorHandler = (ErrorSink)owner;
            }
            base.SetOwner(owner);
        }
        public bool IsDisposed() {
            return !isDisposed;
        }
        /// <summary>
        /// Throws ErrorAlreadyConnected if called while isConnected is true. Otherwise the value is
        /// stored without any check.
        /// </summary>
        public void SetUserId(string value) {
            if (isConnected) {
                throw new MailException(ErrorAlreadyConnected, "You cannot change UserId while connected.");
            }
            userId = value;
        }
        public string GetUserId() {
            return userId;
        }
        /// <summary>
        /// Has the same connected-state guard as SetUserId.
        /// </summary>
        public void SetPassword(string value) {
            if (isConnected) {
                throw new MailException(ErrorAlreadyConnected, "You cannot change Password while connected.");
            }
            password = value;
        }
        public string GetPassword() {
            return password;
        }
        /// <summary>
        /// Has no field of its own and stores straight into the base class's remote host, so the
        /// bind address and the remote host are always the same value.
        /// </summary>
        public void SetBindAddress(string value) {
            SetRemoteHost(value);
        }
        public string GetBindAddress() {
            return GetRemoteHost();
        }
        /// <summary>
        /// Writes the base class's remote port. GetTimeout5 reads that same port back, so both
        /// names share one value.
        /// </summary>
        public void SetTimeout6(int value) {
            SetRemotePort(value);
        }
        public int GetTimeout5() {
            return GetRemotePort();
        }
        /// <summary>
        /// Accepts only 0, 1 or 2 and throws code 202 for anything else.
        /// </summary>
        public void SetBindMode(int value) {
            if (value < 0 || value >= 3) {
                throw new MailException(202, "BindMode must be between 0 and 2.");
            }
            bindMode = value;
        }
        public int GetBindMode() {
            return bindMode;
        }
        /// <summary>
        /// Passing true sets bindMode to 1. Passing false always resets it to 0, even when the
        /// current mode is 2, so calling SetTransmitterBind(false) after SetReceiverBind(true)
        /// clears the receiver setting.
        /// </summary>
        public void SetTransmitterBind(bool value) {
            if (value) {
                bindMode = 1;
            }
            else {
                bindMode = 0;
            }
        }
        public bool IsTransmitterBind() {
            return bindMode == 1;
        }
        /// <summary>
        /// Passing true sets bindMode to 2, and passing false resets it to 0 whatever the current
        /// mode is.
        /// </summary>
        public void SetReceiverBind(bool value) {
            if (value) {
                bindMode = 2;
            }
            else {
                bindMode = 0;
            }
        }
        public bool IsReceiverBind() {
            return bindMode == 2;
        }
        /// <summary>
        /// The connected check runs before the range check. While connected, even a valid value
        /// such as 1 throws ErrorAlreadyConnected rather than being accepted.
        /// </summary>
        public void SetSmppVersion(int value) {
            if (isConnected) {
                throw new MailException(ErrorAlreadyConnected, "You cannot change SMPPVersion while connected.");
            }
            if (value < 0 || value > 2) {
                throw new MailException(ErrorUnsupportedVersion, "Unsupported SMPPVersion.");
            }
            smppVersion = value;
        }
        public int GetSmppVersion() {
            return smppVersion;
        }
        /// <summary>
        /// Stores into the Alphabet field. The range limit of 3 is written into the error message
        /// text.
        /// </summary>
        public void SetMcReceipt(int value) {
            if (value < 0 || value > 3) {
                System.String message = "MC receipt must be between 0 and " + 3.ToString() + ".";
                throw new MailException(ErrorInvalidValue, message);
            }
            Alphabet = value;
        }
        public int GetMcReceipt() {
            return Alphabet;
        }
        public void SetSmeAckReceipt(int value) {
            if (value < 0 || value > 3) {
                System.String message = "SME acknowledgement receipt must be between 0 and " + 3.ToString() + ".";
                throw new MailException(ErrorInvalidValue, message);
            }
            MessageClass = value;
        }
        public int GetSmeAckReceipt() {
            return MessageClass;
        }
        public void SetIntermediateNotification(bool value) {
            HasUserDataHeader = value;
        }
        public bool GetIntermediateNotification() {
            return HasUserDataHeader;
        }
        /// <summary>
        /// Stored as given, with no check on format or length.
        /// </summary>
        public void SetScheduleDeliveryTime(string value) {
            scheduleDeliveryTime = value;
        }
        public string GetScheduleDeliveryTime() {
            return scheduleDeliveryTime;
        }
        /// <summary>
        /// The validity period is kept in the addressRange field, and GetValidityPeriod reads it
        /// back from there.
        /// </summary>
        public void SetValidityPeriod(string value) {
            addressRange = value;
        }
        public string GetValidityPeriod() {
            return addressRange;
        }
        /// <summary>
        /// Accepts 0..3. The default of 1 comes from the priority field's initializer.
        /// </summary>
        public void SetPriority2(int value) {
            if (value < 0 || value > 3) {
                System.String message = "Message Priority must be between 0 and " + 3.ToString() + ".";
                throw new MailException(ErrorInvalidValue, message);
            }
            priority = value;
        }
        public int GetPriority2() {
            return priority;
        }
        public string GetSourceAddress() {
            return sourceAddress;
        }
        /// <summary>
        /// The upper bound is ServiceTypeNames.Length, so adding a name to that array widens the
        /// range this setter accepts.
        /// </summary>
        public void SetServiceType(int value) {
            if (value < 0 || value > ServiceTypeNames.Length) {
                System.String message = "Service type must be between 0 and " + ServiceTypeNames.Length.ToString() + ".";
                throw new MailException(ErrorInvalidValue, message);
            }
            serviceType = value;
        }
        public int GetServiceType() {
            return serviceType;
        }
        /// <summary>
        /// Length counts UTF-16 characters, so a 12-character value is accepted and a 13-character
        /// value is rejected.
        /// </summary>
        public void SetSystemType(string value) {
            if (value.Length > 12) {
                System.String message = "System type cannot be longer than 12 bytes.";
                throw new MailException(ErrorInvalidValue, message);
            }
            systemType = value;
        }
        public string GetSystemType() {
            return systemType;
        }
        /// <summary>
        /// EnsureRecipient runs first, so a bad index throws code 202 and a null slot is replaced
        /// by a new Recipient. The cast therefore never returns null.
        /// </summary>
        public Recipient GetRecipient(int index) {
            EnsureRecipient(index);
            return (Recipient)pendingParts[index];
        }
        /// <summary>
        /// Validates that the index is within 0..Count-1 and creates a default Recipient in a null
        /// slot. Calling it twice on the same index is harmless because the second call finds the
        /// slot filled.
        /// </summary>
        internal void EnsureRecipient(int index) {
            if (index < 0 || index >= pendingParts.Count) {
                throw new MailException(202, "Invalid SMPPRecipientIndex.");
            }
            if (pendingParts[index] == null) {
                pendingParts.SetItem(new Recipient(), index);
            }
        }
        public Common.ObjectList GetRecipients() {
            return pendingParts;
        }
        /// <summary>
        /// Appends without any count limit, unlike AddRecipientChecked.
        /// </summary>
        public void AddRecipient(Recipient recipient) {
            pendingParts.Add(recipient);
        }
        public void RemoveRecipient(int index) {
            pendingParts.RemoveAt(index);
        }
        /// <summary>
        /// Replaces the whole list with one Recipient of address type 0, so any earlier recipients
        /// are dropped.
        /// </summary>
        public void SetSingleRecipient(string address) {
            pendingParts.Clear();
            pendingParts.Add(new Recipient(address, 0));
        }
        /// <summary>
        /// Reads slot 0 through GetRecipient. On an empty list this throws code 202 rather than
        /// returning an empty string.
        /// </summary>
        public string GetDestinationAddress() {
            return GetRecipient(0).GetAddress();
        }
        /// <summary>
        /// Enforces a cap of 255. With 254 recipients the call adds a 255th, and with 255 it throws
        /// ErrorInvalidValue.
        /// </summary>
        public void AddRecipientChecked(int addressType, string address) {
            if (pendingParts.Count < 255) {
                Recipient recipient = new Recipient(address, addressType);
                pendingParts.Add(recipient);
            }
            else {
                System.String message = "Cannot add recipient: already reached max recipient count.";
                throw new MailException(ErrorInvalidValue, message);
            }
        }
        /// <summary>
        /// Accepts 0..3, which matches MessageModeDefault through MessageModeDatagram.
        /// </summary>
        public void SetMessageMode(int value) {
            if (value < 0 || value > 3) {
                System.String message = "MessageMode must be between 0 and " + 3.ToString() + ".";
                throw new MailException(ErrorInvalidValue, message);
            }
            TypeBits = value;
        }
        public int GetMessageMode() {
            return TypeBits;
        }
        /// <summary>
        /// Accepts 0..2, which matches MessageTypeDefault through MessageTypeCancel.
        /// </summary>
        public void SetMessageType(int value) {
            if (value < 0 || value > 2) {
                System.String message = "MessageType must be between 0 and " + 2.ToString() + ".";
                throw new MailException(ErrorInvalidValue, message);
            }
            ValidityIndex = value;
        }
        public int GetMessageType() {
            return ValidityIndex;
        }
        public int GetGsmFeatures() {
            return ReplyPathBits;
        }
        public void SetGsmFeatures(int value) {
            if (value < 0 || value > 3) {
                System.String message = "GSMSpecificFeatures must be between 0 and " + 3.ToString() + ".";
                throw new MailException(ErrorInvalidValue, message);
            }
            ReplyPathBits = value;
        }
        public int GetAnsiFeatures() {
            return ValidityFormat;
        }
        public void SetAnsiFeatures(int value) {
            if (value < 0 || value > 3) {
                System.String message = "ANSISpecificFeatures must be between 0 and " + 3.ToString() + ".";
                throw new MailException(ErrorInvalidValue, message);
            }
            ValidityFormat = value;
        }
        /// <summary>
        /// Accepts 0..2 and stores the value in pduFormatValue.
        /// </summary>
        public void SetPduFormat(int value) {
            if (value < 0 || value > 2) {
                System.String message = "PDUFormat must be between 0 and " + 2.ToString() + ".";
                throw new MailException(ErrorInvalidValue, message);
            }
            pduFormatValue = value;
        }
        /// <summary>
        /// The comparison ignores case, so "LOCALHOST" also returns GetLocalHost(). Any other value
        /// is returned as stored.
        /// </summary>
        public string GetServerHost() {
            if (StringUtil.EqualsIgnoreCase(serverHost, "localhost")) {
                return GetLocalHost();
            }
            return serverHost;
        }
        /// <summary>
        /// Null is stored as the empty string, so GetServerHost never returns null.
        /// </summary>
        public void SetServerHost(string value) {
            serverHost = ((value != null) ? value : "");
        }
        public string GetSourceAddressValue() {
            return sourceAddressValue;
        }
        public void SetSourceAddressValue(string value) {
            sourceAddressValue = value;
        }
        public int GetSourceTon() {
            return sourceTon;
        }
        /// <summary>
        /// No range check is applied to the TON and NPI setters; values are stored as given.
        /// </summary>
        public void SetSourceTon(int value) {
            sourceTon = value;
        }
        public int GetSourceNpi() {
            return sourceNpi;
        }
        public void SetSourceNpi(int value) {
            sourceNpi = value;
        }
        public int GetDestTon() {
            return destTon;
        }
        public void SetDestTon(int value) {
            destTon = value;
        }
        public int GetDestNpi() {
            return destNpi;
        }
        public void SetDestNpi(int value) {
            destNpi = value;
        }
        public int GetEsmClass() {
            return EncodingCode;
        }
        public void SetEsmClass(int value) {
            EncodingCode = value;
        }
        public int GetProtocolId() {
            return protocolId;
        }
        public void SetProtocolId(int value) {
            protocolId = value;
        }
        public string GetServiceTypeValue() {
            return serviceTypeValue;
        }
        public byte GetDataCodingScheme() {
            return dataCodingScheme;
        }
        public byte GetSmDefaultMsgId() {
            return smDefaultMsgIdByte;
        }
        public string GetDestinationAddressValue() {
            return destinationAddress;
        }
        public byte GetPriorityByte() {
            return priorityByte;
        }
        public byte GetReplaceByte() {
            return replaceByte;
        }
        public string GetDestinationAddressAlt() {
            return destinationAddressAlt;
        }
        public byte GetSourceNpiByte() {
            return sourceNpiByte;
        }
        public byte GetDestNpiByte() {
            return destNpiByte;
        }
        public byte GetRegisteredByte() {
            return registeredByte;
        }
        public string GetMessageIdText() {
            return messageIdText;
        }
        public string GetSourceNameText() {
            return sourceNameText;
        }
        public byte GetSmeAckByte() {
            return smeAckByte;
        }
        public bool GetIsCompressed() {
            return isCompressed;
        }
        public byte GetUdhiByte() {
            return udhiByte;
        }
        public byte GetSegmentByte() {
            return segmentByte;
        }
        public string GetDestNameText() {
            return destNameText;
        }
        /// <summary>
        /// Backed by the Protocol field.
        /// </summary>
        public int GetSequenceNumber() {
            return Protocol;
        }
        public void SetSequenceNumber(int value) {
            Protocol = value;
        }
        /// <summary>
        /// Backed by the UseSegmentedEncoding field.
        /// </summary>
        public bool IsTracing() {
            return UseSegmentedEncoding;
        }
        public void SetTracing(bool value) {
            UseSegmentedEncoding = value;
        }
        /// <summary>
        /// Expects one code per byte, not packed septets. It walks the copied range and maps each
        /// byte through GsmCharCodes. When it meets the escape byte 27, it takes the next byte and
        /// looks it up in GsmExtCharCodes, so {27, 40} gives the value 123. An escape as the last
        /// byte ends decoding without appending anything. An unassigned extension slot appends
        /// character 0.
        /// </summary>
        private static string DecodeGsm7(byte[] data, int offset, int length, int fillBits, bool hasHeader) {
            int i = 0;
            byte[] septets = StringUtil.CopyRange(data, offset, length);
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (i = 0; i < septets.Length; i++) {
                byte code = septets[i];
                int extChar;
                int baseChar;
                if (code == 27) {
                    if (i + 1 >= septets.Length) {
                        break;
                    }
                    i++;
                    code = septets[i];
                    // The & 127 mask keeps the index inside the 128-entry table even for bytes of
                    // 128 or more.
                    extChar = GsmExtCharCodes[(int)code & 127];
                    builder.Append((char)extChar);
                    continue;
                }
                baseChar = GsmCharCodes[(int)code & 127];
                builder.Append((char)baseChar);
                continue;
            }
            return builder.ToString();
        }
        /// <summary>
        /// Encodes up to count characters starting at start, and stops early if the text ends
        /// first. It reports the number of characters consumed in charCount[0], which is reset to 0
        /// first. The buffer is count * 2 bytes because each character needs at most two bytes
        /// (escape plus code). When pack is true, the unpacked bytes, fillBits, maxLength and
        /// charCount go to PackSeptets, and the maxLength check here is skipped.
        /// </summary>
        private static byte[] EncodeGsm7(string text, int start, int count, int fillBits, int maxLength, int[] charCount, bool pack) {
            byte[] buffer = new byte[count * 2];
            byte[] result;
            int written = 0;
            int index;
            charCount[0] = 0;
            for (index = start;
                 index < text.Length && index < start + count;
                 ++index) {
                // Each UTF-16 code unit is looked up on its own. A surrogate half matches neither
                // table, so it ends in the exception below.
                byte[] encoded = EncodeGsmChar(text[index]);
                if (encoded == null || encoded.Length == 0) {
                    throw new MailException("Cannot encode char in 7 bits:" + text[index]);
                }
                // Only applies when not packing and maxLength is positive. It stops before a
                // character that would not fit whole. For example, with maxLength 3 and two
                // single-byte characters already written, an escaped character needs 2 + 2 = 4 > 3
                // bytes, so the loop breaks with charCount[0] = 2.
                if (!pack && maxLength > 0 && written + encoded.Length > maxLength) {
                    break;
                }
                charCount[0]++;
                Array.Copy(encoded, 0, buffer, written, encoded.Length);
                written += encoded.Length;
            }
            // Trims the oversized buffer down to the bytes actually written.
            result = StringUtil.CopyRange(buffer, 0, written);
            if (!pack) {
                return result;
            }
            return PackSeptets(result, fillBits, maxLength, charCount);
        }
    }}
