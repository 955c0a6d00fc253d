/*
 * Runs an FTP or FTPS client session. Public calls such as Connect, DownloadFile or ListDetails
 * each become a numbered action for PerformAction, which connects first when needed and sends that
 * action's commands on the control channel. File and listing bytes move through a
 * LocalFileTransfer data connection that OpenDataConnection prepares for each transfer. Replies
 * are read by ReadResponseLines and judged by HandleResponseCode, and listing lines become entries
 * through ParseListLine. Only one action runs at a time, tracked by currentAction. Events raised
 * on a thread other than kpj are queued in pendingAction and replayed from WaitForResponse.
 */
namespace FtpClient {
    using System;
    using System.IO;
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// Holds every session setting as a field. ResetDefaults and InitializeSession put them back to
    /// the values given here, so a new field with a default must also be reset there to survive
    /// Reset.
    /// </summary>
    internal sealed class FtpSession : ConnectionBase {
        /// <summary>
        /// Option value passed to every ListRegex built here, for the three built-in patterns and
        /// for a DirEntryPattern regex.
        /// </summary>
        private const int ListPatternOptions = 5;
        /// <summary>
        /// Set through SetGracefulSslShutdown and the UseClearChannel or UseClearCommandChannel
        /// options. When true, the connect action sends CCC and then calls cZ() after login.
        /// </summary>
        private bool useClearCommandChannel = false;
        /// <summary>
        /// When true, OpenDataConnection passes 3 to Xa instead of copying the control channel's
        /// security values, and the connect action sends PBSZ 0 with PROT C.
        /// </summary>
        private bool useClearDataChannel = false;
        /// <summary>
        /// Chooses the AUTH argument: SSL when true, TLS when false. When true, NegotiateSession
        /// also leaves login to the connect action.
        /// </summary>
        private bool useSsl = false;
        /// <summary>
        /// Used only on connect, and only when the data channel is not clear. PBSZ 0 and PROT P are
        /// then sent when ci() is 1, or when ci() is 0 and the port is not 21.
        /// </summary>
        private bool useProtWhenImplicit = true;
        /// <summary>
        /// When true and ldv is 3, disconnecting calls cZ() after QUIT and before the connection is
        /// closed.
        /// </summary>
        private bool stopSslBeforeDisconnecting = false;
        private bool disconnectDiWhenSslComplete = false;
        private bool reuseSslSessionInDi = true;
        private bool reusePiSslSessionInDi = true;
        /// <summary>
        /// Raw command text for action 17. An empty value makes action 17 read a reply without
        /// sending anything.
        /// </summary>
        private string customCommand = "";
        /// <summary>
        /// The data connection. InitializeSession replaces it and Dispose disposes it.
        /// PerformAction passes a per-action value to its SetBoundPort and sets it back to 0 when
        /// the action ends.
        /// </summary>
        private LocalFileTransfer dataConnection = null;
        /// <summary>
        /// 0 means idle; any other value is the action number PerformAction is running.
        /// SetCurrentDirectory and PerformAction refuse new work while it is nonzero.
        /// </summary>
        private int currentAction = 0;   // holds the current action
        internal int transferType = 0;   // 0 = auto, 1 = ascii, 2 = binary
        /// <summary>
        /// Parsed as a long at the start of each action. Any value other than "0" also makes
        /// downloads and uploads send REST with this exact text.
        /// </summary>
        private string startByte = "0"; // used with StartByte and ResumeDownload
        private string[] ignoreEntries = new string[0]; // holds ignore entries
        /// <summary>
        /// Three-digit reply codes that HandleResponseCode accepts without throwing. PerformAction
        /// empties the list after every action, so it has to be set again before each action that
        /// needs it.
        /// </summary>
        private string[] ignorableErrors = new string[0]; // holds ignorable error codes
        /// <summary>
        /// Read in Login: when true, lines that do not start with a digit are skipped while waiting
        /// for the USER reply.
        /// </summary>
        private bool multilineBanner = false;   // whether an FTP server may sent multiline banner
        /// <summary>
        /// True chooses PASV or EPSV in OpenDataConnection; false chooses PORT or EPRT.
        /// </summary>
        private bool passiveMode = false;
        private string userName = "";
        private string proxyUser = "";
        private string proxyPassword = "";
        /// <summary>
        /// Only the value 1 is acted on. Login then sends a second USER and PASS pair using
        /// proxyUser and proxyPassword.
        /// </summary>
        private int proxyType = 0;
        private string password = "";  // holds the Password
        private string account = "";  // holds an Account string
        /// <summary>
        /// Cleared at the start of the connect action and set at the end of Login. This lets
        /// PerformAction tell whether NegotiateSession already logged in.
        /// </summary>
        private bool loggedIn = false; // used by USER comm for sec. reissue
        private string currentDirectory = "";
        private string remoteFileName = ""; // holds the path for the file upload/download
        private string newFileName = ""; // holds the new name on a rename
        /// <summary>
        /// When true, a raw command (action 17) accepts a 1xx reply as its final reply.
        /// </summary>
        private bool singleLineCommandResponse = false;
        /// <summary>
        /// Set to false before each command is written and to true once a final reply has been
        /// read. PerformAction's wrap-up reads one more reply when it is still false, for example
        /// after an exception cut a read short.
        /// </summary>
        private bool responseRead = false;  // whether the last response has been read
        private bool overwriteLocalFile = true;  // holds FileOverwrite
        private bool appendToLocalFile = false;
        private bool useEpsv = false; // holds the UseEPSV
        private bool useEprt = false; // holds the UseEPRT
        /// <summary>
        /// When true, OpenDataConnection starts a passive data connection and then loops on sR()
        /// until the data connection's nm() is true. Only then does the caller send the transfer
        /// command.
        /// </summary>
        private bool blockConnectOnPasv = false;  // holds the BlockConnectOnPASV
        private bool useRemoteHostAddressForPassive = false;  // whether to use the control connection IP as the server IP in response to PASV/EPSV
        /// <summary>
        /// When true, the PASV address is passed through SelectPassiveHost, and this takes
        /// precedence over useRemoteHostAddressForPassive. The EPSV path uses neither.
        /// </summary>
        private bool autoSelectDataIp = true;  // holds autoSelectDataIP  
        /// <summary>
        /// When non-empty, this text is sent unchanged as the PORT or EPRT argument. Otherwise an
        /// argument is built from the data connection's local address and port.
        /// </summary>
        private string activeModePortAddress = "";  // holds if an activemode port was specified
        /// <summary>
        /// -1 stores every entry and a positive value caps how many AddDirEntry keeps. 0 keeps
        /// none, though DirList events still fire for each line.
        /// </summary>
        private int maxDirEntries = -1;   // holds limit on the number of dir entries returned
        /// <summary>
        /// Used by FormatFileTime for MDTM results. An empty value makes FetchRemoteFileTime return
        /// the reply's time text unformatted.
        /// </summary>
        private string fileTimeFormat = "M/d/yyyy hh:mm:ss tt";   // (L)DateTime format specifier for DirList
        private string activeModeIp = "";  // holds the custom ActiveModeIP
        /// <summary>
        /// When set and the DirEntryPattern regex is absent or does not match, ParseListLine takes
        /// name, size, time and directory flag from it. This happens before the built-in patterns
        /// are tried.
        /// </summary>
        private FileListInfo dirEntryFormat = null;  // holds the dir entry format
        /// <summary>
        /// Compiled regex part of DirEntryPattern. The four group fields below hold the match group
        /// numbers read from the same string, and -1 means that field is not taken.
        /// </summary>
        private ListRegex dirEntryRegex = null;  // holds the dir entry pattern.
        private string dirEntryPattern = "";  // holds the dir entry pattern string
        private int sizeGroup = -1;  // holds the dir entry pattern size field match group
        private int dateGroup = -1;  // holds the dir entry pattern date modified field match group
        private int nameGroup = -1;  // holds the dir entry pattern file name field match group
        private int dirGroup = -1;  // holds the dir entry pattern directory field match group
        /// <summary>
        /// Text that the dirGroup match must equal for an entry to count as a directory. It is
        /// empty when the pattern has no '=' part.
        /// </summary>
        private string dirFlag = "";  // holds the dir entry pattern directory flag
        /// <summary>
        /// Built-in patterns are tried in the order Unix, Windows, VMS, after any custom pattern or
        /// format. ParseListLine reads groups 1 to 4 of this one as type letter, size, date text
        /// and name.
        /// </summary>
        private ListRegex unixPattern = new ListRegex("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", ListPatternOptions);  // UNIX
        /// <summary>
        /// Groups: 1 is the date and time, 2 is either &lt;DIR&gt; or the size, and 3 is the name.
        /// </summary>
        private ListRegex windowsPattern = new ListRegex("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", ListPatternOptions);  // MS-IIS
        /// <summary>
        /// Groups: 1 is the size, 2 the date and time, and 3 the name. Lines matched here are
        /// always treated as files.
        /// </summary>
        private ListRegex vmsPattern = new ListRegex("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", ListPatternOptions);  // MVS VMS
        /// <summary>
        /// Receives every event. It is set only when a sink implements IEngineHost; while it is
        /// null, the On* overrides raise nothing.
        /// </summary>
        private IEngineHost eventHost = null;
        /// <summary>
        /// Holds events raised on a thread other than kpj until WaitForResponse replays them on
        /// kpj's thread.
        /// </summary>
        private PendingAction pendingAction = null;
        private bool synchronizeDiEvents = true;  // controls whether events are fired synchronously to AsyncOp
        /// <summary>
        /// Entries gathered by AddDirEntry. They are cleared at the start of each listing, after a
        /// directory change and after ListDirectory.
        /// </summary>
        private DirEntryList2 dirEntries = new DirEntryList2();
        /// <summary>
        /// When true, transfers record their totals in lbj: SIZE for downloads, the local or stream
        /// length for uploads. OnTransfer then reports a percentage from them; when false it
        /// reports 0.
        /// </summary>
        private bool calculatePercentDone = true;
        /// <summary>
        /// When true, a finished download sets the local file time from MDTM. An upload by name
        /// (action 5) sends MFMT with the local file time.
        /// </summary>
        private bool preserveFileTime = false;
        private bool modeZ = false;   // use Mode Z compression
        private int modeZLevel = 7;        // Mode Z compression level
        private bool useMlsd = false;  // use MLSD instead of a dir command.
        private bool useMlst = false;  // Use MLSx instead of like commands in some commands.
        private bool checkTotalEntry = true;  // skip the "total" line in directory listings.
        /// <summary>
        /// Collects the inner lines of the last multiline reply, each ending in CRLF. The first and
        /// closing lines of the reply are not included. The MLST listing path reads its fact line
        /// from here.
        /// </summary>
        private string multilineResponse = "";  // holds the lines of a multiline response.
        private string virtualHostName = ""; // HOST content to be sent to the server.       
        /// <summary>
        /// When true, listings are requested without remoteFileName as the argument. Each parsed
        /// name is instead checked against remoteFileName with MaskMatcher.
        /// </summary>
        private bool applyFileMaskLocally = false; // apply the FileMask locally when listing.
        private int diLocalPort = 0; // DILocalPort property
        /// <summary>
        /// Returned as text through the RawDirListData option by ByteArrayHelper.PI. Nothing in
        /// this class assigns it.
        /// </summary>
        public byte[] RawDirListData = ISyncRootProvider.o;  // holds RawDirListData
        /// <summary>
        /// Registers the owner as event sink and then sets all defaults through InitializeSession,
        /// which also creates the first data connection.
        /// </summary>
        public FtpSession(object owner, object context)
            : base(owner, context) {
            SetEventSink(owner);
            InitializeSession();
        }
        /// <summary>
        /// Keeps a typed IEngineHost reference for the On* overrides as well as the base
        /// registration. A sink that is not an IEngineHost leaves any earlier eventHost in place.
        /// </summary>
        public override void SetEventSink(object sink) {
            if (sink is IEngineHost) {
                eventHost = (IEngineHost)sink;
            }
            base.SetEventSink(sink);
        }
        // Called from the constructor and on reset.
        private void InitializeSession() {
            pendingAction = new PendingAction(this, mpn);
            if (dataConnection != null) {
                dataConnection.nO(true);
                dataConnection = null;
            }
            dataConnection = new LocalFileTransfer(this, mpn);
            GP(21);
            this.Gb(ISyncRootProvider.f);
            SetSingleLineMode(true);
            this.currentAction = 0;
            transferType = 0;
            passiveMode = false;
            overwriteLocalFile = true;
            useSsl = false;
            useProtWhenImplicit = true;
            useEpsv = useEprt = false;
            this.blockConnectOnPasv = false;
            autoSelectDataIp = true;
            useRemoteHostAddressForPassive = false;
            loggedIn = false;
            this.singleLineCommandResponse = false;
            // ResetDefaults clears credentials, paths and options. SetUrl("") then hands the empty
            // text to base.SetUrl, and ParseUrl rejects it because it has no scheme, so no URL
            // parts are applied.
            this.ResetDefaults();
            this.SetUrl("");
        }
        /// <summary>
        /// Disposes the data connection before the base class is disposed.
        /// </summary>
        public override void Dispose(bool disposing) {
            if (dataConnection != null) {
                dataConnection.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Runs a URL part through a ProxyRequest decoder, calling d, w and j in that order. When
        /// ByteArrayHelper.cP(text) is true, it returns an empty string without creating a decoder.
        /// </summary>
        private string DecodeUrlPart(string text) {
            if (ByteArrayHelper.cP(text)) return "";
            else {
                ProxyRequest decoder;
                decoder = new ProxyRequest();
                decoder.d(text);  					
                decoder.w();				
                return decoder.j();
            }
        }
        private bool ParseUrl(string url) {
            bool secure = false;      // holds whether secure (ftps URI scheme) or not (ftp URI scheme)
            bool ipv6 = false;      // are we in IPv6 format

            string user = "";  // username
            string pass = "";  // password
            string hostName = "";  // holds host specified
            int port = 21;  // holds the port
            string directory = "";
            string fileName = "";
            string typeCode = ""; // holds the type specified.

            int index = 0;
            int bracketIndex = 0;
            try {
                url = url.Trim();

                if (url.StartsWith("ftp://", System.StringComparison.Ordinal)) {
                    url = ByteArrayHelper.SJ(url, "ftp://".Length);
                    port = 21;
                } else if (url.StartsWith("ftps://", System.StringComparison.Ordinal)) {
                    url = ByteArrayHelper.SJ(url, "ftps://".Length);
                    secure = true;
                    port = 990;
                } else {
                    return false;
                }

                // Everything before the first '@' is split on ':'. If the split gives other than
                // one or two pieces, the whole URL is rejected.
                if (url.Contains("@")) {
                    index = url.IndexOf("@", System.StringComparison.Ordinal);
                    string credentials = ByteArrayHelper.Dx(url, 0, index);
                    url = ByteArrayHelper.SJ(url, index + 1).Trim();
                    string[] parts = ByteArrayHelper.z(credentials, ":");
                    if (parts.Length != 2 && parts.Length != 1) return false;
                    user = parts[0];
                    pass = (parts.Length > 1) ? parts[1] : "";
                }
                // The host part ends at the first '/', or at the end of the text when there is no
                // path.
                index = url.IndexOf("/", System.StringComparison.Ordinal);
                if (index < 0) index = url.Length;
                string hostPart = ByteArrayHelper.Dx(url, 0, index);
                url = ByteArrayHelper.SJ(url, index);

                // A port is taken only from a ':' that comes after the last ']', so colons inside
                // a bracketed IPv6 literal are not read as a port. For [::1]:2121 the last ':'
                // follows ']' and 2121 is parsed. For [::1] alone the last ':' lies before ']', so
                // the scheme default stays. An index of 0, a ':' with no host before it, is also
                // ignored.
                index = hostPart.LastIndexOf(":", System.StringComparison.Ordinal);
                bracketIndex = hostPart.LastIndexOf("]", System.StringComparison.Ordinal);

                if (index > 0 && index > bracketIndex) {
                    string portText = ByteArrayHelper.SJ(hostPart, index + 1);
                    hostPart = ByteArrayHelper.Dx(hostPart, 0, index);
                    port = int.Parse(portText);
                }

                // IPv6
                hostPart = hostPart.Trim();
                // Square brackets mark an IPv6 literal. They are removed from the host, and ipv6
                // is passed to XG once parsing has succeeded.
                if (hostPart.StartsWith("[", System.StringComparison.Ordinal) && hostPart.EndsWith("]", System.StringComparison.Ordinal)) {
                    hostName = ByteArrayHelper.Dx(hostPart, 1, hostPart.Length - 1);
                    ipv6 = true;
                } else {
                    hostName = hostPart;
                }


                if (url.Contains(";")) {
                    index = url.LastIndexOf(";", System.StringComparison.Ordinal);
                    typeCode = ByteArrayHelper.SJ(url, index + 1).Trim();
                    url = ByteArrayHelper.Dx(url, 0, index).Trim();
                    if (typeCode.StartsWith("type", System.StringComparison.Ordinal))
                        typeCode = ByteArrayHelper.SJ(typeCode, "type".Length).Trim();
                    else return false;
                    if (typeCode.StartsWith("=", System.StringComparison.Ordinal))
                        typeCode = ByteArrayHelper.SJ(typeCode, "=".Length).Trim();
                    else return false;

                    index = typeCode.IndexOf("+", System.StringComparison.Ordinal);
                    if (index >= 0) typeCode = ByteArrayHelper.Dx(typeCode, 0, index);
                    typeCode = typeCode.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                }

                // The last '/' splits the path. At position 0 the directory is "/" and the rest is
                // the file name; further in, the text before it is the directory. With no path
                // both stay empty, so the stored directory and file name are cleared below.
                index = url.LastIndexOf("/", System.StringComparison.Ordinal);
                if (index == 0) {
                    directory = "/";
                    fileName = ByteArrayHelper.SJ(url, "/".Length);
                } else if (index > 0) {
                    directory = ByteArrayHelper.Dx(url, 0, index);
                    fileName = ByteArrayHelper.SJ(url, index + "/".Length);
                }
            } catch (System.Exception) {
                return false;
            }

            // Session state changes only here, after parsing has succeeded. User name and password
            // are applied only when cP on their decoded text is false, so a URL without
            // credentials keeps earlier ones. Host, port, directory and file name are always
            // replaced. SetCurrentDirectory sends CWD at once when nm() is true and throws while
            // an action is running.
            XG(ipv6);
            XI(secure);
            if (!ByteArrayHelper.cP(DecodeUrlPart(user))) SetUserName(DecodeUrlPart(user));
            if (!ByteArrayHelper.cP(DecodeUrlPart(pass))) SetPassword(DecodeUrlPart(pass));
            base.SetUrl(DecodeUrlPart(hostName));
            GP(port);
            SetCurrentDirectory(DecodeUrlPart(directory));
            SetRemoteFileName(DecodeUrlPart(fileName));
            // Only type code i changes the transfer type, to binary (2). Any other code leaves the
            // current type in place.
            if (typeCode.Equals("i")) SetTransferType(2);
            return true;
        }
        /// <summary>
        /// Sets the host, and the parts of an ftp:// or ftps:// URL.
        /// </summary>
        public override void SetUrl(string url) {
            // base.SetUrl first receives the whole text. When ParseUrl succeeds it calls
            // base.SetUrl again with only the decoded host, so that value ends up in place of the
            // full URL. A failed parse is silent and leaves the raw text.
            base.SetUrl(url);
            ParseUrl(url);
        }
        /// <summary>
        /// When True use clear channel for commands.
        /// </summary>
        public void SetGracefulSslShutdown(bool value) {
            // Turning it on also sets GracefullyShutDownSSL=true through DoConfig. Turning it off
            // leaves that setting as it was.
            this.useClearCommandChannel = value; if (value) { this.DoConfig("GracefullyShutDownSSL=true"); }
        }
        /// <summary>
        /// When True use clear channel for commands.
        /// </summary>
        public bool IsGracefulSslShutdown() {
            return this.useClearCommandChannel;
        }
        /// <summary>
        /// When True use clear channel for data connection.
        /// </summary>
        public void SetClearDataChannel(bool value) {
            useClearDataChannel = value;
        }
        /// <summary>
        /// When True use clear channel for data connection.
        /// </summary>
        public bool IsClearDataChannel() {
            return useClearDataChannel;
        }
        public void SetUseSsl(bool value) {
            useSsl = value;
        }
        public bool IsUseSsl() {
            return useSsl;
        }
        public bool IsDisconnectDiWhenSslComplete() {
            return disconnectDiWhenSslComplete;
        }
        public void SetDisconnectDiWhenSslComplete(bool value) {
            disconnectDiWhenSslComplete = value;
        }
        public bool IsReuseSslSessionInDi() {
            return reuseSslSessionInDi;
        }
        public void SetReuseSslSessionInDi(bool value) {
            reuseSslSessionInDi = value;
        }
        public bool IsReusePiSslSessionInDi() {
            return reusePiSslSessionInDi;
        }
        public void SetReusePiSslSessionInDi(bool value) {
            reusePiSslSessionInDi = value;
        }
        /// <summary>
        /// Changes the current directory on the server.
        /// </summary>
        public void ChangeDirectory(string path) {
            SetCurrentDirectory(path);
        }
        public string CurrentDirectory() {
            return this.FetchCurrentDirectory();
        }
        /// <summary>
        /// Changes the transfer type of the file being transferred.
        /// </summary>
        public void ChangeTransferType(int type) {
            SetTransferType(type);
        }
        /// <summary>
        /// Gets the size of the remote file, or 0 on failure.
        /// </summary>
        public long GetRemoteFileSize() {
            return TryGetRemoteFileSize();
        }
        public string GetRemoteFileTime() {
            return this.TryGetRemoteFileTime();
        }
        /// <summary>
        /// Checks whether the remote file exists.
        /// </summary>
        public bool TryListDirectory() {
            // Delegates to ListDirectory, which reports whether an NLST of remoteFileName returned
            // at least one entry.
            return ListDirectory();
        }
        /// <summary>
        /// Resets the session to its initial state.
        /// </summary>
        public override void Reset() {
            // Action 24 rebuilds the session through InitializeSession. It throws error 143 when
            // nm() is true, so disconnect first.
            PerformAction(24);
        }
        /// <summary>
        /// Aborts the current transfer.
        /// </summary>
        public void AbortTransfer() {
            // Action 1 is the one action, besides 0, accepted while another action runs;
            // PerformAction then sends ABOR and waits. When the session is idle it does nothing.
            PerformAction(1);
        }
        /// <summary>
        /// Appends the local file to the remote file.
        /// </summary>
        public void AppendUpload() {
            PerformAction(12);
        }
        /// <summary>
        /// Deletes a file on the server.
        /// </summary>
        public void DeleteRemoteFile(string path) {
            // The path stays in remoteFileName after the call, so a later download, listing, SIZE
            // or MDTM uses it unless it is changed.
            SetRemoteFileName(path);
            PerformAction(6);
        }
        /// <summary>
        /// Downloads the remote file.
        /// </summary>
        public void DownloadFile() {
            PerformAction(4);
        }
        public override void StopAndWait() {
            this.Stop();
        }
        /// <summary>
        /// Lists the file names in the remote directory.
        /// </summary>
        public void ListNames() {
            PerformAction(8);
        }
        /// <summary>
        /// Gets a full directory listing from the server.
        /// </summary>
        public void ListDetails() {
            PerformAction(9);
        }
        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        public void Disconnect() {
            PerformAction(3);
        }
        /// <summary>
        /// Connects to the server.
        /// </summary>
        public void Connect() {
            PerformAction(2);
        }
        /// <summary>
        /// Creates a new directory on the server.
        /// </summary>
        public void CreateDirectory(string path) {
            SetRemoteFileName(path);
            PerformAction(10);
        }
        /// <summary>
        /// Removes an empty directory on the server.
        /// </summary>
        public void RemoveDirectory(string path) {
            SetRemoteFileName(path);
            PerformAction(11);
        }
        /// <summary>
        /// Renames a file on the server.
        /// </summary>
        public void RenameFile(string newName) {
            // The source name is the current remoteFileName; only the new name is passed here.
            // RNFR and then RNTO are sent.
            newFileName = newName;
            PerformAction(7);
        }
        /// <summary>
        /// Uploads the local file under a unique name on the server.
        /// </summary>
        public void UploadUnique() {
            PerformAction(13);
        }
        /// <summary>
        /// Uploads the local file to the server.
        /// </summary>
        public void UploadFile() {
            PerformAction(5);
        }
        public void SetSecureStream(MessageStream stream) {
            // A non-null stream empties lbd. PerformAction builds a FileLocator only from a
            // non-empty lbd, so a stream set here wins over a previously set local path.
            q(stream);
            if (stream != null) {
                lbd = "";
            }
        }
        public void SetPrivateStream(MessageStream stream) {
            V(stream);
            if (stream != null) {
                lbd = "";
            }
        }
        /// <summary>
        /// Sends an untranslated command to the FTP server.
        /// </summary>
        public void SendCustomCommand(string command) {
            // Null becomes an empty string, which makes action 17 read a pending reply instead of
            // sending a command.
            customCommand = (object)command != null ? command : "";
            PerformAction(17);
        }
        public override void EnsureConnected() {
            // Runs only the transport step and NegotiateSession. The login, PROT, TYPE, MODE and
            // CWD steps of the full connect action (2) are not part of it.
            if (!((IConnectionControl)this).nm()) {
                OnTrail(2, "Connecting to FTP server at " + qi() + ":" + qA().ToString() + ".");
                pO(true);
                this.NegotiateSession();
            }
        }
        /// <summary>
        /// Handles named settings. For each known name, the current value is returned as text when
        /// setting.T() is true. Otherwise a value is read from setting with j, C, r, A or K,
        /// depending on its type, stored, and "" is returned. Names are tested in order, and
        /// unknown ones go to the base class. BlockConnectOnPASV and ConnectDIFirst share a field,
        /// as do UseClearChannel and UseClearCommandChannel.
        /// </summary>
        protected internal override string ApplyOption(SettingAccessor setting) {
            if (setting.i("BlockConnectOnPASV") || setting.i("ConnectDIFirst")) {
                if (setting.T()) {
                    return (IsBlockConnectOnPasv()).ToString() ?? "";
                } else {
                    SetBlockConnectOnPasv((setting.j()));
                }
            } else if (setting.i("MultilineBanner")) {
                if (setting.T()) {
                    return (multilineBanner).ToString() ?? "";
                } else {
                    multilineBanner = (setting.j());
                }
            } else if (setting.i("FTPProxyType")) {
                if (setting.T()) {
                    return proxyType.ToString() ?? "";
                } else {
                    proxyType = (setting.C());
                }
            } else if (setting.i("FTPProxyUser")) {
                if (setting.T()) {
                    return proxyUser;
                } else {
                    proxyUser = (setting.r());
                }
            } else if (setting.i("FTPProxyPassword")) {
                if (setting.T()) {
                    return proxyPassword;
                } else {
                    proxyPassword = (setting.r());
                }
            } else if (setting.i("PortRange")) {
                // This entry, PortRangeLastPort, the DI* entries, RealTimeUpload and
                // MaxTransferRate are stored on dataConnection. InitializeSession replaces that
                // object, so they do not survive Reset.
                if (setting.T()) {
                    return (string)((SocketServer)dataConnection).GetPortRange()  ?? "";
                } else {
                    dataConnection.SetPortRange((string)(setting.r()));
                }
            } else if (setting.i("PortRangeLastPort")) {
                if (setting.T()) {
                    return dataConnection.GetBoundPort().ToString() ?? "";
                } else {
                    ((SocketServer)dataConnection).SetBoundPort((int)(setting.C()));
                }
            } else if (setting.i("UseRemoteHostAddressForPassive")) {
                if (setting.T()) {
                    return useRemoteHostAddressForPassive.ToString() ?? "";
                } else {
                    useRemoteHostAddressForPassive = (setting.j());
                }
            } else if (setting.i("ActiveModePORTAddress")) {
                if (setting.T()) {
                    return activeModePortAddress ?? "";
                } else {
                    activeModePortAddress = (setting.A());
                }
            } else if (setting.i("MaxDirEntries")) {
                if (setting.T()) {
                    return maxDirEntries.ToString() ?? "";
                } else {
                    maxDirEntries = (setting.C());
                }
            } else if (setting.i("UseClearChannel") || setting.i("UseClearCommandChannel")) {
                if (setting.T()) {
                    return this.IsGracefulSslShutdown().ToString() ?? "";
                } else {
                    SetGracefulSslShutdown((setting.j()));
                }
            } else if (setting.i("UseClearDataChannel")) {
                if (setting.T()) {
                    return this.IsClearDataChannel().ToString() ?? "";
                } else {
                    SetClearDataChannel((setting.j()));
                }
            } else if (setting.i("IgnorableErrors")) {
                // A value such as 550,553 lets replies with those codes pass without an exception,
                // but only for the next action, since PerformAction empties the list afterwards.
                if (setting.T()) {
                    return (string)ByteArrayHelper.SB(this.ignorableErrors, ",");
                } else {
                    this.ignorableErrors = ByteArrayHelper.z((string)(setting.A()), ",");
                }
            } else if (setting.i("IgnoreDISSLHandshakeErrors")) {
                // Only reading is handled here. A written value falls to the final return and is
                // not stored.
                if (setting.T()) {
                    return (false).ToString() ?? "";
                }
            } else if (setting.i("StopSSLBeforeDisconnecting")) {
                if (setting.T()) {
                    return (stopSslBeforeDisconnecting).ToString() ?? "";
                } else {
                    stopSslBeforeDisconnecting = (setting.j());
                }
            } else if (setting.i("CloseDIWhenSSLComplete")) {
                if (setting.T()) {
                    return (IsUseSsl()).ToString() ?? "";
                } else {
                    SetUseSsl((setting.j()));
                }
            } else if (setting.i("DisconnectDIWhenSSLComplete")) {
                if (setting.T()) {
                    return this.IsDisconnectDiWhenSslComplete().ToString() ?? "";
                } else {
                    SetDisconnectDiWhenSslComplete((setting.j()));
                }
            } else if (setting.i("ReuseSSLSessionInDI")) {
                if (setting.T()) {
                    return this.IsReuseSslSessionInDi().ToString() ?? "";
                } else {
                    this.SetReuseSslSessionInDi((setting.j()));
                }
            } else if (setting.i("ReusePISSLSessionInDI")) {
                if (setting.T()) {
                    return this.IsReusePiSslSessionInDi().ToString() ?? "";
                } else {
                    SetReusePiSslSessionInDi((setting.j()));
                }
            } else if (setting.i("UseProtWhenImplicit")) {
                if (setting.T()) {
                    return useProtWhenImplicit.ToString() ?? "";
                } else {
                    useProtWhenImplicit = (setting.j());
                }
            } else if (setting.i("UseEPSV")) {
                if (setting.T()) {
                    return useEpsv.ToString() ?? "";
                } else {
                    useEpsv = (setting.j());
                }
            } else if (setting.i("UseEPRT")) {
                if (setting.T()) {
                    return useEprt.ToString() ?? "";
                } else {
                    useEprt = (setting.j());
                }
            } else if (setting.i("SingleLineCommandResponse")) {
                if (setting.T()) {
                    return (singleLineCommandResponse).ToString() ?? "";
                } else {
                    this.singleLineCommandResponse = (setting.j());
                }
            } else if (setting.i("DirEntryFormat")) {
                // Each write builds a new FileListInfo from the text. Reading returns that
                // object's source text, or "" when none has been set.
                if (setting.T()) {
                    return dirEntryFormat != null ? dirEntryFormat.GetSourceText() : "";
                } else {
                    dirEntryFormat = new FileListInfo((string)(setting.A()));
                }
            } else if (setting.i("DirEntryPattern")) {
                // A write parses the group numbers and compiles the regex at once, so a malformed
                // value throws from SetDirEntryPattern during this call.
                if (setting.T()) {
                    return (DirEntryPattern());
                } else {
                    SetDirEntryPattern((string)(setting.A()));	
                }
            } else if (setting.i("IgnoreEntries")) {
                if (setting.T()) {
                    return (string)ByteArrayHelper.SB(this.ignoreEntries, ",");
                } else {
                    // The text is split on commas. Each piece is later compared,
                    // case-insensitively, as a line prefix in ParseListLine.
                    this.ignoreEntries = ByteArrayHelper.e((string)(setting.A()), ",", true, false);
                }    			
            } else if (setting.i("CheckTotalEntry")) {
                if (setting.T())
                    return (checkTotalEntry) ? "True" : "False";
                else
                    checkTotalEntry = (setting.j());
            } else if (setting.i("SynchronizeDIEvents")) {
                if (setting.T()) {
                    return (synchronizeDiEvents).ToString() ?? "";
                } else {
                    synchronizeDiEvents = (setting.j());
                }
            } else if (setting.i("CalculatePercentDone")) {
                if (setting.T()) {
                    return (GetCalculatePercentDone()).ToString() ?? "";
                } else {
                    SetCalculatePercentDone((setting.j()));
                }
            } else if (setting.i("PreserveFileTime")) {
                if (setting.T()) {
                    return (this.GetPreserveFileTime()).ToString() ?? "";
                } else {
                    SetPreserveFileTime((setting.j()));
                }
            } else if (setting.i("FileTimeFormat")) {
                if (setting.T()) {
                    return fileTimeFormat;
                } else {
                    fileTimeFormat = (setting.A());
                }
            } else if (setting.i("UseModeZ")) {
                if (setting.T()) {
                    return (this.IsModeZ()).ToString() ?? "";
                } else {
                    SetModeZ((setting.j()));
                }
            } else if (setting.i("ModeZCompressionLevel")) {
                if (setting.T()) {
                    return (this.ModeZCompressionLevel()).ToString() ?? "";
                } else {
                    SetModeZCompressionLevel(setting.C());
                }
            } else if (setting.i("DILinger")) {
                if (setting.T()) {
                    return dataConnection.NP().ToString() ?? "";
                } else {
                    dataConnection.GW((setting.j()));
                }
            } else if (setting.i("DILingerTime")) {
                if (setting.T()) {
                    return dataConnection.NK().ToString() ?? "";
                } else {
                    dataConnection.Gf((setting.C()));
                }
            } else if (setting.i("DIMaxLineLength")) {
                if (setting.T()) {
                    return dataConnection.NT().ToString() ?? "";
                } else {
                    dataConnection.Gd((setting.C()));
                }
            } else if (setting.i("RealTimeUpload")) {
                // Reading and writing go to different data connection members, IsKeepOpen and
                // StopAndWait, both taking the bool value.
                if (setting.T()) {
                    return dataConnection.IsKeepOpen().ToString() ?? "";
                } else {
                    dataConnection.StopAndWait(setting.j());
                }
            } else if (setting.i("RealTimeUploadAgeLimit")) {
                if (setting.T()) {
                    return dataConnection.GetChunkCount().ToString() ?? "";
                } else {
                    dataConnection.SetChunkCount((int)(setting.C()));
                }
            } else if (setting.i("MaxTransferRate")) {
                if (setting.T()) {
                    return dataConnection.NL().ToString() ?? "";
                } else {
                    dataConnection.GT((long)(setting.K()));
                }
            } else if (setting.i("AppendToLocalFile")) {
                if (setting.T())
                    return (appendToLocalFile) ? "True" : "False";
                else
                    appendToLocalFile = (setting.j());
            } else if (setting.i("UseMLSD")) {
                if (setting.T())
                    return (useMlsd) ? "True" : "False";
                else
                    useMlsd = (setting.j());
            } else if (setting.i("UseMLST")) {
                if (setting.T())
                    return (this.useMlst) ? "True" : "False";
                else
                    this.useMlst = (setting.j());
            } else if (setting.i("ActiveModeIP")) {
                if (setting.T()) {
                    return activeModeIp ?? "";
                } else {
                    activeModeIp = (setting.A());
                }
            } else if (setting.i("DILocalPort")) {
                if (setting.T()) {
                    return diLocalPort.ToString() ?? "";
                } else {
                    diLocalPort = (setting.C());
                }
            } else if (setting.i("VirtualHostName")) {
                if (setting.T()) {
                    return virtualHostName;
                } else {
                    virtualHostName = setting.A();
                }
            } else if (setting.i("AutoSelectDataIP")) {
                if (setting.T())
                    return (autoSelectDataIp) ? "True" : "False";
                else
                    autoSelectDataIp = (setting.j());    			
            } else if (setting.i("RawDirListData") && setting.T()) {
                return (string)ByteArrayHelper.PI(RawDirListData);
            } else if (setting.i("ApplyFileMaskLocally")) {
                if (setting.T())
                    return (applyFileMaskLocally) ? "True" : "False";
                else
                    applyFileMaskLocally = (setting.j());
            } else {
                return base.ApplyOption(setting);
            }
            // Every handled write ends here with an empty result.
            return "";
        }
        public override void ClearLocalFileCache(string path) {
            // After the base call, a non-empty lbd drops lbb. This mirrors SetSecureStream, which
            // clears lbd when a stream is given.
            base.ClearLocalFileCache(path);
            if (lbd.Length != 0) {
                lbb = null;
            }
        }
        public bool GetCalculatePercentDone() {
            return calculatePercentDone;
        }
        public void SetCalculatePercentDone(bool value) {
            calculatePercentDone = value;
        }
        public bool GetPreserveFileTime() {
            return preserveFileTime;
        }
        public void SetPreserveFileTime(bool value) {
            preserveFileTime = value;
        }
        private bool IsBlockConnectOnPasv() {
            return this.blockConnectOnPasv;
        }
        private void SetBlockConnectOnPasv(bool value) {
            this.blockConnectOnPasv = value;
        }
        public override void SetTimeout(int timeout) {
            // Holds mpn so the data connection and the base timeout change together. The null
            // check covers calls made while no data connection exists yet.
            lock (mpn) {
                if (dataConnection != null) {
                    dataConnection.nU(timeout);
                }
                base.SetTimeout(timeout);
            }
        }
        public override void pt(int value) {
            // Applies the same value to the control and data connections under mpn. Unlike
            // SetTimeout there is no null check, so dataConnection must already exist.
            lock (mpn) {
                base.pt(value);
                dataConnection.pt(value);
            }
        }
        public override void ps(int value) {
            lock (mpn) {
                base.ps(value);
                dataConnection.ps(value);
            }
        }
        /// <summary>
        /// Returns option fields to their initial values and also clears lbd. transferType,
        /// passiveMode, overwriteLocalFile, useSsl and several more are reset in InitializeSession
        /// instead. The list patterns are rebuilt rather than kept.
        /// </summary>
        private void ResetDefaults() {
            remoteFileName = currentDirectory = lbd = account = password = userName = "";
            calculatePercentDone = true;
            preserveFileTime = false;
            this.useClearCommandChannel = false;
            useClearDataChannel = false;
            stopSslBeforeDisconnecting = false;
            disconnectDiWhenSslComplete = false;
            reuseSslSessionInDi = true;
            reusePiSslSessionInDi = true;
            customCommand = "";
            startByte = "0";
            this.ignoreEntries = new string[0];
            this.ignorableErrors = new string[0];
            multilineBanner = false;
            proxyUser = "";
            proxyPassword = "";
            proxyType = 0;
            newFileName = "";
            responseRead = false;
            appendToLocalFile = false;
            activeModePortAddress = "";
            maxDirEntries = -1; // -1 = don't limit at all.
            fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
            activeModeIp = "";

            dirEntryFormat = null;

            dirEntryRegex = null;
            dirEntryPattern = "";
            sizeGroup = -1;
            dateGroup = -1;
            nameGroup = -1;
            dirGroup = -1;
            dirFlag = "";

            unixPattern = new ListRegex("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", ListPatternOptions);  // UNIX
            windowsPattern = new ListRegex("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", ListPatternOptions);  // MS-IIS
            vmsPattern = new ListRegex("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", ListPatternOptions);  // MVS VMS            
            synchronizeDiEvents = true;  // controls whether events are fired synchronously to AsyncOp
            // A new list object rather than Clear(), so a list handed out earlier by
            // GetDirectoryEntries keeps its entries.
            dirEntries = new DirEntryList2();
            modeZ = false;   // use Mode Z compression
            modeZLevel = 7;        // Mode Z compression level
            useMlsd = false;  // use MLSD instead of a dir command.
            this.useMlst = false;  // Use MLSx instead of like commands in some commands.
            checkTotalEntry = true;  // skip the "total" line in directory listings.
            multilineResponse = "";
            virtualHostName = "";
            diLocalPort = 0;
            applyFileMaskLocally = false;
        }
        public void SetOverwriteLocalFile(bool value) {
            overwriteLocalFile = value;
        }
        public bool IsOverwriteLocalFile() {
            return overwriteLocalFile;
        }
        public string DirEntryPattern() {
            return dirEntryPattern;
        }
        /// <summary>
        /// Expects name,size,date,dir[=flag]|regex. The four comma-separated numbers before the
        /// first '|' are the match groups for name, size, date and directory flag, and the rest is
        /// the regex. With 4,2,3,1=d|..., group 1 of a match must equal d for a directory. Fewer
        /// than four numbers or non-numeric text throws. A null or empty pattern only removes the
        /// regex.
        /// </summary>
        public void SetDirEntryPattern(string pattern) {
            if (pattern == null || pattern.Length == 0) {
                dirEntryRegex = null;
            } else {
                int separator = pattern.IndexOf("|", System.StringComparison.Ordinal);
                string[] groups = ByteArrayHelper.T(ByteArrayHelper.Dx(pattern, 0, separator), ",", true);
                nameGroup = int.Parse(groups[0]);
                sizeGroup = int.Parse(groups[1]);
                dateGroup = int.Parse(groups[2]);
                string[] dirSpec = ByteArrayHelper.T(groups[3], "=", true);
                dirGroup = int.Parse(dirSpec[0]);
                dirFlag = "";
                if (dirSpec.Length > 1) {
                    dirFlag = dirSpec[1];
                }
                dirEntryRegex = new ListRegex(ByteArrayHelper.SJ(pattern, separator + 1), ListPatternOptions);
            }
            // The raw text is kept even when empty, so reading DirEntryPattern returns exactly
            // what was written.
            dirEntryPattern = pattern;
        }
        /// <summary>
        /// Checks whether the remote file exists by listing it.
        /// </summary>
        public bool ListDirectory() {
            // Connects when nm() is false, runs action 8 (NLST of remoteFileName) and returns true
            // when at least one entry came back; any exception gives false. The cap is lifted for
            // the call because a MaxDirEntries of 0 stores nothing and would always give false.
            // The finally block restores it and clears the entries and the stored event error.
            if (!((IConnectionControl)this).nm()) {
                this.Connect();
            }
            int savedMaxDirEntries = maxDirEntries;
            maxDirEntries = -1;
            try {
                try {
                    sR();
                    ListNames();
                    return (dirEntries.Count > 0);
                } catch (System.Exception) {
                }
            } finally {
                this.StoreEventError(null);
                dirEntries.Clear();
                maxDirEntries = savedMaxDirEntries;
            }
            return false;
        }
        private void SendCommand(string command) {
            SendCommandCore(command, null, false, true);
        }
        private void SendCommand(string command, string argument) {
            SendCommandCore(command, argument, false, true);
        }
        private void SendCommand(string command, string argument, bool acceptPreliminary) {
            SendCommandCore(command, argument, acceptPreliminary, true);
        }
        /// <summary>
        /// Joins command, a space and the argument when one is given, and logs it with OnTrail(0).
        /// It then sets responseRead to false and writes the line with CRLF. With readResponse
        /// false the caller must read the reply itself, as Login and the ABOR path do.
        /// </summary>
        private void SendCommandCore(string command, string argument, bool acceptPreliminary, bool readResponse) {
            // Send a command to the FTP server, and grab the resulting header
            string line = command;
            if (argument != null && argument.Length > 0) {
                line = line + " " + argument;
            }
            string trailLine = line;
            // When cO() is true, a PASS line is logged with one '*' per password character, so
            // PASS with secret is logged as PASS ******. The line actually written is unchanged.
            if (cO() && command.Equals("PASS")) {
                trailLine = command + " ";
                for (int i = 0; i < argument.Length; i++)
                    trailLine += "*";
            }
            OnTrail(0, trailLine);
            responseRead = false;
            base.i(line + "\r\n");

            if (readResponse) {
                ReadResponse(acceptPreliminary);
            }
        }
        protected internal override string DecodeBytes(byte[] buffer, int offset, int count) {
            return (string)TextEncoding.o(buffer, offset, count);
        }
        private void ReadResponse(bool acceptPreliminary) {
            ReadResponseLines(acceptPreliminary, true);
        }
        /// <summary>
        /// Reads reply lines until a final one. A first line whose fourth character is '-' opens a
        /// multiline reply, and its code plus a space is kept in code. Later lines that do not
        /// start with that code and a space are added to multilineResponse. For 211-Features, '
        /// MDTM', ' SIZE', '211 End', multilineResponse becomes ' MDTM\r\n SIZE\r\n' and '211 End'
        /// is judged. An error from HandleResponseCode is held until responseRead is set and then
        /// thrown only when throwOnError is true.
        /// </summary>
        private void ReadResponseLines(bool acceptPreliminary, bool throwOnError) {
            // Read the FTP server's return value; we have to take into account that some
            // servers use a multiline description.
            char[] code = new char[5];
            bool done = false;
            // timeout processed in DoEvents
            EngineException2 error = null;
            while (!done) {
                // Empty lines are read past. Every line, including empty ones, is logged with
                // OnTrail(1).
                do {
                    ((ConnectionBase)this).nZ();
                    OnTrail(1, base.a);
                }
                while (base.a.Length == 0);

                // code[0] equal to 0 means no multiline reply is open.
                if (code[0] == (char)0) {
                    if (base.a.Length > 3) {
                        if (base.a[3] == '-') {
                            code[0] = base.a[0];
                            code[1] = base.a[1];
                            code[2] = base.a[2];
                            code[3] = ' ';
                            code[4] = (char)0;
                            multilineResponse = "";
                            continue;
                        }
                    }
                } else {
                    if (base.a.Length < 3 || code[0] != base.a[0] || code[1] != base.a[1] || code[2] != base.a[2] || (base.a.Length > 3 && base.a[3] != (char)0 && code[3] != base.a[3])) {
                        multilineResponse = multilineResponse + base.a + "\r\n";
                        continue;
                    }
                    // The closing line resets the state. If HandleResponseCode asks to keep
                    // reading, as it does for a 1xx line, the next line starts fresh.
                    code[0] = (char)0;
                }
                try {
                    done = HandleResponseCode(acceptPreliminary, throwOnError);
                } catch (EngineException2 ex) {
                    error = ex;
                    done = true;
                }
            }
            responseRead = true;
            if (throwOnError && error != null) {
                throw error;
            }
        }
        // return true if we found a terminating response, but not necessarily a positive one.
        public bool HandleResponseCode(bool acceptPreliminary, bool throwOnError) {
            switch (base.a[0]) {
                case '1':
                    dataConnection.GetPortRange();
                    if (acceptPreliminary) {
                        return true;
                    }
                    break;
                case '2':
                case '3':
                    // positive response
                    return true;
                case '4':
                case '5':
                    // Calls dataConnection.sR() while qf() is true, then i(false, false).
                    // SetBoundPort(0) follows only when the data connection's nm() is false.
                    while (dataConnection.qf()) {
                        dataConnection.sR();
                    }
                    dataConnection.i(false, false);
                    if (!dataConnection.nm()) dataConnection.SetBoundPort(0);
                    string code = ByteArrayHelper.Dx(base.a, 0, 3);
                    object[] ignorable = (object[])this.ignorableErrors;
                    if (ByteArrayHelper.SS(ignorable, (string)code)) {
                        throwOnError = false;
                    }
                    if (throwOnError) {
                        throw new EngineException2(141, "FTP protocol error: " + base.a);
                    }
                    return true;
                default:
                    if (throwOnError) {
                        throw new EngineException2(141, "Unexpected server response: " + base.a);
                    }
                    return true;
            }
            return false;
        }
        public void SetUserName(string value) {
            userName = (object)value != null ? value : "";
        }
        public string UserName() {
            return userName;
        }
        public void SetPassword(string value) {
            password = (object)value != null ? value : "";
        }
        public string Password() {
            return password;
        }
        public void SetAccount(string value) {
            account = (object)value != null ? value : "";
        }
        public string Account() {
            return account;
        }
        /// <summary>
        /// Stores the path, with null as empty. When nm() is true it is sent at once as action 16;
        /// otherwise the connect action sends CWD or CDUP later. Throws error 143 while another
        /// action runs, before anything is stored.
        /// </summary>
        public void SetCurrentDirectory(string path) {
            if (this.currentAction != 0) {
                throw new EngineException2(143, "Busy performing current action.");
            }
            if (path == null) {
                path = "";
            }
            currentDirectory = path;
            if (((IConnectionControl)this).nm()) {
                PerformAction(16);
            }
        }
        public string FetchCurrentDirectory() {
            // When nm() is false it returns the stored path. Otherwise it sends PWD and takes the
            // text between the first two double quotes, so 257 "/pub" is current gives /pub.
            // currentDirectory is emptied first, so a failed PWD leaves it empty. With no quote,
            // start and end both land at the end of the reply.
            if (((IConnectionControl)this).nm()) {
                currentDirectory = "";
                SendCommand("PWD");
                int start = 0;
                // find the first "
                while (start < base.a.Length) {
                    if (base.a[start++] == '"') {
                        break;
                    }
                }
                int end;
                for (end = start; end < base.a.Length; end++) {
                    if (base.a[end] == '"') {
                        break;
                    }
                }
                currentDirectory = ByteArrayHelper.Dx(base.a, start, end);
            }
            return currentDirectory;
        }
        public void SetRemoteFileName(string value) {
            remoteFileName = (object)value != null ? value : "";
        }
        public string RemoteFileName() {
            return remoteFileName;
        }
        /// <summary>
        /// Turns an MDTM time of the form YYYYMMDDhhmmss, with an optional .fraction, into text in
        /// fileTimeFormat. The fraction is padded or cut to three digits for milliseconds: .5 gives
        /// 500 and .1234 gives 123. A bad fraction leaves 0. The new DateTime has unspecified kind,
        /// which ToLocalTime treats as UTC, so the result is local time.
        /// </summary>
        private string FormatFileTime(string time) {
            int milliseconds = 0;

            // try to get fractions of a second.
            int dot = time.IndexOf('.');
            System.DateTime dateTime;
            if (dot > 0) {
                string fraction = ByteArrayHelper.SJ(time, dot + 1);
                try {
                    milliseconds = (int)ByteArrayHelper.PM(fraction.PadRight(3, '0').Substring(0, 3));
                }
                catch (System.Exception) {
                }
                time = ByteArrayHelper.Dx(time, 0, dot);
            }

            // Year, month, day, hour and minute come from fixed positions, and the rest is
            // seconds. A string shorter than 13 characters, or with non-digits there, throws,
            // which TryGetRemoteFileTime turns into "".
            dateTime = new System.DateTime(int.Parse(time.Substring(0, 4)),
                                    int.Parse(time.Substring(4, 2)),
                                    int.Parse(time.Substring(6, 2)),
                                    int.Parse(time.Substring(8, 2)),
                                    int.Parse(time.Substring(10, 2)),
                                    int.Parse(time.Substring(12)), milliseconds);
            return (String)DateFormatter2.X(dateTime.ToLocalTime(), fileTimeFormat);
        }
        public string TryGetRemoteFileTime() {
            try {
                return this.FetchRemoteFileTime();
            } catch (System.Exception) {
                return "";
            }
        }
        public string FetchRemoteFileTime() {
            // Action 19 sends MDTM. The time is then taken from base.a past its first four
            // characters, the reply code and its space.
            PerformAction(19);
            string time = ByteArrayHelper.SJ(base.a, 4);
            // format date to specified format.
            if ((fileTimeFormat != null && fileTimeFormat.Length > 0)) {
                return FormatFileTime(time);
            }
            else return time;
        }
        public long TryGetRemoteFileSize() {
            // Any failure, including a server that refuses SIZE, yields 0, so 0 cannot tell an
            // empty file from an error.
            try {
                return this.FetchRemoteFileSize();
            } catch (System.Exception) {
                return 0;
            }
        }
        public long FetchRemoteFileSize() {
            // Action 18 sends SIZE. The reply past its first four characters must be a plain
            // number, or long.Parse throws.
            PerformAction(18);
            return long.Parse(ByteArrayHelper.SJ(base.a, 4));
        }
        public void SetPassiveMode(bool value) {
            passiveMode = value; // passive mode needed?
        }
        public bool IsPassiveMode() {
            return passiveMode;
        }
        public void SetTransferType(int type) {
            if (((IConnectionControl)this).nm()) {
                if (type == 1) {
                    PerformAction(14);
                } else if (type == 2) {
                    PerformAction(15);
                }
            }
            transferType = type;
        }
        public int TransferType() {
            return transferType;
        }
        public void SetModeZ(bool value) {
            // When nm() is true, sends MODE Z or MODE S through actions 20 and 21. When not
            // connected, the flag makes the next connect send MODE Z and the level.
            if (((IConnectionControl)this).nm()) {
                PerformAction(value ? 20 : 21);
            }
            modeZ = value;
        }
        public bool IsModeZ() {
            return modeZ;
        }
        public void SetModeZCompressionLevel(int level) {
            // Stored first, then sent as OPTS MODE Z LEVEL by action 22 when nm() is true, whether
            // Mode Z is on or not.
            modeZLevel = level;
            if (((IConnectionControl)this).nm()) {
                PerformAction(22);
            }
        }
        public int ModeZCompressionLevel() {
            return modeZLevel;
        }
        public string GetStartByte() {
            return startByte;
        }
        public void SetStartByte(string value) {
            //don't send garbage, for RESUMe and DILocalPort.
            startByte = !(value != null && value.Length != 0) ? "0" : value;
        }
        /// <summary>
        /// When L() on the ITimeoutControl view is non-empty, the data connection gets its own log
        /// name built from it. The port and RandomSource.q() are inserted before the last '.', so
        /// log.txt with port 5001 becomes log_5001_&lt;q&gt;.txt. A name without such a dot gets
        /// them appended. Passive mode passes the port in directly; active mode reads it from the
        /// PORT or EPRT argument. An argument that cannot be read means no name is set.
        /// </summary>
        private void SetDataLogFile(int port, string address, bool extended) {
            if (((ITimeoutControl)this).L().Length > 0) {
                if (!ByteArrayHelper.cP(address)) {
                    if (extended) {
                        string[] fields = ByteArrayHelper.e(address, "|", true, true);
                        if (fields.Length < 4) return;
                        try {
                            port = int.Parse(fields[3]);
                        } catch (System.FormatException) {
                            return;
                        }
                    } else {
                        string[] parts = ByteArrayHelper.T(address, ",", true);
                        if (parts.Length < 6) return;
                        try {
                            // parse PORT argument
                            // take first (most sig. 8 bits) and multiply that by 256, add the least significant 8bits
                            for (int i = 0; i < 2; i++) {
                                // PORT arguments are h1,h2,h3,h4,p1,p2, and the port is p1*256+p2,
                                // so 19,137 gives 19*256+137 = 5001.
                                port *= 256;
                                port += int.Parse((String)parts[4 + i]);
                            }
                        } catch (System.FormatException) {
                            return;
                        }
                    }
                }
                int dot = ((ITimeoutControl)this).L().LastIndexOf(".", System.StringComparison.Ordinal);
                if (dot > 0) {
                    dataConnection.h(ByteArrayHelper.Dx(((ITimeoutControl)this).L(), 0, dot) + "_" + port.ToString() + "_" + RandomSource.q().ToString() + ByteArrayHelper.SJ(((ITimeoutControl)this).L(), dot));
                } else {
                    dataConnection.h(((ITimeoutControl)this).L() + "_" + port.ToString() + "_" + RandomSource.q().ToString());
                }
            }
        }
        /// <summary>
        /// Prepares dataConnection for one transfer and tells the server how to reach it, before
        /// the caller sends RETR, STOR, LIST or similar. It resets the data connection and loops on
        /// sR() and nZ(20) until qE() is true. Next it copies the session's security values unless
        /// the channel is clear. Finally it sends PASV or EPSV and connects to the announced
        /// address, or builds and sends PORT or EPRT. Any failure resets the bound-port value and
        /// is rethrown wrapped in EngineException2.
        /// </summary>
        private void OpenDataConnection() {
            dataConnection.bz("");
            dataConnection.i(false, false);

            while (!dataConnection.qE()) {
                sR();
                dataConnection.nZ(20);
            }
            dataConnection.sv();

            // Xa gets 3 when ci() is 3 or the data channel is clear, and 2 otherwise. With 2, this
            // session's getter values and its SSLSecurityFlags and SSLAlgorithmList settings are
            // copied across, so the data channel follows the control channel's values.
            if (ci() == 3 || useClearDataChannel) {
                dataConnection.Xa(3);
            } else {
                dataConnection.Xa(2);
                dataConnection.Xz(qT());
                dataConnection.be(qK());
                dataConnection.bL(qU());
                dataConnection.Xr(qP());
                dataConnection.bX(qO());
                dataConnection.XS(qN());
                dataConnection.XN(this);
                dataConnection.DoConfig("SSLSecurityFlags=" + this.DoConfig("SSLSecurityFlags"));
                dataConnection.DoConfig("SSLAlgorithmList=" + this.DoConfig("SSLAlgorithmList"));
                dataConnection.T(j());
                dataConnection.K(((IConnectionControl)this).L());
                dataConnection.z(cm());
                dataConnection.XP(cc());
                dataConnection.XX(cq());
                dataConnection.e(T());
                dataConnection.Xe(cP());
                dataConnection.Xd(cK());
            }
            dataConnection.XT(true);
            dataConnection.L(((IConnectionControl)this).h());

            bool extendedPassive = useEpsv;
            bool extendedPort = useEprt;
            // When cV() is true, EPSV and EPRT are used whatever UseEPSV and UseEPRT say, and the
            // data connection gets XG(true).
            if (cV()) {
                extendedPassive = extendedPort = true;
                dataConnection.XG(true);
            }

            // When lbs is not empty, the data connection is given the local host from pa().
            if (!ByteArrayHelper.cP(lbs)) {
                dataConnection.SetLocalHost(((IConnectionControl)this).pa());
            }

            // Mode Z settings and DILocalPort are applied to every data connection, and its
            // timeout follows this session's V().
            dataConnection.ConfigureFilter(modeZ, modeZLevel);
            dataConnection.SetLocalPort(diLocalPort);  // DILocalPort property

            dataConnection.nU(((ITimeoutControl)this).V()); // set timeout in DI

            // supports parsing multi-line PASV/EPSV response
            try {
                if (passiveMode) {
                    if (extendedPassive) {
                        SendCommand("EPSV");
                    } else {
                        SendCommand("PASV");
                    }

                    // Only a reply starting with 22 is parsed. Any other reply is reported through
                    // OnError with code 141, and no data connection is started.
                    if (base.a[0] == '2' && base.a[1] == '2') {
                        // lcb is cloned so the data connection gets its own copy. A failed clone
                        // is ignored and leaves the data connection's earlier value.
                        if (lcb == null) {
                            dataConnection.bV(null);
                        } else {
                            try {
                                dataConnection.bV((FirewallSettings)(lcb.Clone()));
                            } catch (System.Exception) {
                            }
                        }
                        int start;
                        int end;
                        // The address text normally sits between the parentheses. For PASV without
                        // them, reading starts at index 4 and runs to the end of the line.
                        // Non-digits are then trimmed from both ends, so 227 Entering Passive Mode
                        // h1,h2,h3,h4,p1,p2. yields just the six numbers.
                        start = base.a.IndexOf("(", System.StringComparison.Ordinal) + 1;
                        end = base.a.IndexOf(")", start, System.StringComparison.Ordinal);
                        if (!extendedPassive) {
                            // skip non-digits before the address for plain PASV to strip hinting tags.
                            if (start == 0) {
                                start = 4;
                            }
                            if (end == -1) {
                                end = base.a.Length;
                            }
                            while (start < base.a.Length && !char.IsDigit(base.a[start])) {
                                start++;
                            }
                            while (end > start && !char.IsDigit(base.a[end - 1])) {
                                end--;
                            }
                        }
                        string addressText = ByteArrayHelper.Dx(base.a, start, end);
                        int port = 0;
                        string address = "";
                        // EPSV returns |||port|, with optional protocol and address fields. When
                        // the second field is empty, qi() is used as the address, so (|||6446|)
                        // connects to qi() on port 6446. Fewer than four fields or a non-numeric
                        // port throws error 141.
                        if (extendedPassive) {
                            string[] fields = ByteArrayHelper.e(addressText, "|", true, true);
                            if (fields.Length < 4) {
                                string message = "FTP protocol error: invalid server response to EPSV command.";
                                throw new EngineException2(141, message);
                            }
                            if (fields[1].Length > 0) {
                                address = fields[2];
                            } else {
                                address = qi();
                            }
                            try {
                                port = int.Parse(fields[3]);
                            } catch (System.FormatException e) {
                                string message = "FTP protocol error: cannot parse port (" + EngineException2.S(e) + ").";
                                throw new EngineException2(141, message);
                            }
                        } else {
                            string[] parts = ByteArrayHelper.T(addressText, ",", true);
                            if (parts.Length < 6) {
                                string message = "FTP protocol error: invalid server response to PASV command.";
                                throw new EngineException2(141, message);
                            }
                            try {
                                // parse PASV result from server
                                // take first 32 bits for server address
                                // take next 16 bits for port, multiply the first sent 8bits by 256
                                for (int i = 0; i < 2; i++) {
                                    port *= 256;
                                    port += int.Parse(parts[4 + i]);
                                }
                            } catch (System.FormatException e) {
                                string message = "FTP protocol error: cannot parse port (" + EngineException2.S(e) + ").";
                                throw new EngineException2(141, message);
                            }
                            // With AutoSelectDataIP, the address joined from the first four fields
                            // goes through SelectPassiveHost. Otherwise
                            // UseRemoteHostAddressForPassive picks qi() over the announced
                            // address.
                            if (autoSelectDataIp) {
                                address = this.SelectPassiveHost(qi(), ByteArrayHelper.u(".", parts, 0, 4));
                            } else {
                                if (useRemoteHostAddressForPassive) {
                                    address = qi();
                                } else {
                                    address = ByteArrayHelper.u(".", parts, 0, 4);
                                }
                            }
                        }
                        
                        // When dataConnection.cg() is true and PI session reuse is on, bz receives
                        // qi(). This happens only when the target address equals qg() and qi()
                        // does not.
                        if (dataConnection.cg() && this.IsReusePiSslSessionInDi()) {
                            if (address.Equals(qg()) && !qi().Equals(qg())) dataConnection.bz((string)(qi()));
                        }

                        dataConnection.pb(address);
                        dataConnection.GP(port);
                        SetDataLogFile(port, null, false);
                        
                        // If connecting fails, the error is reported and one retry is made with an
                        // empty local host. A second failure propagates.
                        try {
                            dataConnection.IsListening();
                        } catch (EngineException2 connectError) {
                            OnError(connectError.S(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
                            dataConnection.SetLocalHost("");
                            dataConnection.IsListening();
                        }
                        
                        if (this.blockConnectOnPasv) {
                            while (!dataConnection.nm()) {
                                sR();
                            }
                        }
                    } else {
                        OnError(141, "Unexpected server reply.");
                    }
                } else {
                    // Active mode: SetActive(true) is called before GetLocalPort and GetLocalHost
                    // are read for the argument. ActiveModeIP, when set, replaces the local host
                    // in the argument.
                    dataConnection.SetActive(true);
                    string portArgument = activeModePortAddress;
                    if (portArgument == null || portArgument.Length == 0) {
                        int localPort = dataConnection.GetLocalPort();
                        string localAddress = ByteArrayHelper.cP(activeModeIp) ? dataConnection.GetLocalHost() : activeModeIp;
                        // The EPRT argument is |1|address|port|, or |2|address|port| when cV() is
                        // true, with any %zone suffix cut from the address. PORT uses the address
                        // octets and the port as two bytes: local port 5001 ends in 19,137, since
                        // 5001/256 = 19 and 5001%256 = 137.
                        if (extendedPort) {
                            int protocol = 1;
                            if (cV()) {
                                protocol = 2;
                                int zoneIndex = localAddress.IndexOf("%", System.StringComparison.Ordinal);
                                if (zoneIndex > -1) {
                                    localAddress = ByteArrayHelper.Dx(localAddress, 0, zoneIndex);
                                }
                            }
                            portArgument = "|" + protocol.ToString() + "|" + localAddress + "|" + localPort.ToString() + "|";
                        } else {
                            string[] octets = ByteArrayHelper.T(localAddress, ".", true);
                            portArgument = ByteArrayHelper.F(",", (string[])octets) + "," + (localPort / 256).ToString() + "," + (localPort % 256).ToString();
                        }
                    }
                    SetDataLogFile(0, portArgument, extendedPort);
                    if (extendedPort) {
                        this.SendCommand("EPRT", portArgument);
                    } else {
                        this.SendCommand("PORT", portArgument);
                    }
                }
            } catch (System.Exception e) {
                dataConnection.SetBoundPort(0);
                throw new EngineException2(e);
            }
        }
        /// <summary>
        /// After every wait, even one that throws, queued data-connection events are replayed when
        /// the current thread is kpj. This is what lets a thread blocked in WaitForPendingEvents
        /// continue.
        /// </summary>
        internal override void WaitForResponse(int timeout) {
            try {
                base.WaitForResponse(timeout);
            } finally {
                if (ThreadWaiter2.S() == kpj) {
                    if (!pendingAction.IsIdle()) {
                        pendingAction.Run();
                    }
                }
            }
        }
        /// <summary>
        /// Runs on a thread other than kpj after an event was queued. It holds mpn and calls
        /// ThreadWaiter2.by with 20 until pendingAction.IsIdle() is true, so kpj's thread has
        /// handled the event before the raising thread goes on.
        /// </summary>
        private void WaitForPendingEvents() {
            lock (mpn) {
                ThreadWaiter2.j(mpn);
                while (!pendingAction.IsIdle()) {
                    ThreadWaiter2.by(mpn, 20);
                }
                ThreadWaiter2.j(mpn);
            }
        }
        private string SelectPassiveHost(string controlHost, string passiveHost) {
            if (controlHost.Equals(passiveHost)) {
                return controlHost;
            } else {
                string[] octets = ByteArrayHelper.T(passiveHost, ".", true);
                int first = ByteArrayHelper.Py(octets[0]);
                int second = ByteArrayHelper.Py(octets[1]);
                if (first == 10 ||
                 (first == 172 && second > 15 && second < 32) ||
                 (first == 192 && second == 168)) {
                    return controlHost;
                }
                return passiveHost;
            }
        }
        internal override void SetDefaultState() {
            ldx = 3;
        }
        /// <summary>
        /// Runs right after the transport opens and branches on ci(). For 0 on port 21, and for 2,
        /// it reads the greeting, sends AUTH TLS (or AUTH SSL with useSsl) and calls qm(). Without
        /// useSsl it then sends HOST, logs in and, unless the data channel is clear, sends PBSZ 0
        /// and PROT P. 0 on another port and 1 only call qm(); 3 does nothing.
        /// </summary>
        private void NegotiateSession() {
            ((ConnectionBase)this).px();
            bool greetingRead = false;
            bool hostSent = false;
            switch (ci()) {
                // case 0 : unknown
                case 0:
                    if (qA() == 21) {
                        ReadResponse(false);
                        greetingRead = true;
                        this.SendCommand("AUTH", (useSsl) ? "SSL" : "TLS");
                        qm();
                        if (!useSsl) {
                            if (!ByteArrayHelper.cP(virtualHostName)) {
                                this.SendCommand("HOST", virtualHostName);
                                hostSent = true;
                            }
                            Login();
                            if (!useClearDataChannel) {
                                SendCommand("PBSZ 0");
                                SendCommand("PROT P");
                            }
                        }
                    } else {
                        qm();
                    }
                    break;
                case 2:
                    ReadResponse(false);
                    greetingRead = true;
                    this.SendCommand("AUTH", (useSsl) ? "SSL" : "TLS");
                    qm();
                    if (!useSsl)  // we may have already sent HOST earlier.
                    {
                        if (!ByteArrayHelper.cP(virtualHostName)) {
                            this.SendCommand("HOST", virtualHostName);
                            hostSent = true;
                        }
                        Login();
                        if (!useClearDataChannel) {
                            SendCommand("PBSZ 0");
                            SendCommand("PROT P");
                        }
                    }
                    break;
                case 1:
                    qm();
                    break;
                case 3:
                    break;
                default:
                    break;
            }
            // For ci() values 1 and 3, and for 0 on a port other than 21, the greeting is read
            // only here, after qm().
            if (!greetingRead) {
                ReadResponse(false);
            }
            // send a HOST command after login completes, for most cases.
            if (hostSent == false && !ByteArrayHelper.cP(virtualHostName)) {
                this.SendCommand("HOST", virtualHostName);
            }
        }
        /// <summary>
        /// Sends USER and reads its reply line by hand so that late banner lines can be handled. It
        /// then sends PASS when a password is set or the reply starts with 331, a second USER and
        /// PASS for proxyType 1, and ACCT when set. A 4xx or 5xx reply throws. With an empty
        /// userName, USER is skipped and the PASS test looks at whatever line base.a already holds.
        /// </summary>
        private void Login() {
            if (userName.Length > 0) {
                SendCommandCore("USER", userName, false, false);
                bool waiting;
                // !! Won't break from infinite loop until proper response received
                do {
                    ((ConnectionBase)this).nZ();
                    SetAcceptsData(false);
                    OnTrail(1, base.a);
                    // Keeps reading while the line is empty or, with MultilineBanner on, while it
                    // does not start with a digit.
                    waiting = ((base.a.Length == 0) || (multilineBanner && !char.IsDigit(base.a[0])));
                }
                while (waiting);

                // A 220- line here means the server was still sending its banner, so USER is sent
                // again. The name is proxyUser or, without one, the part of userName before its
                // first '@', so user@host is sent as user.
                if (base.a.StartsWith("220-", System.StringComparison.Ordinal)) {
                    string user = proxyUser;
                    if (user.Length == 0) {
                        int at = userName.IndexOf("@", System.StringComparison.Ordinal);
                        if (at > -1) {
                            user = ByteArrayHelper.Dx(userName, 0, at);
                        } else {
                            user = userName;
                        }
                    }
                    SendCommandCore("USER", user, false, true);
                } else if (base.a[3] == '-') {
                    ReadResponse(false);
                } else {
                    // A single-line reply has already been read, so responseRead is set and the
                    // line is judged directly, with 1xx accepted.
                    responseRead = true;
                    HandleResponseCode(true, true);
                }
            }
            if (password.Length > 0
                || base.a.StartsWith("331", System.StringComparison.Ordinal)) {
                this.SendCommand("PASS", password);
            }
            if (proxyType == 1 && proxyUser.Length > 0)  // USERAtFTPServer to do ProxyUser/ProxyPass 
            {
                SendCommandCore("USER", proxyUser, false, true);
                if (proxyPassword.Length > 0) {
                    this.SendCommand("PASS", proxyPassword);
                }
            }
            if (account.Length > 0) {
                this.SendCommand("ACCT", account);
            }
            // Set even when USER was skipped, so the connect action will not call Login again.
            loggedIn = true;
        }
        public override void SetConnectionState(bool connected) {
            // Connecting repeats EnsureConnected's steps. Disconnecting closes the base connection
            // and then calls dataConnection.i(false, false).
            if (connected) {
                if (!((IConnectionControl)this).nm()) {
                    OnTrail(2, "Connecting to FTP server at " + qi() + ":" + qA().ToString() + ".");
                    pO(true);
                    this.NegotiateSession();
                }
            } else {
                base.SetConnectionState(connected);
                dataConnection.i(false, false);
            }
        }
        /// <summary>
        /// Sends an untranslated command to the FTP server.
        /// </summary>
        public void QueueCustomCommand(string command) {
            customCommand = (object)command != null ? command : "";
            PerformAction(17);
        }
        internal override void Stop() {
            // Action 0 has an effect only while another action runs.
            PerformAction(0);
        }
        public bool IsIdle() {
            // True only when no action runs; this is the same field PerformAction tests before
            // starting work.
            return this.currentAction == 0;
        }
        /*
	This method determines the action to take next.
*/
        private void PerformAction(int action) {
            lock (mpn) {
                // While another action runs, only 0 (stop) and 1 (abort) are accepted; anything
                // else throws error 143.
                if (this.currentAction != 0) {  // we're busy
                    if (action != 1 && action != 0) {
                        throw new EngineException2(143, "Busy performing current action.");
                    }
                    // else interrupt with Abort or cancel.
                    bool waitForIdle = (action == 1);
                    bool abortSent = false;
                    // Abort writes a fixed four-byte sequence through Gy after GN(true), then
                    // sends ABOR without reading its reply. If that throws, the abort falls back
                    // to a plain stop.
                    if (action == 1) {
                        try {
                            byte[] interrupt = new byte[] { 255, 244, 255, 242 };
                            GN(true);
                            this.Gy(interrupt);
                            SendCommandCore("ABOR", null, false, false);
                            abortSent = true;
                        } catch (EngineException2 abortError) {
                            OnError(141, "Failed to send ABOR command: " + EngineException2.S(abortError));
                            action = 0;
                        }
                    }
                    if (action == 0) {
                        base.Stop();
                        dataConnection.i(false, false);
                    }
                    if (waitForIdle) {
                        ThreadWaiter2.j(mpn);
                        DateFormatter2 deadline = new DateFormatter2().o((I > 0 ? I * ((ITimeoutControl)this).g : 10000));
                        while (this.currentAction != 0) {
                            if (deadline.N(DateFormatter2.sk()) < 0) {
                                throw new EngineException2(201, "Timeout.");
                            }
                            ThreadWaiter2.by(mpn, 20);
                        }
                    }
                    if (abortSent) {
                        ReadResponse(false);
                    }
                    return;
                } else if (action == 0 || action == 1) {
                    return;
                } else if (action == 24) { // close()
                    if (((IConnectionControl)this).nm()) {
                        throw new EngineException2(143, "Busy performing current action.");
                    } 
                    InitializeSession();
                    return;
                } else {
                    this.sv();
                }
            }
            // Any action other than connect or disconnect first connects when nm() is false, by a
            // nested call that runs the whole connect action. A disconnect while not connected
            // therefore sends nothing.
            if (!((IConnectionControl)this).nm()) {
                // connect first, unless connecting or disconnecting.
                if (action != 2 && action != 3) {
                    PerformAction(2);
                }
            }
            // The action number is set only after the nested connect, whose own wrap-up sets
            // currentAction back to 0.
            this.currentAction = action;
            MessageStream uploadStream = null;
            MessageStream downloadStream = null;
            FileLocator localFile = null;
            // A local file is used only when lbd is non-empty; otherwise downloads write to lbf
            // and uploads read lbb. closeStreams starts from lcp and becomes true whenever this
            // method opens a file stream itself.
            if (lbd.Length > 0) {
                localFile = new FileLocator(lbd);
            }
            bool closeStreams = lcp;
            // StartByte is parsed for every action that gets this far, not only transfers. A
            // non-numeric value therefore fails any action with error 202 after currentAction has
            // been cleared.
            long offset = 0;
            try {
                if ((startByte != null && startByte.Length > 0)) {
                    offset = long.Parse(startByte);
                }
            } catch (System.FormatException e) {
                string message = "Invalid StartByte: " + EngineException2.S(e);
                this.currentAction = 0;
                throw new EngineException2(202, message);
            }
            dataConnection.SetOffset(offset);
            EngineException2 error = null;
            try {
                lock (mpn) {
                    switch (action) {
                        case 2:  // connect
                            {
                                // loggedIn is cleared so that a login done inside NegotiateSession
                                // can be detected. If none happened, Login runs here.
                                loggedIn = false;
                                this.SetConnectionState(true);
                                if (!loggedIn) {
                                    Login();
                                }
                                // After login, a clear data channel gets PBSZ 0 and PROT C.
                                // Otherwise, with UseProtWhenImplicit on, implicit TLS (ci() 1, or
                                // 0 on a port other than 21) gets PBSZ 0 and PROT P. Then come CCC
                                // with cZ() for a clear command channel, TYPE for a non-auto
                                // transfer type, MODE Z with its level, and CWD or CDUP for a
                                // stored directory.
                                if (useClearDataChannel) {
                                    SendCommand("PBSZ 0");
                                    SendCommand("PROT C");

                                } else if (useProtWhenImplicit && (ci() == 1 || (ci() == 0 && !(qA() == 21)))) {
                                    SendCommand("PBSZ 0");
                                    SendCommand("PROT P");
                                }
                                if (this.useClearCommandChannel) {
                                    SendCommand("CCC");
                                    cZ(); // Close() after CCC
                                }
                                if (transferType == 1) {
                                    this.SendCommand("TYPE", "A");
                                } else if (transferType == 2) {
                                    this.SendCommand("TYPE", "I");
                                }
                                if (modeZ) {
                                    this.SendCommand("MODE", "Z");
                                    this.SendCommand("OPTS MODE Z LEVEL", modeZLevel.ToString() ?? "");
                                }
                                if (currentDirectory.Length > 0) {
                                    if (currentDirectory.Equals("..")) {
                                        SendCommand("CDUP"); // needed on iis5 where cwd .. doesn't work.
                                    } else {
                                        this.SendCommand("CWD", currentDirectory);
                                    }
                                    dirEntries.Clear();
                                }
                                break;
                            }
                        case 16:  // change dir
                            {
                                if (currentDirectory.Equals("..")) {
                                    SendCommand("CDUP"); // needed on iis5 where cwd .. doesn't work.
                                } else {
                                    this.SendCommand("CWD", currentDirectory);
                                }
                                dirEntries.Clear();
                                break;
                            }
                        case 3:  // disconnect from server
                            {
                                // A QUIT error is stored as the event error instead of being
                                // thrown. The connection is closed in every case, after cZ() when
                                // StopSSLBeforeDisconnecting is on and ldv is 3.
                                if (((IConnectionControl)this).nm()) {
                                    try {
                                        try {
                                            SendCommand("QUIT");
                                        } catch (EngineException2 quitError) {
                                            if (quitError.S() == 301) {
                                                // do a hard disconnect.
                                                OnTrail(2, "Forcing disconnection from FTP server.");
                                            }
                                            this.StoreEventError(quitError);
                                        } 
                                    } finally {
                                        if ((stopSslBeforeDisconnecting) && (ldv == 3)) {
                                            cZ();
                                        }
                                        this.SetConnectionState(false); // force close of local connection immediately.
                                    }
                                }
                                break;
                            }
                        case 4:  // download
                            {
                                // An existing local file is refused with error 148 when
                                // overwriting is off, unless appending. A remote name is required
                                // (146). StartByte above 0, or AppendToLocalFile, requires the
                                // local file to exist (145). The file is opened for appending when
                                // either of those applies, and from the start otherwise.
                                if (!overwriteLocalFile && localFile != null && localFile.A() && !appendToLocalFile) {
                                    throw new EngineException2(148, "LocalFile already exists and Overwrite is False.");
                                }
                                if (remoteFileName == null || remoteFileName.Length == 0) {
                                    throw new EngineException2(146, "Please specify a remote file for download.");
                                }
                                if (localFile != null) {
                                    // allow append even if ResumeDownload = 0 and localfile already exists
                                    if (offset > 0 && !localFile.A()) {
                                        throw new EngineException2(145, "Local file does not exist and StartByte > 0");
                                    }
                                    if (appendToLocalFile && !localFile.A()) {
                                        throw new EngineException2(145, "Local file does not exist and AppendToLocalFile=True");
                                    }
                                    downloadStream = new ReadThrottleStream(new FileWriteStream(localFile, (offset > 0 || appendToLocalFile)));
                                    closeStreams = true;
                                } else {
                                    downloadStream = lbf;
                                }
                                // lbj[1] is the download total used for the percentage. It is set
                                // from the SIZE reply with CalculatePercentDone on, and stays 0
                                // when SIZE is refused, since that EngineException2 is caught.
                                lbj[1].m = 0;
                                if (calculatePercentDone) {
                                    try {
                                        this.SendCommand("SIZE", remoteFileName);
                                        lbj[1].m = long.Parse(ByteArrayHelper.SJ(base.a, 4));
                                    } catch (EngineException2) {
                                    }
                                }
                                // The value passed to SetBoundPort differs per action: 3 for a
                                // download with a stream, 1 for one without, 2 for uploads, 4 for
                                // NLST, 5 for LIST and 6 for MLSD. It is set back to 0 after every
                                // action.
                                dataConnection.SetBoundPort((downloadStream != null ? 3 : 1));
                                OpenDataConnection();
                                dataConnection.SetSink(downloadStream);
                                // REST precedes RETR only when StartByte is other than "0". The
                                // loop then calls sR() until ListenLoop() returns 0.
                                if (startByte.Length > 0 && !startByte.Equals("0")) {
                                    this.SendCommand("REST", startByte);
                                }
                                this.SendCommand("RETR", remoteFileName);
                                while (dataConnection.ListenLoop() != 0) {
                                    sR();
                                }
                                break;
                            }
                        case 5: // upload by name
                        case 12: // append to file
                        case 13: // upload unique
                            {
                                // A remote name is required except for STOU (146), and either a
                                // local file or an lbb stream is needed (145). lbb is used in
                                // preference to the local file.
                                if (action != 13 && (remoteFileName == null || remoteFileName.Length == 0)) {
                                    throw new EngineException2(146, "Please specify a remote file for upload.");
                                }
                                if (localFile == null && lbb == null) {
                                    throw new EngineException2(145, "Please specify a local file for upload.");
                                }
                                uploadStream = lbb;
                                lbj[1].m = 0;
                                if (uploadStream == null) {
                                    uploadStream = new WriteStream(new FileReadStream(localFile));
                                    closeStreams = true;
                                    // lbj[0] is the upload total: localFile.j() for a file, or
                                    // lbb's nc() for a stream. An IOException from nc() leaves it
                                    // at 0.
                                    if (calculatePercentDone) {
                                        lbj[0].m = localFile.j();
                                    }
                                } else if (calculatePercentDone) {
                                    try {
                                        lbj[0].m = ((MessageStream)lbb).nc();
                                    } catch (System.IO.IOException) {
                                    }
                                }

                                // A nonzero StartByte moves the upload source forward with Ia
                                // before sending. REST with the same number then tells the server
                                // where to resume.
                                if (offset != 0) {
                                    uploadStream.Ia(offset);
                                }
                                dataConnection.SetBoundPort(2);

                                OpenDataConnection();
                                dataConnection.SetSource(uploadStream);
                                if (startByte.Length > 0 && !startByte.Equals("0")) {
                                    this.SendCommand("REST", startByte);
                                }
                                switch (action) {
                                    case 5:
                                        this.SendCommand("STOR", remoteFileName);
                                        break;
                                    case 12:
                                        this.SendCommand("APPE", remoteFileName);
                                        break;
                                    case 13:
                                        this.SendCommand("STOU", remoteFileName);
                                        break;
                                }
                                while (dataConnection.ListenLoop() != 0) {
                                    sR();
                                }
                                break;
                            }
                        case 6:  // delete file
                            {
                                this.SendCommand("DELE", remoteFileName);
                                break;
                            }
                        case 7:  // rename file
                            {
                                this.SendCommand("RNFR", remoteFileName);
                                this.SendCommand("RNTO", newFileName);
                                break;
                            }
                        case 8:  // file list
                            {
                                dirEntries.Clear();
                                // With UseMLST on and UseMLSD off, one MLST reply replaces a data
                                // transfer. Its fact line sits inside the multiline reply with a
                                // leading space, which is removed along with the trailing CRLF
                                // before it is parsed as listType 6. For ' type=file;size=10;
                                // a.txt' this gives a file named a.txt of size 10.
                                if (this.useMlst && !useMlsd) {  // Retrieve a response using MLST for one entry
                                    this.SendCommand("MLST", (applyFileMaskLocally) ? "" : remoteFileName);
                                    if (multilineResponse.Length > 3 && multilineResponse[0] == ' ')
                                    {
                                        this.ParseListLine((ByteArrayHelper.Dx(multilineResponse, 1, multilineResponse.Length - "\r\n".Length)), 6);
                                    }
                                } else {
                                    // Otherwise a data connection carries the listing, MLSD when
                                    // UseMLSD is on and NLST when it is off. With
                                    // ApplyFileMaskLocally the argument is left empty and names
                                    // are filtered in ParseListLine.
                                    dataConnection.SetBoundPort((useMlsd ? 6 : 4));
                                    OpenDataConnection();
                                    this.SendCommand((useMlsd ? "MLSD" : "NLST"), (applyFileMaskLocally) ? "" : remoteFileName);
                                    while (dataConnection.ListenLoop() != 0) {
                                        sR();
                                    }
                                }
                                break;
                            }
                        case 9:  // dir list
                            {
                                dirEntries.Clear();
                                if (this.useMlst && !useMlsd) {  // Retrieve a response using MLST for one entry
                                    this.SendCommand("MLST", (applyFileMaskLocally) ? "" : remoteFileName);
                                    if (multilineResponse.Length > 3 && multilineResponse[0] == ' ')
                                    {
                                        this.ParseListLine((ByteArrayHelper.Dx(multilineResponse, 1, multilineResponse.Length - "\r\n".Length)), 6);
                                    }
                                } else {
                                    // Same steps as the name list, with LIST in place of NLST.
                                    dataConnection.SetBoundPort((useMlsd ? 6 : 5));
                                    OpenDataConnection();
                                    this.SendCommand((useMlsd ? "MLSD" : "LIST"), (applyFileMaskLocally) ? "" : remoteFileName);
                                    while (dataConnection.ListenLoop() != 0) {
                                        sR();
                                    }
                                }
                                break;
                            }
                        case 10:  // make dir
                            {
                                this.SendCommand("MKD", remoteFileName);
                                break;
                            }
                        case 11:  // del dir
                            {
                                this.SendCommand("RMD", remoteFileName);
                                break;
                            }
                        case 14: // transfer type A
                            {
                                // These cases store transferType themselves, only after TYPE has
                                // succeeded.
                                this.SendCommand("TYPE", "A");
                                transferType = 1;
                                break;
                            }
                        case 15:  // transfer type I
                            {
                                this.SendCommand("TYPE", "I");
                                transferType = 2;
                                break;
                            }
                        case 18:  // file size
                            {
                                // SIZE and MDTM only send the command. FetchRemoteFileSize and
                                // FetchRemoteFileTime read the result from base.a afterwards.
                                this.SendCommand("SIZE", remoteFileName);
                                break;
                            }
                        case 19:  // last modified
                            {
                                this.SendCommand("MDTM", remoteFileName);
                                break;
                            }
                        case 20: // use mode z
                            {
                                this.SendCommand("MODE", "Z");
                                break;
                            }
                        case 21: // use Stream Mode.
                            {
                                this.SendCommand("MODE", "S");
                                break;
                            }
                        case 22: // compression level
                            {
                                this.SendCommand("OPTS MODE Z LEVEL", modeZLevel.ToString() ?? "");
                                break;
                            }
                        case 17:  // send raw
                            {
                                // The raw command's reply accepts 1xx as final when
                                // SingleLineCommandResponse is on. Without command text, only a
                                // reply is read.
                                if (customCommand != null && customCommand.Length > 0) {
                                    SendCommand(customCommand, (string)null, singleLineCommandResponse);
                                } else {
                                    ReadResponse(singleLineCommandResponse);
                                }
                                break;
                            }
                    }
                }
            } catch (System.IO.IOException ioError) {
                string message = "Could not open LocalFile: " + EngineException2.S(ioError);
                error = new EngineException2(303, message);
            } catch (EngineException2 engineError) {
                error = new EngineException2(engineError);
            } catch (System.Exception unknownError) {
                string message = "Unknown error: " + EngineException2.S(unknownError);
                error = new EngineException2(unknownError, 0, message);
            }
            if (error == null) {
                error = ((ISyncRootProvider)this).V();
            }
            this.StoreEventError(null);
            // Clean-up drains the data connection while qf() is true, calls i(false, false) and
            // Stop, then loops on ListenLoop until 0. A failure here counts only when there was no
            // earlier error.
            try {  // clean up
                try {
                    lock (mpn) {
                        while (dataConnection.qf()) {
                            sR();
                        }
                        dataConnection.i(false, false);
                        dataConnection.Stop();
                        while (dataConnection.ListenLoop() != 0) {
                            sR();
                        }
                    }
                } catch (System.Exception cleanupError) {
                    if (error == null) {
                        error = new EngineException2(cleanupError);
                    }
                }
            } finally {
                // Streams are closed only when closeStreams is set, so a caller-supplied stream
                // stays open unless lcp was set. Close errors are ignored.
                if ((downloadStream != null & closeStreams)) {
                    try {
                        downloadStream.nR();
                    } catch (System.IO.IOException) {
                    }
                    downloadStream = null;
                }
                try {
                    if ((uploadStream != null & closeStreams)) {
                        uploadStream.nR();
                    }
                    uploadStream = null;
                } catch ( System.Exception ) {
                }
                try {
                    // After a download with PreserveFileTime, the MDTM time is parsed as
                    // yyyyMMddHHmmss plus up to three fraction digits. The local file time is then
                    // set in milliseconds since the start of 1970, with the fraction added. A time
                    // that is not 14 digits long is skipped.
                    if (action == 4 && localFile != null && preserveFileTime) {
                        this.SendCommand("MDTM", remoteFileName);
                        string time = ByteArrayHelper.SJ(base.a, 4);
                        int dot = time.IndexOf(".", System.StringComparison.Ordinal);
                        int fraction = 0;
                        if (dot > 0) {
                            fraction = int.Parse(ByteArrayHelper.SJ(time, dot + 1).PadRight(3, '0').Substring(0, 3));
                            time = ByteArrayHelper.Dx(time, 0, dot);
                        }
                        // pDateTime is valid
                        if (time.Length == 14) {
                            System.DateTime modified = System.DateTime.ParseExact(time, "yyyyMMddHHmmss", null);
                            localFile.S((long)(modified.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + fraction));
                        }
                    }
                    // After an upload by name (action 5 only, not append or unique), localFile.C()
                    // is formatted by DateFormatter2.w and sent with MFMT, accepting 1xx. Failures
                    // in this block are reported with OnError 142 and never fail the action.
                    if (action == 5 && localFile != null && preserveFileTime) {
                        long fileTime = localFile.C();

                        DateFormatter2 formatter = new DateFormatter2(fileTime);
                        string timeText = formatter.w("");
                        SendCommandCore("MFMT", timeText + " " + remoteFileName, true, true);
                    }
                } catch (System.Exception timeError) {
                    OnError(142, "Failed to preserve file time. Error: " + EngineException2.S(timeError));
                }

            }
            if (error != null) {
                if (action == 4 && localFile != null && localFile.j() == 0) {
                    localFile.r(); // delete zero byte file.
                }
                // Error 301 gets a new message: Interrupted. when nm() is still true, and Timeout.
                // when it is not.
                if (error.S() == 301) {
                    string message = ((IConnectionControl)this).nm() ? "Interrupted." : "Timeout.";
                    error = new EngineException2(error, error.S(), message);
                }
            }
            if (error == null) {
                error = ((ISyncRootProvider)this).V();
            }
            this.StoreEventError(null);
            try {  // wrap up
                try {
                    // When responseRead is false and nm() is true, the outstanding reply is read
                    // so that the next command does not see it. It throws only when there is no
                    // error yet.
                    if (!responseRead && ((IConnectionControl)this).nm()) {
                        ReadResponseLines(false, (error == null));
                    }
                } catch (System.Exception wrapUpError) {
                    if (error == null) {
                        error = new EngineException2(wrapUpError);
                    }
                }
            } finally {
                // Always runs: sk(), then IgnorableErrors is emptied and the bound-port value and
                // currentAction go back to 0. This leaves the session idle for the next call.
                sk();
                this.ignorableErrors = new string[0];
                dataConnection.SetBoundPort(0);
                this.currentAction = 0;
            }
            // A connect that failed after the connection opened closes it, so the next action
            // starts a fresh connect.
            if (error != null && action == 2 && ((IConnectionControl)this).nm()) {
                this.SetConnectionState(false); // force close of local connection immediately. for to late reply on quit. 
            }
            this.StoreEventError(error);
            ((ISyncRootProvider)this).i();
        }
        /// <summary>
        /// Returns the live list, not a copy. The next listing or directory change clears it, and
        /// ResetDefaults replaces it.
        /// </summary>
        public DirEntryList2 GetDirectoryEntries() {
            return dirEntries;
        }
        /// <summary>
        /// Turns one listing line into a directory entry. Lines starting with an IgnoreEntries
        /// prefix, compared case-insensitively, are dropped. With CheckTotalEntry on, so are lines
        /// starting with total. listType 4 takes the whole line as the name, and 6 reads MLSD
        /// facts. Other types try the custom regex, DirEntryFormat, then the Unix, Windows and VMS
        /// patterns, and a line none of them matches gives an entry with an empty name. Any
        /// exception adds the raw line as a file of size 0.
        /// </summary>
        public void ParseListLine(string line, int listType) {
            // try to see if this line is in the IgnoreEntries list
            for (int i = 0; i < (int)this.ignoreEntries.Length; i++) {
                if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(this.ignoreEntries[i].ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal)) {
                    return;
                }
            }
            try {
                if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", System.StringComparison.Ordinal)
                     && checkTotalEntry) {
                    return;
                }

                string name = "";
                string modified = "";
                long size = 0;
                bool isDir = false;
                DirEntryParser match = null;

                if (listType == 4) {
                    name = line;
                } else if (listType == 6) {  // MLSD format.  
                    string rest = line;
                    int separator = -1;
                    // Facts are key=value pairs, each ended by ';'. They are read until the rest
                    // starts with a space or has no ';' left, and what follows that first
                    // character is the name. Keys and values are lower-cased: type=dir marks a
                    // directory, modify gives the time text, size the length, and others are
                    // ignored. So type=dir;size=0; pub gives the directory pub.
                    do {
                        separator = rest.IndexOf(";", System.StringComparison.Ordinal);
                        if (separator < 0 || rest[0] == ' ') {
                            name = ByteArrayHelper.SJ(rest, " ".Length);
                            break;
                        } else {
                            string fact = ByteArrayHelper.Dx(rest, 0, separator);
                            rest = ByteArrayHelper.SJ(rest, separator + ";".Length);
                            int equalsIndex = fact.IndexOf("=", System.StringComparison.Ordinal);
                            if (equalsIndex > 0) {
                                string key = ByteArrayHelper.Dx(fact, 0, equalsIndex);
                                string value = ByteArrayHelper.SJ(fact, equalsIndex + "=".Length);
                                key = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                                value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                                if (key.Equals("type")) {
                                    isDir = value.Equals("dir");
                                } else if (key.Equals("modify")) {
                                    modified = value;
                                } else if (key.Equals("size")) {
                                    size = long.Parse(value);
                                }
                            }
                        }
                    } while (!(separator < 0));
                } else if (dirEntryRegex != null && (match = dirEntryRegex.vI(line)).q()) {
                    // Each field is read only when its group number is not -1. Commas in the size
                    // are removed through ListRegex.T before it is parsed.
                    if (dirGroup != -1) {
                        isDir = match.q(dirGroup).Equals(dirFlag);
                    }
                    if (sizeGroup != -1) {
                        string sizeText = match.q(sizeGroup);
                        if (sizeText != null && sizeText.Length > 0) {
                            size = long.Parse(ListRegex.T(sizeText, ",", ""));
                        }
                    }
                    if (dateGroup != -1) {
                        modified = match.q(dateGroup);
                    }
                    if (nameGroup != -1) {
                        name = match.q(nameGroup);
                    }
                } else if (dirEntryFormat != null) {
                    dirEntryFormat.ParseFileInfo(line);
                    isDir = dirEntryFormat.IsValid();
                    size = dirEntryFormat.GetSize();
                    modified = dirEntryFormat.GetTimes();
                    name = dirEntryFormat.GetName();
                } else if ((match = unixPattern.vI(line)).q()) {
                    // Unix
                    isDir = ByteArrayHelper.Sx(match.q(1), "d");
                    size = long.Parse(match.q(2));
                    modified = match.q(3);
                    name = match.q(4);
                } else if ((match = windowsPattern.vI(line)).q()) {
                    // Windows
                    modified = match.q(1);
                    // <DIR> in group 2 marks a directory with size 0. Otherwise group 2 is the
                    // size with its commas removed.
                    isDir = ByteArrayHelper.Sx(match.q(2), "<DIR>");
                    if (!isDir) {
                        size = long.Parse(ListRegex.T(match.q(2), ",", ""));
                    }
                    name = match.q(3);
                } else if ((match = vmsPattern.vI(line)).q()) {
                    // VMS
                    name = match.q(3);
                    string sizeText = match.q(1);
                    if (sizeText != null && sizeText.Length > 0) {
                        size = long.Parse(ListRegex.T(sizeText, ",", ""));
                    }
                    modified = match.q(2);
                    isDir = false;
                }
                // Make sure the file name matches an optionally set mask
                if (applyFileMaskLocally) {
                    // The parsed name must match remoteFileName through MaskMatcher.j, because the
                    // server was sent no file name argument.
                    if (!MaskMatcher.j(name, remoteFileName, true)) return;
                }

                AddDirEntry(line, name, isDir, size, modified);
            } catch (System.Exception) {
                AddDirEntry(line, line, false, 0, "");
            }
        }
        public override void OnConnectionStatus(string connectionEvent, int statusCode, String description, String extra) {
            // Only the first three arguments reach the host; extra is not passed on.
            if (eventHost != null) {
                eventHost.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }
        public override void OnStartTransfer(int direction) {
            // A transfer event goes straight to the host when SynchronizeDIEvents is off, when kpj
            // is null, or when it is raised on kpj's thread. Otherwise it is queued, and the
            // raising thread blocks until kpj's thread has replayed it.
            if (synchronizeDiEvents && kpj != null && !(ThreadWaiter2.S() == kpj)) {
                pendingAction.QueueIndex(direction);
                this.WaitForPendingEvents();
            } else if (eventHost != null) {
                eventHost.FireStartTransfer(direction);
            }
        }
        public override void OnTransfer(int direction, long bytesTransferred, byte[] text) {
            if (synchronizeDiEvents && kpj != null && !(ThreadWaiter2.S() == kpj)) {
                pendingAction.QueueData(direction, bytesTransferred, text);
                this.WaitForPendingEvents();
            } else if (eventHost != null) {
                // The percentage comes from lbj[direction].P(bytesTransferred), and only with
                // CalculatePercentDone on. lbj[0] and lbj[1] hold the upload and download totals
                // set in PerformAction.
                eventHost.FireTransfer(direction, bytesTransferred, (calculatePercentDone ? lbj[direction].P(bytesTransferred) : 0), text);
            }
        }
        public override void OnEndTransfer(int direction) {
            if (synchronizeDiEvents && kpj != null && !(ThreadWaiter2.S() == kpj)) {
                pendingAction.QueueEnd(direction);
                this.WaitForPendingEvents();
            } else if (eventHost != null) {
                eventHost.FireEndTransfer(direction);
            }
        }
        public override void OnError(int errorCode, string description) {
            if (eventHost != null) {
                eventHost.FireError(errorCode, description);
            }
        }
        public override void OnTrail(int direction, string message) {
            if (eventHost != null) {
                eventHost.FirePITrail(direction, message);
            }
        }
        /// <summary>
        /// Queued like the transfer events when raised off kpj's thread. Otherwise the entry is
        /// stored while below MaxDirEntries: -1 is unlimited, and with a cap of 3 the fourth and
        /// later entries are not stored. A DirList event fires for every entry, stored or not.
        /// </summary>
        public void AddDirEntry(string rawEntry, string fileName, bool isDir, long fileSize, string fileTime) {
            if (synchronizeDiEvents && kpj != null && !(ThreadWaiter2.S() == kpj)) {
                pendingAction.QueueSegment(rawEntry, fileName, isDir, fileSize, fileTime);
                this.WaitForPendingEvents();
            } else {
                if ((maxDirEntries == -1 || (maxDirEntries > 0 && (dirEntries.Count < maxDirEntries)))) {
                    DirEntry entry = new DirEntry(rawEntry, fileName, isDir, false, fileSize, fileTime);
                    dirEntries.Add(entry);
                }
                if (eventHost != null) {
                    eventHost.FireDirList(rawEntry, fileName, isDir, fileSize, fileTime);
                }
            }
        }
    }
}
