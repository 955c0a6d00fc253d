/*
 * Holds the IMAP client's shared constants and helpers. These are aliases of enum members, numeric
 * error codes with their descriptions, bit masks for mailbox attributes, message flags and STATUS
 * items, and message format strings used when errors are raised. Initialize runs
 * InternalInitialize at most once, which hands ErrorDescriptions and the code range
 * SB_IMAP_ERROR_FIRST to SB_IMAP_ERROR_LAST to SBErrors for registration. The static helpers find
 * CRLF pairs in byte buffers, test strings for 7-bit characters, swap two separator characters in
 * a fixed-layout string, build the item list for a STATUS request and raise the invalid-state
 * error.
 */
namespace SBIMAPClient {
  using System;
  using System.Text;
  
  #region __Global
  /// <summary>
  ///   Defines global variables and routines.
  /// </summary>
  public class __Global {

    /// <summary>
    /// Re-exposes enum members as constants of this class, so code in the namespace can name them
    /// without the enum type prefix; each constant has exactly the value of the member it copies.
    /// </summary>
    public const TSBIMAPLogDirection imapDataSent = TSBIMAPLogDirection.imapDataSent;

    public const TSBIMAPLogDirection imapDataReceived = TSBIMAPLogDirection.imapDataReceived;

    public const TSBIMAPAutoCAPAMode capaNone = TSBIMAPAutoCAPAMode.capaNone;

    public const TSBIMAPAutoCAPAMode capaOnConnect = TSBIMAPAutoCAPAMode.capaOnConnect;

    public const TSBIMAPAutoCAPAMode capaOnLogin = TSBIMAPAutoCAPAMode.capaOnLogin;

    public const TSBIMAPAutoCAPAMode capaBoth = TSBIMAPAutoCAPAMode.capaBoth;

    public const TSBIMAPState imapNotAuthenticated = TSBIMAPState.imapNotAuthenticated;

    public const TSBIMAPState imapAuthenticated = TSBIMAPState.imapAuthenticated;

    public const TSBIMAPState imapSelected = TSBIMAPState.imapSelected;

    public const TSBIMAPToken imapUnknownToken = TSBIMAPToken.imapUnknownToken;

    public const TSBIMAPToken imapOkToken = TSBIMAPToken.imapOkToken;

    public const TSBIMAPToken imapOkFinalToken = TSBIMAPToken.imapOkFinalToken;

    public const TSBIMAPToken imapBadToken = TSBIMAPToken.imapBadToken;

    public const TSBIMAPToken imapBadFinalToken = TSBIMAPToken.imapBadFinalToken;

    public const TSBIMAPToken imapNoToken = TSBIMAPToken.imapNoToken;

    public const TSBIMAPToken imapNoFinalToken = TSBIMAPToken.imapNoFinalToken;

    public const TSBIMAPToken imapPreAuthToken = TSBIMAPToken.imapPreAuthToken;

    public const TSBIMAPToken imapByeToken = TSBIMAPToken.imapByeToken;

    public const TSBIMAPToken imapContinueToken = TSBIMAPToken.imapContinueToken;

    public const TSBIMAPToken imapCapabilityToken = TSBIMAPToken.imapCapabilityToken;

    public const TSBIMAPToken imapListToken = TSBIMAPToken.imapListToken;

    public const TSBIMAPToken imapLSubToken = TSBIMAPToken.imapLSubToken;

    public const TSBIMAPToken imapStatusToken = TSBIMAPToken.imapStatusToken;

    public const TSBIMAPToken imapSearchToken = TSBIMAPToken.imapSearchToken;

    public const TSBIMAPToken imapFlagsToken = TSBIMAPToken.imapFlagsToken;

    public const TSBIMAPToken imapExistsToken = TSBIMAPToken.imapExistsToken;

    public const TSBIMAPToken imapRecentToken = TSBIMAPToken.imapRecentToken;

    public const TSBIMAPToken imapExpungeToken = TSBIMAPToken.imapExpungeToken;

    public const TSBIMAPToken imapFetchToken = TSBIMAPToken.imapFetchToken;

    public const TSBIMAPToken imapUidNextToken = TSBIMAPToken.imapUidNextToken;

    public const TSBIMAPToken imapUidNotSticky = TSBIMAPToken.imapUidNotSticky;

    public const TSBIMAPToken imapUidValidToken = TSBIMAPToken.imapUidValidToken;

    public const TSBIMAPToken imapUnseenToken = TSBIMAPToken.imapUnseenToken;

    public const TSBIMAPToken imapReadOnlyToken = TSBIMAPToken.imapReadOnlyToken;

    public const TSBIMAPToken imapReadWriteToken = TSBIMAPToken.imapReadWriteToken;

    public const TSBIMAPToken imapPermanentFlagsToken = TSBIMAPToken.imapPermanentFlagsToken;

    public const TSBIMAPToken imapTrycreateToken = TSBIMAPToken.imapTrycreateToken;

    public const TSBIMAPToken imapAppendUidToken = TSBIMAPToken.imapAppendUidToken;

    public const TSBIMAPToken imapCopyUidToken = TSBIMAPToken.imapCopyUidToken;

    public const TSBIMAPToken imapAlertToken = TSBIMAPToken.imapAlertToken;

    public const TSBIMAPToken imapBadcharsetToken = TSBIMAPToken.imapBadcharsetToken;

    public const TSBIMAPToken imapParseToken = TSBIMAPToken.imapParseToken;

    /// <summary>
    /// The member name is copied as it stands from the enum, so renaming it here alone would not
    /// compile against that enum.
    /// </summary>
    public const TElIMAPFetchResponseItemType imapFetchUunknown = TElIMAPFetchResponseItemType.imapFetchUunknown;

    public const TElIMAPFetchResponseItemType imapFetchUid = TElIMAPFetchResponseItemType.imapFetchUid;

    public const TElIMAPFetchResponseItemType imapFetchEnvelope = TElIMAPFetchResponseItemType.imapFetchEnvelope;

    public const TElIMAPFetchResponseItemType imapFetchFlags = TElIMAPFetchResponseItemType.imapFetchFlags;

    public const TElIMAPFetchResponseItemType imapFetchInternaldate = TElIMAPFetchResponseItemType.imapFetchInternaldate;

    public const TElIMAPFetchResponseItemType imapFetchRfc822 = TElIMAPFetchResponseItemType.imapFetchRfc822;

    public const TElIMAPFetchResponseItemType imapFetchRfc822Header = TElIMAPFetchResponseItemType.imapFetchRfc822Header;

    public const TElIMAPFetchResponseItemType imapFetchRfc822Size = TElIMAPFetchResponseItemType.imapFetchRfc822Size;

    public const TElIMAPFetchResponseItemType imapFetchRfc822Text = TElIMAPFetchResponseItemType.imapFetchRfc822Text;

    public const TSBIMAPStoreFlagsOperation imapReplaceFlags = TSBIMAPStoreFlagsOperation.imapReplaceFlags;

    public const TSBIMAPStoreFlagsOperation imapAddFlags = TSBIMAPStoreFlagsOperation.imapAddFlags;

    public const TSBIMAPStoreFlagsOperation imapRemoveFlags = TSBIMAPStoreFlagsOperation.imapRemoveFlags;

    // Error reporting constants
    /// <summary>
    ///   IMAP facility code.
    /// </summary>
    public const int ERROR_FACILITY_IMAP = 0x00016000;

    /// <summary>
    ///   The IMAP protocol error flag.
    /// </summary>
    /// <remarks>
    ///   This constant defines the error code that is ORed into the code of each error that is returned by the IMAP server.
    /// </remarks>
    public const int ERROR_IMAP_PROTOCOL_ERROR_FLAG = 0x800;

    /// <summary>
    ///   Cannot perform this operation on closed connection
    /// </summary>
    public const int SB_IMAP_ERROR_NOT_CONNECTED = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 1;

    /// <summary>
    ///   Cannot perform this operation on open connection
    /// </summary>
    public const int SB_IMAP_ERROR_ALREADY_CONNECTED = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 2;

    /// <summary>
    ///   No IMAP server address specified
    /// </summary>
    public const int SB_IMAP_ERROR_NO_ADDRESS = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 3;

    /// <summary>
    ///   Generic failure - used internally
    /// </summary>
    public const int SB_IMAP_ERROR_FAILURE = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 4;

    /// <summary>
    ///   Protocol error has occurred
    /// </summary>
    public const int SB_IMAP_ERROR_PROTOCOL = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 5;

    /// <summary>
    ///   Nothing replied by server to the request
    /// </summary>
    public const int SB_IMAP_ERROR_NO_REPLY = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 6;

    /// <summary>
    ///   Incorrect reply received from the server
    /// </summary>
    public const int SB_IMAP_ERROR_BAD_REPLY = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 7;

    /// <summary>
    ///   Line size should be at least 1000 octets
    /// </summary>
    public const int SB_IMAP_ERROR_INVALID_LENGTH = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 8;

    /// <summary>
    ///   Already received data cham not be fit into the target buffer
    /// </summary>
    public const int SB_IMAP_ERROR_SMALL_LENGTH = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 9;

    /// <summary>
    ///   Server send too long line
    /// </summary>
    public const int SB_IMAP_ERROR_TOO_LONG_LINE = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 10;

    /// <summary>
    ///   TLS not supported for now, future reserved
    /// </summary>
    public const int SB_IMAP_ERROR_TLSNOTSUPPORTED = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 11;

    /// <summary>
    ///   Operation is inapplicable in the current state
    /// </summary>
    public const int SB_IMAP_ERROR_INVALID_STATE = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 12;

    /// <summary>
    ///   No SASL mechanisms supported by both the client and the server
    /// </summary>
    public const int SB_IMAP_ERROR_NO_SALS_MECHANISM = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 13;

    /// <summary>
    ///   Generic authorization error
    /// </summary>
    public const int SB_IMAP_ERROR_AUTHORIZATION_FAILED = ERROR_FACILITY_IMAP + ERROR_IMAP_PROTOCOL_ERROR_FLAG + 14;

    /// <summary>
    /// These bounds define the registered code range: 0x16000 + 0x800 + 1 = 0x16801 up to 0x16000 +
    /// 0x800 + 14 = 0x1680E. ErrorDescriptions has fourteen entries in the same order as the codes,
    /// so adding a code means moving SB_IMAP_ERROR_LAST and appending its description at the
    /// matching position.
    /// </summary>
    public const int SB_IMAP_ERROR_FIRST = SB_IMAP_ERROR_NOT_CONNECTED;
    public const int SB_IMAP_ERROR_LAST = SB_IMAP_ERROR_AUTHORIZATION_FAILED;

    // Errors array to pass to the registration routine
    internal static readonly string[] ErrorDescriptions = new string[] {@"Cannot perform this operation on closed connection", /* #definetoken SB_IMAP_ERROR_NOT_CONNECTED */
@"Cannot perform this operation on open connection" /* #definetoken SB_IMAP_ERROR_ALREADY_CONNECTED */,
@"No IMAP server address specified" /* #definetoken SB_IMAP_ERROR_NO_ADDRESS */,
@"" /* #definetoken SB_IMAP_ERROR_FAILURE */,
@"" /* #definetoken SB_IMAP_ERROR_PROTOCOL */,
@"No complete reply received" /* #definetoken SB_IMAP_ERROR_NO_REPLY */,
@"Invalid format of server reply" /* #definetoken SB_IMAP_ERROR_BAD_REPLY */,
@"Line length cannot be least than 1000 octets" /* #definetoken SB_IMAP_ERROR_INVALID_LENGTH */,
@"Buffer of the specified size cannot hold the already received data" /* #definetoken SB_IMAP_ERROR_SMALL_LENGTH */,
@"Server response contains too long line" /* #definetoken SB_IMAP_ERROR_TOO_LONG_LINE */,
@"" /* #definetoken SB_IMAP_ERROR_TLSNOTSUPPORTED */,
@"Operation is not allowed in the current state" /* #definetoken SB_IMAP_ERROR_INVALID_STATE */,
@"No SASL mechanisms supported by both the client and the server" /* #definetoken SB_IMAP_ERROR_NO_SALS_MECHANISM */,
@"Authorization failed" /* #definetoken SB_IMAP_ERROR_AUTHORIZATION_FAILED */
};
    
    // Methods
    /// <summary>
    ///   Initializes the class internals. Must be called once per program instance.
    /// </summary>
    public static void Initialize() {
      // The flag makes later calls do nothing, so the error table is registered only on the first
      // call.
      if (!Initialized) {
        Initialized = true;
        InternalInitialize();
      }
    }

    /// <summary>
    ///   Registers the control-specific error codes and messages
    /// </summary>
    public static void RegisterErrors() {
      // Passes the description array together with the first and last code, so the array position
      // of each text must line up with its code's offset from SB_IMAP_ERROR_FIRST.
      SBErrors.__Global.RegisterErrors(ErrorDescriptions, SB_IMAP_ERROR_FIRST, SB_IMAP_ERROR_LAST);
    }

    // Variables
    internal static long G_TickCounter = 0;
    /// <summary>
    /// Set by Initialize before InternalInitialize runs and never cleared in this class.
    /// </summary>
    internal static bool Initialized = false;

    /// <summary>
    /// Two distinct values, 1 and 2, rather than bits meant to be combined.
    /// </summary>
    public const short imapLOGIN = 1;
    public const short imapSASL = 2;
    /// <summary>
    /// Mailbox attribute masks from here to imapTrash each occupy one distinct bit from 0x0001 to
    /// 0x8000, so a set of attributes fits in one short and is tested with a bitwise AND.
    /// </summary>
    public const short imapNoSelect = 0x0001;
    public const short imapNoInferiors = 0x0002;
    public const short imapMarked = 0x0004;
    public const short imapUnmarked = 0x0008;
    public const short imapHasChildren = 0x0010;
    public const short imapHasNoChildren = 0x0020;
    public const short imapNonExistent = 0x0040;
    public const short imapSubscribed = 0x0080;
    public const short imapRemote = 0x0100;
    public const short imapAll = 0x0200;
    public const short imapArchive = 0x0400;
    public const short imapDrafts = 0x0800;
    public const short imapFlagged = 0x1000;
    public const short imapJunk = 0x2000;
    public const short imapSent = 0x4000;
    /// <summary>
    /// 0x8000 exceeds short's positive range, so the unchecked cast stores -32768. The bit pattern
    /// is still the top bit, so AND tests on short values work like the other masks.
    /// </summary>
    public const short imapTrash = unchecked((short)0x8000);
    /// <summary>
    /// Message flag masks; imapUnknownFlag is zero and so can never be detected by an AND test,
    /// while the rest take single bits from 0x0001 to 0x0800.
    /// </summary>
    public const short imapUnknownFlag = 0x0000;
    public const short imapAnsweredFlag = 0x0001;
    public const short imapFlaggedFlag = 0x0002;
    public const short imapDeletedFlag = 0x0004;
    public const short imapSeenFlag = 0x0008;
    public const short imapDraftFlag = 0x0010;
    public const short imapSpecialFlag = 0x0020;
    public const short imapRecentFlag = 0x0040;
    public const short imapForwardedFlag = 0x0080;
    public const short imapMDNSentFlag = 0x0100;
    public const short imapJunkFlag = 0x0200;
    public const short imapNotJunkFlag = 0x0400;
    public const short imapPhishingFlag = 0x0800;
    /// <summary>
    /// STATUS item masks, one bit each; FormatStatusItems turns a combination of them into the item
    /// names.
    /// </summary>
    public const short imapStatusMessages = 0x0001;
    public const short imapStatusUnseen = 0x0002;
    public const short imapStatusRecent = 0x0004;
    public const short imapStatusUidNext = 0x0008;
    public const short imapStatusUidValidity = 0x0010;
    /// <summary>
    /// Equals int.MaxValue, 2147483647.
    /// </summary>
    public const int imapLastMessage = 0x7fffffff;
    // Methods
    internal static void TickCounter() {
      // Increments the shared static counter by one per call.
      G_TickCounter++;
    }

    // Size of the buffer used for sending
    public const int imapSendBufferSize = (int)0x10000;
    // Strings used to report protocol errors
    public const string SIMAPErrorNotConnected = @"Cannot perform this operation on closed connection";
    /// <summary>
    /// Same text as the ALREADY_CONNECTED entry in ErrorDescriptions.
    /// </summary>
    public const string SIMAPErrorAlreadyConnected = @"Cannot perform this operation on open connection";
    public const string SIMAPErrorInvalidLength = @"Line length cannot be least than 1000 octets";
    public const string SIMAPErrorSmallLength = @"Buffer of the specified size cannot hold the already received data";
    

    // Erorr message for protocol-level errors
    public const string SIMAPErrorNoServerAddress = @"No IMAP server address specified";
    public const string SIMAPErrorEmptyReply = @"Server reply cannot be empty";
    public const string SIMAPErrorInsufficientBuffer = @"Insufficient buffer space";
    public const string SIMAPErrorTooLongLine = @"Server response contains too long line";


    // Errors report constants
    public const string SIMAPErrorNoApplicableSaslMechanisms = @"No SASL mechanisms supported by both the client and the server";
    public const string SIMAPErrorMailAssemblyFailed = @"Mail message assembly failed";
    public const string SIMAPErrorBufferTooSmall = @"Sending buffer cannot be less than 1000 bytes in size";
    /// <summary>
    /// The {0} placeholder is filled by RaiseInvalidStateError with the name of the current state.
    /// </summary>
    public const string SIMAPErrorInvalidState = @"This operation is not allowed in the current state: {0}";
    public const string SIMAPErrorInvalidReply = @"Invalid format of server reply: {0}";
    /// <summary>
    /// Takes two arguments: {0} is inserted directly before "Server says:", and {1} follows it.
    /// </summary>
    public const string SIMAPErrorAuthorizationFailed = @"Authorization failed. {0}Server says: {1}";
    public const string SIMAPErrorAuthorizationProtocolError = @"Protocol {0} error: {1}. ";
    /// <summary>
    /// Format strings from here down take the message number as {0} and the server text as {1}, or
    /// the server text alone as {0}.
    /// </summary>
    public const string SIMAPErrorMessageFailed = @"Failed to retrive the message #{0}. Server says: {1}";
    public const string SIMAPErrorDeleteFailed = @"Failed to delete the message #{0}. Server says: {1}";
    public const string SIMAPErrorMailboxInfoFailed = @"Failed to get mailbox information. Server says: {0}";
    public const string SIMAPErrorCapabilitiesFailed = @"Failed to get capabilities. Server says: {0}";
    public const string SIMAPErrorSSLSessionFailure = @"Failed to establish SSL session. Server says: {0}";
    public const string SIMAPServerError = @"Server has reported the error: {0}";
    public const string SIMAPServerOperationalError = @"Server has reported operational error: {0}";

    /// <summary>
    /// A sentinel of -1.
    /// </summary>
    public const int EXPIRE_NEVER = -1;
    
    // Utilities
    internal static int CRLFPos(byte[] Buffer, int StartIndex, int Count) {
      // Returns the index of the CR byte (13) of the first CR LF pair that lies entirely inside
      // the window [StartIndex, StartIndex + Count), or -1 when there is none.
      int n;
      int v, w;
      int result = -1;
      var tmpLine = Buffer;
      // A null buffer is treated as length zero, which makes the next check fail and the result
      // -1.
      n = Buffer != null ? tmpLine.Length : 0;
      // A pair needs two bytes, so a Count below 2 or a start outside the buffer returns -1
      // without scanning.
      if ((StartIndex < 0 || StartIndex >= n) || Count < 2)
        return result;
      // w is the exclusive end of the window; it is clamped to the buffer length when the window
      // runs past the end or when StartIndex + Count overflows to a negative number.
      w = StartIndex + Count;
      if ((w > n) || (w < 0))
        w = n;
      // v is the last index at which a CR can still be followed by an LF inside the window.
      v = w - 2;
      result = StartIndex;
      if (result <= v) {
        // Turning v into an exclusive bound lets the do-while stop after checking index v - 1.
        // Example: a buffer holding the bytes A, B, CR, LF with StartIndex 0 and Count 4 gives w =
        // 4 and v = 2, then 3; indices 0, 1 and 2 are checked and 2 is returned.
        v++;
        do {
          if ((Buffer[result] == 13) && (Buffer[result + 1] == 10))
            return result;
          result++;
        } while (result != v);
      }
      // Reached when the window is too short or the scan found no pair.
      result = -1;
      return result;
    }

    /// <summary>
    /// Searches from StartIndex to the end of the buffer by passing the remaining length as Count.
    /// </summary>
    internal static int CRLFPos(byte[] Buffer, int StartIndex) {
      var tmpLine = Buffer;
      int tmpPos = StartIndex;
      var tmpLine1 = Buffer;
      int tmpCnt = Buffer != null ? tmpLine1.Length : 0;
      int result = CRLFPos(tmpLine, tmpPos, tmpCnt - StartIndex);
      return result;
    }

    /// <summary>
    /// Searches the whole buffer from index 0.
    /// </summary>
    internal static int CRLFPos(byte[] Buffer) {
      var tmpLine = Buffer;
      int tmpPos1 = 0;
      var tmpLine1 = Buffer;
      int tmpCnt1 = Buffer != null ? tmpLine1.Length : 0;
      int result = CRLFPos(tmpLine, tmpPos1, tmpCnt1);
      return result;
    }

    /// <summary>
    /// Always throws, using (int)State as the index into the name array, so the three states must
    /// have values 0, 1 and 2 in the order listed; any other value causes an index error instead of
    /// the IMAP error.
    /// </summary>
    internal static void RaiseInvalidStateError(TSBIMAPState State) {
      // The position of each name must match the enum value of its state.
      string[] sStates = new string[] {"Not Authenticated", "Authenticated", "Selected"};
      throw new EElIMAPError(SB_IMAP_ERROR_INVALID_STATE, SIMAPErrorInvalidState, sStates[(int)State]);
    }

    /// <summary>
    /// Returns true only when every character is below 127; a null or empty string returns true
    /// because the loop never runs.
    /// </summary>
    internal static bool StringIsASCII(string S) {
      int i, maxPos;
      bool result = false;
      var tmpStr = S;
      maxPos = S != null ? tmpStr.Length : 0;
      for (i = 0; i <= (maxPos - 1); i++) {
        // Code 127 also counts as non-ASCII here, so a string containing it returns false.
        if (S[i] >= 127)
          return result;
      }
      result = true;
      return result;
    }

    /// <summary>
    /// Acts only on strings longer than 10 characters that have CharFrom at both index 2 and index
    /// 6. It rebuilds the string from the pieces around those two indices, with CharTo put in their
    /// place. Every other input, including null, is returned unchanged. Example: "ab-cde-fghij"
    /// with '-' to ' ' gives "ab cde fghij".
    /// </summary>
    internal static string ChangeTimeString(string Value, char CharFrom, char CharTo) {
      string result;
      var tmpStr = Value;
      int tmpLength = Value != null ? tmpStr.Length : 0;
      if ((tmpLength > 10) && Value[2] == CharFrom && Value[6] == CharFrom)
        result = SBStrUtils.__Global.StringSubstring(Value, 0, 2) + new string(CharTo, 1)
        + SBStrUtils.__Global.StringSubstring(Value, 3, 3) + new string(CharTo, 1) + SBStrUtils.__Global.StringSubstring(Value, 7);
        else
        result = Value;
      return result;
    }

    /// <summary>
    /// Appends one name for each set bit in the fixed order MESSAGES, UNSEEN, RECENT, UIDNEXT,
    /// UIDVALIDITY, each preceded by a space. Example: Items = 0x0003 gives " MESSAGES UNSEEN".
    /// </summary>
    internal static string FormatStatusItems(short Items) {
      string result = SBStrUtils.__Global.EmptyString;
      // Zero returns EmptyString at once; a nonzero value with none of the five bits set reaches
      // the end and returns the empty builder's text.
      if (Items == 0)
        return result;
      StringBuilder T = new StringBuilder();
      if ((Items & imapStatusMessages) != 0)
        T.Append(@" MESSAGES");
      if ((Items & imapStatusUnseen) != 0)
        T.Append(@" UNSEEN");
      if ((Items & imapStatusRecent) != 0)
        T.Append(@" RECENT");
      if ((Items & imapStatusUidNext) != 0)
        T.Append(@" UIDNEXT");
      if ((Items & imapStatusUidValidity) != 0)
        T.Append(@" UIDVALIDITY");
      result = T.ToString();
      return result;
    }

    // Initialization/finalization
    internal static void InternalInitialize() {
      
      // Registering errors
      RegisterErrors();
    }

  }
  #endregion
}
