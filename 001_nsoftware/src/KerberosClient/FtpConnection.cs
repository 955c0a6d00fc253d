/*
 * Runs an FTP or FTPS client session. The inherited control connection carries commands and
 * replies, and an FTPDI object opened for each transfer carries file data and listings. Public
 * methods store their arguments in fields and then call DoAction. DoAction holds SyncRoot while it
 * checks that no other action is running, logs on first if the connection is down, and sends the
 * commands for the chosen action code. It then drains and closes the data channel and reads any
 * reply still pending. ReadReply and HandleResponseCode turn 4xx and 5xx replies into
 * MailException. Listing lines become DirEntry objects through ParseDirEntryLine and AddDirEntry,
 * and transfer events raised off the event thread are queued so they fire on that thread.
 */
using System;
using BribeNex.KeyChecks;

namespace KerberosClient
{
    internal class FtpConnection : ImapProtocolBase
    {
        /// <summary>
        /// Regex fragments that are joined below into the three built-in listing patterns tried by
        /// ParseDirEntryLine. Only the parenthesised parts without "?:" become numbered capture
        /// groups.
        /// </summary>
        const string Whitespace = "\\s+";
        const string AnyText = "(.*)";
        /// <summary>
        /// Captures the entry type character (d, l or -) as group 1 and matches the nine permission
        /// characters that follow without capturing them.
        /// </summary>
        const string UnixPermissions = "([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})";
        const string DayOfMonth = "[ \\d]\\d";
        const string MonthName = "[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]";
        const string ShortNumber = "\\d?\\d";
        const string DayMonth = DayOfMonth + Whitespace + MonthName;
        const string MonthDay = MonthName + Whitespace + DayOfMonth;
        /// <summary>
        /// Matches a numeric date written as one or two digits, a word character, whitespace, a
        /// two-character day and another word character.
        /// </summary>
        const string NumericDayMonth = ShortNumber + "\\w" + Whitespace + DayOfMonth + "\\w";
        /// <summary>
        /// A Unix listing date may be day-then-month, month-then-day or the numeric form above. All
        /// three alternatives are non-capturing, so they add no groups.
        /// </summary>
        const string UnixDate = "(?:(?:" + DayMonth + ")|(?:" + MonthDay + ")|(?:" + NumericDayMonth + "))";
        const string Year = "(?:\\d\\d\\d\\d\\w?)";
        const string TimeOfDay = "(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)";
        /// <summary>
        /// Capture group 3 of the Unix pattern: the date followed by either a four-digit year or a
        /// clock time with an optional AM/PM suffix, as listings show one or the other.
        /// </summary>
        const string UnixDateTime = "(" + UnixDate + Whitespace + "(?:" + Year + "|" + TimeOfDay + "))";
        const string LinkCount = "\\d*";
        /// <summary>
        /// Accepts one to three whitespace-separated tokens, so listings that show only an owner,
        /// an owner and a group, or one extra column all match.
        /// </summary>
        const string OwnerGroup = "(?:\\S+\\s+){0,2}\\S+";
        const string SizeGroup = "(\\d+)";
        /// <summary>
        /// The complete Unix listing pattern. Group 1 is the type character, 2 the size, 3 the date
        /// and time, and 4 the rest of the line as the name, so names that contain spaces are kept
        /// whole.
        /// </summary>
        const string UnixListPattern = UnixPermissions + Whitespace + LinkCount + Whitespace + OwnerGroup + Whitespace + SizeGroup + Whitespace + UnixDateTime + Whitespace + AnyText;
        /// <summary>
        /// Group 1 of the DOS pattern: a date of three two-digit fields (the last may have four
        /// digits) and an hh:mm time with an optional AM or PM suffix.
        /// </summary>
        const string DosDateTime = "(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)";
        const string DosSize = "(<DIR>|\\d+)";
        /// <summary>
        /// DOS listing pattern. Group 1 is the date and time, group 2 is either "&lt;DIR&gt;" or a
        /// digit size, and group 3 is the name.
        /// </summary>
        const string DosListPattern = DosDateTime + Whitespace + DosSize + Whitespace + AnyText;
        /// <summary>
        /// Pattern for listings whose first field has nine flag positions, each a fixed letter or
        /// '-', followed by "-TCP" or "-FTP". Group 1 is the size, group 2 a month-day-time stamp
        /// and group 3 the name. ParseDirEntryLine treats every match as a file, never a directory.
        /// </summary>
        const string HostListPattern = "[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)" + Whitespace + "[A]" + Whitespace + "[^\\s]+" + Whitespace + "\\d+" + Whitespace + SizeGroup + Whitespace + "([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:" +
            "\\d\\d)" + Whitespace + AnyText;

        /// <summary>
        /// Error codes carried by the MailException objects thrown in this file. 142 is reported
        /// only through OnError, when keeping a file's modification time fails after a transfer.
        /// </summary>
        public const int ProtocolErrorCode = 141;
        public const int FileTimeErrorCode = 142;
        public const int BusyErrorCode = 143;
        public const int TimeoutErrorCode = 144;
        public const int LocalFileErrorCode = 145;
        public const int RemoteFileErrorCode = 146;
        public const int UnsupportedCode = 147;
        public const int OverwriteErrorCode = 148;

        /// <summary>
        /// Action codes stored in currentAction. The switch in DoAction tests the same values as
        /// numeric literals, so a renumbered constant must be changed there too. 0 means idle and 1
        /// means abort; 23 has no case and does nothing.
        /// </summary>
        const int ActionIdle = 0;
        const int ActionAbort = 1;
        const int ActionLogon = 2;
        const int ActionLogoff = 3;
        const int ActionDownload = 4;
        const int ActionUpload = 5;
        const int ActionDeleteFile = 6;
        const int ActionRenameFile = 7;
        const int ActionListNames = 8;
        const int ActionListDirectoryLong = 9;
        const int ActionMakeDirectory = 10;
        const int ActionRemoveDirectory = 11;
        const int ActionAppend = 12;
        const int ActionStoreUnique = 13;
        const int ActionTypeAscii = 14;
        const int ActionTypeBinary = 15;
        const int ActionChangeDirectory = 16;
        const int ActionSiteCommand = 17;
        const int ActionQuerySize = 18;
        const int ActionQueryModTime = 19;
        const int ActionModeZOn = 20;
        const int ActionModeStream = 21;
        const int ActionModeZLevel = 22;
        const int ActionReserved = 23;
        const int ActionReset = 24;

        /// <summary>
        /// Reply code constants. The logic in this file tests only a reply's first digit and the
        /// prefixes "331", "220-" and "22", not these names.
        /// </summary>
        public const int RestartMarkerReply = 110;
        public const int ServiceReadySoonReply = 120;
        public const int DataConnectionAlreadyOpenReply = 125;
        public const int FileStatusOkReply = 150;
        public const int CommandOkReply = 200;
        public const int CommandSuperfluousReply = 202;
        public const int SystemStatusReply = 211;
        public const int DirectoryStatusReply = 212;
        public const int FileStatusReply = 213;
        public const int HelpMessageReply = 214;
        public const int SystemTypeReply = 215;
        public const int ServiceReadyReply = 220;
        public const int ServiceClosingReply = 221;
        public const int DataConnectionOpenReply = 225;
        public const int ClosingDataConnectionReply = 226;
        public const int PassiveModeReply = 227;
        public const int LongPassiveModeReply = 228;
        public const int ExtendedPassiveModeReply = 229;
        public const int LoggedInReply = 230;
        public const int LoggedOutReply = 231;
        public const int LogoutAcknowledgedReply = 232;
        public const int SecurityExchangeOkReply = 234;
        public const int FileActionOkReply = 250;
        public const int PathCreatedReply = 257;
        public const int NeedPasswordReply = 331;
        public const int NeedAccountReply = 332;
        public const int FileActionPendingReply = 350;
        public const int ServiceUnavailableReply = 421;
        public const int CannotOpenDataConnectionReply = 425;
        public const int TransferAbortedReply = 426;
        public const int InvalidCredentialsReply = 430;
        public const int HostUnavailableReply = 434;
        public const int FileBusyReply = 450;
        public const int LocalErrorReply = 451;
        public const int InsufficientStorageReply = 452;
        public const int ArgumentSyntaxErrorReply = 501;
        public const int NotImplementedReply = 502;
        public const int BadSequenceReply = 503;
        public const int ParameterNotImplementedReply = 504;
        public const int NotLoggedInReply = 530;
        public const int NeedAccountForStoringReply = 532;
        public const int PolicyDeniedReply = 534;
        public const int ProtectionLevelNotSupportedReply = 536;
        public const int FileUnavailableReply = 550;
        public const int PageTypeUnknownReply = 551;
        public const int StorageExceededReply = 552;
        public const int FileNameNotAllowedReply = 553;
        public const int IntegrityProtectedReply = 631;
        public const int ConfidentialityIntegrityReply = 632;
        public const int ConfidentialityProtectedReply = 633;
        public const int ConnectionResetCode = 10054;
        public const int ConnectionTimedOutCode = 10060;
        public const int ConnectionRefusedCode = 10061;
        public const int DirectoryNotEmptyCode = 10066;
        public const int TooManyUsersCode = 10068;
        /// <summary>
        /// Values of transferType. During logon, 1 sends TYPE A, 2 sends TYPE I, and 0 sends no
        /// TYPE command, which leaves the server's default in place.
        /// </summary>
        public const int TransferModeDefault = 0;
        public const int TransferModeAscii = 1;
        public const int TransferModeBinary = 2;
        /// <summary>
        /// Values for the FTPProxyType setting. Only 1 changes Login, which then sends a second
        /// USER and PASS built from the proxy credentials.
        /// </summary>
        public const int ProxyTypeNone = 0;
        public const int ProxyTypeUser = 1;
        public const int ProxyTypeSite = 2;
        public const int ProxyTypeOpen = 3;
        public const int ProxyTypeUserPass = 4;
        public const int ProxyTypeTransparent = 5;
        public const int ProxyTypeAuto = 6;
        /// <summary>
        /// SSL start modes as read back from GetSslStartMode. Automatic uses AUTH on port 21 and
        /// TLS from the first byte on any other port. 3 leaves the control channel and the data
        /// channel unencrypted.
        /// </summary>
        public const int SslAutomatic = 0;
        public const int SslImplicit = 1;
        const int SslExplicit = 2;
        const int SslNone = 3;
        internal const int DefaultPort = 21;
        internal const int ImplicitSslPort = 990;

        private bool useClearChannel;
        private bool useClearDataChannel;

        private bool useOldAuthSsl;

        private bool stopSslBeforeDisconnecting;

        private bool disconnectDiWhenSslComplete;

        /// <summary>
        /// The data connection object. Initialize replaces it, it shares SyncRoot with this object,
        /// and Release disposes it. OpenDataConnection copies settings onto it before each
        /// transfer.
        /// </summary>
        private FTPDI dataChannel;

        /// <summary>
        /// Code of the action now running, 0 when idle. DoAction sets it after its busy check and
        /// clears it in its last finally block. The busy checks in DoAction and SetCurrentDirectory
        /// read it, and the abort path waits for it to fall back to 0.
        /// </summary>
        private int currentAction;

        /// <summary>
        /// One of the TransferMode values. Logon sends it to the server, and the TypeAscii and
        /// TypeBinary actions update it.
        /// </summary>
        internal int transferType;

        private bool multilineBanner;

        private bool passive;

        private int ftpProxyType;

        /// <summary>
        /// Set true at the end of Login. The Logon action clears it before connecting, so a login
        /// already done by NegotiateConnection during AUTH TLS is not repeated.
        /// </summary>
        private bool loggedIn;

        private bool singleLineCommandResponse;

        /// <summary>
        /// Each SendCommand sets this false, and it becomes true when ReadReply finishes or when
        /// Login handles the USER reply itself. At the end of an action, DoAction reads one more
        /// reply only while it is still false.
        /// </summary>
        private bool responseRead;

        private bool appendToLocalFile;

        private bool useEpsv;

        private bool useEprt;

        private bool blockConnectOnPasv;

        private bool useRemoteHostAddressForPassive;

        private DirEntryFormat dirEntryFormat;

        private RegexPattern customDirEntryRegex;

        private EventParamCollection events;

        private EventQueue eventQueue;

        private bool preserveFileTime;

        private bool useModeZ;

        private bool useMlsd;

        private bool useMlst;

        private bool applyFileMaskLocally;

        private int diLocalPort;

        private bool ftpKeepAlive;

        /// <summary>
        /// Time in milliseconds when the last command was sent. ProcessEvents measures idle time
        /// from it for the NOOP keep-alive, and while it is 0 no keep-alive is sent.
        /// </summary>
        private long lastCommandTime;

        private bool useProtWhenImplicit = true;

        private bool reuseSslSessionInDi = true;

        private bool reusePiSslSessionInDi = true;

        /// <summary>
        /// Command line sent as-is by the SiteCommand action. When it is empty, that action only
        /// reads a reply.
        /// </summary>
        private string siteCommand = "";

        /// <summary>
        /// Restart offset as a decimal string. DoAction parses it into the data channel's restart
        /// offset. A nonzero value also sends REST and makes an upload skip that many bytes of its
        /// source.
        /// </summary>
        private string startByte = "0";

        private string[] ignoreEntries = new string[0];

        /// <summary>
        /// Three-digit reply codes for which HandleResponseCode does not throw. DoAction empties
        /// the list after every action, so a list set through IgnorableErrors covers only the next
        /// action.
        /// </summary>
        private string[] ignorableErrors = new string[0];

        private string user = "";

        private string ftpProxyUser = "";

        private string ftpProxyPassword = "";

        private string password = "";

        private string account = "";

        private string remotePath = "";

        private string remoteFile = "";

        private string renameTarget = "";

        private bool overwrite = true;

        private bool autoSelectDataIp = true;

        private string activeModePortAddress = "";

        /// <summary>
        /// Cap applied by AddDirEntry. -1 stores every entry, 0 stores none, and a positive value
        /// stores up to that many; the DirList event fires for each line either way.
        /// </summary>
        private int maxDirEntries = -1;

        /// <summary>
        /// .NET-style custom format passed to DateFormatter for MDTM results. When it is empty,
        /// GetModificationTime returns the raw stamp from the server.
        /// </summary>
        private string fileTimeFormat = "M/d/yyyy hh:mm:ss tt";

        private string activeModeIp = "";

        private string dirEntryPattern = "";

        /// <summary>
        /// The custom pattern's group numbers for size, time, name and directory flag are parsed by
        /// SetDirEntryPattern. -1 means that value is not taken from the match.
        /// </summary>
        private int patternSizeGroup = -1;

        private int patternTimeGroup = -1;

        private int patternNameGroup = -1;

        private int patternDirGroup = -1;

        /// <summary>
        /// Text the directory group must equal for an entry to count as a directory.
        /// </summary>
        private string patternDirValue = "";

        private RegexPattern unixListRegex = new RegexPattern(UnixListPattern, 5);

        private RegexPattern dosListRegex = new RegexPattern(DosListPattern, 5);

        private RegexPattern hostListRegex = new RegexPattern(HostListPattern, 5);

        private bool synchronizeDiEvents = true;

        /// <summary>
        /// Parsed listing entries. They are cleared before each listing and on every directory
        /// change.
        /// </summary>
        private ObjectList dirEntries = new ObjectList();

        private bool calculatePercentDone = true;

        private int modeZLevel = 7;

        private bool checkTotalEntry = true;

        /// <summary>
        /// Body lines of the last multiline reply (those between the opening "ddd-" line and the
        /// closing line), each followed by LineTerminator. MLST listings read their entry from it.
        /// </summary>
        private string multilineResponse = "";

        private string virtualHostName = "";

        private int keepAliveTime = 30;

        /// <summary>
        /// Raw listing bytes. Querying the RawDirListData setting returns them as text; nothing in
        /// this file writes them.
        /// </summary>
        public byte[] rawDirListData = PlatformInfo.EmptyBytes;

        /// <summary>
        /// The base class receives owner and events. SetEventHandler(owner) then makes the owner
        /// the event sink when it is an EventParamCollection, and Initialize builds the data
        /// channel and the defaults.
        /// </summary>
        public FtpConnection(object owner, object events)
            : base(owner, events)
        {
            SetEventHandler(owner);
            Initialize();
        }

        /// <summary>
        /// Keeps the handler as the event sink only when it is an EventParamCollection; any handler
        /// still goes to the base class. Every On... method below checks events for null, so a
        /// handler of another type silences this class's own events.
        /// </summary>
        public override void SetEventHandler(object handler)
        {
            if (handler is EventParamCollection)
            {
                events = (EventParamCollection)handler;
            }
            base.SetEventHandler(handler);
        }

        /// <summary>
        /// Builds a new event queue and a new data channel, both sharing SyncRoot, and releases any
        /// earlier data channel first. It then restores the connection defaults and calls
        /// ResetProperties. The constructor calls it, and so does the Reset action, which DoAction
        /// allows only while disconnected.
        /// </summary>
        private void Initialize()
        {
            eventQueue = new EventQueue(this, SyncRoot);
            if (dataChannel != null)
            {
                dataChannel.Release(true);
                dataChannel = null;
            }
            // The channel is created before SetTimeout runs, so the 60-second default reaches it
            // through the override below.
            dataChannel = new FTPDI(this, SyncRoot);
            SetRemotePort(21);
            SetControlChannelMode(PlatformInfo.DefaultControlMode);
            SetUseLineMode(true);
            SetTimeout(60);
            currentAction = 0;
            transferType = 0;
            passive = false;
            overwrite = true;
            useOldAuthSsl = false;
            useProtWhenImplicit = true;
            useEpsv = useEprt = false;
            blockConnectOnPasv = false;
            autoSelectDataIp = true;
            useRemoteHostAddressForPassive = false;
            loggedIn = false;
            singleLineCommandResponse = false;
            SetBufferReplies(true);
            ResetProperties();
            // ParseUrl rejects the empty string at its scheme check, so this only clears the base
            // value.
            SetRemoteFileInternal("");
        }

        /// <summary>
        /// Disposes the data channel before the base release, so an open data socket does not
        /// outlive the control connection.
        /// </summary>
        public override void Release(bool disposing)
        {
            if (dataChannel != null)
            {
                dataChannel.Dispose();
            }
            base.Release(disposing);
        }

        /// <summary>
        /// Returns "" for null or empty input. Otherwise it runs the text through ParseLogger's
        /// Decode and returns the result, which ParseUrl uses on every URL component.
        /// </summary>
        private string UrlDecode(string value)
        {
            if (TextUtil.IsNullOrEmpty(value))
            {
                return "";
            }
            ParseLogger decoder = new ParseLogger();
            decoder.Append(value);
            decoder.Decode();
            return decoder.GetResult();
        }

        private bool ParseUrl(string url)
        {
            bool implicitSsl = false;
            bool bracketedHost = false;
            string urlUser = "";
            string urlPassword = "";
            string urlHost = "";
            int urlPort = 21;
            string urlPath = "";
            string typeCode = "";
            string urlFile = "";
            int index;
            int bracketIndex;
            try
            {
                url = url.Trim();
                if (url.StartsWith("ftp://", StringComparison.Ordinal))
                {
                    url = TextUtil.SubstringFrom(url, "ftp://".Length);
                    urlPort = 21;
                }
                else
                {
                    if (!url.StartsWith("ftps://", StringComparison.Ordinal))
                    {
                        return false;
                    }
                    url = TextUtil.SubstringFrom(url, "ftps://".Length);
                    implicitSsl = true;
                    urlPort = ImplicitSslPort;
                }
                // Credentials end at the first '@'. The text before it must split on ':' into one
                // or two parts, so an unencoded '@' or an extra ':' in the password makes the
                // parse fail or go wrong.
                if (url.Contains("@"))
                {
                    index = url.IndexOf("@", StringComparison.Ordinal);
                    string credentials = TextUtil.SubstringRange(url, 0, index);
                    url = TextUtil.SubstringFrom(url, index + 1).Trim();
                    string[] parts = TextUtil.Split(credentials, ":");
                    if ((parts.Length != 2) && (parts.Length != 1))
                    {
                        return false;
                    }
                    urlUser = parts[0];
                    urlPassword = ((parts.Length > 1) ? parts[1] : "");
                }
                // The host part runs up to the first '/', or to the end when the URL has no path.
                index = url.IndexOf("/", StringComparison.Ordinal);
                if (index < 0)
                {
                    index = url.Length;
                }
                string hostPart = TextUtil.SubstringRange(url, 0, index);
                url = TextUtil.SubstringFrom(url, index);
                // A ':' counts as a port separator only when it comes after the last ']'. So
                // "[::1]" keeps its colons, while "[::1]:2121" yields port 2121. A port that is
                // not a number throws, which the catch turns into false.
                index = hostPart.LastIndexOf(":", StringComparison.Ordinal);
                bracketIndex = hostPart.LastIndexOf("]", StringComparison.Ordinal);
                if ((index > 0) && (index > bracketIndex))
                {
                    string portText = TextUtil.SubstringFrom(hostPart, index + 1);
                    hostPart = TextUtil.SubstringRange(hostPart, 0, index);
                    urlPort = int.Parse(portText);
                }
                hostPart = hostPart.Trim();
                if (hostPart.StartsWith("[", StringComparison.Ordinal) && hostPart.EndsWith("]", StringComparison.Ordinal))
                {
                    urlHost = TextUtil.SubstringRange(hostPart, 1, hostPart.Length - 1);
                    bracketedHost = true;
                }
                else
                {
                    urlHost = hostPart;
                }
                // An optional ";type=x" suffix. Anything after '+' is dropped and the rest is
                // lower-cased. A suffix that does not start with "type=" rejects the whole URL,
                // and only "i" has an effect later.
                if (url.Contains(";"))
                {
                    index = url.LastIndexOf(";", StringComparison.Ordinal);
                    typeCode = TextUtil.SubstringFrom(url, index + 1).Trim();
                    url = TextUtil.SubstringRange(url, 0, index).Trim();
                    if (!typeCode.StartsWith("type", StringComparison.Ordinal))
                    {
                        return false;
                    }
                    typeCode = TextUtil.SubstringFrom(typeCode, 4).Trim();
                    if (!typeCode.StartsWith("=", StringComparison.Ordinal))
                    {
                        return false;
                    }
                    typeCode = TextUtil.SubstringFrom(typeCode, 1).Trim();
                    index = typeCode.IndexOf("+", StringComparison.Ordinal);
                    if (index >= 0)
                    {
                        typeCode = TextUtil.SubstringRange(typeCode, 0, index);
                    }
                    typeCode = typeCode.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                }
                // Splits at the last '/'. "/pub/a.txt" gives "/pub" and "a.txt", "/a.txt" gives
                // "/" and "a.txt", and an empty remainder leaves both empty.
                index = url.LastIndexOf("/", StringComparison.Ordinal);
                if (index == 0)
                {
                    urlPath = "/";
                    urlFile = TextUtil.SubstringFrom(url, 1);
                }
                else if (index > 0)
                {
                    urlPath = TextUtil.SubstringRange(url, 0, index);
                    urlFile = TextUtil.SubstringFrom(url, index + 1);
                }
            }
            catch (Exception)
            {
                return false;
            }
            // These setters run only after every parse step has succeeded. The user name and
            // password are replaced only when the URL carries non-empty ones. SetCurrentDirectory
            // throws if an action is running, and it sends CWD at once when already connected.
            SetUseIPv6(bracketedHost);
            SetUseImplicitSsl(implicitSsl);
            if (!TextUtil.IsNullOrEmpty(UrlDecode(urlUser)))
            {
                SetUsername(UrlDecode(urlUser));
            }
            if (!TextUtil.IsNullOrEmpty(UrlDecode(urlPassword)))
            {
                SetPassword(UrlDecode(urlPassword));
            }
            // Calls the base setter so the host is stored without running this class's override,
            // which would parse the host string again as a URL.
            base.SetRemoteFileInternal(UrlDecode(urlHost));
            SetRemotePort(urlPort);
            SetCurrentDirectory(UrlDecode(urlPath));
            SetRemoteFile(UrlDecode(urlFile));
            // Only type code "i" switches to binary (2). Any other code leaves the transfer type
            // as it was.
            if (typeCode.Equals("i"))
            {
                SetTransferType(2);
            }
            return true;
        }

        public override void SetRemoteFileInternal(string value)
        {
            base.SetRemoteFileInternal(value);
            ParseUrl(value);
        }

        /// <summary>
        /// When true, also turns on GracefullyShutDownSSL before logon sends CCC and stops SSL.
        /// Setting it false does not turn that option back off.
        /// </summary>
        public void SetUseClearChannel(bool value)
        {
            useClearChannel = value;
            if (value)
            {
                Config("GracefullyShutDownSSL=true");
            }
        }

        public bool GetUseClearChannel()
        {
            return useClearChannel;
        }

        public void SetUseClearDataChannel(bool value)
        {
            useClearDataChannel = value;
        }

        public bool GetUseClearDataChannel()
        {
            return useClearDataChannel;
        }

        public void SetUseOldAuthSsl(bool value)
        {
            useOldAuthSsl = value;
        }

        public bool GetUseOldAuthSsl()
        {
            return useOldAuthSsl;
        }

        public bool GetDisconnectWhenSslComplete()
        {
            return disconnectDiWhenSslComplete;
        }

        public void SetDisconnectWhenSslComplete(bool value)
        {
            disconnectDiWhenSslComplete = value;
        }

        public bool GetReuseSslSessionInDi()
        {
            return reuseSslSessionInDi;
        }

        public void SetReuseSslSessionInDi(bool value)
        {
            reuseSslSessionInDi = value;
        }

        public bool GetReusePiSslSessionInDi()
        {
            return reusePiSslSessionInDi;
        }

        public void SetReusePiSslSessionInDi(bool value)
        {
            reusePiSslSessionInDi = value;
        }

        /// <summary>
        /// Directory accessors that go through SetCurrentDirectory and GetCurrentDirectory. When
        /// connected, both talk to the server (CWD/CDUP and PWD).
        /// </summary>
        public void SetRemotePath(string path)
        {
            SetCurrentDirectory(path);
        }

        public string GetRemotePath()
        {
            return GetCurrentDirectory();
        }

        public void SetTransferMode(int mode)
        {
            SetTransferType(mode);
        }

        /// <summary>
        /// Returns 0 when the SIZE query fails for any reason, because the Safe variant swallows
        /// the exception.
        /// </summary>
        public long QueryFileSize()
        {
            return GetFileSizeSafe();
        }

        /// <summary>
        /// Returns "" when MDTM or the time formatting fails.
        /// </summary>
        public string QueryModificationTime()
        {
            return GetModificationTimeSafe();
        }

        /// <summary>
        /// Lists the current RemoteFile (NLST, MLSD or MLST) and reports whether at least one entry
        /// came back. Errors read as false.
        /// </summary>
        public bool RemoteFileExists()
        {
            return ListDirectory();
        }

        /// <summary>
        /// Through DoAction, this rebuilds all state with Initialize, but only while disconnected.
        /// When connected, or while another action runs, it throws the busy error.
        /// </summary>
        public override void Reset()
        {
            DoAction(ActionReset);
        }

        /// <summary>
        /// When idle this does nothing. During an action it sends ABOR and waits for the running
        /// action to finish, as handled at the top of DoAction.
        /// </summary>
        public void Abort()
        {
            DoAction(1);
        }

        public void Cancel()
        {
            DoAction(ActionAppend);
        }

        public void SetChangeDirectory(string fileName)
        {
            SetRemoteFile(fileName);
            DoAction(6);
        }

        /// <summary>
        /// Retrieves RemoteFile into LocalFile, or into the download stream when no local file is
        /// set, logging on first if needed.
        /// </summary>
        public void Download()
        {
            DoAction(4);
        }

        /// <summary>
        /// Leads to DoAction(0), which stops a running action by closing the data channel, without
        /// sending ABOR.
        /// </summary>
        public override void Interrupt()
        {
            InterruptAction();
        }

        /// <summary>
        /// Lists names through NLST, or through MLSD or MLST when those settings are on. Results
        /// land in dirEntries.
        /// </summary>
        public void ListNames()
        {
            DoAction(8);
        }

        /// <summary>
        /// Same as ListNames but uses LIST, so lines go through the long-format patterns.
        /// </summary>
        public void ListDirectoryLong()
        {
            DoAction(9);
        }

        public void Logoff()
        {
            DoAction(3);
        }

        /// <summary>
        /// Connects if needed, then sends the login, protection, type, mode and directory commands
        /// of action 2.
        /// </summary>
        public void Logon()
        {
            DoAction(2);
        }

        /// <summary>
        /// Stores the argument as RemoteFile and runs action 10, which sends MKD with it.
        /// </summary>
        public void SetSiteCommand(string directory)
        {
            SetRemoteFile(directory);
            DoAction(10);
        }

        /// <summary>
        /// Stores the argument as RemoteFile and runs action 11, which sends RMD with it.
        /// </summary>
        public void SetRenameFrom(string directory)
        {
            SetRemoteFile(directory);
            DoAction(11);
        }

        /// <summary>
        /// Renames the current RemoteFile: RNFR with RemoteFile, then RNTO with newName.
        /// </summary>
        public void SetRenameTarget(string newName)
        {
            renameTarget = newName;
            DoAction(7);
        }

        /// <summary>
        /// Uploads with STOU. This is the only upload action that allows an empty RemoteFile.
        /// </summary>
        public void StoreUnique()
        {
            DoAction(13);
        }

        public void Upload()
        {
            DoAction(5);
        }

        /// <summary>
        /// A stream and a local file path exclude each other. Setting a stream clears
        /// LocalFilePath, and SetLocalFile clears UploadSource, so the last one set is what
        /// DoAction uses.
        /// </summary>
        public void SetLocalDataStream(DataSource stream)
        {
            SetUploadSource(stream);
            if (stream != null)
            {
                LocalFilePath = "";
            }
        }

        /// <summary>
        /// Wraps the bytes as an upload source, which also clears any local file path.
        /// </summary>
        public void SetLocalDataBytes(byte[] data)
        {
            SetLocalDataStream(new ByteArrayDataSource(data));
        }

        /// <summary>
        /// With the path cleared, the download action finds no local file and writes to this stream
        /// instead.
        /// </summary>
        public void SetRemoteDataStream(DataSource stream)
        {
            SetDownloadTarget(stream);
            if (stream != null)
            {
                LocalFilePath = "";
            }
        }

        /// <summary>
        /// Runs action 17. A non-empty command is sent verbatim; an empty one makes the action only
        /// read a reply from the server.
        /// </summary>
        public void SetSiteCommandData(string command)
        {
            siteCommand = ((command == null) ? "" : command);
            DoAction(ActionSiteCommand);
        }

        /// <summary>
        /// Does nothing when already connected. Otherwise it opens the socket and runs
        /// NegotiateConnection, which reads the banner and may start TLS and log in.
        /// </summary>
        public override void Connect()
        {
            if (IsConnected())
            {
                return;
            }
            OnPITrail(2, "Connecting to FTP server at " + GetRemoteHost() + ":" + GetRemotePort() + ".");
            SetSocketConnected(true);
            NegotiateConnection();
        }

        /// <summary>
        /// A bare setting name returns the current value as text, and booleans become "True" or
        /// "False" through string concatenation. A name with a value stores it and returns "".
        /// Names not listed go to the base class. Settings kept on the data channel are lost when
        /// Initialize creates a new channel.
        /// </summary>
        protected internal override string ProcessConfig(SettingEntry setting)
        {
            // Two names for the same flag, which makes passive mode wait until the data connection
            // is up.
            if (setting.NameMatches("BlockConnectOnPASV") || setting.NameMatches("ConnectDIFirst"))
            {
                if (setting.IsBare())
                {
                    return GetBlockConnectOnPasv() + "";
                }
                SetBlockConnectOnPasv(setting.GetBool());
            }
            else if (setting.NameMatches("MultilineBanner"))
            {
                if (setting.IsBare())
                {
                    return multilineBanner + "";
                }
                multilineBanner = setting.GetBool();
            }
            else if (setting.NameMatches("FTPProxyType"))
            {
                if (setting.IsBare())
                {
                    return ftpProxyType + "";
                }
                // Stored as given. Only value 1 (ProxyTypeUser) changes what Login sends.
                ftpProxyType = setting.GetInt();
            }
            else if (setting.NameMatches("FTPProxyUser"))
            {
                if (setting.IsBare())
                {
                    return ftpProxyUser;
                }
                ftpProxyUser = setting.GetValueText();
            }
            else if (setting.NameMatches("FTPProxyPassword"))
            {
                if (setting.IsBare())
                {
                    return ftpProxyPassword;
                }
                ftpProxyPassword = setting.GetValueText();
            }
            else if (setting.NameMatches("PortRange"))
            {
                // Forwarded to the current data channel object, not kept in this class.
                if (setting.IsBare())
                {
                    return dataChannel.GetPortRange() + "";
                }
                dataChannel.SetPortRange(setting.GetValueText());
            }
            else if (setting.NameMatches("PortRangeLastPort"))
            {
                if (setting.IsBare())
                {
                    return dataChannel.GetPortRangeLastPort() + "";
                }
                dataChannel.SetPortRangeLastPort(setting.GetInt());
            }
            else if (setting.NameMatches("UseRemoteHostAddressForPassive"))
            {
                if (setting.IsBare())
                {
                    return useRemoteHostAddressForPassive + "";
                }
                useRemoteHostAddressForPassive = setting.GetBool();
            }
            else if (setting.NameMatches("ActiveModePORTAddress"))
            {
                if (setting.IsBare())
                {
                    return activeModePortAddress + "";
                }
                // When non-empty, sent verbatim as the PORT or EPRT argument instead of the
                // address built from the listening socket.
                activeModePortAddress = setting.GetValue();
            }
            else if (setting.NameMatches("MaxDirEntries"))
            {
                if (setting.IsBare())
                {
                    return maxDirEntries + "";
                }
                // Read by AddDirEntry; ListDirectory lifts it for its own listing and then
                // restores it.
                maxDirEntries = setting.GetInt();
            }
            else if (setting.NameMatches("UseClearChannel") || setting.NameMatches("UseClearCommandChannel"))
            {
                if (setting.IsBare())
                {
                    return GetUseClearChannel() + "";
                }
                SetUseClearChannel(setting.GetBool());
            }
            else if (setting.NameMatches("UseClearDataChannel"))
            {
                if (setting.IsBare())
                {
                    return GetUseClearDataChannel() + "";
                }
                SetUseClearDataChannel(setting.GetBool());
            }
            else if (setting.NameMatches("IgnorableErrors"))
            {
                if (setting.IsBare())
                {
                    return TextUtil.Join(ignorableErrors, ",");
                }
                // Comma-separated reply codes such as "550,450". HandleResponseCode will not throw
                // for them during the next action only.
                ignorableErrors = TextUtil.Split(setting.GetValue(), ",");
            }
            else if (setting.NameMatches("IgnoreDISSLHandshakeErrors"))
            {
                // A bare query always answers "False". A value is accepted and ignored, returning
                // "".
                if (setting.IsBare())
                {
                    return false + "";
                }
            }
            else if (setting.NameMatches("StopSSLBeforeDisconnecting"))
            {
                if (setting.IsBare())
                {
                    return stopSslBeforeDisconnecting + "";
                }
                stopSslBeforeDisconnecting = setting.GetBool();
            }
            else if (setting.NameMatches("UseOldAUTHSSL"))
            {
                if (setting.IsBare())
                {
                    return GetUseOldAuthSsl() + "";
                }
                SetUseOldAuthSsl(setting.GetBool());
            }
            else if (setting.NameMatches("DisconnectDIWhenSSLComplete"))
            {
                if (setting.IsBare())
                {
                    return GetDisconnectWhenSslComplete() + "";
                }
                SetDisconnectWhenSslComplete(setting.GetBool());
            }
            else if (setting.NameMatches("ReuseSSLSessionInDI"))
            {
                if (setting.IsBare())
                {
                    return GetReuseSslSessionInDi() + "";
                }
                SetReuseSslSessionInDi(setting.GetBool());
            }
            else if (setting.NameMatches("ReusePISSLSessionInDI"))
            {
                if (setting.IsBare())
                {
                    return GetReusePiSslSessionInDi() + "";
                }
                SetReusePiSslSessionInDi(setting.GetBool());
            }
            else if (setting.NameMatches("UseProtWhenImplicit"))
            {
                if (setting.IsBare())
                {
                    return useProtWhenImplicit + "";
                }
                useProtWhenImplicit = setting.GetBool();
            }
            else if (setting.NameMatches("UseEPSV"))
            {
                if (setting.IsBare())
                {
                    return useEpsv + "";
                }
                useEpsv = setting.GetBool();
            }
            else if (setting.NameMatches("UseEPRT"))
            {
                if (setting.IsBare())
                {
                    return useEprt + "";
                }
                useEprt = setting.GetBool();
            }
            else if (setting.NameMatches("SingleLineCommandResponse"))
            {
                if (setting.IsBare())
                {
                    return singleLineCommandResponse + "";
                }
                singleLineCommandResponse = setting.GetBool();
            }
            else if (setting.NameMatches("DirEntryFormat"))
            {
                if (setting.IsBare())
                {
                    if (dirEntryFormat == null)
                    {
                        return "";
                    }
                    return dirEntryFormat.GetFormat();
                }
                // Builds a format parser from the value. ParseDirEntryLine tries it after the
                // custom pattern and before the built-in patterns.
                dirEntryFormat = new DirEntryFormat(setting.GetValue());
            }
            else if (setting.NameMatches("DirEntryPattern"))
            {
                if (setting.IsBare())
                {
                    return GetDirEntryPattern();
                }
                SetDirEntryPattern(setting.GetValue());
            }
            else if (setting.NameMatches("IgnoreEntries"))
            {
                if (setting.IsBare())
                {
                    return TextUtil.Join(ignoreEntries, ",");
                }
                // Comma-separated prefixes. Listing lines that start with one of them, compared
                // case-insensitively, are skipped.
                ignoreEntries = TextUtil.SplitEx(setting.GetValue(), ",", true, false);
            }
            else if (setting.NameMatches("CheckTotalEntry"))
            {
                if (setting.IsBare())
                {
                    if (!checkTotalEntry)
                    {
                        return "False";
                    }
                    return "True";
                }
                // When true, listing lines starting with "total" are skipped and not treated as
                // entries.
                checkTotalEntry = setting.GetBool();
            }
            else if (setting.NameMatches("SynchronizeDIEvents"))
            {
                if (setting.IsBare())
                {
                    return synchronizeDiEvents + "";
                }
                // When true, transfer and listing events raised on another thread are queued and
                // handed to the event thread.
                synchronizeDiEvents = setting.GetBool();
            }
            else if (setting.NameMatches("CalculatePercentDone"))
            {
                if (setting.IsBare())
                {
                    return GetCalculatePercentDone() + "";
                }
                SetCalculatePercentDone(setting.GetBool());
            }
            else if (setting.NameMatches("PreserveFileTime"))
            {
                if (setting.IsBare())
                {
                    return GetPreserveFileTime() + "";
                }
                SetPreserveFileTime(setting.GetBool());
            }
            else if (setting.NameMatches("FileTimeFormat"))
            {
                if (setting.IsBare())
                {
                    return fileTimeFormat;
                }
                // An empty value makes GetModificationTime return the server's raw stamp.
                fileTimeFormat = setting.GetValue();
            }
            else if (setting.NameMatches("UseModeZ"))
            {
                if (setting.IsBare())
                {
                    return GetUseModeZ() + "";
                }
                SetUseModeZ(setting.GetBool());
            }
            else if (setting.NameMatches("ModeZCompressionLevel"))
            {
                if (setting.IsBare())
                {
                    return GetModeZLevel() + "";
                }
                // Sends OPTS MODE Z LEVEL at once when connected.
                SetModeZLevel(setting.GetInt());
            }
            else if (setting.NameMatches("DILinger"))
            {
                if (setting.IsBare())
                {
                    return dataChannel.GetLinger() + "";
                }
                dataChannel.SetLinger(setting.GetBool());
            }
            else if (setting.NameMatches("DILingerTime"))
            {
                if (setting.IsBare())
                {
                    return dataChannel.GetLingerTime() + "";
                }
                dataChannel.SetLingerTime(setting.GetInt());
            }
            else if (setting.NameMatches("DIMaxLineLength"))
            {
                if (setting.IsBare())
                {
                    return dataChannel.GetMaxLineLength() + "";
                }
                dataChannel.SetMaxLineLength(setting.GetInt());
            }
            else if (setting.NameMatches("RealTimeUpload"))
            {
                if (setting.IsBare())
                {
                    return dataChannel.GetRealTimeUpload() + "";
                }
                dataChannel.SetRealTimeUpload(setting.GetBool());
            }
            else if (setting.NameMatches("RealTimeUploadAgeLimit"))
            {
                if (setting.IsBare())
                {
                    return dataChannel.GetRealTimeUploadAgeLimit() + "";
                }
                dataChannel.SetRealTimeUploadAgeLimit(setting.GetInt());
            }
            else if (setting.NameMatches("MaxTransferRate"))
            {
                if (setting.IsBare())
                {
                    return dataChannel.GetMaxTransferRate() + "";
                }
                dataChannel.SetMaxTransferRate(setting.GetLong());
            }
            else if (setting.NameMatches("AppendToLocalFile"))
            {
                if (setting.IsBare())
                {
                    if (!appendToLocalFile)
                    {
                        return "False";
                    }
                    return "True";
                }
                // Opens the download target in append mode, and DoAction then requires the local
                // file to exist already.
                appendToLocalFile = setting.GetBool();
            }
            else if (setting.NameMatches("UseMLSD"))
            {
                if (setting.IsBare())
                {
                    if (!useMlsd)
                    {
                        return "False";
                    }
                    return "True";
                }
                // When on, listings use MLSD, and MLST is not used even if UseMLST is also on.
                useMlsd = setting.GetBool();
            }
            else if (setting.NameMatches("UseMLST"))
            {
                if (setting.IsBare())
                {
                    if (!useMlst)
                    {
                        return "False";
                    }
                    return "True";
                }
                useMlst = setting.GetBool();
            }
            else if (setting.NameMatches("ActiveModeIP"))
            {
                if (setting.IsBare())
                {
                    return activeModeIp + "";
                }
                activeModeIp = setting.GetValue();
            }
            else if (setting.NameMatches("DILocalPort"))
            {
                if (setting.IsBare())
                {
                    return diLocalPort + "";
                }
                // Passed to the data channel as its local port on each OpenDataConnection; 0 is
                // the default.
                diLocalPort = setting.GetInt();
            }
            else if (setting.NameMatches("VirtualHostName"))
            {
                if (setting.IsBare())
                {
                    return virtualHostName;
                }
                // When non-empty, a HOST command with this name is sent once during
                // NegotiateConnection.
                virtualHostName = setting.GetValue();
            }
            else if (setting.NameMatches("AutoSelectDataIP"))
            {
                if (setting.IsBare())
                {
                    if (!autoSelectDataIp)
                    {
                        return "False";
                    }
                    return "True";
                }
                // When true, a passive reply's address is checked by SelectDataAddress and may be
                // replaced by the control host name.
                autoSelectDataIp = setting.GetBool();
            }
            else if (setting.NameMatches("RawDirListData") && setting.IsBare())
            {
                return TextUtil.BytesToString(rawDirListData);
            }
            else if (setting.NameMatches("ApplyFileMaskLocally"))
            {
                if (setting.IsBare())
                {
                    if (!applyFileMaskLocally)
                    {
                        return "False";
                    }
                    return "True";
                }
                // When true, the listing command is sent without the RemoteFile mask, and each
                // parsed name is matched against RemoteFile here instead.
                applyFileMaskLocally = setting.GetBool();
            }
            else if (setting.NameMatches("FTPKeepAlive"))
            {
                if (setting.IsBare())
                {
                    if (!ftpKeepAlive)
                    {
                        return "False";
                    }
                    return "True";
                }
                ftpKeepAlive = setting.GetBool();
            }
            else if (setting.NameMatches("FTPKeepAliveTime"))
            {
                if (setting.IsBare())
                {
                    return keepAliveTime + "";
                }
                // Idle seconds before ProcessEvents sends NOOP while FTPKeepAlive is on.
                keepAliveTime = setting.GetInt();
            }
            else
            {
                return base.ProcessConfig(setting);
            }

            return "";
        }

        /// <summary>
        /// Setting a non-empty local file drops any upload stream, so the file takes priority for
        /// the next upload.
        /// </summary>
        public override void SetLocalFile(string fileName)
        {
            base.SetLocalFile(fileName);
            if (LocalFilePath.Length != 0)
            {
                UploadSource = null;
            }
        }

        public bool GetCalculatePercentDone()
        {
            return calculatePercentDone;
        }

        public void SetCalculatePercentDone(bool value)
        {
            calculatePercentDone = value;
        }

        public bool GetPreserveFileTime()
        {
            return preserveFileTime;
        }

        public void SetPreserveFileTime(bool value)
        {
            preserveFileTime = value;
        }

        private bool GetBlockConnectOnPasv()
        {
            return blockConnectOnPasv;
        }

        private void SetBlockConnectOnPasv(bool value)
        {
            blockConnectOnPasv = value;
        }

        /// <summary>
        /// Under SyncRoot, applies the timeout to the data channel as well as to the control
        /// connection. The null check covers calls made before a data channel exists.
        /// </summary>
        public override void SetTimeout(int value)
        {
            lock (SyncRoot)
            {
                if (dataChannel != null)
                {
                    dataChannel.SetTimeout(value);
                }
                base.SetTimeout(value);
            }
        }

        /// <summary>
        /// Buffer sizes are applied to both channels under the shared lock.
        /// </summary>
        public override void SetInBufferSize(int value)
        {
            lock (SyncRoot)
            {
                base.SetInBufferSize(value);
                dataChannel.SetInBufferSize(value);
            }
        }

        public override void SetOutBufferSize(int value)
        {
            lock (SyncRoot)
            {
                base.SetOutBufferSize(value);
                dataChannel.SetOutBufferSize(value);
            }
        }

        /// <summary>
        /// Returns credentials, paths and most settings to their defaults and builds new pattern
        /// objects and a new entry list. Lists returned earlier by GetDirEntries keep their old
        /// contents. Only Initialize calls it.
        /// </summary>
        private void ResetProperties()
        {
            user = "";
            password = "";
            account = "";
            LocalFilePath = "";
            remotePath = "";
            remoteFile = "";
            calculatePercentDone = true;
            preserveFileTime = false;
            useClearChannel = false;
            useClearDataChannel = false;
            stopSslBeforeDisconnecting = false;
            disconnectDiWhenSslComplete = false;
            reuseSslSessionInDi = true;
            reusePiSslSessionInDi = true;
            siteCommand = "";
            startByte = "0";
            ignoreEntries = new string[0];
            ignorableErrors = new string[0];
            multilineBanner = false;
            ftpProxyUser = "";
            ftpProxyPassword = "";
            ftpProxyType = 0;
            renameTarget = "";
            responseRead = false;
            appendToLocalFile = false;
            activeModePortAddress = "";
            maxDirEntries = -1;
            fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
            activeModeIp = "";
            dirEntryFormat = null;
            customDirEntryRegex = null;
            dirEntryPattern = "";
            patternSizeGroup = -1;
            patternTimeGroup = -1;
            patternNameGroup = -1;
            patternDirGroup = -1;
            patternDirValue = "";
            unixListRegex = new RegexPattern(UnixListPattern, 5);
            dosListRegex = new RegexPattern(DosListPattern, 5);
            hostListRegex = new RegexPattern(HostListPattern, 5);
            synchronizeDiEvents = true;
            dirEntries = new ObjectList();
            useModeZ = false;
            modeZLevel = 7;
            useMlsd = false;
            useMlst = false;
            checkTotalEntry = true;
            multilineResponse = "";
            virtualHostName = "";
            diLocalPort = 0;
            applyFileMaskLocally = false;
            ftpKeepAlive = false;
            keepAliveTime = 30;
            lastCommandTime = 0L;
        }

        public void SetOverwriteLocalFile(bool value)
        {
            overwrite = value;
        }

        public bool GetOverwriteLocalFile()
        {
            return overwrite;
        }

        public string GetDirEntryPattern()
        {
            return dirEntryPattern;
        }

        /// <summary>
        /// The pattern has the form "name,size,time,dir=value|regex". For example, "4,2,3,1=d|..."
        /// takes the name from group 4, the size from 2 and the time from 3, and marks a directory
        /// when group 1 equals "d". An empty or null pattern turns off custom parsing but leaves
        /// the group numbers unchanged.
        /// </summary>
        public void SetDirEntryPattern(string pattern)
        {
            if ((pattern == null) || (pattern.Length == 0))
            {
                customDirEntryRegex = null;
            }
            else
            {
                int separator = pattern.IndexOf("|", StringComparison.Ordinal);
                string[] groups = TextUtil.Tokenize(TextUtil.SubstringRange(pattern, 0, separator), ",", true);
                patternNameGroup = int.Parse(groups[0]);
                patternSizeGroup = int.Parse(groups[1]);
                patternTimeGroup = int.Parse(groups[2]);
                string[] dirGroup = TextUtil.Tokenize(groups[3], "=", true);
                patternDirGroup = int.Parse(dirGroup[0]);
                patternDirValue = "";
                if (dirGroup.Length > 1)
                {
                    patternDirValue = dirGroup[1];
                }
                customDirEntryRegex = new RegexPattern(TextUtil.SubstringFrom(pattern, separator + 1), 5);
            }
            dirEntryPattern = pattern;
        }

        /// <summary>
        /// Lists with the filter as RemoteFile and restores the previous RemoteFile in finally,
        /// even when listing throws.
        /// </summary>
        public bool ListWithFilter(string filter)
        {
            string previousFile = GetRemoteFile();
            SetRemoteFile(filter);
            try
            {
                return ListDirectory();
            }
            finally
            {
                SetRemoteFile(previousFile);
            }
        }

        /// <summary>
        /// Logs on if needed, runs ListNames with no entry cap and reports whether anything came
        /// back. Every exception becomes false. Entries, the pending error and the cap are reset in
        /// finally, so a caller never sees the listing itself.
        /// </summary>
        public bool ListDirectory()
        {
            if (!IsConnected())
            {
                Logon();
            }
            // Lifts the cap, so that MaxDirEntries=0 cannot store nothing and make the count check
            // read false.
            int savedMaxDirEntries = maxDirEntries;
            maxDirEntries = -1;
            try
            {
                DoEvents();
                ListNames();
                return dirEntries.Count > 0;
            }
            catch (Exception)
            {
            }
            finally
            {
                // Clears any pending error here so the failure is not thrown later by an unrelated
                // action.
                SetPendingError(null);
                dirEntries.Clear();
                maxDirEntries = savedMaxDirEntries;
            }
            return false;
        }

        private void SendCommand(string command)
        {
            SendCommand(command, null, false, true);
        }

        private void SendCommand(string command, string argument)
        {
            SendCommand(command, argument, false, true);
        }

        private void SendCommand(string command, string argument, bool returnOnPreliminary)
        {
            SendCommand(command, argument, returnOnPreliminary, true);
        }

        /// <summary>
        /// Appends the argument after one space only when it is non-empty, logs the line, and
        /// resets responseRead before sending. With readResponse false, the caller must read the
        /// reply itself, as Login does after USER and DoAction does after ABOR.
        /// </summary>
        private void SendCommand(string command, string argument, bool returnOnPreliminary, bool readResponse)
        {
            string line = command;
            if ((argument != null) && (argument.Length > 0))
            {
                line = line + " " + argument;
            }
            string traceLine = line;
            // Only the trace is masked; the real PASS line is sent as given. Proxy passwords are
            // masked too, since they use the same command.
            if (ShouldMaskPassword() && command.Equals("PASS"))
            {
                traceLine = command + " ******";
            }
            OnPITrail(0, traceLine);
            responseRead = false;
            // Marks the time of activity so the keep-alive in ProcessEvents counts idle time from
            // here.
            lastCommandTime = ArrayHelper.CurrentTimeMillis();
            SendLine(line + LineTerminator);
            if (readResponse)
            {
                ReadResponse(returnOnPreliminary);
            }
        }

        protected internal override string DecodeReply(byte[] buffer, int offset, int length)
        {
            return MimeEncoding.DecodeBytes(buffer, offset, length);
        }

        private void ReadResponse(bool returnOnPreliminary)
        {
            ReadReply(returnOnPreliminary, true);
        }

        /// <summary>
        /// Reads lines until a complete reply is handled. A line "ddd-" opens a multiline reply,
        /// and only a later line starting with the same three digits and a space (or exactly those
        /// digits) closes it. For example, "211-Features", " MDTM", "211 End" collects " MDTM" plus
        /// LineTerminator into multilineResponse and passes "211 End" to HandleResponseCode.
        /// </summary>
        private void ReadReply(bool returnOnPreliminary, bool throwOnError)
        {
            char[] code = new char[5];
            bool done = false;
            MailException error = null;
            while (!done)
            {
                ReadLine();
                OnPITrail(1, LastReply);
                // Blank lines are skipped; they neither close a reply nor count as part of it.
                if (LastReply.Length == 0)
                {
                    continue;
                }
                // A nul first code character means no multiline reply is open, so this line either
                // opens one or is a complete single-line reply.
                if (code[0] == '\0')
                {
                    // Saves the three digits followed by a space as the closing-line prefix to
                    // wait for, and clears the previous body.
                    if (LastReply.Length > 3 && LastReply[3] == '-')
                    {
                        code[0] = LastReply[0];
                        code[1] = LastReply[1];
                        code[2] = LastReply[2];
                        code[3] = ' ';
                        code[4] = '\0';
                        multilineResponse = "";
                    }
                    else
                    {
                        try
                        {
                            done = HandleResponseCode(returnOnPreliminary, throwOnError);
                        }
                        catch (MailException ex)
                        {
                            error = ex;
                            done = true;
                        }
                    }
                }
                else if (LastReply.Length < 3 || code[0] != LastReply[0] || code[1] != LastReply[1] || code[2] != LastReply[2] || (LastReply.Length > 3 && LastReply[3] != 0 && code[3] != LastReply[3]))
                {
                    multilineResponse = multilineResponse + LastReply + LineTerminator;
                }
                else
                {
                    // Closing line found. Resetting the code lets a later reply start fresh.
                    code[0] = '\0';
                    try
                    {
                        done = HandleResponseCode(returnOnPreliminary, throwOnError);
                    }
                    catch (MailException ex)
                    {
                        error = ex;
                        done = true;
                    }
                }
            }
            responseRead = true;
            if (throwOnError && error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Classifies LastReply by its first digit. 1xx tells the data channel a transfer is
        /// starting and ends the read only when returnOnPreliminary is set. 2xx and 3xx end the
        /// read. 4xx and 5xx first finish and close the data channel, then throw unless the code is
        /// listed in ignorableErrors. Anything else is a protocol error when throwOnError is set.
        /// </summary>
        public bool HandleResponseCode(bool returnOnPreliminary, bool throwOnError)
        {
            switch (LastReply[0])
            {
                case '1':
                    dataChannel.OnTransferStarting();
                    if (returnOnPreliminary)
                    {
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
                    if (throwOnError)
                    {
                        throw new MailException(ProtocolErrorCode, "Unexpected server response: " + LastReply);
                    }
                    return true;
            }
            // A failing reply can arrive while data still flows. Draining and closing the channel
            // before reporting keeps a failed transfer from leaving it open, and resets its mode
            // once it is disconnected.
            while (dataChannel.IsTransferring())
            {
                dataChannel.DoEvents();
            }
            dataChannel.CloseConnection(false, false);
            if (!dataChannel.IsConnected())
            {
                dataChannel.SetMode(0);
            }
            // For example, with IgnorableErrors set to "550", a "550 No such file" reply ends the
            // read without an exception.
            string replyCode = TextUtil.SubstringRange(LastReply, 0, 3);
            object[] ignorable = ignorableErrors;
            if (TextUtil.Contains(ignorable, replyCode))
            {
                throwOnError = false;
            }
            if (throwOnError)
            {
                throw new MailException(ProtocolErrorCode, "FTP protocol error: " + LastReply);
            }
            return true;
        }

        public void SetUsername(string value)
        {
            user = ((value == null) ? "" : value);
        }

        public string GetUsername()
        {
            return user;
        }

        public void SetPassword(string value)
        {
            password = ((value == null) ? "" : value);
        }

        public string GetPassword()
        {
            return password;
        }

        public void SetAccount(string value)
        {
            account = ((value == null) ? "" : value);
        }

        public string GetAccount()
        {
            return account;
        }

        /// <summary>
        /// Refused with the busy error while an action runs. When connected, it sends CWD (or CDUP
        /// for "..") at once; otherwise the path is applied at logon.
        /// </summary>
        public void SetCurrentDirectory(string path)
        {
            if (currentAction != 0)
            {
                throw new MailException(BusyErrorCode, "Busy performing current action.");
            }
            if (path == null)
            {
                path = "";
            }
            remotePath = path;
            if (IsConnected())
            {
                DoAction(ActionChangeDirectory);
            }
        }

        /// <summary>
        /// When connected, sends PWD and takes the text between the first two double quotes. For
        /// example, '257 "/pub" is current' gives "/pub". A reply without quotes gives "". When
        /// disconnected, it returns the stored path.
        /// </summary>
        public string GetCurrentDirectory()
        {
            if (IsConnected())
            {
                remotePath = "";
                SendCommand("PWD");
                int start = 0;
                while (start < LastReply.Length && LastReply[start++] != '"')
                {
                }
                int end;
                for (end = start; end < LastReply.Length && LastReply[end] != '"'; end++)
                {
                }
                remotePath = TextUtil.SubstringRange(LastReply, start, end);
            }
            return remotePath;
        }

        public void SetRemoteFile(string value)
        {
            remoteFile = ((value == null) ? "" : value);
        }

        public string GetRemoteFile()
        {
            return remoteFile;
        }

        /// <summary>
        /// Converts an MDTM stamp of the form YYYYMMDDHHMMSS[.fff] to local time in fileTimeFormat.
        /// The fraction is padded or cut to three digits as milliseconds, so ".5" becomes 500 ms
        /// and ".12345" becomes 123 ms. A bad fraction only leaves the milliseconds at 0.
        /// </summary>
        private string FormatFileTime(string stamp)
        {
            int milliseconds = 0;
            int dot = stamp.IndexOf('.');
            if (dot > 0)
            {
                string fraction = TextUtil.SubstringFrom(stamp, dot + 1);
                try
                {
                    milliseconds = (int)TextUtil.ParseNumber(fraction.PadRight(3, '0').Substring(0, 3));
                }
                catch (Exception)
                {
                }
                stamp = TextUtil.SubstringRange(stamp, 0, dot);
            }

            // Fixed positions: year 0-3, month 4-5, day 6-7, hour 8-9, minute 10-11, seconds from
            // 12. A stamp shorter than that throws, which the Safe variant turns into "".
            DateTime src = new DateTime(
                int.Parse(stamp.Substring(0, 4)),
                int.Parse(stamp.Substring(4, 2)),
                int.Parse(stamp.Substring(6, 2)),
                int.Parse(stamp.Substring(8, 2)),
                int.Parse(stamp.Substring(10, 2)),
                int.Parse(stamp.Substring(12)),
                milliseconds);
            // The DateTime built here has unspecified kind, and ToLocalTime treats that as UTC, so
            // the server stamp is read as UTC.
            return DateFormatter.FormatDate(src.ToLocalTime(), fileTimeFormat);
        }

        public string GetModificationTimeSafe()
        {
            try
            {
                return GetModificationTime();
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Sends MDTM for RemoteFile and drops the first four characters of the reply (code and
        /// space) to get the stamp.
        /// </summary>
        public string GetModificationTime()
        {
            DoAction(ActionQueryModTime);
            string stamp = TextUtil.SubstringFrom(LastReply, 4);
            if (fileTimeFormat != null && fileTimeFormat.Length > 0)
            {
                return FormatFileTime(stamp);
            }
            return stamp;
        }

        public long GetFileSizeSafe()
        {
            try
            {
                return GetFileSize();
            }
            catch (Exception)
            {
            }
            return 0L;
        }

        /// <summary>
        /// Sends SIZE for RemoteFile and parses the text after the code. Non-numeric text throws a
        /// FormatException, which the Safe variant maps to 0.
        /// </summary>
        public long GetFileSize()
        {
            DoAction(ActionQuerySize);
            return long.Parse(TextUtil.SubstringFrom(LastReply, 4));
        }

        public virtual void SetPassive(bool value)
        {
            passive = value;
        }

        public bool GetPassive()
        {
            return passive;
        }

        public void SetTransferType(int type)
        {
            if (IsConnected())
            {
                if (type == 1)
                {
                    DoAction(ActionTypeAscii);
                }
                else if (type == 2)
                {
                    DoAction(ActionTypeBinary);
                }
            }
            transferType = type;
        }

        public int GetTransferType()
        {
            return transferType;
        }

        /// <summary>
        /// When connected, switches the server to MODE Z or MODE S at once. Each OpenDataConnection
        /// passes the flag and level to the data channel.
        /// </summary>
        public void SetUseModeZ(bool value)
        {
            if (IsConnected())
            {
                DoAction(value ? ActionModeZOn : ActionModeStream);
            }
            useModeZ = value;
        }

        public bool GetUseModeZ()
        {
            return useModeZ;
        }

        public void SetModeZLevel(int level)
        {
            modeZLevel = level;
            if (IsConnected())
            {
                DoAction(ActionModeZLevel);
            }
        }

        public int GetModeZLevel()
        {
            return modeZLevel;
        }

        public string GetStartByte()
        {
            return startByte;
        }

        /// <summary>
        /// Null or empty becomes "0", so DoAction always has a number to parse and sends no REST.
        /// </summary>
        public void SetStartByte(string value)
        {
            startByte = ((value == null || value.Length == 0) ? "0" : value);
        }

        /// <summary>
        /// When logging is on, gives the data channel its own log file named after the data port
        /// and the current milliseconds. For example, "ftp.log" with port 5001 becomes
        /// "ftp_5001_&lt;millis&gt;.log". For active mode the port is read from the PORT or EPRT
        /// argument, and an address that cannot be parsed skips the data log.
        /// </summary>
        private void ConfigureDataLog(int port, string address, bool extended)
        {
            if (GetLogFile().Length > 0)
            {
                if (!TextUtil.IsNullOrEmpty(address))
                {
                    if (extended)
                    {
                        string[] parts = TextUtil.SplitEx(address, "|", true, true);
                        if (parts.Length < 4)
                        {
                            return;
                        }
                        try
                        {
                            port = int.Parse(parts[3]);
                        }
                        catch (FormatException)
                        {
                            return;
                        }
                    }
                    else
                    {
                        string[] fields = TextUtil.Tokenize(address, ",", true);
                        if (fields.Length < 6)
                        {
                            return;
                        }
                        try
                        {
                            // PORT arguments hold the port as two bytes in fields 5 and 6. For
                            // example, "h1,h2,h3,h4,19,137" gives 19*256+137 = 5001.
                            for (int i = 0; i < 2; i++)
                            {
                                port *= 256;
                                port += int.Parse(fields[4 + i]);
                            }
                        }
                        catch (FormatException)
                        {
                            return;
                        }
                    }
                }
                int dot = GetLogFile().LastIndexOf(".", StringComparison.Ordinal);
                if (dot > 0)
                {
                    dataChannel.SetLogFile(TextUtil.SubstringRange(GetLogFile(), 0, dot) + "_" + port + "_" + ArrayHelper.CurrentTimeMillis() + TextUtil.SubstringFrom(GetLogFile(), dot));
                }
                else
                {
                    dataChannel.SetLogFile(GetLogFile() + "_" + port + "_" + ArrayHelper.CurrentTimeMillis());
                }
            }
        }

        /// <summary>
        /// Prepares the data channel for one transfer. It closes and waits out any earlier
        /// connection, copies SSL and network settings from the control connection, and then either
        /// sends PASV/EPSV and connects to the address the server gives, or listens locally and
        /// sends PORT/EPRT. The caller sets the channel mode first and sends the transfer command
        /// afterwards. Any failure resets the mode and is rethrown as MailException.
        /// </summary>
        private void OpenDataConnection()
        {
            dataChannel.SetSslServerName("");
            dataChannel.CloseConnection(false, false);
            // Pumps events in 20 ms steps until the earlier data connection is fully down, so its
            // state cannot mix with the new transfer.
            while (!dataChannel.IsDisconnected())
            {
                DoEvents();
                dataChannel.ProcessEvents(20);
            }
            dataChannel.BeginAction();
            // The data channel stays unencrypted when the control start mode is 3 or clear data is
            // requested. Otherwise it starts TLS with start mode 2 and gets a copy of every
            // certificate and protocol setting.
            if (GetSslStartMode() == 3 || useClearDataChannel)
            {
                dataChannel.SetSslStartMode(3);
            }
            else
            {
                dataChannel.SetSslStartMode(2);
                dataChannel.SetSslAcceptServerCert(GetSslAcceptServerCert());
                dataChannel.SetSslCertStore(GetSslCertStore());
                dataChannel.SetSslCertStorePassword(GetSslCertStorePassword());
                dataChannel.SetSslCertStoreType(GetSslCertStoreType());
                dataChannel.SetSslCertSubject(GetSslCertSubject());
                dataChannel.SetSslProvider(GetSslProvider());
                dataChannel.SetSslEnabledProtocols(GetSslEnabledProtocols());
                dataChannel.SetSslOwner(this);
                dataChannel.Config("SSLSecurityFlags=" + Config("SSLSecurityFlags"));
                dataChannel.Config("SSLAlgorithmList=" + Config("SSLAlgorithmList"));
                dataChannel.SetSslCertEncoded(GetSslCertEncoded());
                dataChannel.SetSslCipherList(GetSslCipherList());
                dataChannel.SetSslCertStoreBlob(GetSslCertStoreBlob());
                dataChannel.SetSslRevocationCheck(GetSslRevocationCheck());
                dataChannel.SetSslClientAuth(GetSslClientAuth());
                dataChannel.SetSslTrustedCerts(GetSslTrustedCerts());
                dataChannel.SetSslCertPrivateKey(GetSslCertPrivateKey());
                dataChannel.SetSslSessionCache(GetSslSessionCache());
            }
            dataChannel.SetAutoClose(true);
            dataChannel.SetFirewallSettings(GetFirewallSettings());
            // With IPv6, the extended commands are used whatever the settings say, because PASV
            // and PORT carry only four-part addresses.
            bool extendedPassive = useEpsv;
            bool extendedPort = useEprt;
            if (IsIPv6())
            {
                extendedPassive = extendedPort = true;
                dataChannel.SetUseIPv6(true);
            }
            if (!TextUtil.IsNullOrEmpty(LocalHostValue))
            {
                dataChannel.SetLocalHost(GetLocalHost());
            }
            dataChannel.SetCompression(useModeZ, modeZLevel);
            dataChannel.SetLocalPort(diLocalPort);
            dataChannel.SetTimeout(GetTimeout());
            try
            {
                if (passive)
                {
                    if (extendedPassive)
                    {
                        SendCommand("EPSV");
                    }
                    else
                    {
                        SendCommand("PASV");
                    }
                    // Only a reply starting with "22" is read as an address. Any other reply is
                    // reported through OnError, no connection is opened and no exception is
                    // thrown.
                    if (LastReply[0] == '2' && LastReply[1] == '2')
                    {
                        // Gives the data channel a clone of the control channel's SSL session, if
                        // there is one, and ignores clone failures, so the data TLS handshake can
                        // resume that session.
                        if (SslSessionState == null)
                        {
                            dataChannel.SetSslSession(null);
                        }
                        else
                        {
                            try
                            {
                                dataChannel.SetSslSession((SslSession)SslSessionState.Clone());
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // Takes the text inside the parentheses. For PASV, when they are missing,
                        // it starts after the reply code and then trims to the first and last
                        // digits, so "227 =h1,h2,h3,h4,19,137." still parses.
                        int start = LastReply.IndexOf("(", StringComparison.Ordinal) + 1;
                        int end = LastReply.IndexOf(")", start, StringComparison.Ordinal);
                        if (!extendedPassive)
                        {
                            if (start == 0)
                            {
                                start = 4;
                            }
                            if (end == -1)
                            {
                                end = LastReply.Length;
                            }
                            while (start < LastReply.Length && !char.IsDigit(LastReply[start]))
                            {
                                start++;
                            }
                            while (end > start && !char.IsDigit(LastReply[end - 1]))
                            {
                                end--;
                            }
                        }
                        string addressText = TextUtil.SubstringRange(LastReply, start, end);
                        int dataPort = 0;
                        string dataHost = "";
                        if (extendedPassive)
                        {
                            // EPSV replies look like "(|||6446|)". The port is the fourth field,
                            // and the third field is used as the host only when the second field
                            // is non-empty; otherwise the data connection goes to the control
                            // host.
                            string[] parts = TextUtil.SplitEx(addressText, "|", true, true);
                            if (parts.Length < 4)
                            {
                                string message = "FTP protocol error: invalid server response to EPSV command.";
                                throw new MailException(ProtocolErrorCode, message);
                            }
                            if (parts[1].Length > 0)
                            {
                                dataHost = parts[2];
                            }
                            else
                            {
                                dataHost = GetRemoteHost();
                            }
                            try
                            {
                                dataPort = int.Parse(parts[3]);
                            }
                            catch (FormatException ex)
                            {
                                string message = "FTP protocol error: cannot parse port (" + MailException.GetMessage(ex) + ").";
                                throw new MailException(ProtocolErrorCode, message);
                            }
                        }
                        else
                        {
                            // Needs six comma-separated fields: four address octets and two port
                            // bytes combined as high*256+low.
                            string[] fields = TextUtil.Tokenize(addressText, ",", true);
                            if (fields.Length < 6)
                            {
                                string message = "FTP protocol error: invalid server response to PASV command.";
                                throw new MailException(ProtocolErrorCode, message);
                            }
                            try
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    dataPort *= 256;
                                    dataPort += int.Parse(fields[4 + i]);
                                }
                            }
                            catch (FormatException ex)
                            {
                                string message = "FTP protocol error: cannot parse port (" + MailException.GetMessage(ex) + ").";
                                throw new MailException(ProtocolErrorCode, message);
                            }
                            // With AutoSelectDataIP, SelectDataAddress keeps the reply address
                            // unless it is private. Otherwise UseRemoteHostAddressForPassive
                            // forces the control host, and failing both the reply address is used
                            // as given.
                            if (autoSelectDataIp)
                            {
                                dataHost = SelectDataAddress(GetRemoteHost(), TextUtil.JoinRange(".", fields, 0, 4));
                            }
                            else if (useRemoteHostAddressForPassive)
                            {
                                dataHost = GetRemoteHost();
                            }
                            else
                            {
                                dataHost = TextUtil.JoinRange(".", fields, 0, 4);
                            }
                        }
                        // When the data host is the control connection's resolved address but the
                        // control host was given as a name, that name is set as the data channel's
                        // TLS server name, so certificate checks see the same name.
                        if (dataChannel.UsesSsl() && GetReusePiSslSessionInDi() && dataHost.Equals(GetRemoteAddress()) && !GetRemoteHost().Equals(GetRemoteAddress()))
                        {
                            dataChannel.SetSslServerName(GetRemoteHost());
                        }
                        dataChannel.SetRemoteFileInternal(dataHost);
                        dataChannel.SetRemotePort(dataPort);
                        ConfigureDataLog(dataPort, null, false);
                        // If opening fails, the error is reported and the connection is tried once
                        // more with no local host set, so the system picks the interface. A second
                        // failure propagates.
                        try
                        {
                            dataChannel.OpenConnection();
                        }
                        catch (MailException ex)
                        {
                            OnError(ex.ErrorCode(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
                            dataChannel.SetLocalHost("");
                            dataChannel.OpenConnection();
                        }
                        // With BlockConnectOnPASV, waits here until the data connection is up,
                        // before the transfer command is sent.
                        if (blockConnectOnPasv)
                        {
                            while (!dataChannel.IsConnected())
                            {
                                DoEvents();
                            }
                        }
                    }
                    else
                    {
                        OnError(ProtocolErrorCode, "Unexpected server reply.");
                    }
                }
                else
                {
                    // Active mode: the data channel listens, and its local address and port are
                    // announced to the server.
                    dataChannel.SetListening(true);
                    string portAddress = activeModePortAddress;
                    if (portAddress == null || portAddress.Length == 0)
                    {
                        int localPort = dataChannel.GetLocalPort();
                        string localIp = TextUtil.IsNullOrEmpty(activeModeIp) ? dataChannel.GetLocalHost() : activeModeIp;
                        if (extendedPort)
                        {
                            int family = 1;
                            if (IsIPv6())
                            {
                                family = 2;
                                int scope = localIp.IndexOf("%", StringComparison.Ordinal);
                                if (scope > -1)
                                {
                                    localIp = TextUtil.SubstringRange(localIp, 0, scope);
                                }
                            }
                            // EPRT argument "|family|ip|port|", where family is 1 for IPv4 or 2
                            // for IPv6, and any "%scope" suffix is removed from an IPv6 address.
                            portAddress = "|" + family + "|" + localIp + "|" + localPort + "|";
                        }
                        else
                        {
                            string[] octets = TextUtil.Tokenize(localIp, ".", true);
                            // PORT argument built from the four octets and the port bytes. For
                            // example, port 5001 adds ",19,137".
                            portAddress = TextUtil.JoinAll(",", octets) + "," + (localPort / 256) + "," + (localPort % 256);
                        }
                    }
                    ConfigureDataLog(0, portAddress, extendedPort);
                    if (extendedPort)
                    {
                        SendCommand("EPRT", portAddress);
                    }
                    else
                    {
                        SendCommand("PORT", portAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                dataChannel.SetMode(0);
                throw new MailException(ex);
            }
        }

        /// <summary>
        /// Before the base event processing, sends NOOP when keep-alive is on and at least
        /// keepAliveTime seconds have passed since the last command. Afterwards, on the event
        /// thread, it dispatches queued data channel events, even when the base call throws.
        /// </summary>
        internal override void ProcessEvents(int timeout)
        {
            try
            {
                if (ftpKeepAlive && lastCommandTime > 0L && IsConnected() && ArrayHelper.CurrentTimeMillis() - lastCommandTime >= keepAliveTime * OneSecond)
                {
                    SendCommand("NOOP");
                }
                base.ProcessEvents(timeout);
            }
            finally
            {
                if (PlatformHelper.CurrentThread() == EventThread && !eventQueue.IsEmpty())
                {
                    eventQueue.Dispatch();
                }
            }
        }

        /// <summary>
        /// Wakes waiters on SyncRoot and blocks in 20 ms waits until the event thread has emptied
        /// the queue. This makes the queued DirList and transfer events run before the calling
        /// thread goes on.
        /// </summary>
        private void WaitForEventQueue()
        {
            lock (SyncRoot)
            {
                PlatformHelper.PulseAll(SyncRoot);
                while (!eventQueue.IsEmpty())
                {
                    PlatformHelper.WaitTimeout(SyncRoot, 20);
                }
                PlatformHelper.PulseAll(SyncRoot);
            }
        }

        /// <summary>
        /// Keeps the address from a PASV reply unless it falls in 10.x, 172.16-172.31 or 192.168.x;
        /// then the control connection's host is used instead. An address equal to the control host
        /// is returned as is.
        /// </summary>
        private string SelectDataAddress(string remoteHost, string replyAddress)
        {
            if (remoteHost.Equals(replyAddress))
            {
                return remoteHost;
            }
            string[] octets = TextUtil.Tokenize(replyAddress, ".", true);
            int first = TextUtil.ParseInt(octets[0]);
            int second = TextUtil.ParseInt(octets[1]);
            if (first == 10 || (first == 172 && second > 15 && second < 32) || (first == 192 && second == 168))
            {
                return remoteHost;
            }
            return replyAddress;
        }

        internal override void InitializeReadMode()
        {
            ReadMode = 3;
        }

        /// <summary>
        /// Reads the banner and sets up security in an order that depends on the SSL start mode.
        /// Explicit mode, or automatic mode on port 21, reads the banner, sends AUTH TLS (or AUTH
        /// SSL) and starts TLS. With AUTH TLS it also sends HOST, logs in and, unless clear data is
        /// requested, sends PBSZ 0 and PROT P. Implicit mode, or automatic mode on another port,
        /// starts TLS before the banner is read.
        /// </summary>
        private void NegotiateConnection()
        {
            PrepareConnect();
            bool bannerRead = false;
            bool hostSent = false;
            int sslMode = GetSslStartMode();
            if (sslMode == SslExplicit || (sslMode == SslAutomatic && GetRemotePort() == 21))
            {
                ReadResponse(false);
                bannerRead = true;
                SendCommand("AUTH", useOldAuthSsl ? "SSL" : "TLS");
                StartSsl();
                if (!useOldAuthSsl)
                {
                    if (!TextUtil.IsNullOrEmpty(virtualHostName))
                    {
                        SendCommand("HOST", virtualHostName);
                        hostSent = true;
                    }
                    Login();
                    if (!useClearDataChannel)
                    {
                        SendCommand("PBSZ 0");
                        SendCommand("PROT P");
                    }
                }
            }
            else if (sslMode == SslAutomatic || sslMode == SslImplicit)
            {
                StartSsl();
            }
            // In the implicit and no-SSL paths the banner is still unread here, so it is read
            // after TLS (if any) has started.
            if (!bannerRead)
            {
                ReadResponse(false);
            }
            // HOST is sent at most once; in the AUTH TLS path it was already sent before login.
            if (!hostSent && !TextUtil.IsNullOrEmpty(virtualHostName))
            {
                SendCommand("HOST", virtualHostName);
            }
        }

        /// <summary>
        /// Sends USER and reads its reply line by line, skipping blank lines and, with
        /// MultilineBanner, lines that do not start with a digit. A "220-" reply here triggers a
        /// second USER with the proxy user name, or with the part of the user name before '@'. For
        /// example, "name@host" gives "name". PASS follows when a password is set or the reply was
        /// 331, then proxy credentials for proxy type 1, then ACCT.
        /// </summary>
        private void Login()
        {
            if (user.Length > 0)
            {
                SendCommand("USER", user, false, false);
                do
                {
                    ReadLine();
                    SetLineConsumed(false);
                    OnPITrail(1, LastReply);
                }
                while (LastReply.Length == 0 || (multilineBanner && !char.IsDigit(LastReply[0])));
                if (LastReply.StartsWith("220-", StringComparison.Ordinal))
                {
                    string proxyUser = ftpProxyUser;
                    if (proxyUser.Length == 0)
                    {
                        int at = user.IndexOf("@", StringComparison.Ordinal);
                        if (at > -1)
                        {
                            proxyUser = TextUtil.SubstringRange(user, 0, at);
                        }
                        else
                        {
                            proxyUser = user;
                        }
                    }
                    SendCommand("USER", proxyUser, false, true);
                }
                else if (LastReply[3] == '-')
                {
                    ReadResponse(false);
                }
                else
                {
                    // A single-line reply is handled directly and marked as read, so the next
                    // command does not wait for it again.
                    responseRead = true;
                    HandleResponseCode(true, true);
                }
            }
            if (password.Length > 0 || LastReply.StartsWith("331", StringComparison.Ordinal))
            {
                SendCommand("PASS", password);
            }
            if (ftpProxyType == 1 && ftpProxyUser.Length > 0)
            {
                SendCommand("USER", ftpProxyUser, false, true);
                if (ftpProxyPassword.Length > 0)
                {
                    SendCommand("PASS", ftpProxyPassword);
                }
            }
            if (account.Length > 0)
            {
                SendCommand("ACCT", account);
            }
            loggedIn = true;
        }

        /// <summary>
        /// Connecting is the same as Connect. Disconnecting closes the control connection through
        /// the base class and then the data channel.
        /// </summary>
        public override void SetConnected(bool connect)
        {
            if (connect)
            {
                if (!IsConnected())
                {
                    OnPITrail(2, "Connecting to FTP server at " + GetRemoteHost() + ":" + GetRemotePort() + ".");
                    SetSocketConnected(true);
                    NegotiateConnection();
                }
            }
            else
            {
                base.SetConnected(connect);
                dataChannel.CloseConnection(false, false);
            }
        }

        public void SetSiteCommandDataAlt(string command)
        {
            siteCommand = ((command == null) ? "" : command);
            DoAction(ActionSiteCommand);
        }

        internal override void InterruptAction()
        {
            DoAction(0);
        }

        /// <summary>
        /// True while no action is running.
        /// </summary>
        public bool IsIdle()
        {
            return currentAction == 0;
        }

        public int GetCurrentAction()
        {
            return currentAction;
        }

        public void StartAction(int action)
        {
            DoAction(action);
        }

        /// <summary>
        /// Runs one action while keeping a single running action at a time. A second action while
        /// busy is refused, except 0 (interrupt) and 1 (abort). When idle, 0 and 1 do nothing, and
        /// Reset reinitializes only when disconnected. Other actions log on first if needed, run
        /// their commands under SyncRoot and collect errors. Cleanup then drains the data channel,
        /// closes streams, keeps file times if requested and reads any pending reply. The first
        /// error is thrown at the end.
        /// </summary>
        private void DoAction(int action)
        {
            lock (SyncRoot)
            {
                if (currentAction != 0)
                {
                    if (action != 1 && action != 0)
                    {
                        throw new MailException(BusyErrorCode, "Busy performing current action.");
                    }
                    bool waitForIdle = action == 1;
                    bool abortSent = false;
                    if (action == 1)
                    {
                        try
                        {
                            // These bytes go out-of-band right before ABOR, so the server sees the
                            // abort while a transfer still occupies the connection. If sending
                            // fails, the abort falls back to a local interrupt.
                            byte[] interruptSequence = new byte[4] { 255, 244, 255, 242 };
                            SetOutOfBand(true);
                            SendBytes(interruptSequence);
                            SendCommand("ABOR", null, false, false);
                            abortSent = true;
                        }
                        catch (MailException ex)
                        {
                            OnError(ProtocolErrorCode, "Failed to send ABOR command: " + MailException.GetMessage(ex));
                            action = 0;
                        }
                    }
                    // A local interrupt stops the base operation and drops the data connection
                    // without telling the server.
                    if (action == 0)
                    {
                        base.InterruptAction();
                        dataChannel.CloseConnection(false, false);
                    }
                    if (waitForIdle)
                    {
                        PlatformHelper.PulseAll(SyncRoot);
                        // Waits for the running action to clear, up to TimeoutSeconds times
                        // TimeoutScale milliseconds, or 10000 ms when no timeout is set. After
                        // that it throws error 201.
                        DateFormatter deadline = new DateFormatter().AddMilliseconds((TimeoutSeconds > 0) ? (TimeoutSeconds * TimeoutScale) : 10000);
                        while (currentAction != 0)
                        {
                            if (deadline.CompareWith(DateFormatter.CurrentTime()) < 0)
                            {
                                throw new MailException(201, "Timeout.");
                            }
                            PlatformHelper.WaitTimeout(SyncRoot, 20);
                        }
                    }
                    // The ABOR reply is read only after the running action has finished, so the
                    // reply goes to this call and not to the running action.
                    if (abortSent)
                    {
                        ReadResponse(false);
                    }
                    return;
                }
                if (action == 0 || action == 1)
                {
                    return;
                }
                if (action == ActionReset)
                {
                    if (IsConnected())
                    {
                        throw new MailException(BusyErrorCode, "Busy performing current action.");
                    }
                    Initialize();
                    return;
                }
                BeginAction();
            }

            // The nested logon runs before currentAction is set, so the busy check passes. Logon
            // and Logoff never trigger it.
            if (!IsConnected() && action != ActionLogon && action != ActionLogoff)
            {
                DoAction(2);
            }
            currentAction = action;

            DataSource uploadSource = null;
            DataSource downloadTarget = null;
            FilePath localFile = null;
            if (LocalFilePath.Length > 0)
            {
                localFile = new FilePath(LocalFilePath);
            }
            // Streams that this method opens itself are always closed afterwards, while
            // caller-supplied streams follow CloseStreamsAfterTransfer.
            bool closeStreams = CloseStreamsAfterTransfer;
            long startOffset = 0L;
            try
            {
                // A StartByte that is not a number ends the action with error 202 before anything
                // is sent to the server.
                if (startByte != null && startByte.Length > 0)
                {
                    startOffset = long.Parse(startByte);
                }
            }
            catch (FormatException ex)
            {
                string message = "Invalid StartByte: " + MailException.GetMessage(ex);
                EndAction();
                currentAction = 0;
                throw new MailException(202, message);
            }

            dataChannel.SetRestartOffset(startOffset);

            MailException error = null;
            try
            {
                lock (SyncRoot)
                {
                    switch (action)
                    {
                        // Logon: login if NegotiateConnection did not log in already, then PROT C
                        // for clear data, or PROT P for implicit TLS (explicit TLS already sent
                        // it). Then CCC for a clear control channel, TYPE, MODE Z with its level,
                        // and finally CWD or CDUP to the stored directory.
                        case 2:
                            loggedIn = false;
                            SetConnected(true);
                            if (!loggedIn)
                            {
                                Login();
                            }
                            if (useClearDataChannel)
                            {
                                SendCommand("PBSZ 0");
                                SendCommand("PROT C");
                            }
                            else if (useProtWhenImplicit && (GetSslStartMode() == 1 || (GetSslStartMode() == 0 && GetRemotePort() != 21)))
                            {
                                SendCommand("PBSZ 0");
                                SendCommand("PROT P");
                            }
                            if (useClearChannel)
                            {
                                SendCommand("CCC");
                                StopSsl();
                            }
                            if (transferType == 1)
                            {
                                SendCommand("TYPE", "A");
                            }
                            else if (transferType == 2)
                            {
                                SendCommand("TYPE", "I");
                            }
                            if (useModeZ)
                            {
                                SendCommand("MODE", "Z");
                                SendCommand("OPTS MODE Z LEVEL", modeZLevel + "");
                            }
                            if (remotePath.Length != 0)
                            {
                                if (remotePath.Equals(".."))
                                {
                                    SendCommand("CDUP");
                                }
                                else
                                {
                                    SendCommand("CWD", remotePath);
                                }
                                dirEntries.Clear();
                            }
                            break;
                        // ".." is sent as CDUP and anything else as CWD. Entries are cleared
                        // because they described the old directory.
                        case 16:
                            if (remotePath.Equals(".."))
                            {
                                SendCommand("CDUP");
                            }
                            else
                            {
                                SendCommand("CWD", remotePath);
                            }
                            dirEntries.Clear();
                            break;
                        // QUIT failures are kept as the pending error instead of thrown, so the
                        // finally block always disconnects. SSL is stopped first only when
                        // configured and the connection state is 3.
                        case 3:
                            if (IsConnected())
                            {
                                try
                                {
                                    try
                                    {
                                        SendCommand("QUIT");
                                    }
                                    catch (MailException ex)
                                    {
                                        if (ex.ErrorCode() == SocketTimeoutCode)
                                        {
                                            OnPITrail(2, "Forcing disconnection from FTP server.");
                                        }
                                        SetPendingError(ex);
                                    }
                                }
                                finally
                                {
                                    if (stopSslBeforeDisconnecting && ConnectionState == 3)
                                    {
                                        StopSsl();
                                    }
                                    SetConnected(false);
                                }
                            }
                            break;
                        // Download checks, in order: an existing local file without Overwrite or
                        // append; a missing RemoteFile; a resume (StartByte > 0) or append into a
                        // missing local file. The local file is opened in append mode for either
                        // of the last two.
                        case 4:
                            if (!overwrite && localFile != null && localFile.Exists() && !appendToLocalFile)
                            {
                                throw new MailException(OverwriteErrorCode, "LocalFile already exists and Overwrite is False.");
                            }
                            if (remoteFile == null || remoteFile.Length == 0)
                            {
                                throw new MailException(RemoteFileErrorCode, "Please specify a remote file for download.");
                            }
                            if (localFile != null)
                            {
                                if (startOffset > 0 && !localFile.Exists())
                                {
                                    throw new MailException(LocalFileErrorCode, "Local file does not exist and StartByte > 0");
                                }
                                if (appendToLocalFile && !localFile.Exists())
                                {
                                    throw new MailException(LocalFileErrorCode, "Local file does not exist and AppendToLocalFile=True");
                                }
                                downloadTarget = DataSource.FromStream(new Base64Wrapper(DataSource.ToStream(new CertFile(localFile, startOffset > 0 || appendToLocalFile))));
                                closeStreams = true;
                            }
                            else
                            {
                                downloadTarget = DownloadTarget;
                            }
                            // SIZE fills in the total for percent-done. A failed SIZE only leaves
                            // it at 0; it does not fail the download.
                            TransferProgress[1].TotalBytes = 0L;
                            if (calculatePercentDone)
                            {
                                try
                                {
                                    SendCommand("SIZE", remoteFile);
                                    TransferProgress[1].TotalBytes = long.Parse(TextUtil.SubstringFrom(LastReply, 4));
                                }
                                catch (MailException)
                                {
                                }
                            }
                            // Mode 3 streams into the target; mode 1 is used when neither a local
                            // file nor a download stream is set.
                            dataChannel.SetMode((downloadTarget != null) ? 3 : 1);
                            OpenDataConnection();
                            dataChannel.SetOutputStream(downloadTarget);
                            if (startByte.Length > 0 && !startByte.Equals("0"))
                            {
                                SendCommand("REST", startByte);
                            }
                            SendCommand("RETR", remoteFile);
                            // Pumps events until the data channel reaches state 0, which means the
                            // transfer is done.
                            while (dataChannel.GetState() != 0)
                            {
                                DoEvents();
                            }
                            break;
                        case 5:
                        case 12:
                        case 13:
                            {
                                // STOR and APPE need a RemoteFile, and every upload needs a local
                                // file or an upload stream, with the stream taking priority.
                                if (action != 13 && (remoteFile == null || remoteFile.Length == 0))
                                {
                                    throw new MailException(RemoteFileErrorCode, "Please specify a remote file for upload.");
                                }
                                if (localFile == null && UploadSource == null)
                                {
                                    throw new MailException(LocalFileErrorCode, "Please specify a local file for upload.");
                                }
                                uploadSource = UploadSource;
                                TransferProgress[1].TotalBytes = 0L;
                                if (uploadSource == null)
                                {
                                    uploadSource = DataSource.FromStream(new TextStreamWrapper(DataSource.ToStream(new FileInputStream(localFile))));
                                    closeStreams = true;
                                    // Percent-done totals use index 0 for uploads and 1 for
                                    // downloads, matching the direction passed to OnTransfer. A
                                    // stream whose length cannot be read leaves the total unset.
                                    if (calculatePercentDone)
                                    {
                                        TransferProgress[0].TotalBytes = localFile.Length;
                                    }
                                }
                                else if (calculatePercentDone)
                                {
                                    try
                                    {
                                        TransferProgress[0].TotalBytes = UploadSource.GetLength();
                                    }
                                    catch (System.IO.IOException)
                                    {
                                    }
                                }
                                // Resuming an upload skips StartByte bytes of the source and sends
                                // REST with the same offset.
                                if (startOffset != 0)
                                {
                                    uploadSource.Skip(startOffset);
                                }
                                dataChannel.SetMode(2);
                                OpenDataConnection();
                                dataChannel.SetInputStream(uploadSource);
                                if (startByte.Length > 0 && !startByte.Equals("0"))
                                {
                                    SendCommand("REST", startByte);
                                }
                                switch (action)
                                {
                                    case 5:
                                        SendCommand("STOR", remoteFile);
                                        break;
                                    case 12:
                                        SendCommand("APPE", remoteFile);
                                        break;
                                    case 13:
                                        SendCommand("STOU", remoteFile);
                                        break;
                                }
                                while (dataChannel.GetState() != 0)
                                {
                                    DoEvents();
                                }
                                break;
                            }
                        case 6:
                            SendCommand("DELE", remoteFile);
                            break;
                        case 7:
                            SendCommand("RNFR", remoteFile);
                            SendCommand("RNTO", renameTarget);
                            break;
                        // NLST by default (data channel mode 4, name only), MLSD with UseMLSD
                        // (mode 6), or MLST with UseMLST alone, which needs no data connection.
                        // With ApplyFileMaskLocally the mask is left off the command.
                        case 8:
                            dirEntries.Clear();
                            if (useMlst && !useMlsd)
                            {
                                SendCommand("MLST", applyFileMaskLocally ? "" : remoteFile);
                                // An MLST reply carries the entry as an indented body line. The
                                // leading space and the trailing terminator are cut off before
                                // parsing it as facts.
                                if (multilineResponse.Length > 3 && multilineResponse[0] == ' ')
                                {
                                    ParseDirEntryLine(TextUtil.SubstringRange(multilineResponse, 1, multilineResponse.Length - LineTerminator.Length), 6);
                                }
                            }
                            else
                            {
                                dataChannel.SetMode(useMlsd ? 6 : 4);
                                OpenDataConnection();
                                SendCommand(useMlsd ? "MLSD" : "NLST", applyFileMaskLocally ? "" : remoteFile);
                                while (dataChannel.GetState() != 0)
                                {
                                    DoEvents();
                                }
                            }
                            break;
                        // Same as action 8 but with LIST and mode 5, so lines go through the
                        // long-format patterns.
                        case 9:
                            dirEntries.Clear();
                            if (useMlst && !useMlsd)
                            {
                                SendCommand("MLST", applyFileMaskLocally ? "" : remoteFile);
                                if (multilineResponse.Length > 3 && multilineResponse[0] == ' ')
                                {
                                    ParseDirEntryLine(TextUtil.SubstringRange(multilineResponse, 1, multilineResponse.Length - LineTerminator.Length), 6);
                                }
                            }
                            else
                            {
                                dataChannel.SetMode(useMlsd ? 6 : 5);
                                OpenDataConnection();
                                SendCommand(useMlsd ? "MLSD" : "LIST", applyFileMaskLocally ? "" : remoteFile);
                                while (dataChannel.GetState() != 0)
                                {
                                    DoEvents();
                                }
                            }
                            break;
                        case 10:
                            SendCommand("MKD", remoteFile);
                            break;
                        case 11:
                            SendCommand("RMD", remoteFile);
                            break;
                        case 14:
                            SendCommand("TYPE", "A");
                            transferType = 1;
                            break;
                        case 15:
                            SendCommand("TYPE", "I");
                            transferType = 2;
                            break;
                        // The command may be any raw line. SingleLineCommandResponse lets a 1xx
                        // reply end the read.
                        case 17:
                            if (siteCommand != null && siteCommand.Length > 0)
                            {
                                SendCommand(siteCommand, null, singleLineCommandResponse);
                            }
                            else
                            {
                                ReadResponse(singleLineCommandResponse);
                            }
                            break;
                        case 18:
                            SendCommand("SIZE", remoteFile);
                            break;
                        case 19:
                            SendCommand("MDTM", remoteFile);
                            break;
                        case 20:
                            SendCommand("MODE", "Z");
                            break;
                        case 21:
                            SendCommand("MODE", "S");
                            break;
                        case 22:
                            SendCommand("OPTS MODE Z LEVEL", modeZLevel + "");
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (System.IO.IOException ex)
            {
                string message = "Could not open LocalFile: " + MailException.GetMessage(ex);
                error = new MailException(FileOpenErrorCode, message);
            }
            catch (MailException ex)
            {
                error = new MailException((Exception)ex);
            }
            catch (Exception ex)
            {
                string message = "Unknown error: " + MailException.GetMessage(ex);
                error = new MailException(ex, 0, message);
            }
            // An error kept by lower layers (such as a failed QUIT) counts only when the action
            // itself raised none.
            if (error == null)
            {
                error = TakePendingError();
            }
            SetPendingError(null);
            try
            {
                // Always finishes the data channel, even after an error, so the next action starts
                // from an idle channel.
                lock (SyncRoot)
                {
                    while (dataChannel.IsTransferring())
                    {
                        DoEvents();
                    }
                    dataChannel.CloseConnection(false, false);
                    dataChannel.Finish();
                    while (dataChannel.GetState() != 0)
                    {
                        DoEvents();
                    }
                }
            }
            catch (Exception ex)
            {
                if (error == null)
                {
                    error = new MailException(ex);
                }
            }
            finally
            {
                if (downloadTarget != null & closeStreams)
                {
                    try
                    {
                        downloadTarget.Close();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    downloadTarget = null;
                }
                try
                {
                    if (uploadSource != null & closeStreams)
                    {
                        uploadSource.Close();
                    }
                    uploadSource = null;
                }
                catch (Exception)
                {
                }
                try
                {
                    // After a download, sets the local file's time from MDTM. The 14-digit stamp
                    // is parsed as milliseconds since 1970, and the digits after a dot are added
                    // as a count of milliseconds. After an upload, it sends MFMT with the local
                    // file's time. Failures are reported with error 142 and never fail the action.
                    if (action == 4 && localFile != null && preserveFileTime)
                    {
                        SendCommand("MDTM", remoteFile);
                        string stamp = TextUtil.SubstringFrom(LastReply, 4);
                        int dot = stamp.IndexOf(".", StringComparison.Ordinal);
                        int fraction = 0;
                        if (dot > 0)
                        {
                            fraction = int.Parse(TextUtil.SubstringFrom(stamp, dot + 1));
                            stamp = TextUtil.SubstringRange(stamp, 0, dot);
                        }
                        if (stamp.Length == 14)
                        {
                            DateTime time = DateTime.ParseExact(stamp, "yyyyMMddHHmmss", null);
                            localFile.SetLastModified((long)(time.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds + fraction));
                        }
                    }
                    if (action == 5 && localFile != null && preserveFileTime)
                    {
                        DateFormatter modified = new DateFormatter(localFile.GetLastModified());
                        string stamp = modified.FormatAs("yyyyMMddHHmmss.fff");
                        SendCommand("MFMT", stamp + " " + remoteFile, true, true);
                    }
                }
                catch (Exception ex)
                {
                    OnError(FileTimeErrorCode, "Failed to preserve file time. Error: " + MailException.GetMessage(ex));
                }
            }
            if (error != null)
            {
                // A failed download that left an empty local file deletes it.
                if (action == 4 && localFile != null && localFile.Length == 0L)
                {
                    localFile.Delete();
                }
                // A socket timeout is relabelled "Interrupted." when the connection is still up,
                // or "Timeout." when it dropped.
                if (error.ErrorCode() == SocketTimeoutCode)
                {
                    string message = IsConnected() ? "Interrupted." : "Timeout.";
                    error = new MailException((Exception)error, error.ErrorCode(), message);
                }
            }
            if (error == null)
            {
                error = TakePendingError();
            }
            SetPendingError(null);
            try
            {
                // Reads the reply still owed for the last command. It throws only when no earlier
                // error exists, so the first error is the one reported.
                if (!responseRead && IsConnected())
                {
                    ReadReply(false, error == null);
                }
            }
            catch (Exception ex)
            {
                if (error == null)
                {
                    error = new MailException(ex);
                }
            }
            finally
            {
                EndAction();
                // The ignorable-error list is cleared and the channel mode and action code are
                // reset in finally, so they never carry over to the next action.
                ignorableErrors = new string[0];
                dataChannel.SetMode(0);
                currentAction = 0;
            }
            // A failed logon does not leave a half-set-up connection open.
            if (error != null && action == 2 && IsConnected())
            {
                SetConnected(false);
            }
            SetPendingError(error);
            ThrowPendingError();
        }

        /// <summary>
        /// Returns the live list, which the next listing or directory change clears.
        /// </summary>
        public ObjectList GetDirEntries()
        {
            return dirEntries;
        }

        public int GetDirEntryCount()
        {
            return dirEntries.Count;
        }

        /// <summary>
        /// EnsureDirEntry throws error 202 for an index outside the list and fills a null slot with
        /// an empty DirEntry before it is returned.
        /// </summary>
        public DirEntry GetDirEntry(int index)
        {
            EnsureDirEntry(index);
            return (DirEntry)dirEntries[index];
        }

        internal void EnsureDirEntry(int index)
        {
            if (index < 0 || index >= dirEntries.Count)
            {
                throw new MailException(202, "Invalid DirEntry index.");
            }
            if (dirEntries[index] == null)
            {
                dirEntries.SetAt(new DirEntry(), index);
            }
        }

        /// <summary>
        /// Turns one listing line into a DirEntry. listMode 4 takes the whole line as the name, and
        /// 6 parses MLSx facts. Any other mode tries the custom pattern, then DirEntryFormat, then
        /// the Unix, DOS and host patterns, taking the first that matches. A line that none match
        /// gives an empty name. Any exception records the raw line as the name with size 0.
        /// </summary>
        public void ParseDirEntryLine(string line, int listMode)
        {
            // Skip prefixes compare lower-cased, so "Total" and "total" match the same
            // IgnoreEntries value.
            for (int i = 0; i < ignoreEntries.Length; i++)
            {
                if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(ignoreEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal))
                {
                    return;
                }
            }
            try
            {
                if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", StringComparison.Ordinal) && checkTotalEntry)
                {
                    return;
                }
                string fileName = "";
                string fileTime = "";
                long fileSize = 0L;
                bool isDir = false;
                RegexMatchIterator match = null;
                if (listMode == 4)
                {
                    fileName = line;
                }
                else if (listMode == 6)
                {
                    // Reads "fact=value;" pairs until a part starts with a space or no ';' is
                    // left. The name is then what remains without its first character. For
                    // example, "type=dir;size=0; docs" gives a directory named "docs". Fact names
                    // and values are lower-cased before use.
                    string rest = line;
                    int separator;
                    do
                    {
                        separator = rest.IndexOf(";", StringComparison.Ordinal);
                        if (separator < 0 || rest[0] == ' ')
                        {
                            fileName = TextUtil.SubstringFrom(rest, 1);
                            break;
                        }
                        string fact = TextUtil.SubstringRange(rest, 0, separator);
                        rest = TextUtil.SubstringFrom(rest, separator + 1);
                        int equals = fact.IndexOf("=", StringComparison.Ordinal);
                        if (equals <= 0)
                        {
                            continue;
                        }
                        string factName = TextUtil.SubstringRange(fact, 0, equals);
                        string factValue = TextUtil.SubstringFrom(fact, equals + 1);
                        factName = factName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                        factValue = factValue.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                        if (factName.Equals("type"))
                        {
                            isDir = factValue.Equals("dir");
                        }
                        else if (factName.Equals("modify"))
                        {
                            fileTime = factValue;
                        }
                        else if (factName.Equals("size"))
                        {
                            fileSize = long.Parse(factValue);
                        }
                    }
                    while (separator >= 0);
                }
                else
                {
                    // When the custom pattern matches, each value with a configured group is read
                    // from it, and commas are removed from sizes, so "1,024" becomes 1024.
                    if (customDirEntryRegex != null && (match = customDirEntryRegex.Match(line)).HasMatch())
                    {
                        if (patternDirGroup != -1)
                        {
                            isDir = match.GetGroupValue(patternDirGroup).Equals(patternDirValue);
                        }
                        if (patternSizeGroup != -1)
                        {
                            string sizeText = match.GetGroupValue(patternSizeGroup);
                            if (sizeText != null && sizeText.Length > 0)
                            {
                                fileSize = long.Parse(RegexPattern.Replace(sizeText, ",", ""));
                            }
                        }
                        if (patternTimeGroup != -1)
                        {
                            fileTime = match.GetGroupValue(patternTimeGroup);
                        }
                        if (patternNameGroup != -1)
                        {
                            fileName = match.GetGroupValue(patternNameGroup);
                        }
                    }
                    else if (dirEntryFormat != null)
                    {
                        dirEntryFormat.Parse(line);
                        isDir = dirEntryFormat.IsDirectory();
                        fileSize = dirEntryFormat.GetFileSize();
                        fileTime = dirEntryFormat.GetFileTime();
                        fileName = dirEntryFormat.GetFileName();
                    }
                    else if ((match = unixListRegex.Match(line)).HasMatch())
                    {
                        isDir = TextUtil.EqualsIgnoreCase(match.GetGroupValue(1), "d");
                        fileSize = long.Parse(match.GetGroupValue(2));
                        fileTime = match.GetGroupValue(3);
                        fileName = match.GetGroupValue(4);
                    }
                    else if ((match = dosListRegex.Match(line)).HasMatch())
                    {
                        fileTime = match.GetGroupValue(1);
                        isDir = TextUtil.EqualsIgnoreCase(match.GetGroupValue(2), "<DIR>");
                        if (!isDir)
                        {
                            fileSize = long.Parse(RegexPattern.Replace(match.GetGroupValue(2), ",", ""));
                        }
                        fileName = match.GetGroupValue(3);
                    }
                    else if ((match = hostListRegex.Match(line)).HasMatch())
                    {
                        fileName = match.GetGroupValue(3);
                        string sizeText = match.GetGroupValue(1);
                        if (sizeText != null && sizeText.Length > 0)
                        {
                            fileSize = long.Parse(RegexPattern.Replace(sizeText, ",", ""));
                        }
                        fileTime = match.GetGroupValue(2);
                        isDir = false;
                    }
                }
                // The local mask check runs after parsing, so filtered lines raise no DirList
                // event.
                if (applyFileMaskLocally && !HostMatcher.Matches(fileName, remoteFile, true))
                {
                    return;
                }
                AddDirEntry(line, fileName, isDir, fileSize, fileTime);
            }
            catch (Exception)
            {
                AddDirEntry(line, line, false, 0L, "");
            }
        }

        public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string extra)
        {
            if (events != null)
            {
                events.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }

        /// <summary>
        /// With SynchronizeDIEvents, a call from a thread other than the event thread is queued and
        /// blocks until dispatched, so handlers always run on the event thread. Otherwise the event
        /// fires directly.
        /// </summary>
        public override void OnStartTransfer(int direction)
        {
            if (synchronizeDiEvents && EventThread != null && PlatformHelper.CurrentThread() != EventThread)
            {
                eventQueue.QueueStartTransfer(direction);
                WaitForEventQueue();
            }
            else if (events != null)
            {
                events.FireStartTransfer(direction);
            }
        }

        public override void OnTransfer(int direction, long bytesTransferred, byte[] text)
        {
            if (synchronizeDiEvents && EventThread != null && PlatformHelper.CurrentThread() != EventThread)
            {
                eventQueue.QueueTransfer(direction, bytesTransferred, text);
                WaitForEventQueue();
            }
            else if (events != null)
            {
                // Percent-done uses the total recorded for this direction, and 0 is passed when
                // CalculatePercentDone is off.
                events.FireTransfer(direction, bytesTransferred, calculatePercentDone ? TransferProgress[direction].PercentDone(bytesTransferred) : 0L, text);
            }
        }

        public override void OnEndTransfer(int direction)
        {
            if (synchronizeDiEvents && EventThread != null && PlatformHelper.CurrentThread() != EventThread)
            {
                eventQueue.QueueEndTransfer(direction);
                WaitForEventQueue();
            }
            else if (events != null)
            {
                events.FireEndTransfer(direction);
            }
        }

        public override void OnError(int errorCode, string description)
        {
            if (events != null)
            {
                events.FireError(errorCode, description);
            }
        }

        public override void OnPITrail(int direction, string message)
        {
            if (events != null)
            {
                events.FirePITrail(direction, message);
            }
        }

        /// <summary>
        /// Off the event thread, queues the entry and waits, as the transfer events do. On it,
        /// stores the entry when MaxDirEntries is -1, or positive and not yet reached, and then
        /// always fires DirList.
        /// </summary>
        public virtual void AddDirEntry(string line, string fileName, bool isDir, long fileSize, string fileTime)
        {
            if (synchronizeDiEvents && EventThread != null && PlatformHelper.CurrentThread() != EventThread)
            {
                eventQueue.QueueDirList(line, fileName, isDir, fileSize, fileTime);
                WaitForEventQueue();
            }
            else
            {
                if (maxDirEntries == -1 || (maxDirEntries > 0 && dirEntries.Count < maxDirEntries))
                {
                    DirEntry entry = new DirEntry(line, fileName, isDir, false, fileSize, fileTime);
                    dirEntries.Add(entry);
                }
                if (events != null)
                {
                    events.FireDirList(line, fileName, isDir, fileSize, fileTime);
                }
            }
        }
    }
}
