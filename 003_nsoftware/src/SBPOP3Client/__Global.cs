/*
 * Gathers the POP3 client's shared constants (enum aliases, numeric error codes, message texts and
 * format templates) together with a few static helpers. Initialize runs registration at most once,
 * guarded by Initialized, and InternalInitialize hands the ErrorDescriptions table and the code
 * range FIRST..LAST to SBErrors. The three CRLFPos overloads all forward to the three-argument
 * version, which finds the first CR LF pair in a byte range. RaiseInvalidStateError turns a
 * TSBPOP3State into an EElPOP3Error whose message names that state.
 */
using System;

namespace SBPOP3Client
{
  public class __Global
  {
    public const TSBPOP3AutoCAPAMode capaNone = TSBPOP3AutoCAPAMode.capaNone;
    public const TSBPOP3AutoCAPAMode capaOnConnect = TSBPOP3AutoCAPAMode.capaOnConnect;
    public const TSBPOP3AutoCAPAMode capaOnLogin = TSBPOP3AutoCAPAMode.capaOnLogin;
    public const TSBPOP3AutoCAPAMode capaBoth = TSBPOP3AutoCAPAMode.capaBoth;
    public const TSBPOP3LogDirection popSent = TSBPOP3LogDirection.popSent;
    public const TSBPOP3LogDirection popReceived = TSBPOP3LogDirection.popReceived;
    public const TSBPOP3State popAuthorization = TSBPOP3State.popAuthorization;
    public const TSBPOP3State popTransaction = TSBPOP3State.popTransaction;
    public const TSBPOP3State popUpdate = TSBPOP3State.popUpdate;
    /// <summary>
    /// The error codes below are built from these two values: 106496 + 2048 = 108544, so codes
    /// 108545 through 108565 are that sum plus 1 through 21.
    /// </summary>
    public const int ERROR_FACILITY_POP3 = 106496;
    public const int ERROR_POP3_PROTOCOL_ERROR_FLAG = 2048;
    public const int SB_POP3_ERROR_NOT_CONNECTED = 108545;
    public const int SB_POP3_ERROR_ALREADY_CONNECTED = 108546;
    public const int SB_POP3_ERROR_INVALID_STATE = 108547;
    public const int SB_POP3_ERROR_INVALID_LENGTH = 108548;
    public const int SB_POP3_ERROR_SMALL_LENGTH = 108549;
    public const int SB_POP3_ERROR_NO_ADDRESS = 108550;
    public const int SB_POP3_ERROR_EMPTY_REPLY = 108551;
    public const int SB_POP3_ERROR_INVALID_REPLY = 108552;
    public const int SB_POP3_ERROR_INSUFFICIENT_BUFFER = 108553;
    public const int SB_POP3_ERROR_TOO_LONG_LINE = 108554;
    public const int SB_POP3_ERROR_AUTHORIZATION_FAILED = 108555;
    public const int SB_POP3_ERROR_MESSAGE_FAILED = 108556;
    public const int SB_POP3_ERROR_DELETE_FAILED = 108557;
    public const int SB_POP3_ERROR_MAILBOX_INFO_FAILED = 108558;
    public const int SB_POP3_ERROR_CAPABILITIES_FAILED = 108559;
    public const int SB_POP3_ERROR_SSL_SESSION_FAILURE = 108560;
    public const int SB_POP3_ERROR_ID_INFO_FAILED = 108561;
    public const int SB_POP3_ERROR_ALLID_INFO_FAILED = 108562;
    public const int SB_POP3_ERROR_TOP_INFO_FAILED = 108563;
    public const int SB_POP3_ERROR_SIZE_INFO_FAILED = 108564;
    public const int SB_POP3_ERROR_LIST_INFO_FAILED = 108565;
    /// <summary>
    /// FIRST..LAST covers 21 codes, and ErrorDescriptions has 21 entries in the same order. For
    /// example, its third entry is the state text, matching 108547, INVALID_STATE.
    /// </summary>
    public const int SB_POP3_ERROR_FIRST = 108545;
    public const int SB_POP3_ERROR_LAST = 108565;

        /// <summary>
        /// Each value is a distinct single bit (1, 2, 4), so several of them can be combined with
        /// OR in one value.
        /// </summary>
        public const short popUser = 1;
    public const short popAPOP = 2;
    public const short popSASL = 4;

    public const string SPOP3ErrorNotConnected = "Cannot perform this operation on closed connection";
    public const string SPOP3ErrorAlreadyConnected = "Cannot perform this operation on open connection";
    public const string SPOP3ErrorInvalidLength = "Line length cannot be least than 1000 octets";
    public const string SPOP3ErrorSmallLength = "Buffer of the specified size cannot hold the already received data";
    public const string SPOP3ErrorNoServerAddress = "No POP3 server address specified";
    public const string SPOP3ErrorEmptyReply = "Server reply cannot be empty";
    public const string SPOP3ErrorInsufficientBuffer = "Insufficient buffer space";
    public const string SPOP3ErrorTooLongLine = "Server response contains too long line";
    public const string SPOP3ErrorNoApplicableSaslMechanisms = "No SASL mechanisms supported by both the client and the server";
    public const string SPOP3ErrorNoAuthEnabled = "No authorization method allowed. At least one authorization method required";

    /// <summary>
    /// These texts are format templates. {0} or {1} are filled by the caller;
    /// RaiseInvalidStateError supplies the state name for {0}.
    /// </summary>
    public const string SPOP3ErrorMailboxInfoFailed = "Failed to get mailbox information. Server says: {0}";
    public const string SPOP3ErrorInvalidState = "This operation is not allowed in the current state: {0}";
    public const string SPOP3ErrorInvalidReply = "Invalid format of server reply: {0}";
    public const string SPOP3ErrorAuthorizationFailed = "Authorization failed. Server says: {0}";
    public const string SPOP3ErrorMessageFailed = "Failed to retrieve the message #{0}. Server says: {1}";
    public const string SPOP3ErrorDeleteFailed = "Failed to delete the message #{0}. Server says: {1}";
    public const string SPOP3ErrorCapabilitiesFailed = "Failed to get capabilities. Server says: {0}";
    public const string SPOP3ErrorSSLSessionFailure = "Failed to establish SSL session. Server says: {0}";
    public const string SPOP3ErrorIdInfoFailed = "Failed to get ID of message #{0}. Server says: {1}";
    public const string SPOP3ErrorAllIdInfoFailed = "Failed to get all IDs. Server says: {0}";
    public const string SPOP3ErrorTOPInfoFailed = "Failed to get header of message #{0}. Server says: {1}";
    public const string SPOP3ErrorLISTInfoFailed = "Failed to get size list. Server says: {0}";

    /// <summary>
    /// Each position lines up with the code FIRST + index. Adding or reordering codes means
    /// changing this array, FIRST and LAST together.
    /// </summary>
    internal static readonly string[] ErrorDescriptions = {
      "Cannot perform this operation on closed connection",
      "Cannot perform this operation on open connection",
      "Operation is not allowed in the current state",
      "Line length cannot be least than 1000 octets",
      "Buffer of the specified size cannot hold the already received data",
      "No POP3 server address specified",
      "Server reply cannot be empty",
      "Invalid format of server reply",
      "Insufficient buffer space",
      "Server response contains too long line",
      "Authorization failed",
      "Failed to retrieve a message",
      "Failed to delete a message",
      "Failed to get mailbox information",
      "Failed to get server capabilities",
      "Failed to establish SSL session",
      "Failed to get a message ID",
      "Failed to get all message IDs",
      "Failed to get a header of a message",
      "",
      "Failed to get a list of message sizes"
    };
    public const int EXPIRE_NEVER = -1;

    /// <summary>
    /// Starts at zero and goes up by one for each TickCounter call.
    /// </summary>
    internal static long G_TickCounter = 0;
        /// <summary>
        /// Set by Initialize so that repeated calls do not register the errors again.
        /// </summary>
        internal static bool Initialized = false;

        internal static void TickCounter()
        {
            G_TickCounter++;
        }

        /// <summary>
        /// Returns the index of the CR in the first CR LF pair that starts inside [StartIndex,
        /// StartIndex+Count), or -1 if there is none. A null buffer counts as length 0, so it
        /// always gives -1.
        /// </summary>
        internal static int CRLFPos(byte[] Buffer, int StartIndex, int Count)
        {
            int n, nn;
            int pos = -1;

            n = (Buffer == null ? 0 : Buffer.Length);
            // A pair needs two bytes, so a Count below 2 or a start outside the buffer finds
            // nothing.
            if (StartIndex < 0 || StartIndex >= n || Count < 2)
                return pos;
            nn = StartIndex + Count;
            // If the range runs past the buffer, or StartIndex+Count overflows to a negative
            // number, the search end is clamped to the buffer length.
            if (nn > n || nn < 0)
                nn = n;
            // The end drops by one so that Buffer[pos + 1] stays in bounds. Example: for bytes
            // "AB\r\n", with StartIndex 0 and Count 4, nn becomes 3, and pos 2 matches and is
            // returned.
            nn -= 1;

            pos = StartIndex;
            while (pos < nn)
            {
                if (Buffer[pos] == 13 && Buffer[pos + 1] == 10)
                    return pos;
                pos += 1;
            }
            pos = -1;
            return pos;
        }
        internal static int CRLFPos(byte[] Buffer, int StartIndex)
        {
            // Searches from StartIndex to the end of the buffer. A bad StartIndex is rejected by
            // the main overload.
            int result = CRLFPos(Buffer, StartIndex, (Buffer == null ? 0 : Buffer.Length) - StartIndex);
            return result;
        }
        internal static int CRLFPos(byte[] Buffer)
        {
            int result = CRLFPos(Buffer, 0, (Buffer == null ? 0 : Buffer.Length));
            return result;
        }
        /// <summary>
        /// Always throws. The names are picked by the enum's integer value, so their order must
        /// follow TSBPOP3State's numeric values.
        /// </summary>
        internal static void RaiseInvalidStateError(TSBPOP3State State)
        {
            string[] StateNames = { "AUTHORIZATION", "TRANSACTION", "UPDATE" };
            throw new EElPOP3Error(SB_POP3_ERROR_INVALID_STATE, SPOP3ErrorInvalidState, StateNames[(int)State]);
        }

        internal static void InternalInitialize()
        {
            RegisterErrors();
        }

        public static void Initialize()
        {
            // The flag is set before registration, so later calls return at once.
            if (!Initialized)
            {
                Initialized = true;
                InternalInitialize();
            }
        }

        /// <summary>
        /// Public and not guarded by Initialized, so calling it directly registers the table again.
        /// </summary>
        public static void RegisterErrors()
        {
            SBErrors.__Global.RegisterErrors(ErrorDescriptions, SB_POP3_ERROR_FIRST, SB_POP3_ERROR_LAST);
        }
}
}
