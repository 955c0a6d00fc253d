/*
 * Runs an FTP client session on top of the base connection class, with a separate DataChannel
 * object carrying transfers and listings. Most public Request*, Set* and Query* calls go through
 * PerformAction. PerformAction works under the _lxD lock and refuses new work while currentAction
 * is non-zero, except for abort and interrupt. It connects first when needed, sends the FTP
 * commands for the action, waits for the data channel to finish, then closes its streams and reads
 * any pending reply. SendCommand writes one command line, and ReadReply gathers single- or
 * multi-line replies into _waJ; ProcessReplyCode decides whether a reply ends the command or
 * raises a protocol error. OpenDataChannel negotiates PASV/EPSV or PORT/EPRT and copies the
 * control connection's SSL settings onto the data channel. ParseListingLine turns one listing line
 * into an entry, which AddDirEntry stores and reports, queuing events to the owner thread when
 * synchronizeEvents is on.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;


namespace CertificateTools {
internal class FtpSession : AuthConfig {
  private const string Whitespace = "\\s+";

  private const string RestOfLine = "(.*)";

  /// <summary>
  /// The first character is captured ('d', 'l' or '-'), and three permission triplets follow, with
  /// 's' or 't' allowed in each execute position.
  /// </summary>
  private const string UnixPermissions = "([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})";

  private const string DayOfMonth = "[ \\d]\\d";

  /// <summary>
  /// A three-letter month abbreviation: one capital and two lowercase letters, where letters in the
  /// U+00C0–U+00FF range also count, so accented month names match.
  /// </summary>
  private const string MonthName = "[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]";

  private const string ShortNumber = "\\d?\\d";

  private const string DayMonth = "[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]";

  private const string MonthDay = "[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d";

  /// <summary>
  /// A numeric day and month, each followed by one word character as a suffix.
  /// </summary>
  private const string NumericDayMonth = "\\d?\\d\\w\\s+[ \\d]\\d\\w";

  /// <summary>
  /// Accepts "dd Mon", "Mon dd" or the numeric suffixed form as the date part of a Unix listing.
  /// </summary>
  private const string UnixDate = "(?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))";

  private const string UnixYear = "(?:\\d\\d\\d\\d\\w?)";

  /// <summary>
  /// Recent entries show an hour:minute time, with AM/PM allowed, while older ones show the
  /// four-digit year of UnixYear; UnixDateTime accepts either after the date.
  /// </summary>
  private const string UnixTime = "(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)";

  private const string UnixDateTime = "((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))";

  private const string LinkCount = "\\d*";

  /// <summary>
  /// Owner and group take one to three whitespace-separated tokens, so listings with a missing
  /// group column or an extra column still line up before the size.
  /// </summary>
  private const string OwnerGroup = "(?:\\S+\\s+){0,2}\\S+";

  private const string FileSize = "(\\d+)";

  /// <summary>
  /// Capture groups: 1 entry type, 2 size, 3 date-time, 4 name (rest of the line, so spaces in
  /// names survive). Example: "-rw-r--r--   1 user group  1024 Jan 05 12:30 my file.txt" gives "-",
  /// "1024", "Jan 05 12:30" and "my file.txt".
  /// </summary>
  private const string UnixListing = "([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)";

  private const string DosDateTime = "(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)";

  private const string DosSize = "(<DIR>|\\d+)";

  /// <summary>
  /// Capture groups: 1 date-time, 2 either "&lt;DIR&gt;" or a digit size, 3 name; for example
  /// "01-05-24  12:30PM  &lt;DIR&gt;  docs" gives a directory named "docs".
  /// </summary>
  private const string DosListing = "(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)";

  /// <summary>
  /// Each attribute flag letter may be '-'; capture groups are 1 size, 2 date-time and 3 name, and
  /// ParseListingLine reads them in that order.
  /// </summary>
  private const string NetwareListing = "[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)";

  /// <summary>
  /// Error numbers carried by the NativeException objects this class throws; 141 covers unexpected
  /// and 4xx/5xx server replies.
  /// </summary>
  public const int ProtocolErrorCode = 141;

  public const int PreserveTimeErrorCode = 142;

  public const int BusyErrorCode = 143;

  public const int OpenFileErrorCode = 144;

  public const int LocalFileErrorCode = 145;

  public const int RemoteFileErrorCode = 146;

  public const int CommandErrorCode = 147;

  public const int OverwriteErrorCode = 148;

  /// <summary>
  /// Action codes run by PerformAction; 0 also means idle in currentAction, and only 0 and 1 are
  /// accepted while another action is running.
  /// </summary>
  private const int ActionInterrupt = 0;

  private const int ActionAbort = 1;

  private const int ActionConnect = 2;

  private const int ActionDisconnect = 3;

  private const int ActionDownload = 4;

  private const int ActionUpload = 5;

  private const int ActionDelete = 6;

  private const int ActionRename = 7;

  private const int ActionNameList = 8;

  private const int ActionList = 9;

  private const int ActionMakeDir = 10;

  private const int ActionRemoveDir = 11;

  private const int ActionAppend = 12;

  private const int ActionUploadUnique = 13;

  private const int ActionTypeAscii = 14;

  private const int ActionTypeImage = 15;

  private const int ActionChangeDir = 16;

  private const int ActionRawCommand = 17;

  private const int ActionGetSize = 18;

  private const int ActionGetModTime = 19;

  private const int ActionModeZ = 20;

  private const int ActionModeStream = 21;

  private const int ActionCompressionLevel = 22;

  private const int ActionReserved = 23;

  private const int ActionReset = 24;

  /// <summary>
  /// FTP reply codes; ProcessReplyCode itself only examines the first digit of a reply, plus the
  /// full three-digit code for IgnorableErrors.
  /// </summary>
  public const int ReplyRestartMarker = 110;

  public const int ReplyServiceReady120 = 120;

  public const int ReplyServiceReadySoon = 125;

  public const int ReplyFileStatusOkay = 150;

  public const int ReplyCommandOkay = 200;

  public const int ReplyCommandNotImplemented = 202;

  public const int ReplySystemStatus = 211;

  public const int ReplyDirectoryStatus = 212;

  public const int ReplyFileStatus = 213;

  public const int ReplyHelpMessage = 214;

  public const int ReplySystemType = 215;

  public const int ReplyServiceReady = 220;

  public const int ReplyClosingControl = 221;

  public const int ReplyDataOpen = 225;

  public const int ReplyDataClosing = 226;

  public const int ReplyPassiveMode = 227;

  public const int ReplyLongPassive = 228;

  public const int ReplyExtendedPassive = 229;

  public const int ReplyLoggedIn = 230;

  public const int ReplyLoggedOut = 231;

  public const int ReplyLogoutPending = 232;

  public const int ReplySecurityAccepted = 234;

  public const int ReplyFileActionOkay = 250;

  public const int ReplyPathCreated = 257;

  public const int ReplyUserNeedPassword = 331;

  public const int ReplyNeedAccount = 332;

  public const int ReplyPendingFileInfo = 350;

  public const int ReplyServiceUnavailable = 421;

  public const int ReplyNoDataConnection = 425;

  public const int ReplyConnectionClosedAbort = 426;

  public const int ReplyInvalidCredentials = 430;

  public const int ReplyHostUnavailable = 434;

  public const int ReplyFileBusy = 450;

  public const int ReplyLocalError = 451;

  public const int ReplyInsufficientStorage = 452;

  public const int ReplySyntaxArguments = 501;

  public const int ReplyNotImplemented = 502;

  public const int ReplyBadSequence = 503;

  public const int ReplyParameterNotImplemented = 504;

  public const int ReplyNotLoggedIn = 530;

  public const int ReplyNeedAccountForStore = 532;

  public const int ReplyAuthMethodDenied = 534;

  public const int ReplyAuthMethodUnavailable = 536;

  public const int ReplyFileUnavailable = 550;

  public const int ReplyPageTypeUnknown = 551;

  public const int ReplyStorageExceeded = 552;

  public const int ReplyFileNameNotAllowed = 553;

  public const int ReplyIntegrityReserved = 631;

  public const int ReplyConfidentialityReserved = 632;

  public const int ReplyIntegrityProtectedReserved = 633;

  public const int SocketConnectionReset = 10054;  // WSAECONNRESET

  public const int SocketTimeout = 10060;  // WSAETIMEDOUT

  public const int SocketConnectionRefused = 10061;  // WSAECONNREFUSED

  public const int SocketDirectoryNotEmpty = 10066;

  public const int SocketTooManyUsers = 10068;  // WSAEUSERS

  /// <summary>
  /// Security modes as returned by _2jI(); with 0, EstablishControlConnection chooses explicit mode
  /// on port 21 and implicit mode on any other port.
  /// </summary>
  public const int SecurityNone = 0;

  public const int SecurityImplicit = 1;

  public const int SecurityExplicit = 2;

  public const int ListingStyleAuto = 0;

  public const int ListingStyleUnix = 1;

  public const int ListingStyleDos = 2;

  public const int ListingStyleMlsd = 3;

  public const int ListingStyleIis = 4;

  public const int ListingStyleRaw = 5;

  public const int ListingStyleCustom = 6;

  public const int ProxyNone = 0;

  /// <summary>
  /// With this proxy type and a non-empty proxyUser, Authenticate sends a second USER/PASS pair
  /// with the proxy credentials after the main login.
  /// </summary>
  public const int ProxyUserFirst = 1;

  /// <summary>
  /// Values passed to dataChannel._8Qc: uploads use 2, while downloads use 3 when an output stream
  /// exists and 1 otherwise.
  /// </summary>
  private const int DataModeFileWrite = 2;

  private const int DataModeDirList = 3;

  internal const int DefaultFtpPort = 21;
  internal const int DefaultFtpsPort = 990;

  /// <summary>
  /// Listing modes, passed both to dataChannel._8Qc and as ParseListingLine's second argument:
  /// names (NLST, whole line is the name), long (LIST, regex parsing) and facts (MLSD/MLST).
  /// </summary>
  private const int ListingNames = 4;
  private const int ListingLong = 5;
  private const int ListingFacts = 6;

  /// <summary>
  /// Despite its name, this is the flag that makes ActionConnect send CCC; it is set through
  /// SetGracefulShutdownSsl and the UseClearChannel settings.
  /// </summary>
  private bool useClearCommandChannel;
  private bool useClearDataChannel;
  private bool useOldAuthSsl;  // UseOldAUTHSSL property
  private bool stopSslBeforeDisconnecting;  // StopSSLBeforeDisconnecting property
  private bool disconnectWhenSslComplete;  // DisconnectDIWhenSSLComplete property
  private DataChannel dataChannel;
  /// <summary>
  /// Non-zero from the moment PerformAction claims an action until its final cleanup;
  /// SetRemoteDirectory and new actions throw BusyErrorCode while it is set.
  /// </summary>
  private int currentAction;  // current action (0 for none)
  /// <summary>
  /// Replayed as a TYPE command on connect and updated by ActionTypeAscii and ActionTypeImage.
  /// </summary>
  internal int transferType;  // 1=Ascii, 2=Image
  private bool multilineBanner;  // MultilineBanner property
  private bool passiveMode;
  private int ftpProxyType;  // FTPProxyType property
  private bool authenticated;
  private bool singleLineCommandResponse;  // SingleLineCommandResponse property
  /// <summary>
  /// SendCommand clears this flag and ReadReply sets it, even on error; PerformAction reads a
  /// trailing reply only while it is still false.
  /// </summary>
  private bool responseReceived;  // response received flag
  private bool appendToLocalFile;  // AppendToLocalFile property
  private bool useEpsv;  // UseEPSV property
  private bool useEprt;  // UseEPRT property
  private bool blockConnectOnPasv;
  private bool useRemoteHostForPassive;  // UseRemoteHostAddressForPassive property
  private DirEntryParser dirEntryParser;  // DirEntryFormat
  private RegexHelper dirEntryRegex;  // DirEntryPattern
  private IFtpEventListener listener;
  private EventQueue eventQueue;
  private bool preserveFileTime;  // PreserveFileTime property
  private bool useModeZ;  // UseModeZ property
  private bool useMlsd;  // UseMLSD property
  private bool useMlst;  // UseMLST property
  private bool applyFileMaskLocally;  // ApplyFileMaskLocally property
  private int dataLocalPort;  // DILocalPort property
  private bool keepAlive;  // FTPKeepAlive property
  /// <summary>
  /// Stamped by every SendCommand; WaitAndKeepAlive compares it against keepAliveTime to decide
  /// when to send NOOP, and 0 means no command has been sent yet.
  /// </summary>
  private long lastCommandTime;
  private bool useProtWhenImplicit = true;  // UseProtWhenImplicit property
  private bool reuseSslSession = true;  // ReuseSSLSessionInDI property
  private bool reusePiSslSession = true;  // ReusePISSLSessionInDI property
  private string rawCommand = "";
  /// <summary>
  /// Kept as text and parsed in PerformAction; any value other than "0" also causes a REST command
  /// before RETR or STOR.
  /// </summary>
  private string startByte = "0";
  private string[] ignoreEntries = new string[0];  // IgnoreEntries property
  /// <summary>
  /// Three-digit reply codes that ProcessReplyCode accepts without throwing; PerformAction empties
  /// the list after every action, so a setting covers one action only.
  /// </summary>
  private string[] ignorableErrors = new string[0];  // IgnorableErrors property
  private string userName = "";
  private string proxyUser = "";  // FTPProxyUser
  private string proxyPassword = "";  // FTPProxyPassword
  private string password = "";
  private string account = "";
  private string remoteDirectory = "";
  private string remoteFile = "";
  private string renameTarget = "";
  private bool overwriteLocal = true;
  private bool autoSelectDataIp = true;  // AutoSelectDataIP property
  private string activeModePortAddress = "";  // ActiveModePORTAddress property
  /// <summary>
  /// -1 stores every entry and a positive value caps the stored list; 0 stores none, although
  /// AddDirEntry still fires the DirList event for each line.
  /// </summary>
  private int maxDirEntries = -1;  // MaxDirEntries property
  /// <summary>
  /// Used by FetchModifiedTime; an empty format returns the raw MDTM value unformatted.
  /// </summary>
  private string fileTimeFormat = "M/d/yyyy hh:mm:ss tt";  // FileTimeFormat property
  private string activeModeIp = "";  // ActiveModeIP property
  private string dirEntryPattern = "";

  /// <summary>
  /// Group numbers filled in by SetDirEntryPattern; -1 means that field is not taken from the user
  /// pattern.
  /// </summary>
  private int patternSizeGroup = -1;
  private int patternTimeGroup = -1;
  private int patternNameGroup = -1;
  private int patternDirGroup = -1;
  private string patternDirValue = "";
  private RegexHelper unixListingRegex = new RegexHelper(UnixListing, 5);
  private RegexHelper dosListingRegex = new RegexHelper(DosListing, 5);
  private RegexHelper netwareListingRegex = new RegexHelper(NetwareListing, 5);

  private bool synchronizeEvents = true;  // SynchronizeDIEvents property

  /// <summary>
  /// Stored directory entries, filled by AddDirEntry and cleared at the start of each listing and
  /// on each directory change.
  /// </summary>
  private Asn1Support.ObjectList dirEntries = new Asn1Support.ObjectList();

  private bool calculatePercentDone = true;  // CalculatePercentDone property

  private int compressionLevel = 7;  // ModeZCompressionLevel property

  private bool checkTotalEntry = true;  // CheckTotalEntry property

  /// <summary>
  /// Holds the inner lines of the last multi-line reply, each followed by _rxG; the MLST branch
  /// reads its fact line from here.
  /// </summary>
  private string multilineText = "";

  private string virtualHostName = "";  // VirtualHostName property

  private int keepAliveTime = 30;  // FTPKeepAliveTime property

  public byte[] RawListing = ByteConstants._yQc;  // RawDirListData

  /// <summary>
  /// SetEventSink runs before Initialize, so listener is already set for any trace raised during
  /// setup.
  /// </summary>
  public FtpSession(object owner, object events) : base(owner, events) {
    SetEventSink(owner);
    Initialize();
  }

  public override void SetEventSink(object e) {
    if (e is IFtpEventListener) {
      listener = (IFtpEventListener)e;
    }

    base.SetEventSink(e);
  }

  /// <summary>
  /// Brings the session to its default state; it runs from the constructor and again on
  /// ActionReset.
  /// </summary>
  private void Initialize() {
    eventQueue = new EventQueue(this, _lxD);

    // On a repeated Initialize (ActionReset), the old data channel gets _E9c(true) before a new
    // one replaces it, so it does not stay open.
    if (dataChannel != null) {
      dataChannel._E9c(true);
      dataChannel = null;
    }
    dataChannel = new DataChannel(this, _lxD);

    _lFF(DefaultFtpPort);

    _LiD(ByteConstants._Aff);
    _ShI(true);
    // This runs after the new dataChannel exists, so the overridden SetTimeout passes the 60 to
    // the data channel as well.
    SetTimeout(60);  // default timeout of 60 seconds
    currentAction = 0;
    transferType = 0;
    passiveMode = false;
    overwriteLocal = true;
    useOldAuthSsl = false;
    useProtWhenImplicit = true;
    useEpsv = useEprt = false;
    blockConnectOnPasv = false;
    autoSelectDataIp = true;
    useRemoteHostForPassive = false;

    authenticated = false;
    singleLineCommandResponse = false;
    _N5g(true);

    // ResetProperties clears user settings first; SetHostAddress("") then reaches ParseUrl, which
    // returns false for an empty string, so only the base host address is cleared.
    ResetProperties();
    SetHostAddress("");  // reset URL (also resets properties)
  }

  public override void ReleaseResources(bool e) {
    if (dataChannel != null) {
      dataChannel.Dispose();
    }
    base.ReleaseResources(e);
  }

  // null-safe trim
  private string TrimSafe(string e) {
    // Returns "" when StringUtil._jEb reports the input empty; otherwise trims through a
    // TextBuffer.
    if (StringUtil._jEb(e)) {
      return "";
    }
    TextBuffer o = new TextBuffer();
    o._aQj(e);
    o._oWj();
    return o._qsj();
  }

  private bool ParseUrl(string e) {
    bool secure = false;
    bool isIPv6 = false;
    string username = "";
    string password = "";
    string host = "";
    int port = DefaultFtpPort;
    string dir = "";
    string file = "";
    string config_type = "";
    int bracketIdx = 0;
    int firstIdx = 0;

    try {
      e = e.Trim();

      if (e.StartsWith("ftp://", System.StringComparison.Ordinal)) {
        e = StringUtil._Oob(e, "ftp://".Length);
        port = DefaultFtpPort;
      } else if (e.StartsWith("ftps://", System.StringComparison.Ordinal)) {
        e = StringUtil._Oob(e, "ftps://".Length);
        secure = true;
        port = DefaultFtpsPort;
      } else {
        // Strings without one of the two schemes, such as a bare host name, are not parsed;
        // SetRemoteUrl has already stored them as the host.
        return false;
      }

      // extract userinfo:  userinfo@remaining
      if (e.Contains("@")) {
        firstIdx = e.IndexOf("@", System.StringComparison.Ordinal);
        string userinfo = StringUtil._kUA(e, 0, firstIdx);
        e = StringUtil._Oob(e, firstIdx + 1).Trim();
        // parse userinfo here
        string[] parts = StringUtil._JUe(userinfo, ":");
        // A user part that splits into more than two pieces on ':' is rejected rather than guessed
        // at.
        if (parts.Length != 2 && parts.Length != 1) {
          return false;
        }
        username = parts[0];
        password = parts.Length > 1 ? parts[1] : "";
      }

      // separate host:port/remainder
      firstIdx = e.IndexOf("/", System.StringComparison.Ordinal);
      // With no path, the whole remainder is host[:port], and e becomes empty.
      if (firstIdx < 0) {
        firstIdx = e.Length;
      }
      string hostport = StringUtil._kUA(e, 0, firstIdx);
      e = StringUtil._Oob(e, firstIdx);

      // extract port
      firstIdx = hostport.LastIndexOf(":", System.StringComparison.Ordinal);
      bracketIdx = hostport.LastIndexOf("]", System.StringComparison.Ordinal);
      // Only a colon after the last ']' counts as the port separator, so colons inside a bracketed
      // IPv6 address are kept; firstIdx > 0 also ignores a leading colon.
      if (firstIdx > 0 && firstIdx > bracketIdx) {
        string s = StringUtil._Oob(hostport, firstIdx + 1);
        hostport = StringUtil._kUA(hostport, 0, firstIdx);
        // A non-numeric port throws here, and the catch below turns that into a false result.
        port = int.Parse(s);
      }

      // extract host
      hostport = hostport.Trim();
      if (hostport.StartsWith("[", System.StringComparison.Ordinal) && hostport.EndsWith("]", System.StringComparison.Ordinal)) {
        host = StringUtil._kUA(hostport, 1, hostport.Length - 1);
        isIPv6 = true;
      } else {
        host = hostport;
      }

      // extract type=A/I
      if (e.Contains(";")) {
        // Only a trailing ";type=x" suffix is accepted; any other text after ';' fails the parse,
        // and anything from a '+' on is dropped before lowercasing.
        firstIdx = e.LastIndexOf(";", System.StringComparison.Ordinal);
        config_type = StringUtil._Oob(e, firstIdx + 1).Trim();
        e = StringUtil._kUA(e, 0, firstIdx).Trim();

        if (config_type.StartsWith("type", System.StringComparison.Ordinal)) {
          config_type = StringUtil._Oob(config_type, "type".Length).Trim();
        } else {
          return false;
        }

        if (config_type.StartsWith("=", System.StringComparison.Ordinal)) {
          config_type = StringUtil._Oob(config_type, "=".Length).Trim();
        } else {
          return false;
        }

        firstIdx = config_type.IndexOf("+", System.StringComparison.Ordinal);
        if (firstIdx >= 0) {
          config_type = StringUtil._kUA(config_type, 0, firstIdx);
        }
        config_type = config_type.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      }

      // extract dir/file
      firstIdx = e.LastIndexOf("/", System.StringComparison.Ordinal);
      // A slash at index 0 means the root directory; with no slash at all (empty remainder), dir
      // and file stay empty.
      if (firstIdx == 0) {
        dir = "/";
        file = StringUtil._Oob(e, 1);
      } else if (firstIdx > 0) {
        dir = StringUtil._kUA(e, 0, firstIdx);
        file = StringUtil._Oob(e, firstIdx + 1);
      }

    } catch (System.Exception) {
      return false;
    }

    // From here on, values are applied only after every parsing step has succeeded.
    _Zke(isIPv6);
    _lId(secure);
    // Credentials are overwritten only when the URL contains them, so a URL without user info
    // keeps the user name and password set earlier.
    if (!StringUtil._jEb(TrimSafe(username))) {
      SetUserName(TrimSafe(username));
    }
    if (!StringUtil._jEb(TrimSafe(password))) {
      SetPassword(TrimSafe(password));
    }

    // The base setter is called directly because the overridden SetHostAddress would route back
    // into ParseUrl.
    base.SetHostAddress(TrimSafe(host));
    _lFF(port);
    // SetRemoteDirectory throws BusyErrorCode while an action runs, and sends CWD at once when
    // _0ab() is true.
    SetRemoteDirectory(TrimSafe(dir));
    SetRemoteFile(TrimSafe(file));
    // Only "i" changes the transfer type; "a" or any other value leaves it as it was.
    if (config_type.Equals("i")) {
      SetTransferType(2);  // TransferTypeImage
    }

    return true;
  }

  /// <summary>
  /// The raw string is stored first; ParseUrl then overwrites the host with the extracted part when
  /// the string is a valid URL. Its result is ignored, so a plain host name stays as given.
  /// </summary>
  public void SetRemoteUrl(string e) {
    base.SetHostAddress(e);
    ParseUrl(e);
  }

  /// <summary>
  /// Routes every host assignment through URL parsing.
  /// </summary>
  public override void SetHostAddress(string e) {
    SetRemoteUrl(e);
  }

  /// <summary>
  /// Setting true also writes "GracefullyShutDownSSL=true" to the base configuration; setting false
  /// does not write the opposite value.
  /// </summary>
  public void SetGracefulShutdownSsl(bool e) {
    useClearCommandChannel = e;
    if (e) {
      _sjA("GracefullyShutDownSSL=true");
    }
  }

  public bool GetGracefulShutdownSsl() {
    return useClearCommandChannel;
  }

  public void SetClearDataChannel(bool e) {
    useClearDataChannel = e;
  }

  public bool GetClearDataChannel() {
    return useClearDataChannel;
  }

  public void SetUseOldAuthSsl(bool e) {
    useOldAuthSsl = e;
  }

  public bool GetUseOldAuthSsl() {
    return useOldAuthSsl;
  }

  public bool GetDisconnectWhenSslComplete() {
    return disconnectWhenSslComplete;
  }

  public void SetDisconnectWhenSslComplete(bool e) {
    disconnectWhenSslComplete = e;
  }

  public bool GetReuseSslSession() {
    return reuseSslSession;
  }

  public void SetReuseSslSession(bool e) {
    reuseSslSession = e;
  }

  public bool GetReusePiSslSession() {
    return reusePiSslSession;
  }

  public void SetReusePiSslSession(bool e) {
    reusePiSslSession = e;
  }

  public void AssignRemoteDirectory(string e) {
    SetRemoteDirectory(e);
  }

  /// <summary>
  /// When _0ab() is true this asks the server with PWD rather than returning the stored value.
  /// </summary>
  public string GetRemoteDirectory() {
    return QueryCurrentDirectory();
  }

  /// <summary>
  /// While _0ab() is true, TYPE is sent at once through PerformAction, which can throw busy before
  /// the field changes; otherwise the value is only stored and replayed on the next connect. Values
  /// other than 1 and 2 are stored without sending anything.
  /// </summary>
  public void SetTransferType(int e) {  // TransferType property
    if (_0ab()) {
      if (e == 1) {  // TransferTypeAscii
        PerformAction(ActionTypeAscii);
      } else if (e == 2) {  // TransferTypeImage
        PerformAction(ActionTypeImage);
      }
    }

    transferType = e;
  }

  public long GetRemoteFileSize() {
    return QuerySize();
  }

  public string GetModifiedTime() {  // FileTime property
    return QueryModifiedTime();
  }

  /// <summary>
  /// Runs a full name listing and reports whether it produced at least one entry.
  /// </summary>
  public bool HasDirectoryEntries() {
    return ListDirectoryEntries();
  }

  /// <summary>
  /// ActionReset throws busy while _0ab() is true; otherwise it runs Initialize again.
  /// </summary>
  public override void ResetConnection() {
    PerformAction(ActionReset);
  }

  public void RequestAbort() {
    PerformAction(ActionAbort);
  }

  public void RequestAppendUpload() {
    PerformAction(ActionAppend);
  }

  /// <summary>
  /// remoteFile is reused as the target name and keeps the new value after the call.
  /// </summary>
  public void RequestDeleteFile(string e) {
    SetRemoteFile(e);

    PerformAction(ActionDelete);
  }

  public void RequestDownload() {
    PerformAction(ActionDownload);
  }

  public override void CancelAction() {
    ClearAction();
  }

  public void RequestNameList() {
    PerformAction(ActionNameList);
  }

  public void RequestList() {
    PerformAction(ActionList);
  }

  public void RequestDisconnect() {
    PerformAction(ActionDisconnect);
  }

  public void RequestConnect() {  // Login
    PerformAction(ActionConnect);
  }

  public void RequestMakeDirectory(string e) {
    SetRemoteFile(e);

    PerformAction(ActionMakeDir);
  }

  public void RequestRemoveDirectory(string e) {  // DeleteDirectory
    SetRemoteFile(e);

    PerformAction(ActionRemoveDir);
  }

  /// <summary>
  /// Sent as RNFR with remoteFile followed by RNTO with this target.
  /// </summary>
  public void RequestRenameTo(string e) {  // Rename
    renameTarget = e;

    PerformAction(ActionRename);
  }

  public void RequestUniqueUpload() {
    PerformAction(ActionUploadUnique);
  }

  public void RequestUpload() {  // Put
    PerformAction(ActionUpload);
  }

  /// <summary>
  /// Clearing _Mpd stops a stored local file path from being used in place of the stream passed
  /// here.
  /// </summary>
  public void SetUploadSource(Asn1Support.ByteStream e) {
    _jrh(e);

    if (e != null) {
      _Mpd = "";
    }
  }

  public void SetUploadBytes(byte[] e) {
    SetUploadSource(new Asn1Support.ArrayStream(e));
  }

  public void SetDownloadTarget(Asn1Support.ByteStream e) {
    _Z0h(e);
    if (e != null) {
      _Mpd = "";
    }
  }

  /// <summary>
  /// An empty command sends nothing; the action then only waits for a reply.
  /// </summary>
  public void SendRawCommand(string e) {
    rawCommand = e != null ? e : "";

    PerformAction(ActionRawCommand);
  }

  /// <summary>
  /// Does nothing when _0ab() is already true. EstablishControlConnection handles the greeting and
  /// security; it logs in only in explicit mode without old AUTH SSL, and ActionConnect logs in
  /// otherwise.
  /// </summary>
  public override void OpenSession() {  // Connect
    if (!_0ab()) {
      RaiseTrace(2, "Connecting to FTP server at " + _qAF() + ":" + _0le().ToString() + ".");
      _i7A(true);  // Connected = true

      EstablishControlConnection();
    }
  }

  /// <summary>
  /// Reads or writes one named setting: when e._5We() is true the branch returns the current value
  /// as text, otherwise it stores the value taken from e and the method returns "". Unknown names
  /// go to the base class.
  /// </summary>
  protected internal override string ApplySetting(PropertyRequest e) {
    // Two setting names refer to the same flag.
    if (e._iZd("BlockConnectOnPASV") || e._iZd("ConnectDIFirst")) {
      if (e._5We()) {
        return GetBlockConnectOnPasv().ToString() ?? "";
      }
      SetBlockConnectOnPasv(e._lqH());
    } else if (e._iZd("MultilineBanner")) {
      if (e._5We()) {
        return multilineBanner.ToString() ?? "";
      }
      multilineBanner = e._lqH();
    } else if (e._iZd("FTPProxyType")) {
      if (e._5We()) {
        return ftpProxyType.ToString() ?? "";
      }
      ftpProxyType = e._oSg();
    } else if (e._iZd("FTPProxyUser")) {
      if (e._5We()) {
        return proxyUser;
      }
      proxyUser = e._wic();
    } else if (e._iZd("FTPProxyPassword")) {
      if (e._5We()) {
        return proxyPassword;
      }
      proxyPassword = e._wic();
    } else if (e._iZd("PortRange")) {
      if (e._5We()) {
        // The port range lives on the data channel, not in this class.
        return dataChannel._ycb() ?? "";
      }
      dataChannel._pdb(e._wic());
    } else if (e._iZd("PortRangeLastPort")) {
      if (e._5We()) {
        return dataChannel._FJf().ToString() ?? "";
      }
      dataChannel._n1D(e._oSg());
    } else if (e._iZd("UseRemoteHostAddressForPassive")) {
      if (e._5We()) {
        return useRemoteHostForPassive.ToString() ?? "";
      }
      useRemoteHostForPassive = e._lqH();
    } else if (e._iZd("ActiveModePORTAddress")) {
      if (e._5We()) {
        return activeModePortAddress ?? "";
      }
      activeModePortAddress = e._ZKc();
    } else if (e._iZd("MaxDirEntries")) {
      if (e._5We()) {
        return maxDirEntries.ToString() ?? "";
      }
      maxDirEntries = e._oSg();
    } else if (e._iZd("UseClearChannel") || e._iZd("UseClearCommandChannel")) {
      if (e._5We()) {
        return GetGracefulShutdownSsl().ToString() ?? "";
      }
      SetGracefulShutdownSsl(e._lqH());
    } else if (e._iZd("UseClearDataChannel")) {
      if (e._5We()) {
        return GetClearDataChannel().ToString() ?? "";
      }
      SetClearDataChannel(e._lqH());
    } else if (e._iZd("IgnorableErrors")) {
      if (e._5We()) {
        return StringUtil._Ygj(ignorableErrors, ",");
      }
      // A comma-separated list of reply codes, applied to the next action only.
      ignorableErrors = StringUtil._JUe(e._ZKc(), ",");
    } else if (e._iZd("IgnoreDISSLHandshakeErrors")) {
      // Always reports False, and setting it has no effect.
      if (e._5We()) {
        return false.ToString() ?? "";
      }
    } else if (e._iZd("StopSSLBeforeDisconnecting")) {
      if (e._5We()) {
        return stopSslBeforeDisconnecting.ToString() ?? "";
      }
      stopSslBeforeDisconnecting = e._lqH();
    } else if (e._iZd("UseOldAUTHSSL")) {
      if (e._5We()) {
        return GetUseOldAuthSsl().ToString() ?? "";
      }
      SetUseOldAuthSsl(e._lqH());
    } else if (e._iZd("DisconnectDIWhenSSLComplete")) {
      if (e._5We()) {
        return GetDisconnectWhenSslComplete().ToString() ?? "";
      }
      SetDisconnectWhenSslComplete(e._lqH());
    } else if (e._iZd("ReuseSSLSessionInDI")) {
      if (e._5We()) {
        return GetReuseSslSession().ToString() ?? "";
      }
      SetReuseSslSession(e._lqH());
    } else if (e._iZd("ReusePISSLSessionInDI")) {
      if (e._5We()) {
        return GetReusePiSslSession().ToString() ?? "";
      }
      SetReusePiSslSession(e._lqH());
    } else if (e._iZd("UseProtWhenImplicit")) {
      if (e._5We()) {
        return useProtWhenImplicit.ToString() ?? "";
      }
      useProtWhenImplicit = e._lqH();
    } else if (e._iZd("UseEPSV")) {
      if (e._5We()) {
        return useEpsv.ToString() ?? "";
      }
      useEpsv = e._lqH();
    } else if (e._iZd("UseEPRT")) {
      if (e._5We()) {
        return useEprt.ToString() ?? "";
      }
      useEprt = e._lqH();
    } else if (e._iZd("SingleLineCommandResponse")) {
      if (e._5We()) {
        return singleLineCommandResponse.ToString() ?? "";
      }
      singleLineCommandResponse = e._lqH();
    } else if (e._iZd("DirEntryFormat")) {
      if (e._5We()) {
        if (dirEntryParser == null) {
          return "";
        }
        return dirEntryParser._Qdd();
      }
      // Each set builds a new parser from the format text; DirEntryPattern takes priority over it
      // in ParseListingLine.
      dirEntryParser = new DirEntryParser(e._ZKc());
    } else if (e._iZd("DirEntryPattern")) {
      if (e._5We()) {
        return GetDirEntryPattern();
      }
      SetDirEntryPattern(e._ZKc());
    } else if (e._iZd("IgnoreEntries")) {
      if (e._5We()) {
        return StringUtil._Ygj(ignoreEntries, ",");
      }
      ignoreEntries = StringUtil._Eee(e._ZKc(), ",", true, false);
    } else if (e._iZd("CheckTotalEntry")) {
      if (e._5We()) {
        if (!checkTotalEntry) {
          return "False";
        }
        return "True";
      }
      checkTotalEntry = e._lqH();
    } else if (e._iZd("SynchronizeDIEvents")) {
      if (e._5We()) {
        return synchronizeEvents.ToString() ?? "";
      }
      synchronizeEvents = e._lqH();
    } else if (e._iZd("CalculatePercentDone")) {
      if (e._5We()) {
        return GetCalculatePercentDone().ToString() ?? "";
      }
      SetCalculatePercentDone(e._lqH());
    } else if (e._iZd("PreserveFileTime")) {
      if (e._5We()) {
        return GetPreserveFileTime().ToString() ?? "";
      }
      SetPreserveFileTime(e._lqH());
    } else if (e._iZd("FileTimeFormat")) {
      if (e._5We()) {
        return fileTimeFormat;
      }
      fileTimeFormat = e._ZKc();
    } else if (e._iZd("UseModeZ")) {
      if (e._5We()) {
        return GetUseModeZ().ToString() ?? "";
      }
      SetUseModeZ(e._lqH());
    } else if (e._iZd("ModeZCompressionLevel")) {
      if (e._5We()) {
        return GetCompressionLevel().ToString() ?? "";
      }
      SetCompressionLevel(e._oSg());
    } else if (e._iZd("DILinger")) {
      if (e._5We()) {
        return dataChannel._aIc().ToString() ?? "";
      }
      dataChannel._DGH(e._lqH());
    } else if (e._iZd("DILingerTime")) {
      if (e._5We()) {
        return dataChannel._3J().ToString() ?? "";
      }
      dataChannel._hgd(e._oSg());
    } else if (e._iZd("DIMaxLineLength")) {
      if (e._5We()) {
        return dataChannel._NaD().ToString() ?? "";
      }
      dataChannel._vnc(e._oSg());
    } else if (e._iZd("RealTimeUpload")) {
      if (e._5We()) {
        return dataChannel._BOf().ToString() ?? "";
      }
      dataChannel._AZE(e._lqH());
    } else if (e._iZd("RealTimeUploadAgeLimit")) {
      if (e._5We()) {
        return dataChannel._iSi().ToString() ?? "";
      }
      dataChannel._7BC(e._oSg());
    } else if (e._iZd("MaxTransferRate")) {
      if (e._5We()) {
        return dataChannel._wsD().ToString() ?? "";
      }
      dataChannel._SJi(e._aBd());
    } else if (e._iZd("AppendToLocalFile")) {
      if (e._5We()) {
        if (!appendToLocalFile) {
          return "False";
        }
        return "True";
      }
      appendToLocalFile = e._lqH();
    } else if (e._iZd("UseMLSD")) {
      if (e._5We()) {
        if (!useMlsd) {
          return "False";
        }
        return "True";
      }
      useMlsd = e._lqH();
    } else if (e._iZd("UseMLST")) {
      if (e._5We()) {
        if (!useMlst) {
          return "False";
        }
        return "True";
      }
      useMlst = e._lqH();
    } else if (e._iZd("ActiveModeIP")) {
      if (e._5We()) {
        return activeModeIp ?? "";
      }
      activeModeIp = e._ZKc();
    } else if (e._iZd("DILocalPort")) {
      if (e._5We()) {
        return dataLocalPort.ToString() ?? "";
      }
      dataLocalPort = e._oSg();
    } else if (e._iZd("VirtualHostName")) {
      if (e._5We()) {
        return virtualHostName;
      }
      virtualHostName = e._ZKc();
    } else if (e._iZd("AutoSelectDataIP")) {
      if (e._5We()) {
        if (!autoSelectDataIp) {
          return "False";
        }
        return "True";
      }
      autoSelectDataIp = e._lqH();
    } else if (e._iZd("RawDirListData") && e._5We()) {
      return StringUtil._SKh(RawListing);
    } else if (e._iZd("ApplyFileMaskLocally")) {
      if (e._5We()) {
        if (!applyFileMaskLocally) {
          return "False";
        }
        return "True";
      }
      applyFileMaskLocally = e._lqH();
    } else if (e._iZd("FTPKeepAlive")) {
      if (e._5We()) {
        if (!keepAlive) {
          return "False";
        }
        return "True";
      }
      keepAlive = e._lqH();
    } else if (e._iZd("FTPKeepAliveTime")) {
      if (e._5We()) {
        return keepAliveTime.ToString() ?? "";
      }
      keepAliveTime = e._oSg();
    } else {
      return base.ApplySetting(e);
    }

    return "";
  }

  /// <summary>
  /// When a local file path is set, the cached upload stream _uEg is dropped, so the path is used
  /// for the next upload.
  /// </summary>
  public override void ClearCachedUpload(string e) {
    base.ClearCachedUpload(e);

    if (_Mpd.Length != 0) {
      _uEg = null;
    }
  }

  public bool GetCalculatePercentDone() {
    return calculatePercentDone;
  }

  public void SetCalculatePercentDone(bool e) {
    calculatePercentDone = e;
  }

  public bool GetPreserveFileTime() {
    return preserveFileTime;
  }

  public void SetPreserveFileTime(bool e) {
    preserveFileTime = e;
  }

  private bool GetBlockConnectOnPasv() {
    return blockConnectOnPasv;
  }

  private void SetBlockConnectOnPasv(bool e) {
    blockConnectOnPasv = e;
  }

  /// <summary>
  /// Holds _lxD so a timeout change cannot interleave with a running action, and passes the value
  /// to the data channel when one exists.
  /// </summary>
  public override void SetTimeout(int e) {
    lock (_lxD) {
      if (dataChannel != null) {
        dataChannel._A1D(e);
      }
      base.SetTimeout(e);
    }
  }

  public override void SetSendTimeout(int e) {
    lock (_lxD) {
      base.SetSendTimeout(e);
      dataChannel._iBg(e);
    }
  }

  public override void SetReceiveTimeout(int e) {
    lock (_lxD) {
      base.SetReceiveTimeout(e);
      dataChannel._v5E(e);
    }
  }

  /// <summary>
  /// Returns user-facing settings to their defaults; passive mode, transfer type and the connection
  /// itself are handled in Initialize. New regex helpers and a new entry list are created, so a
  /// list returned earlier by GetDirEntries is no longer filled.
  /// </summary>
  private void ResetProperties() {
    userName = "";  // user name
    password = "";  // password
    account = "";  // account
    _Mpd = "";  // localFile
    remoteDirectory = "";  // remoteDir
    remoteFile = "";  // remoteFile
    calculatePercentDone = true;
    preserveFileTime = false;  // PreserveFileTime property
    useClearCommandChannel = false;
    useClearDataChannel = false;
    stopSslBeforeDisconnecting = false;  // StopSSLBeforeDisconnecting property
    disconnectWhenSslComplete = false;  // DisconnectDIWhenSSLComplete property
    reuseSslSession = true;
    reusePiSslSession = true;
    rawCommand = "";  // RawCommand
    startByte = "0";  // StartByte
    ignoreEntries = new string[0];  // IgnoreEntries property
    ignorableErrors = new string[0];  // IgnorableErrors property
    multilineBanner = false;  // MultilineBanner property
    proxyUser = "";  // FTPProxyUser
    proxyPassword = "";  // FTPProxyPassword
    ftpProxyType = 0;  // FTPProxyType
    renameTarget = "";  // remoteNewFile
    responseReceived = false;
    appendToLocalFile = false;
    activeModePortAddress = "";  // ActiveModePORTAddress property
    maxDirEntries = -1;  // MaxDirEntries property
    fileTimeFormat = "M/d/yyyy hh:mm:ss tt";  // FileTimeFormat property
    activeModeIp = "";  // ActiveModeIP property
    dirEntryParser = null;  // DirEntryFormat
    dirEntryRegex = null;  // DirEntryPattern

    dirEntryPattern = "";

    patternSizeGroup = -1;
    patternTimeGroup = -1;
    patternNameGroup = -1;
    patternDirGroup = -1;
    patternDirValue = "";
    unixListingRegex = new RegexHelper(UnixListing, 5);
    dosListingRegex = new RegexHelper(DosListing, 5);
    netwareListingRegex = new RegexHelper(NetwareListing, 5);

    synchronizeEvents = true;
    dirEntries = new Asn1Support.ObjectList();
    useModeZ = false;
    compressionLevel = 7;  // Default ModeZCompressionLevel
    useMlsd = false;  // UseMLSD property
    useMlst = false;  // UseMLST property
    checkTotalEntry = true;  // CheckTotalEntry property
    multilineText = "";
    virtualHostName = "";  // VirtualHostName property
    dataLocalPort = 0;   // DILocalPort property
    applyFileMaskLocally = false;  // ApplyFileMaskLocally
    keepAlive = false;  // FTPKeepAlive property
    keepAliveTime = 30;  // FTPKeepAliveTime property
    lastCommandTime = 0;
  }

  public void SetOverwriteLocal(bool e) {
    overwriteLocal = e;
  }

  public bool GetOverwriteLocal() {
    return overwriteLocal;
  }

  public string GetDirEntryPattern() {
    return dirEntryPattern;
  }

  /// <summary>
  /// Format is "name,size,time,dir[=value]|regex". Example: "3,2,-1,1=d|^(\S)\S*\s+(\d+)\s+(.*)$"
  /// takes the name from group 3 and the size from group 2, skips time, and marks a directory when
  /// group 1 equals "d". Null or empty turns the user pattern off.
  /// </summary>
  public void SetDirEntryPattern(string e) {
    if (e == null || e.Length == 0) {
      dirEntryRegex = null;
    } else {
      int pipeidx = e.IndexOf("|", System.StringComparison.Ordinal);
      string[] fields = StringUtil._uvI(StringUtil._kUA(e, 0, pipeidx), ",", true);

      // A non-numeric group throws here, before dirEntryPattern is stored.
      patternNameGroup = int.Parse(fields[0]);
      patternSizeGroup = int.Parse(fields[1]);
      patternTimeGroup = int.Parse(fields[2]);

      string[] flags = StringUtil._uvI(fields[3], "=", true);
      patternDirGroup = int.Parse(flags[0]);
      patternDirValue = "";
      if (flags.Length > 1) {
        patternDirValue = flags[1];
      }

      // The regex is the text after the first '|', so the regex itself may contain further '|'
      // characters.
      dirEntryRegex = new RegexHelper(StringUtil._Oob(e, pipeidx + 1), 5);
    }
    dirEntryPattern = e;
  }

  /// <summary>
  /// Uses the argument as the remote file or mask for one listing, and restores the previous
  /// remoteFile in finally even when the listing throws.
  /// </summary>
  public bool ListDirectoryAtPath(string e) {
    string file = GetRemoteFile();
    SetRemoteFile(e);

    try {
      return ListDirectoryEntries();
    } finally {
      SetRemoteFile(file);
    }
  }

  /// <summary>
  /// Connects when needed and lifts maxDirEntries so every name is counted, then runs NLST. The
  /// count is read before finally clears the entries and restores the limit, so callers get only
  /// the true/false answer. Any exception gives false.
  /// </summary>
  public bool ListDirectoryEntries() {  // remote dir list
    if (!_0ab()) {
      RequestConnect();
    }
    int savedMaxDirEntries = maxDirEntries;
    maxDirEntries = -1;

    try {
      _aEi();

      RequestNameList();

      return dirEntries.Count > 0;
    } catch (System.Exception) {
    } finally {
      // Clears the stored error with _N0G(null), so a failed probe does not carry its error into
      // later calls.
      _N0G(null);
      dirEntries.Clear();
      maxDirEntries = savedMaxDirEntries;
    }

    return false;
  }

  private void SendCommand(string e) {  // send command
    SendCommand(e, null, false, true);
  }

  private void SendCommand(string e, string o) {
    SendCommand(e, o, false, true);
  }

  private void SendCommand(string e, string o, bool isSingleLine) {
    SendCommand(e, o, isSingleLine, true);
  }

  /// <summary>
  /// CR and LF are stripped from the argument so it cannot start a second command line. The PASS
  /// argument is masked in the trace when _Gge() is true. _rxG is appended as the line end, and
  /// waitReply false leaves reading the reply to the caller, as USER in Authenticate and ABOR do.
  /// </summary>
  private void SendCommand(string e, string o, bool singleLine, bool waitReply) {  // send command
    string tosend = e;
    if (o != null && o.Length > 0) {
      tosend = tosend + " " + o.Replace("\r", "").Replace("\n", "");
    }

    string log = tosend;
    if (_Gge() && e.Equals("PASS")) {
      log = e + " ******";
    }
    RaiseTrace(0, log);

    responseReceived = false;
    lastCommandTime = Asn1Support.ArrayUtil._Ykc();
    _1TE(tosend + _rxG);

    if (waitReply) {
      WaitForReply(singleLine);
    }
  }

  protected internal override string DecodeBytes(byte[] e, int o, int length) {
    return TextEncoder._Y3E(e, o, length);
  }

  private void WaitForReply(bool e) {
    ReadReply(e, true);
  }

  /// <summary>
  /// Reads lines into _waJ until a final reply arrives. multiLine holds the three-digit code of an
  /// open multi-line reply, and multiLine[0] == 0 means none is open. Example: "220-Welcome" opens
  /// it; "Hello" and "220-more" go into multilineText; "220 Ready" closes it and is passed to
  /// ProcessReplyCode.
  /// </summary>
  private void ReadReply(bool e, bool o) {  // handle single and multi-line cases
    char[] multiLine = new char[5];
    bool doneReceiving = false;
    NativeException where = null;

    while (!doneReceiving) {
      _rId();  // will throw if a timeout occurs
      RaiseTrace(1, _waJ);
      // Empty lines are skipped and do not open or close a multi-line reply.
      if (_waJ.Length == 0) {  // shouldn't get empty lines, but deal with them, just in case
        continue;
      }
      if (multiLine[0] == 0) {
        if (_waJ.Length > 3 && _waJ[3] == '-') {  // so we know if multi-line was terminated
          multiLine[0] = _waJ[0];
          multiLine[1] = _waJ[1];
          multiLine[2] = _waJ[2];
          multiLine[3] = ' ';
          multiLine[4] = '\0';
          multilineText = "";
          continue;
        }
      } else if (_waJ.Length < 3 || multiLine[0] != _waJ[0] || multiLine[1] != _waJ[1] || multiLine[2] != _waJ[2] || (_waJ.Length > 3 && _waJ[3] != '\0' && multiLine[3] != _waJ[3])) {
        // the multiline terminator may use the same code with a -
        // <220-FTP Version 1.0
        // 220 FTP Ready
        multilineText = multilineText + _waJ + _rxG;
        continue;
      } else {
        multiLine[0] = '\0';
      }

      try {
        // False (a 1xx reply outside single-line mode) keeps the loop reading. An error ends the
        // loop and is rethrown only when o is true, so o false consumes error replies silently.
        doneReceiving = ProcessReplyCode(e, o);
      } catch (NativeException err) {
        where = err;
        doneReceiving = true;
      }
    }

    // Set even when an error ended the loop, so PerformAction does not try to read the same reply
    // again.
    responseReceived = true;
    if (o && where != null) {
      throw where;
    }
  }

  /// <summary>
  /// Decides completion from the first digit: 1 resets the data channel and finishes only in
  /// single-line mode; 2 and 3 finish; 4 and 5 close the data channel and throw unless the code is
  /// ignorable or o is false; any other digit throws when o is true.
  /// </summary>
  public bool ProcessReplyCode(bool isSingleLine, bool o) {  // check status to see if command completed
    string errCode;

    switch (_waJ[0]) {
      case '1':
        dataChannel._5aF();  // reset data channel for new command
        if (isSingleLine) {
          return true;
        }
        return false;

      case '2':
      case '3':
        return true;

      case '4':
      case '5':
        break;

      default:
        if (o) {
          throw new NativeException(ProtocolErrorCode, "Unexpected server response: " + _waJ);
        }
        return true;
    }

    // Waits until the data channel is no longer busy (_IBh()), then closes it; if it is not left
    // open, its mode is reset to 0 before the error is reported.
    while (dataChannel._IBh()) {
      dataChannel._aEi();
    }
    dataChannel._GCh(false, false);
    if (!dataChannel._0ab()) {
      dataChannel._8Qc(0);
    }
    errCode = StringUtil._kUA(_waJ, 0, 3);

    // Example: with IgnorableErrors "550", the reply "550 No such file" returns true without
    // throwing.
    if (StringUtil._1ni(ignorableErrors, errCode)) {  // errors we can completely ignore
      o = false;
    }

    if (o) {
      throw new NativeException(ProtocolErrorCode, "FTP protocol error: " + _waJ);
    }
    return true;
  }

  public void SetUserName(string e) {  // User
    userName = e != null ? e : "";
  }

  public string GetUserName() {
    return userName;
  }

  public void SetPassword(string e) {  // Password
    password = e != null ? e : "";
  }

  public string GetPassword() {
    return password;
  }

  public void SetAccount(string e) {  // Account property
    account = e != null ? e : "";
  }

  public string GetAccount() {
    return account;
  }

  /// <summary>
  /// Refuses changes while an action runs; null becomes "". When _0ab() is true, the change is sent
  /// at once as CWD, or CDUP for "..".
  /// </summary>
  public void SetRemoteDirectory(string e) {  // Dir property
    if (currentAction != 0) {
      throw new NativeException(BusyErrorCode, "Busy performing current action.");
    }

    if (e == null) {
      e = "";
    }

    remoteDirectory = e;

    if (_0ab()) {
      PerformAction(ActionChangeDir);
    }
  }

  /// <summary>
  /// Takes the text between the first two double quotes of the PWD reply: '257 "/pub" is current'
  /// gives "/pub". A reply with no quote leaves start at the end and yields "". remoteDirectory is
  /// cleared first, so a failed PWD does not leave the old value.
  /// </summary>
  public string QueryCurrentDirectory() {  // Dir property
    if (_0ab()) {
      remoteDirectory = "";
      SendCommand("PWD");
      int start = 0;
      while (start < _waJ.Length) {
        if (_waJ[start++] == '"') {
          break;
        }
      }

      int stop = start;
      for (; stop < _waJ.Length; stop++) {
        if (_waJ[stop] == '"') {
          break;
        }
      }

      remoteDirectory = StringUtil._kUA(_waJ, start, stop);
    }

    return remoteDirectory;
  }

  public void SetRemoteFile(string e) {  // File property
    remoteFile = e != null ? e : "";
  }

  public string GetRemoteFile() {
    return remoteFile;
  }

  /// <summary>
  /// Everything after the first '.' is read as a number of milliseconds (".5" adds 5 ms, an
  /// unreadable fraction adds none). The rest is parsed as yyyyMMddHHmmss in GMT and formatted with
  /// fileTimeFormat.
  /// </summary>
  private string FormatFileTime(string fileTime) {
    int ms = 0;
    int pointIdx = fileTime.IndexOf('.');
    if (pointIdx > 0) {
      string msStr = StringUtil._Oob(fileTime, pointIdx + 1);
      try {
        ms = (int)StringUtil._aSf(msStr);
      } catch (System.Exception) {
      }
      fileTime = StringUtil._kUA(fileTime, 0, pointIdx);
    }
    Asn1DateTime i = Asn1DateTime.ParseWithFormat("yyyyMMddHHmmss GMT", fileTime + " GMT");
    if (ms > 0) {
      i.AddMilliseconds(ms);
    }
    return i._JbJ(fileTimeFormat);
  }

  /// <summary>
  /// Any failure returns "" instead of throwing; FetchModifiedTime is the throwing form.
  /// </summary>
  public string QueryModifiedTime() {  // GetFileTime
    try {
      return FetchModifiedTime();
    } catch (System.Exception) {
    }
    return "";
  }

  public string FetchModifiedTime() {  // GetFileTimeSync
    PerformAction(ActionGetModTime);
    // Drops the first four characters, assuming the "213 " reply prefix.
    string result = StringUtil._Oob(_waJ, "213 ".Length);
    if (fileTimeFormat != null && fileTimeFormat.Length > 0) {
      return FormatFileTime(result);
    }
    return result;
  }

  /// <summary>
  /// Returns 0 on any failure, so 0 can mean an empty file or a failed query; FetchSize throws
  /// instead.
  /// </summary>
  public long QuerySize() {  // GetFileSize
    try {
      return FetchSize();
    } catch (System.Exception) {
    }
    return 0;
  }

  public long FetchSize() {  // GetFileSizeSync
    PerformAction(ActionGetSize);
    string resFileSize = StringUtil._Oob(_waJ, "213 ".Length);
    // "213 1024" becomes 1024; trailing text after the number makes long.Parse throw.
    return long.Parse(resFileSize);
  }

  public virtual void SetPassiveMode(bool e) {
    passiveMode = e;
  }

  public bool GetPassiveMode() {
    return passiveMode;
  }

  public void SetTransferTypeValue(int e) {
    transferType = e;
  }

  public int GetTransferType() {
    return transferType;
  }

  /// <summary>
  /// When _0ab() is true, MODE Z or MODE S is sent before the flag changes, so a failed command
  /// leaves the old value.
  /// </summary>
  public void SetUseModeZ(bool e) {
    if (_0ab()) {
      PerformAction(e ? ActionModeZ : ActionModeStream);
    }

    useModeZ = e;
  }

  public bool GetUseModeZ() {
    return useModeZ;
  }

  /// <summary>
  /// Stored before the command because ActionCompressionLevel reads compressionLevel when it builds
  /// the OPTS argument.
  /// </summary>
  public void SetCompressionLevel(int e) {
    compressionLevel = e;
    if (_0ab()) {
      PerformAction(ActionCompressionLevel);
    }
  }

  public int GetCompressionLevel() {
    return compressionLevel;
  }

  public string GetStartByte() {  // StartByte
    return startByte;
  }

  public void SetStartByte(string e) {  // StartByte
    // Null or empty becomes "0", which PerformAction treats as no resume.
    startByte = e == null || e.Length == 0 ? "0" : e;
  }

  /// <summary>
  /// Runs only when _pqE() is non-empty, and names the data channel's log file after _pqE() plus
  /// the data port and a timestamp. A PORT value "192,168,0,5,19,137" gives 19*256+137 = 5001, and
  /// EPRT "|2|::1|5001|" gives 5001. Malformed values return without setting a name. "trace.log"
  /// becomes "trace_5001_&lt;stamp&gt;.log".
  /// </summary>
  private void SetDataLogFile(int port, string eprtVal, bool isIPv6) {
    // use stuff we passed to PORT (in addition to stuff in pasv data) to create a DI file
    if (_pqE().Length > 0) {
      int extIdx;

      if (!StringUtil._jEb(eprtVal)) {
        if (isIPv6) {
          string[] epFields = StringUtil._Eee(eprtVal, "|", true, true);
          if (epFields.Length < 4) {
            return;
          }
          try {
            port = int.Parse(epFields[3]);
          } catch (System.FormatException) {
            return;
          }
        } else {
          string[] epFields = StringUtil._uvI(eprtVal, ",", true);
          if (epFields.Length < 6) {
            return;
          }
          try {
            for (int i = 0; i < 2; i++) {
              port *= 256;
              port += int.Parse(epFields[4 + i]);
            }
          } catch (System.FormatException) {
            return;
          }
        }
      }

      extIdx = _pqE().LastIndexOf(".", System.StringComparison.Ordinal);
      if (extIdx > 0) {
        dataChannel._H4A(StringUtil._kUA(_pqE(), 0, extIdx) + "_" + port.ToString() + "_" + Asn1Support.ArrayUtil._Ykc().ToString() + StringUtil._Oob(_pqE(), extIdx));
      } else {
        dataChannel._H4A(_pqE() + "_" + port.ToString() + "_" + Asn1Support.ArrayUtil._Ykc().ToString());
      }
    }
  }

  /// <summary>
  /// Prepares the data channel for one transfer: it resets the session-reuse host, waits until the
  /// channel is ready, chooses SSL or clear mode, applies timeouts and compression, then negotiates
  /// the address with PASV/EPSV or PORT/EPRT. Any failure resets the channel mode to 0 and is
  /// rethrown wrapped.
  /// </summary>
  private void OpenDataChannel() {
    dataChannel._xig("");

    dataChannel._GCh(false, false);
    // Pumps _aEi() and waits in steps of 20 until _x7b() reports the channel ready, so a leftover
    // transfer finishes before reuse.
    while (!dataChannel._x7b()) {
      _aEi();
      dataChannel._Qyc(20);
    }

    dataChannel._q7b();

    // Security mode 3 or UseClearDataChannel gives a clear data channel (3). Otherwise mode 2
    // copies the control connection's SSL settings and event sink onto the data channel.
    if (_2jI() == 3 || useClearDataChannel) {
      dataChannel._ULB(3);
    } else {
      dataChannel._ULB(2);

      dataChannel._mqe(_wfc());
      dataChannel._51D(_gZb());
      dataChannel._8ji(_gkD());
      dataChannel._ofb(_xTf());
      dataChannel._J1e(_GpD());
      dataChannel._HiF(_0TG());
      dataChannel._9lg(_GU());

      dataChannel._RpA(this);  // DI inherits parent events

      // config settings
      dataChannel._sjA("SSLSecurityFlags=" + _sjA("SSLSecurityFlags"));
      dataChannel._sjA("SSLAlgorithmList=" + _sjA("SSLAlgorithmList"));
      dataChannel._HJA(_iEA());
      dataChannel._lpd(_Yzh());
      dataChannel._h4C(_50B());
      dataChannel._xJc(_xkC());
      dataChannel._rMH(_Ygd());
      dataChannel._zZj(_0Gc());
      dataChannel._gnh(_EoG());
      dataChannel._6Zd(_9pB());

    }

    dataChannel._3Dj(true);
    dataChannel._Pwe(_L4G());

    bool useEPSV = useEpsv;
    bool useEPRT = useEprt;

    // When _5TC() is true, EPSV and EPRT are forced, since PASV and PORT can carry only four-octet
    // addresses.
    if (_5TC()) {
      useEPSV = useEPRT = true;
      dataChannel._Zke(true);
    }

    if (!StringUtil._jEb(_trd)) {
      dataChannel._YBg(_ccj());
    }

    dataChannel._Gce(useModeZ, compressionLevel);
    dataChannel._S4i(dataLocalPort);
    dataChannel._A1D(_ugA());

    try {
      if (passiveMode) {  // Passive transfer
        SendCommand(useEPSV ? "EPSV" : "PASV");

        if (_waJ[0] == '2' && _waJ[1] == '2') {  // could be '227' or '229'
          // Get Proxy object if there is one
          if (_MAB == null) {
            dataChannel._4Zb(null);
          } else {
            try {
              dataChannel._4Zb((FirewallSettings)_MAB.Clone());
            } catch (System.Exception) {
            }
          }

          // IndexOf returns -1 when there is no '(', so pos1 becomes 0; the PASV fallback below
          // treats 0 as "not found".
          int pos1 = _waJ.IndexOf("(", System.StringComparison.Ordinal) + 1;
          int pos2 = _waJ.IndexOf(")", pos1, System.StringComparison.Ordinal);

          // if not EPSV, then find 1st and last digit since the response may be non-standard, in which case getting between the () will fail
          if (!useEPSV) {
            // Handles replies without parentheses: "227 Entering Passive Mode 10,0,0,5,19,137." is
            // cut to "10,0,0,5,19,137" by moving both ends to the first and last digit.
            if (pos1 == 0) {  // set start pos to 1st digit
              pos1 = "227".Length + 1;
            }
            if (pos2 == -1) {  // set end to end of line
              pos2 = _waJ.Length;
            }

            while (pos1 < _waJ.Length && !char.IsDigit(_waJ[pos1])) {
              pos1++;
            }

            while (pos2 > pos1 && !char.IsDigit(_waJ[pos2 - 1])) {
              pos2--;
            }
          }

          string pasvLine = StringUtil._kUA(_waJ, pos1, pos2);

          int port = 0;
          string ftphost = "";
          string[] fields;


          if (useEPSV) {  // retrieve IP to connect to for data channel
            fields = StringUtil._Eee(pasvLine, "|", true, true);
            if (fields.Length < 4) {
              string msg = "FTP protocol error: invalid server response to EPSV command.";
              throw new NativeException(ProtocolErrorCode, msg);
            }

            // A non-empty protocol field in the EPSV reply means the reply names a host in the
            // third field.
            if (fields[1].Length > 0) {  // use alternate address
              ftphost = fields[2];
            } else {  // use default (original) address
              ftphost = _qAF();
            }

            try {
              port = int.Parse(fields[3]);
            } catch (System.FormatException err) {
              string msg = "FTP protocol error: cannot parse port (" + NativeException._9NG(err) + ").";
              throw new NativeException(ProtocolErrorCode, msg);
            }
          } else {
            fields = StringUtil._uvI(pasvLine, ",", true);
            if (fields.Length < 6) {
              string msg = "FTP protocol error: invalid server response to PASV command.";
              throw new NativeException(ProtocolErrorCode, msg);
            }

            try {
              for (int i = 0; i < 2; i++) {
                port *= 256;
                port += int.Parse(fields[4 + i]);
              }
            } catch (System.FormatException err) {
              string msg = "FTP protocol error: cannot parse port (" + NativeException._9NG(err) + ").";
              throw new NativeException(ProtocolErrorCode, msg);
            }

            // if the reported peer is on a private network, it is
            // masked by a NAT firewall, so use the address that the
            // control channel used instead
            if (autoSelectDataIp) {
              // SelectPassiveHost keeps the control host when the reported address is on a private
              // network (10.x, 172.16–31.x, 192.168.x), and otherwise uses the reported address.
              ftphost = SelectPassiveHost(_qAF(), StringUtil._Qkj(".", fields, 0, 4));
            } else if (useRemoteHostForPassive) {
              ftphost = _qAF();
            } else {
              ftphost = StringUtil._Qkj(".", fields, 0, 4);
            }
          }

          // When the data channel reports _KSH(), session reuse is on, and the data host equals
          // _5eA() but the control host does not, _qAF() is passed to _xig; OpenDataChannel
          // cleared that value at its start.
          if (dataChannel._KSH() && GetReusePiSslSession() && ftphost.Equals(_5eA()) && !_qAF().Equals(_5eA())) {  // reuse encrypted control channel session
            dataChannel._xig(_qAF());
          }

          dataChannel._bkj(ftphost);
          dataChannel._lFF(port);

          // create a DI file
          SetDataLogFile(port, null, false);

          try {
            dataChannel._y5i();
          } catch (NativeException e) {
            RaiseError(e._DpE(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
            dataChannel._YBg("");
            dataChannel._y5i();
          }

          // When blockConnectOnPasv is set, this waits until the data connection is established,
          // before RETR, STOR or LIST is sent.
          if (blockConnectOnPasv) {
            while (!dataChannel._0ab()) {
              _aEi();
            }
          }
        } else {
          // A passive reply whose first two digits are not "22" raises an Error event but does not
          // throw, and the action goes on to its transfer command.
          RaiseError(ProtocolErrorCode, "Unexpected server reply.");
        }
      } else {  // Active transfer
        dataChannel._biG(true);

        string hostport = activeModePortAddress;

        if (hostport == null || hostport.Length == 0) {
          int dport = dataChannel._hNB();
          string host = StringUtil._jEb(activeModeIp) ? dataChannel._ccj() : activeModeIp;
          if (useEPRT) {  // for IPv6 local hosts
            int eprtType = 1;
            // Type 2 is used when _5TC() is true, and any "%scope" suffix is cut from the local
            // address before it is sent, as in "|2|fe80::1|5001|".
            if (_5TC()) {
              eprtType = 2;
              int idx = host.IndexOf("%", System.StringComparison.Ordinal);  // remove scope: %Local Area Connection
              if (idx > -1) {
                host = StringUtil._kUA(host, 0, idx);
              }
            }
            hostport = "|" + eprtType.ToString() + "|" + host + "|" + dport.ToString() + "|";
          } else {
            string[] addrFields = StringUtil._uvI(host, ".", true);
            hostport = StringUtil._DTE(",", addrFields) + "," + (dport / 256).ToString() + "," + (dport % 256).ToString();
          }
        }

        // create a DI file
        SetDataLogFile(0, hostport, useEPRT);

        if (useEPRT) {
          SendCommand("EPRT", hostport);
        } else {
          SendCommand("PORT", hostport);
        }

      }
    } catch (System.Exception operr) {
      dataChannel._8Qc(0);
      throw new NativeException(operr);
    }
  }

  /// <summary>
  /// Sends NOOP when keep-alive is on, at least one command has been sent, _0ab() is true, and
  /// keepAliveTime * _n5f has passed since the last command. In finally, the thread _4lI drains
  /// queued events with _w0j before returning.
  /// </summary>
  internal override void WaitAndKeepAlive(int e) {
    try {
      if (keepAlive && lastCommandTime > 0 && _0ab() && Asn1Support.ArrayUtil._Ykc() - lastCommandTime >= keepAliveTime * _n5f) {
        SendCommand("NOOP");
      }

      base.WaitAndKeepAlive(e);
    } finally {
      if (ThreadWaiter._0JH() == _4lI && !eventQueue._DoA()) {
        eventQueue._w0j();
      }
    }
  }

  /// <summary>
  /// Blocks a worker thread until the owner thread has fired every queued event, checking every 20
  /// while waiting on _lxD; the Raise* methods use this after queuing.
  /// </summary>
  private void WaitForEventQueue() {
    lock (_lxD) {
      ThreadWaiter._G0c(_lxD);
      while (!eventQueue._DoA()) {
        ThreadWaiter._4me(_lxD, 20);
      }
      ThreadWaiter._G0c(_lxD);
    }
  }

  /// <summary>
  /// Returns the first argument when both addresses match or when the second one is on a private
  /// network (10/8, 172.16/12, 192.168/16); otherwise returns the second one.
  /// </summary>
  private string SelectPassiveHost(string reported, string client) {
    if (reported.Equals(client)) {
      return reported;
    }

    string[] octets = StringUtil._uvI(client, ".", true);
    int o1 = StringUtil._kHc(octets[0]);
    int o2 = StringUtil._kHc(octets[1]);

    if (o1 == 10 || (o1 == 172 && o2 > 15 && o2 < 32 || o1 == 192 && o2 == 168)) {
      return reported;
    }

    return client;
  }

  internal override void SetClosedState() {
    _WVi = 3;
  }

  /// <summary>
  /// Opens the control connection and runs the greeting and security sequence. Explicit mode reads
  /// the greeting, sends AUTH and calls _oHb(); unless old AUTH SSL is in use, it then logs in and
  /// sends PBSZ/PROT. Implicit mode calls _oHb() before the greeting is read, and mode 3 sends
  /// nothing.
  /// </summary>
  private void EstablishControlConnection() {  // Login
    _vZD();

    bool cmdConnected = false;
    bool explicitHostExtensionSent = false;

    int security = _2jI();
    if (security == 0) {
      // explicit security on the standard FTP port, implicit otherwise
      security = _0le() == DefaultFtpPort ? SecurityExplicit : SecurityImplicit;
    }

    switch (security) {
      case SecurityExplicit:
        WaitForReply(false);
        cmdConnected = true;
        SendCommand("AUTH", useOldAuthSsl ? "SSL" : "TLS");
        _oHb();

        if (!useOldAuthSsl) {
          if (!StringUtil._jEb(virtualHostName)) {  // send HOST only if caller set it and we're using TLS
            SendCommand("HOST", virtualHostName);
            explicitHostExtensionSent = true;
          }

          Authenticate();

          if (!useClearDataChannel) {
            SendCommand("PBSZ 0");
            SendCommand("PROT P");
          }
        }
        break;

      case SecurityImplicit:
        _oHb();
        break;

      case 3:
        break;
    }

    // Explicit mode has already read the greeting; every other mode reads it here.
    if (!cmdConnected) {
      WaitForReply(false);
    }

    // HOST is sent here only when it was not sent earlier in the explicit TLS path.
    if (!explicitHostExtensionSent && !StringUtil._jEb(virtualHostName)) {  // send HOST only if we haven't sent it yet and it's been set
      SendCommand("HOST", virtualHostName);
    }
  }

  /// <summary>
  /// Logs in with USER, PASS, the optional proxy pair and ACCT, then marks the session as
  /// authenticated. USER is sent without waiting, so the first reply is read by hand here.
  /// </summary>
  private void Authenticate() {  // authentication
    // user
    if (userName.Length > 0) {
      SendCommand("USER", userName, false, false);

      do {
        _rId();
        _T6F(false);
        RaiseTrace(1, _waJ);
      } while (_waJ.Length == 0 || (multilineBanner && !char.IsDigit(_waJ[0])));  // skip extra blank banner lines

      // A "220-" here is greeting text still arriving, so USER is sent again with proxyUser or the
      // part of userName before '@' ("me@host" becomes "me").
      if (_waJ.StartsWith("220-", System.StringComparison.Ordinal)) {
        string username = proxyUser;

        if (username.Length == 0) {
          int idx = userName.IndexOf("@", System.StringComparison.Ordinal);

          if (idx > -1) {
            username = StringUtil._kUA(userName, 0, idx);
          } else {
            username = userName;
          }
        }

        SendCommand("USER", username, false, true);

      } else if (_waJ[3] == '-') {
        // Any other multi-line reply is read to its end by WaitForReply.
        WaitForReply(false);
      } else {
        responseReceived = true;
        // A single-line reply is marked as received and checked; a 4xx or 5xx reply throws.
        ProcessReplyCode(true, true);
      }
    }

    // password
    if (password.Length > 0 || _waJ.StartsWith("331", System.StringComparison.Ordinal)) {
      // PASS is also sent with an empty password when the server answers 331.
      SendCommand("PASS", password);
    }

    if (ftpProxyType == ProxyUserFirst && proxyUser.Length > 0) {
      SendCommand("USER", proxyUser, false, true);

      if (proxyPassword.Length > 0) {
        SendCommand("PASS", proxyPassword);
      }
    }

    // account
    if (account.Length > 0) {
      SendCommand("ACCT", account);
    }

    authenticated = true;
  }

  /// <summary>
  /// True connects when _0ab() is false, exactly as OpenSession does. False disconnects through the
  /// base class and also closes the data channel.
  /// </summary>
  public override void SetConnected(bool e) {
    if (e) {
      if (!_0ab()) {
        RaiseTrace(2, "Connecting to FTP server at " + _qAF() + ":" + _0le().ToString() + ".");
        _i7A(true);  // Connected = true
        EstablishControlConnection();
      }
    } else {
      base.SetConnected(e);
      dataChannel._GCh(false, false);
    }
  }

  public void SendCustomCommand(string e) {  // RawCommand
    rawCommand = e != null ? e : "";

    PerformAction(ActionRawCommand);
  }

  /// <summary>
  /// Routed through PerformAction so a running action is stopped under the same lock.
  /// </summary>
  internal override void ClearAction() {
    PerformAction(ActionInterrupt);
  }

  public bool IsIdle() {
    return currentAction == 0;
  }

  public int GetCurrentAction() {
    return currentAction;
  }

  public void RunAction(int action) {
    PerformAction(action);
  }

  /// <summary>
  /// ".." becomes CDUP, and any other value becomes CWD. Stored entries are cleared because they
  /// described the previous directory.
  /// </summary>
  private void ChangeToRemoteDirectory() {
    if (remoteDirectory.Equals("..")) {
      SendCommand("CDUP");
    } else {
      SendCommand("CWD", remoteDirectory);
    }

    dirEntries.Clear();
  }

  /// <summary>
  /// Runs one action to completion on the calling thread. Under _lxD it handles abort or interrupt
  /// of a running action, reset and busy checks; it then claims currentAction, sends the commands,
  /// waits for the data channel, cleans up, and stores any error with _N0G before calling _LMC().
  /// </summary>
  private void PerformAction(int action) {  // perform given action
    lock (_lxD) {
      if (currentAction != 0) {  // async operation in progress
        // While an action runs, only abort and interrupt are accepted.
        if (action != ActionAbort && action != ActionInterrupt) {
          throw new NativeException(BusyErrorCode, "Busy performing current action.");
        }

        bool doAbort = action == ActionAbort;

        bool abortSent = false;
        if (action == ActionAbort) {
          try {
            // send ABOR command on control channel
            byte[] ipwIAC = new byte[] { (byte)255, (byte)244, (byte)255, (byte)242 };

            _k6e(true);
            _bRj(ipwIAC);
            SendCommand("ABOR", null, false, false);  // won't use data channel

            abortSent = true;
          } catch (NativeException err) {
            RaiseError(ProtocolErrorCode, "Failed to send ABOR command: " + NativeException._9NG(err));
            // If ABOR cannot be sent, the request falls back to a local interrupt.
            action = ActionInterrupt;
          }
        }

        if (action == ActionInterrupt) {
          base.ClearAction();

          dataChannel._GCh(false, false);
        }

        if (doAbort) {
          ThreadWaiter._G0c(_lxD);
          // Waits for the running action to clear currentAction, for _6Xh * _BlF milliseconds, or
          // 10000 ms when _6Xh is 0 or less, then throws 201.
          Asn1DateTime beginTime = new Asn1DateTime().AddMilliseconds(_6Xh > 0 ? _6Xh * _BlF : 10000);
          while (currentAction != 0) {
            if (beginTime.CompareTo(Asn1DateTime.Now()) < 0) {
              throw new NativeException(201, "Timeout.");
            }
            ThreadWaiter._4me(_lxD, 20);
          }
        }

        // The ABOR reply is read only after the interrupted action has finished.
        if (abortSent) {
          WaitForReply(false);
        }

        return;
      }

      // Abort or interrupt with nothing running does nothing.
      if (action == ActionInterrupt || action == ActionAbort) {
        return;
      }

      // Reset is refused while _0ab() is true, so a live connection is never reinitialized
      // underneath.
      if (action == ActionReset) {
        if (_0ab()) {
          throw new NativeException(BusyErrorCode, "Busy performing current action.");
        }

        Initialize();

        return;
      }

      _q7b();
    }
    // Any action other than connect or disconnect first runs a full nested ActionConnect when
    // _0ab() is false. That nested call returns currentAction to 0 before this action claims it.
    if (!_0ab() && action != ActionConnect && action != ActionDisconnect) {
      PerformAction(ActionConnect);
    }

    currentAction = action;

    Asn1Support.ByteStream inStream = null;
    Asn1Support.ByteStream outStream = null;
    Asn1Support.ExpiryInfo localFile = null;

    // A local file is used only when _Mpd is non-empty; otherwise the stream targets set by
    // SetUploadSource and SetDownloadTarget apply.
    if (_Mpd.Length > 0) {
      localFile = new Asn1Support.ExpiryInfo(_Mpd);
    }

    // Starts from _84C and is forced true when this method opens a file stream itself. It then
    // decides whether the input and output streams are closed at the end.
    bool ownOutStream = _84C;

    long startPosition = 0;
    try {
      if (startByte != null && startByte.Length > 0) {
        // A non-numeric StartByte throws 202 and releases currentAction, because the cleanup below
        // would not run.
        startPosition = long.Parse(startByte);
      }
    } catch (System.FormatException err) {
      string msg = "Invalid StartByte: " + NativeException._9NG(err);
      currentAction = 0;
      throw new NativeException(202, msg);
    }

    dataChannel._hkF(startPosition);

    NativeException where = null;

    try {
      lock (_lxD) {
        switch (action) {
          case ActionConnect:
            // Cleared first so this can tell whether explicit-mode setup inside SetConnected has
            // already logged in.
            authenticated = false;

            SetConnected(true);

            if (!authenticated) {
              Authenticate();
            }

            // Explicit mode sent PROT P during setup. Here clear data sends PROT C, and implicit
            // mode (or automatic mode off port 21) gets PROT P when UseProtWhenImplicit is on.
            if (useClearDataChannel) {
              SendCommand("PBSZ 0");
              SendCommand("PROT C");
            } else if (useProtWhenImplicit) {
              if (_2jI() == SecurityImplicit || (_2jI() == 0 && _0le() != DefaultFtpPort)) {
                SendCommand("PBSZ 0");
                SendCommand("PROT P");
              }
            }

            // CCC is sent after login and PROT, and then _rcC() is called.
            if (useClearCommandChannel) {
              SendCommand("CCC");
              _rcC();
            }

            // Stored type, mode and directory settings are replayed so that values set while
            // offline take effect.
            if (transferType == 1) {
              SendCommand("TYPE", "A");
            } else if (transferType == 2) {
              SendCommand("TYPE", "I");
            }

            if (useModeZ) {
              SendCommand("MODE", "Z");
              SendCommand("OPTS MODE Z LEVEL", compressionLevel.ToString() ?? "");
            }

            if (remoteDirectory.Length > 0) {
              ChangeToRemoteDirectory();
            }
            break;

          case ActionChangeDir:
            ChangeToRemoteDirectory();
            break;

          case ActionDisconnect:
            if (!_0ab()) {
              break;
            }

            // QUIT failures do not stop the disconnect: a _NWA error is traced, the error is
            // stored with _N0G, and finally still disconnects.
            try {
              try {
                SendCommand("QUIT");
              } catch (NativeException err) {
                if (err._DpE() == _NWA) {
                  RaiseTrace(2, "Forcing disconnection from FTP server.");
                }

                _N0G(err);
              }
            } finally {
              if (stopSslBeforeDisconnecting && _Pah == 3) {
                _rcC();
              }
              SetConnected(false);
            }
            break;

          case ActionDownload:
            // Refuses to overwrite an existing local file when Overwrite is off, unless
            // AppendToLocalFile is set.
            if (!overwriteLocal && localFile != null && localFile._vTA() && !appendToLocalFile) {
              throw new NativeException(OverwriteErrorCode, "LocalFile already exists and Overwrite is False.");
            }

            if (remoteFile == null || remoteFile.Length == 0) {
              throw new NativeException(RemoteFileErrorCode, "Please specify a remote file for download.");
            }

            if (localFile != null) {
              // Resuming (StartByte > 0) or appending needs an existing local file, which is then
              // opened for appending.
              if (startPosition > 0 && !localFile._vTA()) {
                throw new NativeException(LocalFileErrorCode, "Local file does not exist and StartByte > 0");
              }
              if (appendToLocalFile && !localFile._vTA()) {
                throw new NativeException(LocalFileErrorCode, "Local file does not exist and AppendToLocalFile=True");
              }
              outStream = Asn1Support.ByteStream.FromStream(new Asn1Support.ForwardingStream(Asn1Support.ByteStream.ToStream(new Asn1Support.FileWriteStream(localFile, startPosition > 0 || appendToLocalFile))));
              ownOutStream = true;
            } else {  // stream to the download target
              outStream = _uFh;
            }

            // _Aw[1] holds the download size used for percent-done; 0 means unknown, and a SIZE
            // reply "213 1024" sets 1024.
            _Aw[1]._rNA = 0;  // default to known size

            if (calculatePercentDone) {
              try {
                SendCommand("SIZE", remoteFile);  // first try getting the exact size
                _Aw[1]._rNA = long.Parse(StringUtil._Oob(_waJ, 4));
              } catch (NativeException) {  // ignore this failure
              }
            }

            // Mode 3 when there is an output stream, otherwise 1; the mode is set before
            // OpenDataChannel.
            dataChannel._8Qc(outStream != null ? 3 : 1);
            OpenDataChannel();

            dataChannel._AAI(outStream);

            // REST tells the server the byte offset at which to start RETR.
            if (startByte.Length > 0 && !startByte.Equals("0")) {
              SendCommand("REST", startByte);
            }

            SendCommand("RETR", remoteFile);

            // Pumps _aEi() until the data channel reports _GuE() == 0, meaning the transfer has
            // drained.
            while (dataChannel._GuE() != 0) {
              _aEi();
            }
            break;

          case ActionUpload:
          case ActionAppend:
          case ActionUploadUnique:
            // STOU may be sent without a name; STOR and APPE need remoteFile.
            if (action != ActionUploadUnique && (remoteFile == null || remoteFile.Length == 0)) {
              throw new NativeException(RemoteFileErrorCode, "Please specify a remote file for upload.");
            }

            if (localFile == null && _uEg == null) {
              throw new NativeException(LocalFileErrorCode, "Please specify a local file for upload.");
            }

            // A stream set with SetUploadSource wins over LocalFile; the file is opened only when
            // no stream exists.
            inStream = _uEg;

            _Aw[1]._rNA = 0;  // default to known size

            if (inStream == null) {
              inStream = Asn1Support.ByteStream.FromStream(new Asn1Support.RewindableStream(Asn1Support.ByteStream.ToStream(new Asn1Support.FileReadStream(localFile))));
              ownOutStream = true;

              if (calculatePercentDone) {
                _Aw[0]._rNA = localFile._28g;
              }
            } else {
              if (calculatePercentDone) {
                try {
                  _Aw[0]._rNA = _uEg.AvailableBytes();
                } catch (System.IO.IOException) {
                }
              }
            }

            // Resume skips the first bytes locally and sends REST with the same offset. Example:
            // StartByte "1000" on a 5000-byte file sends the remaining 4000 bytes.
            if (startPosition != 0) {
              inStream.SkipBytes(startPosition);
            }

            dataChannel._8Qc(2);
            OpenDataChannel();

            dataChannel._5Ld(inStream);

            if (startByte.Length > 0 && !startByte.Equals("0")) {
              SendCommand("REST", startByte);
            }

            switch (action) {
              case ActionUpload:
                SendCommand("STOR", remoteFile);
                break;

              case ActionAppend:
                SendCommand("APPE", remoteFile);
                break;

              case ActionUploadUnique:
                SendCommand("STOU", remoteFile);
                break;
            }

            while (dataChannel._GuE() != 0) {
              _aEi();
            }

            break;

          case ActionDelete:
            SendCommand("DELE", remoteFile);
            break;

          case ActionRename:
            SendCommand("RNFR", remoteFile);
            SendCommand("RNTO", renameTarget);
            break;

          case ActionNameList:
            dirEntries.Clear();
            // MLST alone (without MLSD) is sent on the control connection. The fact line arrives
            // inside the multi-line reply with a leading space, which is removed along with the
            // trailing _rxG before parsing.
            if (useMlst && !useMlsd) {
              SendCommand("MLST", applyFileMaskLocally ? "" : remoteFile);
              if (multilineText.Length > 3 && multilineText[0] == ' ') {
                ParseListingLine(StringUtil._kUA(multilineText, 1, multilineText.Length - _rxG.Length), ListingFacts);
              }
              break;
            }

            dataChannel._8Qc(useMlsd ? ListingFacts : ListingNames);
            OpenDataChannel();

            // When ApplyFileMaskLocally is set, no argument is sent, and ParseListingLine filters
            // names against remoteFile instead.
            SendCommand(useMlsd ? "MLSD" : "NLST", applyFileMaskLocally ? "" : remoteFile);

            while (dataChannel._GuE() != 0) {
              _aEi();
            }

            break;

          case ActionList:
            dirEntries.Clear();
            if (useMlst && !useMlsd) {
              SendCommand("MLST", applyFileMaskLocally ? "" : remoteFile);
              if (multilineText.Length > 3 && multilineText[0] == ' ') {
                ParseListingLine(StringUtil._kUA(multilineText, 1, multilineText.Length - _rxG.Length), ListingFacts);
              }
              break;
            }

            // MLSD lines are parsed as facts, LIST lines as long listings.
            dataChannel._8Qc(useMlsd ? ListingFacts : ListingLong);
            OpenDataChannel();

            SendCommand(useMlsd ? "MLSD" : "LIST", applyFileMaskLocally ? "" : remoteFile);

            while (dataChannel._GuE() != 0) {
              _aEi();
            }

            break;

          case ActionMakeDir:
            SendCommand("MKD", remoteFile);
            break;

          case ActionRemoveDir:
            SendCommand("RMD", remoteFile);
            break;

          case ActionTypeAscii:
            SendCommand("TYPE", "A");
            // The field changes only after TYPE succeeds, because SendCommand throws on an error
            // reply.
            transferType = 1;
            break;

          case ActionTypeImage:
            SendCommand("TYPE", "I");
            transferType = 2;
            break;

          case ActionGetSize:
            SendCommand("SIZE", remoteFile);
            break;

          case ActionGetModTime:
            SendCommand("MDTM", remoteFile);
            break;

          case ActionModeZ:
            SendCommand("MODE", "Z");
            break;

          case ActionModeStream:
            SendCommand("MODE", "S");
            break;

          case ActionCompressionLevel:
            SendCommand("OPTS MODE Z LEVEL", compressionLevel.ToString() ?? "");
            break;

          case ActionRawCommand:
            if (rawCommand != null && rawCommand.Length > 0) {
              // With SingleLineCommandResponse, a 1xx reply counts as complete, so the raw command
              // returns without waiting for the final reply.
              SendCommand(rawCommand, null, singleLineCommandResponse);
            } else {
              WaitForReply(singleLineCommandResponse);
            }
            break;
        }
      }
    } catch (System.IO.IOException err) {
      // IOException comes from opening or reading the local file and is reported with code _aUi;
      // other exceptions are wrapped with code 0.
      string msg = "Could not open LocalFile: " + NativeException._9NG(err);
      where = new NativeException(_aUi, msg);
    } catch (NativeException err) {
      where = new NativeException((System.Exception)err);
    } catch (System.Exception err) {
      string msg = "Unknown error: " + NativeException._9NG(err);
      where = new NativeException(err, 0, msg);
    }

    // When nothing was caught here, whatever _IRG() returns becomes the action's error.
    if (where == null) {
      where = _IRG();
    }

    _N0G(null);
    try {
      lock (_lxD) {
        // Waits until the data channel is idle, closes it, calls _4HC(), and waits for _GuE() to
        // reach 0, so nothing of this transfer remains for the next action.
        while (dataChannel._IBh()) {
          _aEi();
        }
        dataChannel._GCh(false, false);
        dataChannel._4HC();
        while (dataChannel._GuE() != 0) {
          _aEi();
        }
      }
    } catch (System.Exception err) {
      // Errors during cleanup are kept only when the action itself did not fail.
      if (where == null) {
        where = new NativeException(err);
      }
    } finally {
      // Streams passed in by the caller stay open when ownOutStream is false; streams this method
      // created are closed.
      if (outStream != null && ownOutStream) {
        try {
          outStream.Close();
        } catch (System.IO.IOException) {
        }

        outStream = null;
      }

      try {
        if (inStream != null && ownOutStream) {
          inStream.Close();
        }

        inStream = null;
      } catch (System.Exception) {
      }

      try {
        // Reads MDTM as yyyyMMddHHmmss plus an optional ".fff" and passes milliseconds since 1970
        // to _X9b; a value without exactly 14 digits is skipped. Failures raise Error 142 without
        // failing the transfer.
        if (action == ActionDownload && localFile != null && preserveFileTime) {
          SendCommand("MDTM", remoteFile);

          string fileDateTime = StringUtil._Oob(_waJ, 4);
          int dotIdx = fileDateTime.IndexOf(".", System.StringComparison.Ordinal);
          int millis = 0;
          if (dotIdx > 0) {
            millis = int.Parse(StringUtil._Oob(fileDateTime, dotIdx + 1));
            fileDateTime = StringUtil._kUA(fileDateTime, 0, dotIdx);
          }

          if (fileDateTime.Length == 14) {
            DateTime ftime = DateTime.ParseExact(fileDateTime, "yyyyMMddHHmmss", null);
            localFile._X9b((long)(ftime.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + millis));
          }
        }
        if (action == ActionUpload && localFile != null && preserveFileTime) {
          Asn1DateTime i = new Asn1DateTime(localFile._teI());
          // MFMT gets the local file time in UTC with milliseconds and is read as a single-line
          // reply.
          string fileTime = i.FormatUtc("yyyyMMddHHmmss.fff");  // format with frac secs so other side can make use of millis
          SendCommand("MFMT", fileTime + " " + remoteFile, true, true);
        }

      } catch (System.Exception err) {
        RaiseError(PreserveTimeErrorCode, "Failed to preserve file time. Error: " + NativeException._9NG(err));
      }
    }

    if (where != null) {
      // After a failed download, a local file whose _28g is 0 gets _AdG() called on it.
      if (action == ActionDownload && localFile != null && localFile._28g == 0) {
        localFile._AdG();
      }

      // A _NWA error is reworded as "Interrupted." while _0ab() is still true, and as "Timeout."
      // otherwise.
      if (where._DpE() == _NWA) {
        string reason = _0ab() ? "Interrupted." : "Timeout.";
        where = new NativeException((System.Exception)where, where._DpE(), reason);
      }
    }

    if (where == null) {
      where = _IRG();
    }

    _N0G(null);

    try {
      // Reads the completion reply that follows a data transfer when the action did not read it.
      // It throws only when no error was recorded earlier.
      if (!responseReceived && _0ab()) {
        ReadReply(false, where == null);
      }
    } catch (System.Exception err) {
      if (where == null) {
        where = new NativeException(err);
      }
    } finally {
      // Always clears ignorableErrors, resets the data channel mode and frees currentAction, so
      // the next action can start even after a failure.
      _85G();
      ignorableErrors = new string[0];

      dataChannel._8Qc(0);
      currentAction = 0;
    }

    // A failed connect does not leave a half-open session.
    if (where != null && action == ActionConnect && _0ab()) {
      SetConnected(false);
    }

    // The error is stored with _N0G before _LMC() runs.
    _N0G(where);

    _LMC();
  }

  // Gets all parsed dir entries
  public Asn1Support.ObjectList GetDirEntries() {
    return dirEntries;
  }

  // Returns number of parsed dir entries
  public int GetDirEntryCount() {
    return dirEntries.Count;
  }

  // Returns the parsed dir entry at given index
  public ResourceInfo GetDirEntryAt(int e) {
    EnsureDirEntry(e);
    return (ResourceInfo)dirEntries[e];
  }

  // Creates the object if it doesnt exist
  internal void EnsureDirEntry(int e) {
    // Throws 202 outside 0..Count-1; an existing null slot is filled with an empty ResourceInfo.
    if (e < 0 || e >= dirEntries.Count) {
      throw new NativeException(202, "Invalid DirEntry index.");
    }

    if (dirEntries[e] == null) {
      dirEntries._jNC(new ResourceInfo(), e);
    }
  }

  // Parse a directory entry
  public void ParseListingLine(string e, int o) {
    for (int i = 0; i < ignoreEntries.Length; i++) {
      if (e.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(ignoreEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal)) {
        return;
      }
    }

    try {
      if (e.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", System.StringComparison.Ordinal) && checkTotalEntry) {
        return;
      }

      string fname = "";
      string fattr = "";
      long fsize = 0;
      bool isDir = false;
      DirEntryFields m = null;

      if (o == ListingNames) {
        fname = e;
      } else if (o == ListingFacts) {
        // Facts are "name=value;" pairs up to a space: "type=file;size=1024; a.txt" gives a file
        // of 1024 bytes named "a.txt". Fact values are lowercased, so the modify time is stored
        // lowercased.
        string tempEntry = e;
        int i = -1;
        do {
          i = tempEntry.IndexOf(";", System.StringComparison.Ordinal);

          if (i < 0 || tempEntry[0] == ' ') {
            fname = StringUtil._Oob(tempEntry, 1);  // remove superfluous space
            break;
          }

          string oneFact = StringUtil._kUA(tempEntry, 0, i);
          tempEntry = StringUtil._Oob(tempEntry, i + 1);

          int j = oneFact.IndexOf("=", System.StringComparison.Ordinal);

          if (j > 0) {
            string fact = StringUtil._kUA(oneFact, 0, j);
            string val  = StringUtil._Oob(oneFact, j + 1);

            fact = fact.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            val  = val.ToLower(System.Globalization.CultureInfo.InvariantCulture);

            if (fact.Equals("type")) {
              isDir = val.Equals("dir");
            } else if (fact.Equals("modify")) {
              fattr = val;
            } else if (fact.Equals("size")) {
              fsize = long.Parse(val);
            }
          }
        } while (i >= 0);
      } else {
        if (dirEntryRegex != null && (m = dirEntryRegex._VEj(e))._OLI()) {  // user pattern
          if (patternDirGroup != -1) {
            isDir = m._faH(patternDirGroup).Equals(patternDirValue);
          }
          if (patternSizeGroup != -1) {
            string siValStr = m._faH(patternSizeGroup);

            if (siValStr != null && siValStr.Length > 0) {
              // Thousands separators are removed before parsing: "1,024" becomes 1024.
              fsize = long.Parse(RegexHelper._ivG(siValStr, ",", ""));
            }
          }
          if (patternTimeGroup != -1) {
            fattr = m._faH(patternTimeGroup);
          }
          if (patternNameGroup != -1) {
            fname = m._faH(patternNameGroup);
          }
        } else if (dirEntryParser != null) {  // user format
          dirEntryParser._BFE(e);

          isDir = dirEntryParser._Aq();
          fsize = dirEntryParser._eGd();
          fattr = dirEntryParser._6AI();
          fname = dirEntryParser._akb();
        } else if ((m = unixListingRegex._VEj(e))._OLI()) {  // UNIX files
          // Only a 'd' marks a directory, so links ('l') count as files.
          isDir = StringUtil._8pC(m._faH(1), "d");
          fsize = long.Parse(m._faH(2));
          fattr = m._faH(3);
          fname = m._faH(4);
        } else if ((m = dosListingRegex._VEj(e))._OLI()) {  // MS DOS
          fattr = m._faH(1);
          isDir = StringUtil._8pC(m._faH(2), "<DIR>");
          if (!isDir) {
            fsize = long.Parse(RegexHelper._ivG(m._faH(2), ",", ""));
          }
          fname = m._faH(3);
        } else if ((m = netwareListingRegex._VEj(e))._OLI()) {  // Netware
          fname = m._faH(3);

          string siValStr = m._faH(1);
          if (siValStr != null && siValStr.Length > 0) {
            fsize = long.Parse(RegexHelper._ivG(siValStr, ",", ""));
          }
          fattr = m._faH(2);
          isDir = false;
        }
      }

      // A name that does not match remoteFile is dropped when ApplyFileMaskLocally is set.
      if (applyFileMaskLocally && !PatternMatcher._Brh(fname, remoteFile, true)) {
        return;
      }

      AddDirEntry(e, fname, isDir, fsize, fattr);
    } catch (System.Exception) {
      AddDirEntry(e, e, false, 0, "");
    }
  }

  public override void RaiseConnectionStatus(string e, int o, string m, string e1) {  // ConnectionStatus event
    if (listener != null) {
      listener.FireConnectionStatus(e, o, m);
    }
  }

  public override void RaiseStartTransfer(int e) {  // StartTransfer event
    // When events are synchronized and the caller is not the owner thread _4lI, the event is
    // queued and this thread waits until the owner thread has fired it. Otherwise it fires
    // directly.
    if (synchronizeEvents && _4lI != null && ThreadWaiter._0JH() != _4lI) {
      eventQueue._qWD(e);
      WaitForEventQueue();
    } else {
      if (listener != null) {
        listener.FireStartTransfer(e);
      }
    }
  }

  public override void RaiseTransfer(int e, long o, byte[] e1) {  // Transfer event
    if (synchronizeEvents && _4lI != null && ThreadWaiter._0JH() != _4lI) {
      eventQueue._dWF(e, o, e1);
      WaitForEventQueue();
    } else {
      if (listener != null) {
        // Percent done comes from _Aw[e]._LJB(o), using the sizes PerformAction stored (index 0
        // for uploads, 1 for downloads); it is 0 when CalculatePercentDone is off.
        listener.FireTransfer(e, o, calculatePercentDone ? _Aw[e]._LJB(o) : 0, e1);
      }
    }
  }

  public override void RaiseEndTransfer(int e) {  // EndTransfer event
    if (synchronizeEvents && _4lI != null && ThreadWaiter._0JH() != _4lI) {
      eventQueue._rOF(e);
      WaitForEventQueue();
    } else {
      if (listener != null) {
        listener.FireEndTransfer(e);
      }
    }
  }

  public override void RaiseError(int e, string o) {  // Error event
    if (listener != null) {
      listener.FireError(e, o);
    }
  }

  public override void RaiseTrace(int e, string o) {  // Trail event
    if (listener != null) {
      listener.FirePITrail(e, o);
    }
  }

  /// <summary>
  /// Queued to the owner thread under the same rule as the transfer events. On the direct path the
  /// entry is stored only within maxDirEntries, but the DirList event fires for every line. With a
  /// limit of 2, a third line is reported but not stored.
  /// </summary>
  public virtual void AddDirEntry(string e, string o, bool e1, long o2, string m) {  // DirList event
    if (synchronizeEvents && _4lI != null && ThreadWaiter._0JH() != _4lI) {
      eventQueue._eDe(e, o, e1, o2, m);
      WaitForEventQueue();
    } else {
      if ((maxDirEntries == -1) || (maxDirEntries > 0 && dirEntries.Count < maxDirEntries)) {
        ResourceInfo e2 = new ResourceInfo(e, o, e1, false, o2, m);
        dirEntries.Add(e2);
      }
      if (listener != null) {
        listener.FireDirList(e, o, e1, o2, m);
      }
    }
  }
}
}
