using System;
using Common;

namespace TlsHandshake {
  internal partial class FtpSession: TransferSession {

    #region Constants

    // Common patterns
    private const string WhitespacePattern = @"\s+";
    private const string RestOfLinePattern = "(.*)";
    /// <summary>
    /// The leading character class is the only capture here, so callers can tell entries starting
    /// with "d", "l" or "-" apart. It must be followed by exactly three permission triplets, such
    /// as "rwxr-xr-x".
    /// </summary>
    private const string PermissionsPattern = @"([dl\-])(?:(?:[r\-][w\-][xst\-]){3})";
    private const string DayOfMonthPattern = @"[ \d]\d";
    private const string MonthNamePattern = @"[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff]";
    private const string TwoDigitPattern = @"\d?\d";
    private const string DayMonthPattern = DayOfMonthPattern + WhitespacePattern + MonthNamePattern;
    private const string MonthDayPattern = MonthNamePattern + WhitespacePattern + DayOfMonthPattern;
    /// <summary>
    /// Matches a date written as a number with a one-character suffix followed by a day with a
    /// suffix, for listings that do not use a month name.
    /// </summary>
    private const string DayMonthSuffixPattern = TwoDigitPattern + @"\w" + WhitespacePattern + DayOfMonthPattern + @"\w";
    private const string DatePattern = "(?:(?:" + DayMonthPattern + ")|(?:" + MonthDayPattern + ")|(?:" + DayMonthSuffixPattern + "))";
    private const string YearPattern = @"(?:\d\d\d\d\w?)";
    private const string TimePattern = @"(?:\d{1,2}:\d\d(?:\s+(?:AM|PM))?)";
    /// <summary>
    /// Group capturing the full date with either a four-digit year or a time, e.g. "Jan  5 12:34"
    /// or "Jan  5  2023"; it is the third capture of the Unix pattern.
    /// </summary>
    private const string DateTimeGroupPattern = "(" + DatePattern + WhitespacePattern + "(?:" + YearPattern + "|" + TimePattern + "))";
    private const string DigitRunPattern = @"\d*";
    private const string OwnerNamePattern = @"(?:\S+\s+){0,2}\S+";
    private const string SizePattern = @"(\d+)";
    /// <summary>
    /// Captures are 1 type character, 2 size, 3 date/time, 4 name. For "drwxr-xr-x 2 owner group
    /// 4096 Jan  5 12:34 docs" they are "d", "4096", "Jan  5 12:34" and "docs". The owner part
    /// takes one to three tokens, and backtracking leaves the last number before the date for the
    /// size group.
    /// </summary>
    private const string UnixListingPattern = PermissionsPattern + WhitespacePattern + DigitRunPattern + WhitespacePattern + OwnerNamePattern +
      WhitespacePattern + SizePattern + WhitespacePattern + DateTimeGroupPattern + WhitespacePattern + RestOfLinePattern;
    private const string DosDateTimePattern = @"(\d\d-\d\d-\d\d(?:\d\d)?\s+\d\d:\d\d(?:AM|PM)?)";
    private const string DosSizePattern = @"(<DIR>|\d+)";
    /// <summary>
    /// Captures are 1 date-time such as "01-31-24  09:15PM", 2 either "&lt;DIR&gt;" or a byte
    /// count, and 3 the name.
    /// </summary>
    private const string DosListingPattern = DosDateTimePattern + WhitespacePattern + DosSizePattern + WhitespacePattern + RestOfLinePattern;
    /// <summary>
    /// Captures are 1 size, 2 date such as "Jan 05 12:34", and 3 name; the rest of the line is
    /// matched but not captured.
    /// </summary>
    private const string LegacyListingPattern =
      @"[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\s+[A]\s+[^\s]+\s+\d+\s+(\d+)\s+([A-Z][a-z][a-z]\s?\d\d\s+\d\d:\d\d)\s+(.*)";

    public const int ReplyCode141 = 141;
    public const int ReplyCode142 = 142;
    public const int ReplyCode143 = 143;
    public const int ReplyCode144 = 144;
    public const int ReplyCode145 = 145;
    public const int ReplyCode146 = 146;
    public const int ReplyCode147 = 147;
    public const int ReplyCode148 = 148;

    /// <summary>
    /// One numbering from 0 to 24 for the step codes passed to SendStatusAsync; SetTransferMode
    /// uses Phase14 and Phase15.
    /// </summary>
    private const int Phase0 = 0;
    private const int Phase1 = 1;
    private const int Phase2 = 2;
    private const int Phase3 = 3;
    private const int Phase4 = 4;
    private const int Phase5 = 5;
    private const int Phase6 = 6;
    private const int Phase7 = 7;
    private const int Phase8 = 8;
    private const int Phase9 = 9;
    private const int ActionMakeDirectory = 10;
    private const int ActionRemoveDirectory = 11;
    private const int ActionAppend = 12;
    private const int Phase13 = 13;
    private const int Phase14 = 14;
    private const int Phase15 = 15;
    private const int ActionChangeDirectory = 16;
    private const int Phase17 = 17;
    private const int ActionGetFileSize = 18;
    private const int ActionGetModifiedTime = 19;
    private const int Phase20 = 20;
    private const int Phase21 = 21;
    private const int ActionSetCompressionLevel = 22;
    private const int Phase23 = 23;
    private const int Phase24 = 24;
    // response codes:

    public const int ReplyRestartMarker = 110;

    public const int ReplyServiceReadyLater = 120;

    public const int ReplyDataConnectionOpen = 125;

    public const int ReplyFileStatusOkay = 150;

    public const int ReplyCommandOkay = 200;

    public const int ReplyCommandSuperfluous = 202;

    public const int ReplySystemStatus = 211;

    public const int ReplyDirectoryStatus = 212;

    public const int ReplyFileStatus = 213;

    public const int ReplyHelpMessage = 214;

    public const int ReplySystemType = 215;

    public const int ReplyServiceReady = 220;

    public const int ReplyServiceClosing = 221;

    public const int ReplyDataConnectionNoTransfer = 225;

    public const int ReplyClosingDataConnection = 226;

    public const int ReplyEnteringPassiveMode = 227;

    public const int ReplyUserLoggedIn = 228;

    public const int ReplyLoggedOutOk = 229;

    public const int ReplySecurityAccepted = 230;

    public const int ReplySecurityMechanismOk = 231;

    public const int ReplySecurityDataOk = 232;

    public const int ReplySecurityMechanismAccepted = 234;

    public const int ReplyFileActionOkay = 250;

    public const int ReplyPathnameCreated = 257;

    public const int ReplyNeedPassword = 331;

    public const int ReplyNeedAccount = 332;

    public const int ReplyPendingFurtherInfo = 350;

    public const int ReplyServiceUnavailable = 421;

    public const int ReplyCannotOpenDataConnection = 425;

    public const int ReplyConnectionClosedTransferAborted = 426;

    public const int ReplyInvalidCredentials = 430;

    public const int ReplyHostUnavailable = 434;

    public const int ReplyFileUnavailableBusy = 450;

    public const int ReplyLocalError = 451;

    public const int ReplyInsufficientStorage = 452;

    public const int ReplySyntaxErrorArguments = 501;

    public const int ReplyCommandNotImplemented = 502;

    public const int ReplyBadCommandSequence = 503;

    public const int ReplyParameterNotImplemented = 504;

    public const int ReplyNotLoggedIn = 530;

    public const int ReplyNeedAccountToStore = 532;

    public const int ReplyAuthMechanismUnsupported = 534;

    public const int ReplyAuthInvalidSequence = 536;

    public const int ReplyFileUnavailable = 550;

    public const int ReplyPageTypeUnknown = 551;

    public const int ReplyStorageExceeded = 552;

    public const int ReplyFileNameNotAllowed = 553;

    public const int ReplyIntegrityProtected = 631;

    public const int ReplyConfidentialityProtected = 632;

    public const int ReplyIntegrityAndConfidentiality = 633;

    // win32 error codes

    public const int SocketErrorConnectionReset = 10054;

    public const int SocketErrorTimedOut = 10060;

    public const int SocketErrorConnectionRefused = 10061;

    public const int SocketErrorDisconnecting = 10066;

    public const int SocketErrorUsersQuota = 10068;
    #endregion

    #region Property Values

    /// <summary>
    /// Mode values stored in transferMode by SetTransferMode; a ";type=i" URL suffix selects 2.
    /// </summary>
    public const int TypeNone = 0;

    public const int TypeAscii = 1;

    public const int TypeBinary = 2;

    public const int StatusIdle = 0;

    public const int StatusConnecting = 1;

    public const int StatusConnected = 2;

    public const int StatusAuthenticating = 3;

    public const int StatusTransferring = 4;

    public const int StatusClosing = 5;

    public const int StatusFailed = 6;

    public const int ListStyleUnknown = 0;

    public const int ListStyleUnix = 1;

    private const int ListStyleDos = 2;
    private const int ListStyleNetware = 3;
    #endregion

    #region Fields

    internal const int DefaultPort = 21; // FTP Port number
    internal const int ImplicitFtpsPort = 990; // FTPS Port number

    private bool isAuthenticated;
    private bool isBinaryMode;
    private bool isBinary;
    private bool isSecure;
    private bool isAnonymous;
    private TransferSession2 keepAliveTimer;
    private int activeActionCount;
    /// <summary>
    /// Written by SetTransferMode even when no command is sent, so it keeps the requested mode
    /// while disconnected.
    /// </summary>
    internal int transferMode;
    private bool isRenamePending;
    private bool isLoggedIn;
    private int dataPort;
    private bool isSslRequested;
    private bool isPreservingDates;
    private bool hasListing;
    private bool isFollowingLinks;
    private bool isTemporary;
    private bool isSecureData;
    private bool isTransferActive;
    private bool isSuspended;
    private DirEntryFormat controlStream;
    private PatternMatcher parser;
    private IFtpClient errorNotifier;
    private FtpOperation dataChannel;
    private bool isStrict;
    private bool isCanceled;
    private bool isAborted;
    private bool isAppending;
    private bool isDebugEnabled;
    private int lastReplyCode;
    private bool isSynced;
    private long bytesTransferred;
    private bool isMlsdEnabled = true;
    private bool isRecursive = true;
    private bool isUsingDefaultDir = true;
    private string homeDirectory = "";
    private string fileSizeText = "0";
    private string[] featureList = new string[0];
    private string[] fileListLines = new string[0];
    private string userName = "";
    private string fileNamePrefix = "";
    private string account = "";
    private string password = "";
    private string account2 = "";
    private string fileName = "";
    private string serverResponse = "";
    private string lastListingLine = "";
    private bool isKeepAliveEnabled = true;
    private bool isEpsvEnabled = true;
    private string currentPath = "";
    private int selectedIndex = -1;
    private string dateFormat = "M/d/yyyy hh:mm:ss tt";
    private string listingText = "";
    private string lastError = "";
    private int lastReplyIndex = -1;
    private int listingNameIndex = -1;
    private int recordId = -1;
    private int dateIndex = -1;
    private string recordValue = "";
    // for parsing directory listings:
    private PatternMatcher unixListParser = new PatternMatcher(UnixListingPattern, 5);
    private PatternMatcher dosListParser = new PatternMatcher(DosListingPattern, 5);
    private PatternMatcher ftpListParser = new PatternMatcher(LegacyListingPattern, 5);
    private bool isAutoDetect = true;
    private ObjectList directoryEntries = new ObjectList();
    private bool isListCached = true;
    private int maxRetries = 7;
    private bool isKeepAlive = true;
    private string encodingName = "";
    private string errorMessage = "";
    private int commandTimeout = 30;
    public byte[] transferBuffer = LicenseChecker.Empty;
    #endregion

    #region Constructor
    /// <summary>
    /// AttachOwner runs before Initialize, so the owner is recorded before any setter that
    /// Initialize calls.
    /// </summary>
    public FtpSession(Object owner,Object context): base(owner,context) {
      AttachOwner(owner);
      Initialize();
    }
    #endregion

    #region Overrides
    /// <summary>
    /// The owner is kept as the error notifier only when it implements IFtpClient. Any other owner
    /// leaves errorNotifier as it was, and the base class still receives the owner.
    /// </summary>
    public override void AttachOwner(Object owner) {
      if(owner is IFtpClient) {
        errorNotifier = (IFtpClient)owner;
      }

      base.AttachOwner(owner);
    }
    #endregion

    /// <summary>
    /// Can run on a live session. An existing keep-alive session is disposed before its replacement
    /// is created, so only one is ever held.
    /// </summary>
    private void Initialize() {
      dataChannel = new FtpOperation(this,syncRoot);

      if(keepAliveTimer != null) {
        keepAliveTimer.Dispose(true);
        keepAliveTimer = null;
      }
      // Must come before SetTimeout(60) below, because the overridden SetTimeout forwards the
      // value to keepAliveTimer.
      keepAliveTimer = new TransferSession2(this,syncRoot);

      SetRemotePort(DefaultPort);
      SetOutboundData(LicenseChecker.Default);

      SetVerified(true);
      SetTimeout(60);
      activeActionCount = 0;
      transferMode = 0;
      isLoggedIn = false;
      isKeepAliveEnabled = true;
      isBinary = false;
      isMlsdEnabled = true;
      isTemporary = isSecureData = false;
      isTransferActive = false;
      isEpsvEnabled = true;
      isSuspended = false;
      isSslRequested = false;
      isPreservingDates = false;
      SetFlagged(true);
      ResetState();
      // Goes through the overridden SetRemoteAddress. ParseUrl rejects the empty string, so the
      // stored address ends up empty and no URL parts are applied.
      SetRemoteAddress("");
    }

    #region Private Methods

    /// <summary>
    /// Disposes the keep-alive session before handing control to the base, so the secondary session
    /// is released first.
    /// </summary>
    public override void ReleaseResources(bool disposing) {
      if(keepAliveTimer != null) {
        keepAliveTimer.Dispose();
      }
      base.ReleaseResources(disposing);
    }

    /// <summary>
    /// Null or empty input gives "" without building a TextBuffer; anything else is returned after
    /// TextBuffer's Unquote step.
    /// </summary>
    private string DecodeText(string text) {
      if(StringUtil.IsNullOrEmpty(text))
        return "";

      TextBuffer buffer = new TextBuffer();
      buffer.SetText(text);
      buffer.Unquote();

      return buffer.GetText();
    }

    private bool ParseUrl(string url) {
      bool isTls = false;
      bool isBracketed = false;
      string user = "";
      string pass = "";
      string host = "";
      int port = DefaultPort;
      string directory = "";
      string file = "";
      string typeCode = "";
      int index = 0;
      int bracketIndex = 0;

      try {
        url = url.Trim();

        if(url.StartsWith("ftp://",System.StringComparison.Ordinal)) {
          url = StringUtil.SubstringFrom(url,"ftp://".Length);
          port = DefaultPort;
        } else if(url.StartsWith("ftps://",System.StringComparison.Ordinal)) { // Variant uses TLS security
          url = StringUtil.SubstringFrom(url,"ftps://".Length);
          isTls = true;
          port = ImplicitFtpsPort;
        } else
          return false;

        // Only the first "@" splits credentials from the rest, so an "@" later in the path stays
        // in the path.
        if(url.Contains("@")) {
          index = url.IndexOf("@",System.StringComparison.Ordinal);
          string credentials = StringUtil.Slice(url,0,index);
          url = StringUtil.SubstringFrom(url,index + 1).Trim();
          string[] parts = StringUtil.Split(credentials,":");

          if((parts.Length != 2) && (parts.Length != 1))
            return false;

          user = parts[0];
          pass = (parts.Length > 1) ? parts[1] : "";
        }

        index = url.IndexOf("/",System.StringComparison.Ordinal);

        if(index < 0) {
          index = url.Length;
        }

        string authority = StringUtil.Slice(url,0,index);
        url = StringUtil.SubstringFrom(url,index);
        // A colon counts as a port separator only if it is after the last "]". In "[::1]" the last
        // colon is at 2 and the "]" at 4, so the address is not split. In "[::1]:2121" the colon
        // is at 5, so "2121" is taken as the port.
        index = authority.LastIndexOf(":",System.StringComparison.Ordinal);
        bracketIndex = authority.LastIndexOf("]",System.StringComparison.Ordinal);

        if(index > 0 && index > bracketIndex) {
          string portText = StringUtil.SubstringFrom(authority,index + 1);
          authority = StringUtil.Slice(authority,0,index);
          port = int.Parse(portText);
        }

        authority = authority.Trim();

        if(authority.StartsWith("[",System.StringComparison.Ordinal) && authority.EndsWith("]",System.StringComparison.Ordinal)) {
          host = StringUtil.Slice(authority,1,authority.Length - 1);
          isBracketed = true;
        } else
          host = authority;

        if(url.Contains(";")) {
          index = url.LastIndexOf(";",System.StringComparison.Ordinal);
          typeCode = StringUtil.SubstringFrom(url,index + 1).Trim();
          url = StringUtil.Slice(url,0,index).Trim();

          if(typeCode.StartsWith("type",System.StringComparison.Ordinal))
            typeCode = StringUtil.SubstringFrom(typeCode,4).Trim();
          else
            return false;

          if(typeCode.StartsWith("=",System.StringComparison.Ordinal))
            typeCode = StringUtil.SubstringFrom(typeCode,1).Trim();
          else
            return false;

          // Anything from a "+" onward is dropped, and the code is lower-cased with the invariant
          // culture, so "I+x" compares as "i".
          index = typeCode.IndexOf("+",System.StringComparison.Ordinal);

          if(index >= 0) {
            typeCode = StringUtil.Slice(typeCode,0,index);
          }
          typeCode = typeCode.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        }

        // A slash at index 0 gives directory "/" and the rest as the file. A later slash splits
        // directory and file. With no slash both stay empty.
        index = url.LastIndexOf("/",System.StringComparison.Ordinal);

        if(index == 0) {
          directory = "/";
          file = StringUtil.SubstringFrom(url,1);
        } else if(index > 0) {
          directory = StringUtil.Slice(url,0,index);
          file = StringUtil.SubstringFrom(url,index + 1);
        }
      } catch(Exception) {
        return false;
      }
      SetKeepAliveFlag(isBracketed);
      SetIpv6Enabled(isTls);

      // User and password are only replaced when the decoded value is non-empty, so a URL without
      // credentials keeps the ones already set.
      if(!StringUtil.IsNullOrEmpty(DecodeText(user))) {
        SetUserName(DecodeText(user));
      }

      if(!StringUtil.IsNullOrEmpty(DecodeText(pass))) {
        SetPassword(DecodeText(pass));
      }
      // Calls the base setter directly, because the overridden SetRemoteAddress would parse the
      // bare host again as a URL.
      base.SetRemoteAddress(DecodeText(host));
      SetRemotePort(port);
      SetPendingCommand(DecodeText(directory));
      SetSystemType(DecodeText(file));

      if(typeCode.Equals("i")) {
        SetTransferMode(2);
      }

      return true;
    }

    /// <summary>
    /// The raw URL is stored first and ParseUrl's result is discarded. After a successful parse the
    /// stored address is the decoded host; after a failed parse it remains the raw string.
    /// </summary>
    public void ApplyUrl(string url) {
      base.SetRemoteAddress(url);
      ParseUrl(url);
    }
    #endregion
    #region Public Methods

    public override void SetRemoteAddress(string url) {
      ApplyUrl(url);
    }

    public bool IsConnected2() {
      return isAuthenticated;
    }
    public void SetPassive(bool value) {
      isBinaryMode = value;
    }

    public bool IsPassive() {
      return isBinaryMode;
    }

    public void SetBinary(bool value) {
      isBinary = value;
    }

    public bool IsBinary() {
      return isBinary;
    }

    public bool IsAscii() {
      return isAnonymous;
    }
    public void SetAscii(bool value) {
      isAnonymous = value;
    }

    public bool IsResumeEnabled() {
      return isRecursive;
    }
    public void SetResumeEnabled(bool value) {
      isRecursive = value;
    }

    public bool IsVerbose2() {
      return isUsingDefaultDir;
    }
    public void SetVerbose2(bool value) {
      isUsingDefaultDir = value;
    }

    /// <summary>
    /// While IsConnected3 reports true, mode 1 sends Phase14 and mode 2 sends Phase15, each waited
    /// on synchronously before the mode is stored. Any other value, or a disconnected session, only
    /// updates transferMode.
    /// </summary>
    public void SetTransferMode(int mode) {
      if(IsConnected3()) {
        if(mode == 1) {
          SyncExtensions.WaitSync(SendStatusAsync(Phase14));
        } else if(mode == 2) {
          SyncExtensions.WaitSync(SendStatusAsync(Phase15));
        }
      }

      transferMode = mode;
    }

    /// <summary>
    /// Setting a non-null upload stream clears RemotePath, so the stream and a remote path are not
    /// both in effect; passing null leaves RemotePath alone.
    /// </summary>
    public void ApplyUploadProgress(StreamAdapter stream) {
      SetSourceStream(stream);

      if(stream != null) {
        RemotePath = "";
      }
    }

    public void ApplyDownloadProgress(StreamAdapter stream) {
      SetLocalStream(stream);

      if(stream != null) {
        RemotePath = "";
      }
    }
    #endregion

    #region Listing
    /// <summary>
    /// After the base handling, a non-empty RemotePath clears SourceStream. This is the opposite
    /// direction of the rule in ApplyUploadProgress.
    /// </summary>
    public override void OnMessageReceived(string path) {
      base.OnMessageReceived(path);

      if(RemotePath.Length != 0) {
        SourceStream = null;
      }
    }

    public bool IsListCached() {
      return isListCached;
    }

    public void SetListCached(bool value) {
      isListCached = value;
    }

    public bool IsStrict() {
      return isStrict;
    }

    public void SetStrict(bool value) {
      isStrict = value;
    }

    private bool IsTransferActive() {
      return isTransferActive;
    }
    private void SetTransferActive(bool value) {
      isTransferActive = value;
    }
    #endregion

    #region PlatformImplementations

    /// <summary>
    /// The null check lets the base timeout be set even when no keep-alive session exists. Both
    /// updates happen under syncRoot, so other locked calls see the two sessions with the same
    /// timeout.
    /// </summary>
    public override void SetTimeout(int value) {
      lock(syncRoot) {
        if(keepAliveTimer != null) {
          keepAliveTimer.SetMode(value);
        }

        base.SetTimeout(value);
      }
    }
    /// <summary>
    /// The value goes to the base first and then to the keep-alive session under the same lock,
    /// which expects keepAliveTimer to have been created by Initialize.
    /// </summary>
    public override void SetRetryDelay(int value) {
      lock(syncRoot) {
        base.SetRetryDelay(value);
        keepAliveTimer.SetRetryDelay(value);
      }
    }
    /// <summary>
    /// Mirrors the buffer size onto the keep-alive session under syncRoot, in the same order as
    /// SetRetryDelay.
    /// </summary>
    public override void SetBufferSize(int value) {
      lock(syncRoot) {
        base.SetBufferSize(value);
        keepAliveTimer.SetBufferSize(value);
      }
    }
    #endregion
  }
}
