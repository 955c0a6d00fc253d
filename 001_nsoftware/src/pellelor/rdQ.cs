namespace pellelor {
    using System;
    using System.Security;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Reset and ResetSettings set the fields back to the defaults declared here. A new field that
    /// needs a default after action 24 must also be assigned in one of those two methods.
    /// </summary>
    internal sealed class rdQ : rZp {
        /// <summary>
        /// When true, action 2 sends CCC and calls Xm() after login. Turning it on through h(true)
        /// also passes GracefullyShutDownSSL=true to gj.
        /// </summary>
        private bool useClearCommandChannel = false;
        private bool useClearDataChannel = false;
        private bool useAuthSsl = false;
        /// <summary>
        /// Lets action 2 send PBSZ 0 and PROT P when Xy() is 1, or when Xy() is 0 and the port is
        /// not 21. These are the same cases in which Negotiate calls Xg() before the banner.
        /// </summary>
        private bool useProtWhenImplicit = true;
        /// <summary>
        /// Read by action 3: when this is set and vzy equals 3, Xm() runs before Fo(false) closes
        /// the connection.
        /// </summary>
        private bool stopSslBeforeDisconnecting = false;
        private bool disconnectDataWhenSslComplete = false;
        private bool reuseSslSessionInData = true;
        /// <summary>
        /// Read in OpenDataConnection through s(), together with dataChannel.Xw(), to decide
        /// whether the data channel's oX gets the control host.
        /// </summary>
        private bool reuseCommandSslSessionInData = true;
        /// <summary>
        /// Sent exactly as given by action 17. When it is empty, action 17 sends nothing and only
        /// reads one reply.
        /// </summary>
        private string rawCommand = "";
        private rdg dataChannel = null;
        /// <summary>
        /// Number of the action Perform is running, or 0 when idle. While it is non-zero, Fs throws
        /// and Perform accepts only actions 0 and 1.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// A value of 1 makes action 2 send TYPE A, and 2 makes it send TYPE I. Any other value
        /// sends no TYPE command.
        /// </summary>
        internal int vpb = 0;
        /// <summary>
        /// Start offset kept as decimal text and parsed with long.Parse in Perform. Any value other
        /// than "0" sends REST before RETR, STOR, APPE or STOU.
        /// </summary>
        private string startByte = "0";
        /// <summary>
        /// Prefixes compared case-insensitively against the start of each listing line in Y. A
        /// matching line is dropped before any parsing.
        /// </summary>
        private string[] ignoredEntries = new string[0];
        /// <summary>
        /// Three-character reply codes that ReadReply will not turn into an exception. Perform
        /// empties this list in the cleanup of each action that reaches it, so a setting covers
        /// only the next action.
        /// </summary>
        private string[] ignorableErrors = new string[0];
        /// <summary>
        /// When set, Login skips reply lines that do not begin with a digit while waiting for the
        /// reply to USER.
        /// </summary>
        private bool multilineBanner = false;
        private bool passive = false;
        private string user = "";
        private string proxyUser = "";
        /// <summary>
        /// Together with proxyType 1 and a non-empty proxyUser, this password is sent after the
        /// second USER in Login.
        /// </summary>
        private string proxyPassword = "";
        /// <summary>
        /// Only the value 1 is tested here: it adds a second USER/PASS exchange with proxyUser and
        /// proxyPassword after the main login.
        /// </summary>
        private int proxyType = 0;
        private string password = "";
        private string account = "";
        /// <summary>
        /// Set at the end of Login. Action 2 clears it before Fo(true) and calls Login itself when
        /// Negotiate did not log in, as on the AUTH SSL and plain paths.
        /// </summary>
        private bool loggedIn = false;
        private string remotePath = "";
        private string remoteFile = "";
        /// <summary>
        /// Argument of RNTO in action 7; RNFR uses remoteFile.
        /// </summary>
        private string renameTarget = "";
        /// <summary>
        /// For action 17, makes ReadReply stop at a 1xx reply instead of waiting for the final one.
        /// </summary>
        private bool singleLineResponse = false;
        /// <summary>
        /// SendCommand clears this and ReadReply sets it. Perform reads one more reply at the end
        /// of an action while it is still false and ge() is true.
        /// </summary>
        private bool responseRead = false;
        private bool overwrite = true;
        /// <summary>
        /// Lets a download write onto an existing local file even when overwrite is false. The
        /// local file must then already exist.
        /// </summary>
        private bool appendToLocalFile = false;
        private bool useEpsv = false;
        private bool useEprt = false;
        /// <summary>
        /// In passive mode, OpenDataConnection calls ml() until the data channel's ge() is true,
        /// and only then returns so the transfer command is sent.
        /// </summary>
        private bool blockConnectOnPasv = false;
        /// <summary>
        /// Used only for PASV when autoSelectDataIp is off: the control host replaces the address
        /// given in the reply.
        /// </summary>
        private bool useRemoteHostForPassive = false;
        /// <summary>
        /// For PASV, SelectPassiveHost replaces a private-range reply address with the control
        /// host. EPSV replies never use it.
        /// </summary>
        private bool autoSelectDataIp = true;
        /// <summary>
        /// When non-empty, this is sent as the PORT or EPRT argument exactly as it stands. No
        /// argument is built from the data channel's local address and port.
        /// </summary>
        private string activePortAddress = "";
        /// <summary>
        /// A value of -1 keeps every listing entry and a positive value caps dirEntries at that
        /// count. A value of 0 keeps none. FireDirList is raised for each entry in all three cases.
        /// </summary>
        private int maxDirEntries = -1;
        /// <summary>
        /// Used by FormatFileTime for the MDTM result of lr. When it is empty, lr returns the reply
        /// digits unformatted.
        /// </summary>
        private string fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
        /// <summary>
        /// Local address put into PORT or EPRT instead of dataChannel.FQ() when it is not empty
        /// according to Hoc.AA.
        /// </summary>
        private string activeModeIp = "";
        /// <summary>
        /// Parser tried in Y after a custom DirEntryPattern and before the built-in patterns.
        /// </summary>
        private rdF dirEntryFormat = null;
        private HoS dirEntryPattern = null;
        /// <summary>
        /// Set together by Fc from one DirEntryPattern string. A group number of -1 means Y leaves
        /// that field at its default.
        /// </summary>
        private string dirEntryPatternText = "";
        private int patternSizeGroup = -1;
        private int patternTimeGroup = -1;
        private int patternNameGroup = -1;
        private int patternDirGroup = -1;
        private string patternDirValue = "";
        /// <summary>
        /// Groups: 1 is the type character, 2 the size, 3 the date with time or year, and 4 the
        /// name. A type character of d marks a directory.
        /// </summary>
        private HoS unixListPattern = new HoS("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
        /// <summary>
        /// Groups: 1 is the date and time, 2 is either &lt;DIR&gt; or a size, and 3 is the name.
        /// </summary>
        private HoS windowsListPattern = new HoS("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
        /// <summary>
        /// Groups: 1 is the size, 2 the time and 3 the name. Y reports every match as a file.
        /// </summary>
        private HoS tcpListPattern = new HoS("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
        /// <summary>
        /// Receives the Fire* calls. It stays null unless Fg was given an Hpm, and then events are
        /// dropped.
        /// </summary>
        private Hpm owner = null;
        /// <summary>
        /// Holds transfer and listing events raised when HoA.I() differs from vkf. Fr drains it
        /// when HoA.I() equals vkf, and WaitForEvents blocks until it is empty.
        /// </summary>
        private rdm eventQueue = null;
        /// <summary>
        /// When true, go, wB, gc and rF queue their event instead of calling owner directly
        /// whenever vkf is set and HoA.I() differs from it.
        /// </summary>
        private bool synchronizeDataEvents = true;
        /// <summary>
        /// Entries kept by rF under the maxDirEntries cap. It is cleared by each listing action, by
        /// a CWD, and after lg.
        /// </summary>
        private Hct dirEntries = new Hct();
        private bool calculatePercentDone = true;
        private bool preserveFileTime = false;
        private bool useModeZ = false;
        /// <summary>
        /// Compression level sent with OPTS MODE Z LEVEL; 7 is the default that ResetSettings
        /// restores.
        /// </summary>
        private int modeZLevel = 7;
        /// <summary>
        /// When set, listing actions 8 and 9 send MLSD over the data channel and parse the lines as
        /// facts (kind 6).
        /// </summary>
        private bool useMlsd = false;
        /// <summary>
        /// When set and useMlsd is not, listing sends MLST and parses the facts from the reply
        /// itself, with no data connection.
        /// </summary>
        private bool useMlst = false;
        /// <summary>
        /// When set, Y drops lines that start with "total" in any case.
        /// </summary>
        private bool checkTotalEntry = true;
        /// <summary>
        /// Lines between the opening and closing line of the latest multi-line reply, each ending
        /// in CRLF. The MLST listing reads its facts from here.
        /// </summary>
        private string multilineReply = "";
        private string virtualHostName = "";
        /// <summary>
        /// When set, listings are requested with no argument, and Y keeps only names for which
        /// HoF.W(fileName, remoteFile, true) holds.
        /// </summary>
        private bool applyFileMaskLocally = false;
        /// <summary>
        /// Passed to dataChannel.Xw before each data connection.
        /// </summary>
        private int dataLocalPort = 0;
        /// <summary>
        /// Returned through the RawDirListData option after conversion by Hoc.MI. Setting that
        /// option does not change it.
        /// </summary>
        public byte[] vqp = HoX.xxf;
        // 
        // Constructor.
        // 
        public rdQ(object target, object context) : base(target, context) {
            // Reset creates eventQueue and dataChannel, which most members then use without a null
            // check.
            this.Fg(target);
            this.Reset();
        }
        // 
        // Methods.
        // 
        public override void Fg(object target) {
            // Only an Hpm target replaces owner. Any other target keeps the previous owner and
            // still goes to base.Fg.
            if ((target is Hpm)) {
                this.owner = ((Hpm)(target));
            }
            base.Fg(target);
        }

        private void Reset() {
            this.eventQueue = new rdm(this, ((HoX)this).J);
            if (this.dataChannel != null) {
                this.dataChannel.gF(true);
                this.dataChannel = null;
            }
            // Data-channel options set through gj, such as PortRange, DILinger and
            // MaxTransferRate, live on this object. Replacing it here drops them.
            this.dataChannel = new rdg(this, ((HoX)this).J);
            this.oj(21);
            this.oc(HoX.g);
            this.jQ(true);
            this.currentAction = 0;
            this.vpb = 0;
            this.passive = false;
            this.overwrite = true;
            this.useAuthSsl = false;
            this.useProtWhenImplicit = true;
            this.useEpsv = (this.useEprt = false);
            this.blockConnectOnPasv = false;
            this.autoSelectDataIp = true;
            this.useRemoteHostForPassive = false;
            this.loggedIn = false;
            this.singleLineResponse = false;
            this.ResetSettings();
            this.FF("");
        }

        /// <summary>
        /// Disposes the data channel before the base so both connections are released together.
        /// </summary>
        public override void gF(bool disposing) {
            if ((this.dataChannel != null)) {
                this.dataChannel.Dispose();
            }
            base.gF(disposing);
        }

        /// <summary>
        /// Every URL part passes through here before it is stored. Text that Hoc.AA rejects comes
        /// back as "" without reaching HoV.
        /// </summary>
        private string DecodeUrlPart(string text) {
            if (pellelor.Hoc.AA(text)) return "";
            else {
                pellelor.HoV decoder = (new pellelor.HoV());
                decoder.x(text);
                decoder.oo();
                return decoder.op();
            }
        }

        private bool ParseUrl(string url) {
            bool secure = false;
            bool ipv6 = false;
            string userPart = "";
            string passwordPart = "";
            string host = "";
            int port = 21;
            string path = "";
            string file = "";
            string typeCode = "";
            int index = 0;
            int bracket = 0;
            try {
                url = url.Trim();
                if (url.StartsWith("ftp://", System.StringComparison.Ordinal)) {
                    url = pellelor.Hoc.MK(url, "ftp://".Length);
                    port = 21;
                }
                else if (url.StartsWith("ftps://", System.StringComparison.Ordinal)) {
                    url = pellelor.Hoc.MK(url, "ftps://".Length);
                    secure = true;
                    port = 990;
                }
                else {
                    return false;
                }
                string hostPart;
                // The text before the first '@' holds the credentials. It must split on ':' into
                // one or two parts, so "u:p" gives user u and password p, while a third part
                // rejects the URL.
                if (url.Contains("@")) {
                    index = url.IndexOf("@", System.StringComparison.Ordinal);
                    string credentials = pellelor.Hoc.T(url, 0, index);
                    url = pellelor.Hoc.MK(url, index + 1).Trim();
                    string[] parts = pellelor.Hoc.MA(credentials, ":");
                    if (((parts.Length != 2) && (parts.Length != 1))) return false;
                    userPart = parts[0];
                    passwordPart = ((parts.Length > 1) ? parts[1] : "");
                }
                // The host part runs up to the first '/', or to the end when there is none. The
                // remaining text keeps its leading '/' for the path split below.
                index = url.IndexOf("/", System.StringComparison.Ordinal);
                if ((index < 0)) index = url.Length;
                hostPart = pellelor.Hoc.T(url, 0, index);
                url = pellelor.Hoc.MK(url, index);
                // A port is read only from a ':' that comes after the last ']'. The colons inside
                // a bracketed IPv6 literal are therefore never taken as a port. A non-numeric port
                // fails in int.Parse and ends in the catch.
                index = hostPart.LastIndexOf(":", System.StringComparison.Ordinal);
                bracket = hostPart.LastIndexOf("]", System.StringComparison.Ordinal);
                if (((index > 0) && (index > bracket))) {
                    string portText = pellelor.Hoc.MK(hostPart, index + 1);
                    hostPart = pellelor.Hoc.T(hostPart, 0, index);
                    port = int.Parse(portText);
                }
                hostPart = hostPart.Trim();
                // Brackets are removed and the IPv6 flag is set; jw receives it after parsing.
                if ((hostPart.StartsWith("[", System.StringComparison.Ordinal) && hostPart.EndsWith("]", System.StringComparison.Ordinal))) {
                    host = pellelor.Hoc.T(hostPart, 1, (hostPart.Length - 1));
                    ipv6 = true;
                }
                else {
                    host = hostPart;
                }
                // An optional ";type=X" suffix must read "type" then "=", otherwise the whole URL
                // is rejected. Text from '+' on is dropped and the code is lowercased, so
                // ";type=I+x" yields "i".
                if (url.Contains(";")) {
                    index = url.LastIndexOf(";", System.StringComparison.Ordinal);
                    typeCode = pellelor.Hoc.MK(url, index + 1).Trim();
                    url = pellelor.Hoc.T(url, 0, index).Trim();
                    if (typeCode.StartsWith("type", System.StringComparison.Ordinal)) typeCode = pellelor.Hoc.MK(typeCode, 4).Trim();
                    else return false;
                    if (typeCode.StartsWith("=", System.StringComparison.Ordinal)) typeCode = pellelor.Hoc.MK(typeCode, 1).Trim();
                    else return false;
                    index = typeCode.IndexOf("+", System.StringComparison.Ordinal);
                    if ((index >= 0)) typeCode = pellelor.Hoc.T(typeCode, 0, index);
                    typeCode = typeCode.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                }
                // With no '/', path and file stay empty. A lone leading '/' gives path "/".
                // Otherwise everything before the last '/' is the path, so "/pub/a.txt" splits
                // into "/pub" and "a.txt".
                index = url.LastIndexOf("/", System.StringComparison.Ordinal);
                if ((index == 0)) {
                    path = "/";
                    file = pellelor.Hoc.MK(url, 1);
                }
                else if ((index > 0)) {
                    path = pellelor.Hoc.T(url, 0, index);
                    file = pellelor.Hoc.MK(url, (index + 1));
                }
            }
            catch (System.Exception) {
                return false;
            }
            // Values are applied only after a full parse. User and password replace the current
            // ones only when they are non-empty after decoding. base.FF then stores the bare host
            // in place of the whole URL.
            this.jw(ipv6);
            this.jo(secure);
            if ((!pellelor.Hoc.AA(this.DecodeUrlPart(userPart)))) this.FU(this.DecodeUrlPart(userPart));
            if ((!pellelor.Hoc.AA(this.DecodeUrlPart(passwordPart)))) this.FM(this.DecodeUrlPart(passwordPart));
            base.FF(this.DecodeUrlPart(host));
            this.oj(port);
            this.Fs(this.DecodeUrlPart(path));
            this.FT(this.DecodeUrlPart(file));
            if (typeCode.Equals("i")) this.VE(2);
            return true;
        }

        /// <summary>
        /// A plain host name stays stored as given, because ParseUrl returns false for it. A URL is
        /// first stored whole, then ParseUrl replaces it with its host part and sets credentials,
        /// port, path and file.
        /// </summary>
        public override void FF(string value) {
            base.FF(value);
            this.ParseUrl(value);
        }

        public void h(bool value) {
            this.useClearCommandChannel = value;
            if (value) {
                this.gj("GracefullyShutDownSSL=true");
            }
        }

        public bool k() {
            return this.useClearCommandChannel;
        }

        public void Y(bool value) {
            this.useClearDataChannel = value;
        }

        public bool I() {
            return this.useClearDataChannel;
        }

        public void q(bool value) {
            this.useAuthSsl = value;
        }

        public bool n() {
            return this.useAuthSsl;
        }

        public bool f() {
            return this.disconnectDataWhenSslComplete;
        }

        public void D(bool value) {
            this.disconnectDataWhenSslComplete = value;
        }

        public bool P() {
            return this.reuseSslSessionInData;
        }

        public void a(bool value) {
            this.reuseSslSessionInData = value;
        }

        public bool s() {
            return this.reuseCommandSslSessionInData;
        }

        public void x(bool value) {
            this.reuseCommandSslSessionInData = value;
        }

        /// <summary>
        /// Goes through Fs, which throws while an action runs and sends CWD (or CDUP) at once when
        /// ge() is true.
        /// </summary>
        public void P(string value) {
            this.Fs(value);
        }

        /// <summary>
        /// Goes through lb, which sends PWD and refreshes remotePath only when ge() is true.
        /// </summary>
        public string b() {
            return this.lb();
        }

        public void M(int value) {
            this.VE(value);
        }

        /// <summary>
        /// Wrappers that return 0, "" or false instead of throwing when SIZE, MDTM or the existence
        /// check fails.
        /// </summary>
        public long W() {
            return this.lZ();
        }

        public string lt() {
            return this.lW();
        }

        public bool ll() {
            return this.lg();
        }

        /// <summary>
        /// Action 24 restores all defaults through Reset. Perform throws a busy error instead when
        /// ge() is true.
        /// </summary>
        public override void mr() {
            this.Perform(24);
        }

        /// <summary>
        /// Action 1 interrupts a running action and waits for it to finish. With nothing running it
        /// returns at once.
        /// </summary>
        public void lH() {
            this.Perform(1);
        }

        /// <summary>
        /// Action 12 uploads with APPE; action 13 (lk) uses STOU and is the only upload that works
        /// without remoteFile.
        /// </summary>
        public void lj() {
            this.Perform(12);
        }

        /// <summary>
        /// remoteFile is set first because action 6 sends DELE with it. The file name therefore
        /// stays set for later actions.
        /// </summary>
        public void n(string value) {
            this.FT(value);
            this.Perform(6);
        }

        /// <summary>
        /// Action 4 downloads remoteFile with RETR into the local file or base.M.
        /// </summary>
        public void lX() {
            this.Perform(4);
        }

        public override void mm() {
            this.mg();
        }

        /// <summary>
        /// Action 8 lists with NLST, so Y takes each line as a bare name. Action 9 (la) uses LIST,
        /// and both switch to MLSD or MLST when those options are set.
        /// </summary>
        public void lm() {
            this.Perform(8);
        }

        public void la() {
            this.Perform(9);
        }

        /// <summary>
        /// Action 3 sends QUIT and then closes the connection with Fo(false), even when QUIT fails.
        /// </summary>
        public void lQ() {
            this.Perform(3);
        }

        /// <summary>
        /// Action 2 connects, logs in and sends the session setup commands.
        /// </summary>
        public void lc() {
            this.Perform(2);
        }

        /// <summary>
        /// Sets remoteFile, then action 10 sends MKD with it; T below does the same with RMD
        /// (action 11).
        /// </summary>
        public void s(string value) {
            this.FT(value);
            this.Perform(10);
        }

        public void T(string value) {
            this.FT(value);
            this.Perform(11);
        }

        /// <summary>
        /// RNFR uses remoteFile, which must already be set; RNTO uses this value.
        /// </summary>
        public void z(string value) {
            this.renameTarget = value;
            this.Perform(7);
        }

        public void lk() {
            this.Perform(13);
        }

        public void lI() {
            // Action 5 uploads with STOR from base.J or the local file.
            this.Perform(5);
        }

        /// <summary>
        /// Clearing vxu when a stream is given means Perform creates no Hcy, so the next transfer
        /// uses base.M for downloads or base.J for uploads.
        /// </summary>
        public void FR(pellelor.HcA stream) {
            this.I(stream);
            if ((stream != null)) {
                this.vxu = "";
            }
        }

        public void FE(pellelor.HcA stream) {
            this.a(stream);
            if ((stream != null)) {
                this.vxu = "";
            }
        }

        /// <summary>
        /// Action 17 sends the text as one command line and reads its reply. Empty text only reads
        /// one reply.
        /// </summary>
        public void Fh(string value) {
            this.rawCommand = ((value != null) ? value : "");
            this.Perform(17);
        }

        /// <summary>
        /// Does nothing when ge() is already true. Otherwise it connects and runs Negotiate, but
        /// does not log in; action 2 handles login.
        /// </summary>
        public override void gl() {
            if (!this.ge()) {
                this.pN(2, ("Connecting to FTP server at " + (this.jy() + (":" + this.jt().ToString()) + ".")));
                this.lr(true);
                this.Negotiate();
            }
        }

        /// <summary>
        /// Named settings get or set the value: when option.h() holds, the current value comes back
        /// as text, and otherwise the option's value is stored and "" is returned. Names not
        /// matched here go to base.gj, so adding a name above a base name shadows it.
        /// </summary>
        protected internal override string gj(pellelor.Hoj option) {
            // Two names for the same blockConnectOnPasv setting.
            if ((option.a("BlockConnectOnPASV") || option.a("ConnectDIFirst"))) {
                if (option.h()) {
                    return this.GetBlockConnectOnPasv().ToString();
                }
                this.SetBlockConnectOnPasv(option.a());
            }
            else if (option.a("MultilineBanner")) {
                if (option.h()) {
                    return this.multilineBanner.ToString();
                }
                this.multilineBanner = option.a();
            }
            else if (option.a("FTPProxyType")) {
                if (option.h()) {
                    return this.proxyType.ToString();
                }
                // Only the value 1 changes Login; any other number adds no proxy exchange.
                this.proxyType = option.x();
            }
            else if (option.a("FTPProxyUser")) {
                if (option.h()) {
                    return this.proxyUser;
                }
                this.proxyUser = option.D();
            }
            else if (option.a("FTPProxyPassword")) {
                if (option.h()) {
                    return this.proxyPassword;
                }
                this.proxyPassword = option.D();
            }
            else if (option.a("PortRange")) {
                if (option.h()) {
                    return this.dataChannel.O();
                }
                this.dataChannel.E(option.D());
            }
            else if (option.a("PortRangeLastPort")) {
                if (option.h()) {
                    return this.dataChannel.x().ToString();
                }
                this.dataChannel.h(option.x());
            }
            else if (option.a("UseRemoteHostAddressForPassive")) {
                if (option.h()) {
                    return this.useRemoteHostForPassive.ToString();
                }
                this.useRemoteHostForPassive = option.a();
            }
            else if (option.a("ActiveModePORTAddress")) {
                if (option.h()) {
                    return this.activePortAddress;
                }
                this.activePortAddress = option.q();
            }
            else if (option.a("MaxDirEntries")) {
                if (option.h()) {
                    return this.maxDirEntries.ToString();
                }
                this.maxDirEntries = option.x();
            }
            else if ((option.a("UseClearChannel") || option.a("UseClearCommandChannel"))) {
                if (option.h()) {
                    return this.k().ToString();
                }
                this.h(option.a());
            }
            else if (option.a("UseClearDataChannel")) {
                if (option.h()) {
                    return this.I().ToString();
                }
                this.Y(option.a());
            }
            else if (option.a("IgnorableErrors")) {
                if (option.h()) {
                    return pellelor.Hoc.ML(this.ignorableErrors, ",");
                }
                this.ignorableErrors = pellelor.Hoc.MA(option.q(), ",");
            }
            else if (option.a("IgnoreDISSLHandshakeErrors")) {
                if (option.h()) {
                    return false.ToString();
                }
            }
            else if (option.a("StopSSLBeforeDisconnecting")) {
                if (option.h()) {
                    return this.stopSslBeforeDisconnecting.ToString();
                }
                this.stopSslBeforeDisconnecting = option.a();
            }
            else if (option.a("")) {
                if (option.h()) {
                    return this.n().ToString();
                }
                this.q(option.a());
            }
            else if (option.a("DisconnectDIWhenSSLComplete")) {
                if (option.h()) {
                    return this.f().ToString();
                }
                this.D(option.a());
            }
            else if (option.a("ReuseSSLSessionInDI")) {
                if (option.h()) {
                    return this.P().ToString();
                }
                this.a(option.a());
            }
            else if (option.a("ReusePISSLSessionInDI")) {
                if (option.h()) {
                    return this.s().ToString();
                }
                this.x(option.a());
            }
            else if (option.a("UseProtWhenImplicit")) {
                if (option.h()) {
                    return this.useProtWhenImplicit.ToString();
                }
                this.useProtWhenImplicit = option.a();
            }
            else if (option.a("UseEPSV")) {
                if (option.h()) {
                    return this.useEpsv.ToString();
                }
                this.useEpsv = option.a();
            }
            else if (option.a("UseEPRT")) {
                if (option.h()) {
                    return this.useEprt.ToString();
                }
                this.useEprt = option.a();
            }
            else if (option.a("SingleLineCommandResponse")) {
                if (option.h()) {
                    return this.singleLineResponse.ToString();
                }
                this.singleLineResponse = option.a();
            }
            else if (option.a("DirEntryFormat")) {
                if (option.h()) {
                    return ((this.dirEntryFormat != null) ? this.dirEntryFormat.J() : "");
                }
                this.dirEntryFormat = (new rdF(option.q()));
            }
            else if (option.a("DirEntryPattern")) {
                if (option.h()) {
                    return this.lf();
                }
                this.Fc(option.q());
            }
            else if (option.a("IgnoreEntries")) {
                if (option.h()) {
                    return pellelor.Hoc.ML(this.ignoredEntries, ",");
                }
                this.ignoredEntries = pellelor.Hoc.x(option.q(), ",", true, false);
            }
            else if (option.a("CheckTotalEntry")) {
                if (option.h()) return (checkTotalEntry ? "True" : "False");
                checkTotalEntry = option.a();
            }
            else if (option.a("SynchronizeDIEvents")) {
                if (option.h()) {
                    return this.synchronizeDataEvents.ToString();
                }
                this.synchronizeDataEvents = option.a();
            }
            else if (option.a("CalculatePercentDone")) {
                if (option.h()) {
                    return this.lU().ToString();
                }
                this.FY(option.a());
            }
            else if (option.a("PreserveFileTime")) {
                if (option.h()) {
                    return this.lo().ToString();
                }
                this.Fq(option.a());
            }
            else if (option.a("FileTimeFormat")) {
                if (option.h()) {
                    return this.fileTimeFormat;
                }
                this.fileTimeFormat = option.q();
            }
            else if (option.a("UseModeZ")) {
                if (option.h()) {
                    return this.Hn().ToString();
                }
                this.Vh(option.a());
            }
            else if (option.a("ModeZCompressionLevel")) {
                if (option.h()) {
                    return this.Hf().ToString();
                }
                this.VY(option.x());
            }
            else if (option.a("DILinger")) {
                if (option.h()) {
                    return this.dataChannel.jN().ToString();
                }
                this.dataChannel.ci(option.a());
            }
            else if (option.a("DILingerTime")) {
                if (option.h()) {
                    return this.dataChannel.je().ToString();
                }
                this.dataChannel.cr(option.x());
            }
            else if (option.a("DIMaxLineLength")) {
                if (option.h()) {
                    return this.dataChannel.jj().ToString();
                }
                this.dataChannel.oS(option.x());
            }
            else if (option.a("RealTimeUpload")) {
                if (option.h()) {
                    return this.dataChannel.h().ToString();
                }
                this.dataChannel.f(option.a());
            }
            else if (option.a("RealTimeUploadAgeLimit")) {
                if (option.h()) {
                    return this.dataChannel.I().ToString();
                }
                this.dataChannel.P(option.x());
            }
            else if (option.a("MaxTransferRate")) {
                if (option.h()) {
                    return this.dataChannel.oi().ToString();
                }
                this.dataChannel.ct(option.P());
            }
            else if (option.a("AppendToLocalFile")) {
                if (option.h()) return (appendToLocalFile ? "True" : "False");
                appendToLocalFile = option.a();
            }
            else if (option.a("UseMLSD")) {
                if (option.h()) return (useMlsd ? "True" : "False");
                useMlsd = option.a();
            }
            else if (option.a("UseMLST")) {
                if (option.h()) return (useMlst ? "True" : "False");
                useMlst = option.a();
            }
            else if (option.a("ActiveModeIP")) {
                if (option.h()) {
                    return this.activeModeIp;
                }
                this.activeModeIp = option.q();
            }
            else if (option.a("DILocalPort")) {
                if (option.h()) {
                    return this.dataLocalPort.ToString();
                }
                this.dataLocalPort = option.x();
            }
            else if (option.a("VirtualHostName")) {
                if (option.h()) {
                    return this.virtualHostName;
                }
                this.virtualHostName = option.q();
            }
            else if (option.a("AutoSelectDataIP")) {
                if (option.h()) return (autoSelectDataIp ? "True" : "False");
                autoSelectDataIp = option.a();
            }
            else {
                // Only reading is handled here. Setting RawDirListData ends in base.gj, because
                // the ApplyFileMaskLocally test below does not match it.
                if ((option.a("RawDirListData") && option.h())) {
                    return pellelor.Hoc.MI(this.vqp);
                }
                if (option.a("ApplyFileMaskLocally")) {
                    if (option.h()) return (this.applyFileMaskLocally ? "True" : "False");
                    applyFileMaskLocally = option.a();
                }
                else {
                    return base.gj(option);
                }
            }
            // Reached after every setter branch.
            return "";
        }

        /// <summary>
        /// A non-empty local file name clears base.J. Perform's upload prefers base.J, so a file
        /// name set after a stream replaces that stream.
        /// </summary>
        public override void Fl(string value) {
            base.Fl(value);
            if ((this.vxu.Length != 0)) {
                base.J = null;
            }
        }

        public bool lU() {
            return this.calculatePercentDone;
        }

        public void FY(bool value) {
            this.calculatePercentDone = value;
        }

        public bool lo() {
            return this.preserveFileTime;
        }

        public void Fq(bool value) {
            this.preserveFileTime = value;
        }

        private bool GetBlockConnectOnPasv() {
            return this.blockConnectOnPasv;
        }

        private void SetBlockConnectOnPasv(bool value) {
            this.blockConnectOnPasv = value;
        }

        /// <summary>
        /// Applied to the data channel and the base under the lock on J, so neither connection sees
        /// a half-applied change. Only gU checks for a null data channel.
        /// </summary>
        public override void gU(int value) {
            lock (((HoX)this).J) {
                if ((this.dataChannel != null)) {
                    this.dataChannel.gU(value);
                }
                base.gU(value);
            }
        }

        public override void FX(int value) {
            lock (((HoX)this).J) {
                base.FX(value);
                this.dataChannel.FX(value);
            }
        }

        public override void Fj(int value) {
            lock (((HoX)this).J) {
                base.Fj(value);
                this.dataChannel.Fj(value);
            }
        }

        /// <summary>
        /// Returns the per-session settings to their declared defaults. It also recreates the three
        /// built-in listing patterns and the entry list. Passive mode, overwrite, TYPE and login
        /// state are left to Reset.
        /// </summary>
        private void ResetSettings() {
            this.remoteFile = "";
            this.remotePath = "";
            this.vxu = "";
            this.account = "";
            this.password = "";
            this.user = "";
            this.calculatePercentDone = true;
            this.preserveFileTime = false;
            this.useClearCommandChannel = false;
            this.useClearDataChannel = false;
            this.stopSslBeforeDisconnecting = false;
            this.disconnectDataWhenSslComplete = false;
            this.reuseSslSessionInData = true;
            this.reuseCommandSslSessionInData = true;
            this.rawCommand = "";
            this.startByte = "0";
            this.ignoredEntries = new string[0];
            this.ignorableErrors = new string[0];
            this.multilineBanner = false;
            this.proxyUser = "";
            this.proxyPassword = "";
            this.proxyType = 0;
            this.renameTarget = "";
            this.responseRead = false;
            this.appendToLocalFile = false;
            this.activePortAddress = "";
            this.maxDirEntries = -1;
            this.fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
            this.activeModeIp = "";
            this.dirEntryFormat = null;
            this.dirEntryPattern = null;
            this.dirEntryPatternText = "";
            this.patternSizeGroup = -1;
            this.patternTimeGroup = -1;
            this.patternNameGroup = -1;
            this.patternDirGroup = -1;
            this.patternDirValue = "";
            this.unixListPattern = (new HoS("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5));
            this.windowsListPattern = (new HoS("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5));
            this.tcpListPattern = (new HoS("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5));
            this.synchronizeDataEvents = true;
            this.dirEntries = (new Hct());
            this.useModeZ = false;
            this.modeZLevel = 7;
            this.useMlsd = false;
            this.useMlst = false;
            this.checkTotalEntry = true;
            this.multilineReply = "";
            this.virtualHostName = "";
            this.dataLocalPort = 0;
            this.applyFileMaskLocally = false;
        }

        public void Fa(bool value) {
            this.overwrite = value;
        }

        public bool ln() {
            return this.overwrite;
        }

        public string lf() {
            return this.dirEntryPatternText;
        }

        /// <summary>
        /// The text before the first '|' holds four comma-separated group numbers for name, size,
        /// time and directory. The directory item may take the form N=value. For
        /// "4,2,3,1=d|pattern", a line is a directory when group 1 equals d. Fewer than four items
        /// or a non-number throws. Null or empty clears the pattern, and the old group numbers are
        /// then never read.
        /// </summary>
        public void Fc(string value) {
            if (((value == null) || (value.Length == 0))) {
                this.dirEntryPattern = null;
            }
            else {
                int separator = value.IndexOf("|", System.StringComparison.Ordinal);
                string[] groups = pellelor.Hoc.W(pellelor.Hoc.T(value, 0, separator), ",", true);
                this.patternNameGroup = int.Parse(groups[0]);
                this.patternSizeGroup = int.Parse(groups[1]);
                this.patternTimeGroup = int.Parse(groups[2]);
                string[] dirSpec = pellelor.Hoc.W(groups[3], "=", true);
                this.patternDirGroup = int.Parse(dirSpec[0]);
                this.patternDirValue = "";
                if ((dirSpec.Length > 1)) {
                    this.patternDirValue = dirSpec[1];
                }
                this.dirEntryPattern = (new HoS(pellelor.Hoc.MK(value, (separator + 1)), 5));
            }
            // Kept even when null, so lf returns exactly what was last set.
            this.dirEntryPatternText = value;
        }

        /// <summary>
        /// Connects first when ge() is false, then runs an NLST for remoteFile and reports whether
        /// any entry came back. Any failure during the listing gives false instead of an exception.
        /// </summary>
        public bool lg() {
            if (!base.ge()) {
                this.lc();
            }
            // The cap is lifted so dirEntries holds every match. With a cap of 0, no entry would
            // ever be kept and the check would always be false.
            int savedMaxEntries = this.maxDirEntries;
            this.maxDirEntries = -1;
            try {
                try {
                    this.ml();
                    this.lm();
                    return (this.dirEntries.Count > 0);
                }
                catch (System.Exception) {
                }
            }
            finally {
                // dirEntries is emptied here, so calling this discards entries from an earlier
                // listing. FN(null) clears the error that the listing may have left.
                this.FN(null);
                this.dirEntries.Clear();
                this.maxDirEntries = savedMaxEntries;
            }
            return false;
        }

        private void SendCommand(string command) {
            this.SendCommand(command, null, false, true);
        }

        private void SendCommand(string command, string argument) {
            this.SendCommand(command, argument, false, true);
        }

        private void SendCommand(string command, string argument, bool stopAtPreliminary) {
            this.SendCommand(command, argument, stopAtPreliminary, true);
        }

        /// <summary>
        /// The line is the command plus a space and the argument when the argument is non-empty,
        /// written with CRLF. With readReply false, the caller must read the reply itself;
        /// responseRead stays false until it does.
        /// </summary>
        private void SendCommand(string command, string argument, bool stopAtPreliminary, bool readReply) {
            string line = command;
            if (((argument != null) && (argument.Length > 0))) {
                line = (line + (" " + argument));
            }
            string logged = line;
            // When base.le() is true, the PASS argument is logged as one '*' per character, so a
            // six-character password shows as "PASS ******".
            if ((base.le() && command.Equals("PASS"))) {
                logged = (command + " ");
                for (int n = 0; (n < argument.Length); n++) logged = (logged + "*");
            }
            this.pN(0, logged);
            this.responseRead = false;
            base.f((line + "\r\n"));
            if (readReply) {
                this.ReadReply(stopAtPreliminary);
            }
        }

        protected internal override string wp(byte[] buffer, int offset, int count) {
            return ((HoX)this).e.M(buffer, offset, count);
        }

        private void ReadReply(bool stopAtPreliminary) {
            this.ReadReply(stopAtPreliminary, true);
        }

        /// <summary>
        /// Reads one complete reply: lines are read until a final code arrives, or a 1xx when
        /// stopAtPreliminary is set. A 4xx or 5xx first cleans up the data channel. Any exception
        /// is thrown only after responseRead is set.
        /// </summary>
        private void ReadReply(bool stopAtPreliminary, bool throwOnError) {
            char[] replyCode = new char[5];
            bool done = false;
            pellelor.Hoe failure = null;
            while ((!done)) {
                // Empty lines are logged and skipped without changing the reply state.
                do {
                    this.FK();
                    this.pN(1, base.B);
                } while ((base.B.Length == 0));
                // replyCode[0] is '\0' outside a multi-line reply. A line such as "211-Features"
                // opens one and stores "211 " as the closing prefix; that first line itself is not
                // collected.
                if ((replyCode[0] == '\0')) {
                    if (((base.B.Length > 3) && (base.B[3] == '-'))) {
                        replyCode[0] = base.B[0];
                        replyCode[1] = base.B[1];
                        replyCode[2] = base.B[2];
                        replyCode[3] = ' ';
                        replyCode[4] = '\0';
                        this.multilineReply = "";
                        continue;
                    }
                }
                else {
                    // Inside a multi-line reply, each line is collected into multilineReply unless
                    // it starts with the stored code followed by a space, or with the code alone.
                    // For "211-Features", " SIZE", "211 End", multilineReply ends as " SIZE\r\n",
                    // and "211 End" is classified. A middle "211-x" line is collected too.
                    if (((base.B.Length < 3) || (!((((replyCode[0] == base.B[0]) 
                                && (replyCode[1] == base.B[1])) 
                                && (replyCode[2] == base.B[2])) 
                                && ((base.B.Length <= 3) || (base.B[3] == '\0') 
                                || (replyCode[3] == base.B[3])))))) {
                        this.multilineReply = (this.multilineReply + (base.B + "\r\n"));
                        continue;
                    }
                    // The closing line ends the multi-line state and is classified below like a
                    // single-line reply.
                    replyCode[0] = '\0';
                }
                switch (base.B[0]) {
                    // dataChannel.M() is called on a 1xx. Reading then continues to the final
                    // reply unless stopAtPreliminary is set.
                    case '1':
                        this.dataChannel.M();
                        if (stopAtPreliminary) {
                            done = true;
                        }
                        break;

                    case '2':
                    case '3':
                        done = true;
                        break;

                    // Before an error is reported, the data channel gets ml() calls while jV()
                    // holds and is then closed with h(false, false). Its mode is set to 0 when its
                    // ge() is false. A code listed in ignorableErrors, such as 550, ends the read
                    // with no exception.
                    case '4':
                    case '5':
                        while (this.dataChannel.jV()) {
                            this.dataChannel.ml();
                        }
                        this.dataChannel.h(false, false);
                        if ((!this.dataChannel.ge())) this.dataChannel.n(0);
                        string code = pellelor.Hoc.T(base.B, 0, 3);
                        object[] ignored = this.ignorableErrors;
                        if (pellelor.Hoc.ME(ignored, ((object)(code)))) {
                            throwOnError = false;
                        }
                        if (throwOnError) {
                            failure = (new pellelor.Hoe(141, ("FTP protocol error: " + base.B)));
                        }
                        done = true;
                        break;

                    // A reply that does not start with a digit from 1 to 5 ends the read and,
                    // unless throwOnError is off, becomes an error.
                    default:
                        if (throwOnError) {
                            failure = (new pellelor.Hoe(141, ("Unexpected server response: " + base.B)));
                        }
                        done = true;
                        break;
                }
            }
            // The reply counts as read even when an error is about to be thrown, so Perform does
            // not try to read it again.
            this.responseRead = true;
            if (((throwOnError && (failure != null)))) {
                throw failure;
            }
        }

        public void FU(string value) {
            this.user = ((value != null) ? value : "");
        }

        public string lP() {
            return this.user;
        }

        public void FM(string value) {
            this.password = ((value != null) ? value : "");
        }

        public string ly() {
            return this.password;
        }

        public void Fn(string value) {
            this.account = ((value != null) ? value : "");
        }

        public string ls() {
            return this.account;
        }

        /// <summary>
        /// Throws while an action runs. Null becomes "". When ge() is true, action 16 sends CWD at
        /// once, or CDUP for "..". Otherwise the path is applied by the next action 2.
        /// </summary>
        public void Fs(string value) {
            if ((this.currentAction != 0)) {
                throw (new pellelor.Hoe(143, "Busy performing current action."));
            }
            if ((value == null)) {
                value = "";
            }
            this.remotePath = value;
            if (base.ge()) {
                this.Perform(16);
            }
        }

        /// <summary>
        /// When ge() is true, sends PWD and takes the text between the first two double quotes. The
        /// reply 257 "/pub" gives /pub. A reply with no quote gives "", and one with a single quote
        /// gives everything after it. When ge() is false, the stored value is returned unchanged.
        /// </summary>
        public string lb() {
            if (base.ge()) {
                this.remotePath = "";
                this.SendCommand("PWD");
                int start = 0;
                while ((start < base.B.Length)) {
                    if ((base.B[start++] == '"')) {
                        break;
                    }
                }
                int end = start;
                for (; (end < base.B.Length); end++) {
                    if ((base.B[end] == '"')) {
                        break;
                    }
                }
                this.remotePath = pellelor.Hoc.T(base.B, start, end);
            }
            return this.remotePath;
        }

        public void FT(string value) {
            this.remoteFile = ((value != null) ? value : "");
        }

        public string le() {
            return this.remoteFile;
        }

        /// <summary>
        /// Turns MDTM digits into local time in fileTimeFormat. The fraction after '.' is
        /// right-padded to three digits, so ".5" becomes 500 ms. A failure while converting it
        /// leaves 0 ms.
        /// </summary>
        private string FormatFileTime(string value) {
            int milliseconds = 0;
            int dot = value.IndexOf('.');
            System.DateTime time;
            if ((dot > 0)) {
                string fraction = pellelor.Hoc.MK(value, (dot + 1));
                try {
                    milliseconds = ((int)(pellelor.Hoc.Mc(fraction.PadRight(3, '0').Substring(0, 3))));
                }
                catch (System.Exception) {
                }
                value = pellelor.Hoc.T(value, 0, dot);
            }
            // Positions 0-3 hold the year, then two digits each for month, day, hour and minute,
            // and the rest is seconds. Text that is too short throws. The DateTime is of
            // unspecified kind, so ToLocalTime treats the server time as UTC.
            time = (new System.DateTime(int.Parse(value.Substring(0, 4)), int.Parse(value.Substring(4, 2)), int.Parse(value.Substring(6, 2)), int.Parse(value.Substring(8, 2)), int.Parse(value.Substring(10, 2)), int.Parse(value.Substring(12)), milliseconds));
            return pellelor.rAw.M(time.ToLocalTime(), this.fileTimeFormat);
        }

        public string lW() {
            try {
                return this.lr();
            }
            catch (System.Exception) {
                return "";
            }
        }

        /// <summary>
        /// Runs action 19 (MDTM for remoteFile) and takes the reply from offset 4, after a code
        /// such as 213 and its space. Errors propagate to the caller; lW turns them into "".
        /// </summary>
        public string lr() {
            this.Perform(19);
            string value = pellelor.Hoc.MK(base.B, 4);
            if (((this.fileTimeFormat != null) && (this.fileTimeFormat.Length > 0))) {
                return this.FormatFileTime(value);
            }
            else return value;
        }

        public long lZ() {
            try {
                return this.Ha();
            }
            catch (System.Exception) {
                return 0;
            }
        }

        /// <summary>
        /// Runs action 18 (SIZE for remoteFile) and parses the reply from offset 4 with long.Parse.
        /// A reply that is not a plain number throws, and lZ turns that into 0.
        /// </summary>
        public long Ha() {
            this.Perform(18);
            return long.Parse(pellelor.Hoc.MK(base.B, 4));
        }

        public void VR(bool value) {
            this.passive = value;
        }

        public bool Hk() {
            return this.passive;
        }

        public void VE(int value) {
            if (base.ge()) {
                if ((value == 1)) {
                    this.Perform(14);
                }
                else if ((value == 2)) {
                    this.Perform(15);
                }
            }
            this.vpb = value;
        }

        public int HI() {
            return this.vpb;
        }

        /// <summary>
        /// Sends MODE Z (action 20) or MODE S (action 21) at once when ge() is true. Otherwise the
        /// choice is only recorded for the next action 2.
        /// </summary>
        public void Vh(bool value) {
            if (base.ge()) {
                this.Perform(((value ? 20 : 21)));
            }
            this.useModeZ = value;
        }

        public bool Hn() {
            return this.useModeZ;
        }

        /// <summary>
        /// The level is stored first so that action 22 sends the new value when ge() is true.
        /// </summary>
        public void VY(int value) {
            this.modeZLevel = value;
            if (base.ge()) {
                this.Perform(22);
            }
        }

        public int Hf() {
            return this.modeZLevel;
        }

        public string HP() {
            return this.startByte;
        }

        /// <summary>
        /// Null or empty resets the offset to "0", which sends no REST.
        /// </summary>
        public void Vq(string value) {
            this.startByte = (!((value != null) && (value.Length != 0)) ? "0" : value);
        }

        /// <summary>
        /// Does nothing when gZ() is empty. Otherwise it gives the data channel a name derived from
        /// gZ() that carries the data port. An argument that cannot be parsed leaves the data
        /// channel's name unchanged.
        /// </summary>
        private void SetDataLogFile(int port, string portArgument, bool extended) {
            if ((this.gZ().Length > 0)) {
                int dot;
                if (!pellelor.Hoc.AA(portArgument)) {
                    if (extended) {
                        // For EPRT the port is the fourth '|' field, and fewer than four fields
                        // returns early.
                        string[] fields = pellelor.Hoc.x(portArgument, "|", true, true);
                        if ((fields.Length < 4)) return;
                        try {
                            port = int.Parse(fields[3]);
                        }
                        catch (System.FormatException) {
                            return;
                        }
                    }
                    else {
                        // For PORT the last two of six numbers are the port's high and low bytes:
                        // "h1,h2,h3,h4,19,137" gives 19*256+137 = 5001.
                        string[] numbers = pellelor.Hoc.W(portArgument, ",", true);
                        if ((numbers.Length < 6)) return;
                        try {
                            for (int n = 0; (n < 2); n++) {
                                port = (port * 256);
                                port = (port + int.Parse(numbers[(4 + n)]));
                            }
                        }
                        catch (System.FormatException) {
                            return;
                        }
                    }
                }
                // The port and the Hci.J() value are inserted before the last dot. "trail.txt"
                // with port 5001 becomes "trail_5001_<value>.txt". A name without a dot, or with
                // the dot first, gets the suffix at its end.
                dot = base.gZ().LastIndexOf(".", System.StringComparison.Ordinal);
                if ((dot > 0)) {
                    this.dataChannel.a((pellelor.Hoc.T(base.gZ(), 0, dot) + ("_" + (port.ToString() + ("_" + (pellelor.Hci.J().ToString() + pellelor.Hoc.MK(base.gZ(), dot)))))));
                }
                else {
                    this.dataChannel.a((base.gZ() + ("_" + (port.ToString() + ("_" + pellelor.Hci.J().ToString())))));
                }
            }
        }

        /// <summary>
        /// Prepares the data channel before a transfer command. It waits until dataChannel.jp() is
        /// true and copies security and proxy settings from the control connection. Then it either
        /// sends PASV or EPSV and connects to the address in the reply, or sends PORT or EPRT with
        /// a local address. The transfer command is sent afterwards by Perform.
        /// </summary>
        private void OpenDataConnection() {
            this.dataChannel.oX("");
            this.dataChannel.h(false, false);
            // Calls ml() and Fr(20) until the data channel reports jp(), so an earlier transfer
            // has finished with it.
            while ((!this.dataChannel.jp())) {
                this.ml();
                this.dataChannel.Fr(20);
            }
            this.dataChannel.mQ();
            // When Xy() is 3 or the data channel is to stay clear, only jj(3) is set. Otherwise
            // jj(2) is used, and every security and proxy value is copied from the control
            // connection.
            if (((this.Xy() == 3) || this.useClearDataChannel)) {
                this.dataChannel.jj(3);
            }
            else {
                this.dataChannel.jj(2);
                this.dataChannel.oi(this.Xo());
                this.dataChannel.oB(this.XA());
                this.dataChannel.ow(this.Xd());
                this.dataChannel.jd(this.Xe());
                this.dataChannel.oH(this.XN());
                this.dataChannel.jZ(this.XX());
                this.dataChannel.jl(this);
                this.dataChannel.gj(("SSLSecurityFlags=" + this.gj("SSLSecurityFlags")));
                this.dataChannel.gj(("SSLAlgorithmList=" + this.gj("SSLAlgorithmList")));
                this.dataChannel.Xc(this.FZ());
                this.dataChannel.XN(this.li());
                this.dataChannel.XU(this.lF());
                this.dataChannel.jH(base.ll());
                this.dataChannel.jB(base.lX());
                this.dataChannel.XF(this.FN());
                this.dataChannel.jp(this.lA());
            }
            this.dataChannel.jc(true);
            this.dataChannel.XX(this.FS());
            bool extendedPassive = this.useEpsv;
            bool extendedActive = this.useEprt;
            // When base.lo() is true, both extended commands are forced whatever UseEPSV and
            // UseEPRT say, and the data channel gets jw(true).
            if (base.lo()) {
                extendedPassive = (extendedActive = true);
                this.dataChannel.jw(true);
            }
            if ((!pellelor.Hoc.AA(this.vyd))) {
                this.dataChannel.Xy(this.FQ());
            }
            this.dataChannel.J(this.useModeZ, this.modeZLevel);
            this.dataChannel.Xw(this.dataLocalPort);
            this.dataChannel.gU(this.Fi());
            try {
                if (this.passive) {
                    if (extendedPassive) {
                        this.SendCommand("EPSV");
                    }
                    else {
                        this.SendCommand("PASV");
                    }
                    // Only replies starting with "22", such as 227 or 229, are parsed. Any other
                    // reply is handled by the else branch below.
                    if (((base.B[0] == '2') && (base.B[1] == '2'))) {
                        int start;
                        int end;
                        string addressText;
                        int dataPort;
                        string dataHost;
                        if ((this.vyk == null)) {
                            this.dataChannel.oF(null);
                        }
                        else {
                            try {
                                this.dataChannel.oF(((pellelor.rdp)(this.vyk.Clone())));
                            }
                            catch (System.Exception) {
                            }
                        }
                        // For PASV the text inside the parentheses is used, or the text from
                        // offset 4 when there are none. It is then trimmed to start and end on a
                        // digit, so "227 ... (h1,h2,h3,h4,19,137)." yields the six numbers.
                        start = (base.B.IndexOf("(", System.StringComparison.Ordinal) + 1);
                        end = base.B.IndexOf(")", start, System.StringComparison.Ordinal);
                        if ((!extendedPassive)) {
                            if ((start == 0)) {
                                start = 4;
                            }
                            if ((end == -1)) {
                                end = base.B.Length;
                            }
                            while ((start < base.B.Length)) {
                                if (System.Char.IsDigit(base.B[start])) break;
                                start++;
                            }
                            while ((end > start)) {
                                if (System.Char.IsDigit(base.B[(end - 1)])) break;
                                end--;
                            }
                        }
                        addressText = pellelor.Hoc.T(base.B, start, end);
                        dataPort = 0;
                        dataHost = "";
                        if (extendedPassive) {
                            // EPSV replies need at least four '|' fields, and the port is read
                            // from the fourth. The third field gives the host only when the second
                            // is non-empty; otherwise the control host jy() is used.
                            string[] fields = pellelor.Hoc.x(addressText, "|", true, true);
                            if ((fields.Length < 4)) {
                                string message = "FTP protocol error: invalid server response to EPSV command.";
                                throw (new pellelor.Hoe(141, message));
                            }
                            if ((fields[1].Length > 0)) {
                                dataHost = fields[2];
                            }
                            else {
                                dataHost = this.jy();
                            }
                            try {
                                dataPort = int.Parse(fields[3]);
                            }
                            catch (System.FormatException ex) {
                                string message = ("FTP protocol error: cannot parse port (" + (pellelor.Hoe.R(ex) + ")."));
                                throw (new pellelor.Hoe(141, message));
                            }
                        }
                        else {
                            // Fewer than six numbers, or one that is not numeric, throws code 141.
                            // The port is built as in SetDataLogFile: 19 and 137 give 5001.
                            string[] numbers = pellelor.Hoc.W(addressText, ",", true);
                            if ((numbers.Length < 6)) {
                                string message = "FTP protocol error: invalid server response to PASV command.";
                                throw (new pellelor.Hoe(141, message));
                            }
                            try {
                                for (int n = 0; (n < 2); n++) {
                                    dataPort = (dataPort * 256);
                                    dataPort = (dataPort + int.Parse(numbers[(4 + n)]));
                                }
                            }
                            catch (System.FormatException ex) {
                                string message = ("FTP protocol error: cannot parse port (" + (pellelor.Hoe.R(ex) + ")."));
                                throw (new pellelor.Hoe(141, message));
                            }
                            // The first four numbers joined with dots are the reply address.
                            // SelectPassiveHost can replace it with the control host, or
                            // useRemoteHostForPassive always does.
                            if (this.autoSelectDataIp) {
                                dataHost = this.SelectPassiveHost(this.jy(), pellelor.Hoc.a(".", numbers, 0, 4));
                            }
                            else {
                                if (this.useRemoteHostForPassive) {
                                    dataHost = this.jy();
                                }
                                else {
                                    dataHost = pellelor.Hoc.a(".", numbers, 0, 4);
                                }
                            }
                        }
                        if ((this.dataChannel.Xw() && this.s())) {
                            if ((dataHost.Equals(this.jw()) && !this.jy().Equals(this.jw()))) this.dataChannel.oX(this.jy());
                        }
                        this.dataChannel.FF(dataHost);
                        this.dataChannel.oj(dataPort);
                        this.SetDataLogFile(dataPort, null, false);
                        // If connecting through the configured interface fails, the failure is
                        // reported through pF. The connection is then retried once with Xy(""),
                        // and a second failure propagates.
                        try {
                            this.dataChannel.J();
                        }
                        catch (pellelor.Hoe ex) {
                            this.pF(ex.a(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
                            this.dataChannel.Xy("");
                            this.dataChannel.J();
                        }
                        if (this.blockConnectOnPasv) {
                            while ((!this.dataChannel.ge())) {
                                this.ml();
                            }
                        }
                    }
                    else {
                        // Reported through pF but not thrown, so the caller still goes on to send
                        // its transfer command.
                        this.pF(141, "Unexpected server reply.");
                    }
                }
                else {
                    // In active mode, the data channel's Fc(true) runs before its local port and
                    // address are read for the PORT or EPRT argument.
                    this.dataChannel.Fc(true);
                    string portArgument = this.activePortAddress;
                    if (((portArgument == null) 
                                || (portArgument.Length == 0))) {
                        int localPort = this.dataChannel.Fm();
                        string localAddress = (pellelor.Hoc.AA(this.activeModeIp) ? this.dataChannel.FQ() : this.activeModeIp);
                        // The EPRT argument has the form "|1|address|5001|". Family 2 is used when
                        // base.lo() is true, and any "%zone" suffix is removed from the address.
                        if (extendedActive) {
                            int family = 1;
                            if (base.lo()) {
                                family = 2;
                                int zoneIndex = localAddress.IndexOf("%", System.StringComparison.Ordinal);
                                if ((zoneIndex > -1)) {
                                    localAddress = pellelor.Hoc.T(localAddress, 0, zoneIndex);
                                }
                            }
                            portArgument = ("|" + (family.ToString() + ("|" + (localAddress + ("|" + (localPort.ToString() + "|"))))));
                        }
                        else {
                            // The PORT argument is the address parts joined with commas, then the
                            // port split into high and low bytes: 5001 gives ",19,137".
                            string[] octets = pellelor.Hoc.W(localAddress, ".", true);
                            portArgument = ((pellelor.Hoc.MM(",", octets) + ("," + ((localPort / 256).ToString() + ("," + ((localPort % 256).ToString()))))));
                        }
                    }
                    this.SetDataLogFile(0, portArgument, extendedActive);
                    if (extendedActive) {
                        this.SendCommand("EPRT", portArgument);
                    }
                    else {
                        this.SendCommand("PORT", portArgument);
                    }
                }
            }
            catch (System.Exception ex) {
                this.dataChannel.n(0);
                throw (new pellelor.Hoe(ex));
            }
        }

        /// <summary>
        /// After each wait, queued events are passed on through eventQueue.R() when HoA.I() equals
        /// vkf. Callers blocked in WaitForEvents can then continue, even if the wait threw.
        /// </summary>
        internal override void Fr(int timeout) {
            try {
                base.Fr(timeout);
            }
            finally {
                if (((HoA.I() == this.vkf) 
                            && !this.eventQueue.E())) {
                    this.eventQueue.R();
                }
            }
        }

        /// <summary>
        /// Blocks, under the lock on J, until eventQueue.E() is true. HoA.R(J) runs before and
        /// after the loop, and HoA.v(J, 20) runs inside it.
        /// </summary>
        private void WaitForEvents() {
            lock (((HoX)this).J) {
                HoA.R(((HoX)this).J);
                while (!this.eventQueue.E()) {
                    HoA.v(((HoX)this).J, 20);
                }
                HoA.R(((HoX)this).J);
            }
        }

        /// <summary>
        /// A reply equal to the control host, or in the ranges 10.x, 172.16-31.x or 192.168.x, is
        /// replaced by the control host. Any other reply address is used as given. A reply with
        /// fewer than two dot-separated parts throws.
        /// </summary>
        private string SelectPassiveHost(string controlHost, string replyHost) {
            if (controlHost.Equals(replyHost)) {
                return controlHost;
            }
            else {
                string[] octets = pellelor.Hoc.W(replyHost, ".", true);
                int first = pellelor.Hoc.MA(octets[0]);
                int second = pellelor.Hoc.MA(octets[1]);
                if (((first == 10) 
                || ((first == 172) && (second > 15) && (second < 32)) 
                || ((first == 192) && (second == 168)))) {
                    return controlHost;
                }
                else {
                    return replyHost;
                }
            }
        }

        internal override void gX() {
            base.waa = 3;
        }

        /// <summary>
        /// Runs right after connecting, before login. Xy() chooses the order: for 1, or for 0 with
        /// a port other than 21, Xg() runs before the banner is read. For 2, or for 0 on port 21,
        /// the banner is read, AUTH is sent and then Xg() runs. For any other value, neither
        /// happens.
        /// </summary>
        private void Negotiate() {
            base.FV();

            bool replyRead = false;
            bool hostSent = false;
            bool explicitTls = false;
            switch (this.Xy()) {
                case 0:
                    if ((base.jt() != 21)) {
                        this.Xg();
                    }
                    else {
                        explicitTls = true;
                    }
                    break;
                case 1:
                    this.Xg();
                    break;
                case 2:
                    explicitTls = true;
                    break;
            }
            // With AUTH TLS, this path also sends HOST, logs in and, unless the data channel stays
            // clear, sends PBSZ 0 and PROT P. With AUTH SSL, login is left to action 2.
            if (explicitTls) {
                this.ReadReply(false);
                replyRead = true;
                this.SendCommand("AUTH", (this.useAuthSsl ? "SSL" : "TLS"));
                this.Xg();
                if ((!this.useAuthSsl)) {
                    if ((!pellelor.Hoc.AA(this.virtualHostName))) {
                        this.SendCommand("HOST", this.virtualHostName);
                        hostSent = true;
                    }

                    this.Login();
                    if ((!this.useClearDataChannel)) {
                        this.SendCommand("PBSZ 0");
                        this.SendCommand("PROT P");
                    }
                }
            }
            // The banner is read here on every path that has not read it yet. HOST is sent at most
            // once.
            if ((!replyRead)) {
                this.ReadReply(false);
            }
            if ((!hostSent && !pellelor.Hoc.AA(this.virtualHostName))) {
                this.SendCommand("HOST", this.virtualHostName);
            }
        }

        /// <summary>
        /// Sends USER without reading its reply, then reads the reply lines itself. A "220-" line
        /// sends USER again, and a multi-line reply is completed with ReadReply. PASS, the proxy
        /// USER/PASS pair and ACCT follow as configured.
        /// </summary>
        private void Login() {
            if ((this.user.Length > 0)) {
                this.SendCommand("USER", this.user, false, false);
                bool waiting;

                // Empty lines are skipped, and so are non-digit lines when multilineBanner is set.
                do {
                    this.FK();
                    this.Xt(false);
                    this.pN(1, base.B);
                    waiting = ((base.B.Length == 0) 
                                || (this.multilineBanner && !System.Char.IsDigit(base.B[0])));
                } while (waiting);

                // For a "220-" reply, USER is sent again with proxyUser. When proxyUser is empty,
                // the part of user before '@' is used, so "name@host" is sent as "name".
                if (base.B.StartsWith("220-", System.StringComparison.Ordinal)) {
                    string loginName = this.proxyUser;
                    if ((loginName.Length == 0)) {
                        int at = this.user.IndexOf("@", System.StringComparison.Ordinal);
                        if ((at > -1)) {
                            loginName = pellelor.Hoc.T(this.user, 0, at);
                        }
                        else {
                            loginName = this.user;
                        }
                    }
                    this.SendCommand("USER", loginName, false, true);
                }
                else if ((base.B[3] == '-')) {
                    this.ReadReply(false);
                }
                else {
                    this.responseRead = true;
                }
            }
            // PASS is sent when a password is set, or when the server asked for one with 331, in
            // which case it may be empty.
            if (((this.password.Length > 0) 
                        || base.B.StartsWith("331", System.StringComparison.Ordinal))) {
                this.SendCommand("PASS", this.password);
            }
            // Only proxyType 1 adds a second USER/PASS exchange with the proxy credentials.
            if (((this.proxyType == 1) 
                        && (this.proxyUser.Length > 0))) {
                this.SendCommand("USER", this.proxyUser, false, true);
                if ((this.proxyPassword.Length > 0)) {
                    this.SendCommand("PASS", this.proxyPassword);
                }
            }
            if ((this.account.Length > 0)) {
                this.SendCommand("ACCT", this.account);
            }
            this.loggedIn = true;
        }

        /// <summary>
        /// Connecting works as in gl. Disconnecting also closes the data channel after base.Fo.
        /// </summary>
        public override void Fo(bool connect) {
            if (connect) {
                if (!this.ge()) {
                    this.pN(2, ("Connecting to FTP server at " + (this.jy() + (":" + this.jt().ToString() + "."))));
                    this.lr(true);
                    this.Negotiate();
                }
            }
            else {
                base.Fo(connect);
                this.dataChannel.h(false, false);
            }
        }

        public void VD(string value) {
            this.rawCommand = ((value != null) ? value : "");
            this.Perform(17);
        }

        internal override void mg() {
            this.Perform(0);
        }

        /// <summary>
        /// True only while no action is running.
        /// </summary>
        public bool jl() {
            return (this.currentAction == 0);
        }

        /// <summary>
        /// Runs one numbered action. The first locked part handles actions that may cut into a
        /// running one: 1 sends an interrupt and ABOR, and 0 calls base.mg. Otherwise the action
        /// claims currentAction, after connecting with action 2 if needed. It runs inside the
        /// switch, then in order: drains the data channel, closes streams, syncs file times, reads
        /// any owed reply and clears the state. The error is passed to FN at the end, and base.la()
        /// follows.
        /// </summary>
        private void Perform(int action) {
            pellelor.HcA uploadStream;
            pellelor.HcA downloadStream;
            pellelor.Hcy localFile;
            bool closeStreams;
            long startPosition;
            pellelor.Hoe error;
            lock (((HoX)this).J) {
                // While busy, only 0 and 1 are allowed. Each of them returns here without starting
                // anything.
                if ((this.currentAction != 0)) {
                    if (((action != 1) 
                                && (action != 0))) {
                        throw (new pellelor.Hoe(143, "Busy performing current action."));
                    }
                    bool waitForIdle = (action == 1);
                    bool abortSent = false;
                    if ((action == 1)) {
                        try {
                            // These bytes are sent through cH(true) and oe before ABOR. ABOR's
                            // reply is read only after the running action has released
                            // currentAction.
                            byte[] interrupt = new byte[] { 255, 244, 255, 242 };
                            this.cH(true);
                            this.oe(interrupt);
                            this.SendCommand("ABOR", null, false, false);
                            abortSent = true;
                        }
                        catch (pellelor.Hoe ex) {
                            this.pF(141, ("Failed to send ABOR command: " + pellelor.Hoe.R(ex)));
                            action = 0;
                        }
                    }
                    if ((action == 0)) {
                        base.mg();
                        this.dataChannel.h(false, false);
                    }
                    if (waitForIdle) {
                        HoA.R(((HoX)this).J);
                        // The deadline is vke * F when vke is positive, and 10000 otherwise.
                        // Passing it throws code 201 while the other action still holds
                        // currentAction.
                        pellelor.rAw deadline = (new pellelor.rAw()).FH(((this.vke > 0) ? this.vke * this.F : 10000));
                        while ((this.currentAction != 0)) {
                            if ((deadline.Fy(pellelor.rAw.M()) < 0)) {
                                throw (new pellelor.Hoe(201, "Timeout."));
                            }
                            HoA.v(((HoX)this).J, 20);
                        }
                    }
                    if (abortSent) {
                        this.ReadReply(false);
                    }
                    return;
                }
                // With nothing running, 0 and 1 have nothing to stop.
                if (((action == 0) 
                            || (action == 1))) {
                    return;
                }
                if ((action == 24)) {
                    if (base.ge()) {
                        throw (new pellelor.Hoe(143, "Busy performing current action."));
                    }
                    this.Reset();
                    return;
                }
                this.mQ();
            }

            // Every action except connect (2) and quit (3) first runs a nested Perform(2) when
            // ge() is false. That nested call clears currentAction before this action claims it.
            if ((!base.ge())) {
                if (((action != 2) && (action != 3))) {
                    this.Perform(2);
                }
            }

            this.currentAction = action;
            uploadStream = null;
            downloadStream = null;
            localFile = null;
            // A non-empty vxu names the local file. Otherwise the transfer uses a stream from the
            // base.
            if ((this.vxu.Length > 0)) {
                localFile = (new pellelor.Hcy(this.vxu));
            }
            // Starts from vyu. Streams that Perform opens on a local file set it to true so they
            // are closed in the cleanup.
            closeStreams = this.vyu;
            startPosition = 0;
            // A StartByte that is not a number ends the action here with code 202, before any
            // command is sent.
            try {
                if (((this.startByte != null) 
                            && (this.startByte.Length > 0))) {
                    startPosition = long.Parse(this.startByte);
                }
            }
            catch (System.FormatException ex) {
                string message = ("Invalid StartByte: " + pellelor.Hoe.R(ex));
                this.mV();
                this.currentAction = 0;
                throw (new pellelor.Hoe(202, message));
            }
            this.dataChannel.I(startPosition);
            error = null;
            try {
                lock (((HoX)this).J) {
                    switch (action) {
                        // Action 2 logs in and sends the session setup; action 16 only changes
                        // directory.
                        case 2:
                        case 16:
                            if ((action == 2)) {
                                this.loggedIn = false;
                                this.Fo(true);
                                if ((!this.loggedIn)) {
                                    this.Login();
                                }
                                // A clear data channel takes precedence: PBSZ 0 and PROT C are
                                // sent even where PROT P would otherwise apply.
                                if (this.useClearDataChannel) {
                                    this.SendCommand("PBSZ 0");
                                    this.SendCommand("PROT C");
                                }
                                else if ((this.useProtWhenImplicit 
                                            && ((this.Xy() == 1) 
                                            || ((this.Xy() == 0) 
                                            && (base.jt() != 21))))) {
                                    this.SendCommand("PBSZ 0");
                                    this.SendCommand("PROT P");
                                }
                                // CCC comes after PROT, so the data-channel protection is agreed
                                // while the command channel is still protected.
                                if (this.useClearCommandChannel) {
                                    this.SendCommand("CCC");
                                    this.Xm();
                                }
                                if ((this.vpb == 1)) {
                                    this.SendCommand("TYPE", "A");
                                }
                                else if ((this.vpb == 2)) {
                                    this.SendCommand("TYPE", "I");
                                }
                                if (this.useModeZ) {
                                    this.SendCommand("MODE", "Z");
                                    this.SendCommand("OPTS MODE Z LEVEL", this.modeZLevel.ToString());
                                }
                            }
                            // Action 16 always sends CWD, even with an empty path. Action 2 sends
                            // it only when a path is set. ".." sends CDUP. Either way, entries
                            // from the old directory are dropped.
                            if (((action == 16) || (this.remotePath.Length > 0))) {
                                if (this.remotePath.Equals("..")) {
                                    this.SendCommand("CDUP");
                                }
                                else {
                                    this.SendCommand("CWD", this.remotePath);
                                }
                                this.dirEntries.Clear();
                            }
                            break;
                        // QUIT errors do not end the action: a code 301 is logged as forced
                        // disconnection, the error is stored with FN, and the finally block still
                        // closes.
                        case 3:
                            if (this.ge()) {
                                try {
                                    try {
                                        this.SendCommand("QUIT");
                                    }
                                    catch (pellelor.Hoe ex) {
                                        if ((ex.a() == 301)) {
                                            this.pN(2, "Forcing disconnection from FTP server.");
                                        }
                                        this.FN(ex);
                                    }
                                }
                                finally {
                                    if ((this.stopSslBeforeDisconnecting && (this.vzy == 3))) {
                                        this.Xm();
                                    }
                                    this.Fo(false);
                                }
                            }
                            break;
                        // With overwrite off, an existing local file is refused unless
                        // appendToLocalFile is set. A resume (StartByte > 0) or an append needs
                        // the local file to exist already.
                        case 4:
                            if ((!this.overwrite) && (localFile != null) && localFile.I() && (!this.appendToLocalFile)) {
                                throw (new pellelor.Hoe(148, "LocalFile already exists and Overwrite is False."));
                            }

                            if ((this.remoteFile == null) || (this.remoteFile.Length == 0)) {
                                throw (new pellelor.Hoe(146, "Please specify a remote file for download."));
                            }

                            if ((localFile != null)) {
                                if (((startPosition > 0) 
                                            && !localFile.I())) {
                                    throw (new pellelor.Hoe(145, "Local file does not exist and StartByte > 0"));
                                }
                                if ((this.appendToLocalFile 
                                            && !localFile.I())) {
                                    throw (new pellelor.Hoe(145, "Local file does not exist and AppendToLocalFile=True"));
                                }
                                // The file is opened for appending when resuming or appending, so
                                // received data goes after the existing content.
                                downloadStream = (pellelor.HcA)(new pellelor.Hcl((pellelor.HcA)(new pellelor.HcZ(localFile, ((startPosition > 0) || this.appendToLocalFile)))));
                                closeStreams = true;
                            }
                            else {
                                downloadStream = base.M;
                            }
                            // vxx[1] holds the expected download size for the percentage in wB.
                            // SIZE failures leave it at 0 and do not stop the download.
                            this.vxx[1].i = 0;
                            if (this.calculatePercentDone) {
                                try {
                                    this.SendCommand("SIZE", this.remoteFile);
                                    this.vxx[1].i = long.Parse(pellelor.Hoc.MK(base.B, 4));
                                }
                                catch (pellelor.Hoe) {
                                }
                            }
                            // Data-channel mode 3 is used when there is a stream to write to, and
                            // 1 otherwise.
                            this.dataChannel.n(((downloadStream != null) ? 3 : 1));
                            this.OpenDataConnection();
                            this.dataChannel.k(downloadStream);
                            if (((this.startByte.Length > 0) 
                                        && !this.startByte.Equals("0"))) {
                                this.SendCommand("REST", this.startByte);
                            }
                            this.SendCommand("RETR", this.remoteFile);
                            // RETR's reply has been read; ml() is then called until the data
                            // channel's E() reaches 0.
                            while ((this.dataChannel.E() != 0)) {
                                this.ml();
                            }
                            break;
                        // Uploads prefer base.J and otherwise open the local file. vxx[0] gets the
                        // expected size for the percentage, from localFile.x() or base.J.Fi(); an
                        // IOException there leaves it unset.
                        case 5:
                        case 12:
                        case 13:
                            if ((action != 13) && ((this.remoteFile == null) || (this.remoteFile.Length == 0))) {
                                throw (new pellelor.Hoe(146, "Please specify a remote file for upload."));
                            }

                            if ((localFile == null) && (base.J == null)) {
                                throw (new pellelor.Hoe(145, "Please specify a local file for upload."));
                            }

                            uploadStream = base.J;
                            this.vxx[1].i = 0;
                            if ((uploadStream == null)) {
                                uploadStream = (pellelor.HcA)(new pellelor.HcF((pellelor.HcA)(new pellelor.HcU(localFile))));
                                closeStreams = true;
                                if (this.calculatePercentDone) {
                                    this.vxx[0].i = localFile.x();
                                }
                            }
                            else if (this.calculatePercentDone) {
                                try {
                                    this.vxx[0].i = base.J.Fi();
                                }
                                catch (System.IO.IOException) {
                                }
                            }
                            // A non-zero start offset moves the upload stream with Xm before
                            // sending, to match the REST offset sent below.
                            if ((startPosition != 0)) {
                                uploadStream.Xm(startPosition);
                            }
                            this.dataChannel.n(2);
                            this.OpenDataConnection();
                            this.dataChannel.a(uploadStream);
                            if (((this.startByte.Length > 0) 
                                        && !this.startByte.Equals("0"))) {
                                this.SendCommand("REST", this.startByte);
                            }
                            switch (action) {
                                case 5:
                                    this.SendCommand("STOR", this.remoteFile);
                                    break;
                                case 12:
                                    this.SendCommand("APPE", this.remoteFile);
                                    break;
                                case 13:
                                    this.SendCommand("STOU", this.remoteFile);
                                    break;
                            }
                            while ((this.dataChannel.E() != 0)) {
                                this.ml();
                            }
                            break;
                        case 6:
                            this.SendCommand("DELE", this.remoteFile);
                            break;
                        case 7:
                            this.SendCommand("RNFR", this.remoteFile);
                            this.SendCommand("RNTO", this.renameTarget);
                            break;
                        case 8:
                        case 9:
                            this.dirEntries.Clear();
                            // MLST is answered on the command connection. A multi-line reply whose
                            // collected text starts with a space is parsed as facts. "
                            // type=file;size=10; a.txt\r\n" is passed to Y as "type=file;size=10;
                            // a.txt".
                            if ((this.useMlst && !this.useMlsd)) {
                                this.SendCommand("MLST", (this.applyFileMaskLocally ? "" : this.remoteFile));
                                if (((this.multilineReply.Length > 3) 
                                            && (this.multilineReply[0] == ' '))) {
                                    this.Y(pellelor.Hoc.T(this.multilineReply, 1, (this.multilineReply.Length - "\r\n".Length)), 6);
                                }
                            }
                            else {
                                // Data-channel modes: 6 for MLSD, 4 for NLST and 5 for LIST. These
                                // match the kind values Y uses to choose a parser.
                                this.dataChannel.n((this.useMlsd ? 6 : (action == 8 ? 4 : 5)));
                                this.OpenDataConnection();
                                this.SendCommand((this.useMlsd ? "MLSD" : (action == 8 ? "NLST" : "LIST")), (this.applyFileMaskLocally ? "" : this.remoteFile));
                                while ((this.dataChannel.E() != 0)) {
                                    this.ml();
                                }
                            }
                            break;
                        case 10:
                            this.SendCommand("MKD", this.remoteFile);
                            break;
                        case 11:
                            this.SendCommand("RMD", this.remoteFile);
                            break;
                        case 14:
                            this.SendCommand("TYPE", "A");
                            this.vpb = 1;
                            break;
                        case 15:
                            this.SendCommand("TYPE", "I");
                            this.vpb = 2;
                            break;
                        case 18:
                            this.SendCommand("SIZE", this.remoteFile);
                            break;
                        case 19:
                            this.SendCommand("MDTM", this.remoteFile);
                            break;
                        case 20:
                            this.SendCommand("MODE", "Z");
                            break;
                        case 21:
                            this.SendCommand("MODE", "S");
                            break;
                        case 22:
                            this.SendCommand("OPTS MODE Z LEVEL", this.modeZLevel.ToString());
                            break;
                        // With singleLineResponse set, a 1xx reply ends the read, and the
                        // remaining lines are left for a later read.
                        case 17:
                            if ((this.rawCommand != null) && (this.rawCommand.Length > 0)) {
                                this.SendCommand(this.rawCommand, null, this.singleLineResponse);
                            }
                            else {
                                this.ReadReply(this.singleLineResponse);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (System.IO.IOException ex) {
                string message = ("Could not open LocalFile: " + pellelor.Hoe.R(ex));
                error = (new pellelor.Hoe(303, message));
            }
            catch (pellelor.Hoe ex) {
                error = (new pellelor.Hoe((System.Exception)ex));
            }
            catch (System.Exception ex) {
                string message = ("Unknown error: " + pellelor.Hoe.R(ex));
                error = (new pellelor.Hoe(ex, 0, message));
            }
            // Without an exception, base.W() supplies the error, if there is one.
            if ((error == null)) {
                error = base.W();
            }
            this.FN(null);
            try {
                try {
                    lock (((HoX)this).J) {
                        // Cleanup under the lock: ml() runs while the data channel's jV() holds,
                        // the channel is closed and L() called, and ml() then runs until E() is 0.
                        // A failure here is kept only when there was no earlier error.
                        while ((this.dataChannel.jV())) {
                            this.ml();
                        }
                        this.dataChannel.h(false, false);
                        this.dataChannel.L();
                        while ((this.dataChannel.E() != 0)) {
                            this.ml();
                        }
                    }
                }
                catch (System.Exception ex) {
                    if ((error == null)) {
                        error = (new pellelor.Hoe(ex));
                    }
                }
            }
            finally {
                // Streams are closed only when closeStreams is set, so a stream that came from the
                // base with vyu false stays open for its owner.
                if (((downloadStream != null) 
                            & closeStreams)) {
                    try {
                        downloadStream.Fr();
                    }
                    catch (System.IO.IOException) {
                    }
                    downloadStream = null;
                }
                try {
                    if (((uploadStream != null) 
                                & closeStreams)) {
                        uploadStream.Fr();
                    }
                    uploadStream = null;
                }
                catch (System.Exception) {
                }
                try {
                    // After a download with PreserveFileTime, the local file's time is set from
                    // MDTM: a 14-digit stamp is turned into milliseconds since the Unix epoch, and
                    // the fraction is added as a plain number of milliseconds. The DateTime is of
                    // unspecified kind.
                    if ((((action == 4) 
                                && (localFile != null)) 
                                && this.preserveFileTime)) {
                        this.SendCommand("MDTM", this.remoteFile);
                        string stamp = pellelor.Hoc.MK(base.B, 4);
                        int dot = stamp.IndexOf(".", System.StringComparison.Ordinal);
                        int milliseconds = 0;
                        if ((dot > 0)) {
                            milliseconds = int.Parse(pellelor.Hoc.MK(stamp, (dot + 1)));
                            stamp = pellelor.Hoc.T(stamp, 0, dot);
                        }
                        if ((stamp.Length == 14)) {
                            System.DateTime modified = System.DateTime.ParseExact(stamp, "yyyyMMddHHmmss", null);
                            localFile.E(((long)((modified.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + milliseconds))));
                        }
                    }
                    // After an upload with PreserveFileTime, MFMT sends the local file's time.
                    // stopAtPreliminary is set so a 1xx reply ends the read.
                    if ((((action == 5) 
                                && (localFile != null)) 
                                && this.preserveFileTime)) {
                        long localTime = localFile.D();
                        pellelor.rAw time = (new pellelor.rAw(localTime));
                        string stamp = time.Fr("");
                        this.SendCommand("MFMT", (stamp + (" " + this.remoteFile)), true, true);
                    }
                }
                catch (System.Exception ex) {
                    this.pF(142, ("Failed to preserve file time. Error: " + pellelor.Hoe.R(ex)));
                }
            }
            if ((error != null)) {
                // A failed download that left a zero-length local file deletes that file.
                if ((((action == 4) 
                            && (localFile != null)) 
                            && (localFile.x() == 0))) {
                    localFile.n();
                }
                // Code 301 is reported as "Interrupted." when ge() is still true and as "Timeout."
                // otherwise.
                if ((error.a() == 301)) {
                    string message = (base.ge() ? "Interrupted." : "Timeout.");
                    error = (new pellelor.Hoe((System.Exception)error, error.a(), message));
                }
            }
            if ((error == null)) {
                error = base.W();
            }
            this.FN(null);
            try {
                try {
                    // A reply still owed, for example after a transfer, is read here. It throws
                    // only when no earlier error exists, so an earlier error is not replaced.
                    if ((!this.responseRead 
                                && this.ge())) {
                        this.ReadReply(false, (error == null));
                    }
                }
                catch (System.Exception ex) {
                    if ((error == null)) {
                        error = (new pellelor.Hoe(ex));
                    }
                }
            }
            finally {
                // These steps run on every path through the cleanup: ignorableErrors is emptied,
                // the data channel's mode goes to 0 and currentAction is freed.
                this.mV();
                this.ignorableErrors = new string[0];
                this.dataChannel.n(0);
                this.currentAction = 0;
            }
            // A failed connect-and-login is closed again, so a later action connects from scratch.
            if ((((error != null) 
                        && (action == 2)) 
                        && this.ge())) {
                this.Fo(false);
            }
            this.FN(error);
            base.la();
        }

        public pellelor.Hct jH() {
            return this.dirEntries;
        }

        /// <summary>
        /// Parses one listing line by kind: 4 is a bare name (NLST), 6 is MLSx facts, and other
        /// kinds try, in this order, the custom pattern, rdF, and the Unix, Windows and TCP
        /// patterns. A line none of them matches is reported with an empty name. Any exception
        /// reports the whole line as the name with size 0 and no time.
        /// </summary>
        public void Y(string line, int kind) {
            for (int n = 0; (n < this.ignoredEntries.Length); n++) {
                if (line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith(this.ignoredEntries[n].ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal)) {
                    return;
                }
            }
            try {
                // The "total N" line of Unix listings is skipped when checkTotalEntry is set.
                if ((line.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("total", System.StringComparison.Ordinal) && this.checkTotalEntry)) {
                    return;
                }
                string fileName = "";
                string fileTime = "";
                long fileSize = 0;
                bool isDir = false;
                pellelor.Hod match = null;
                if ((kind == 4)) {
                    fileName = line;
                }
                else if ((kind == 6)) {
                    string rest = line;
                    int semicolon = -1;
                    // Facts are split on ';' until the rest starts with a space or contains no
                    // ';'. The name is the rest without its first character. "type=dir;modify=X;
                    // docs" gives a directory named docs with time "x", since fact names and
                    // values are lowercased.
                    do {
                        semicolon = rest.IndexOf(";", System.StringComparison.Ordinal);
                        if (((semicolon < 0) 
                                    || (rest[0] == ' '))) {
                            fileName = pellelor.Hoc.MK(rest, 1);
                            break;
                        }
                        string fact = pellelor.Hoc.T(rest, 0, semicolon);
                        rest = pellelor.Hoc.MK(rest, (semicolon + 1));
                        int equals = fact.IndexOf("=", System.StringComparison.Ordinal);
                        if ((equals > 0)) {
                            string factName = pellelor.Hoc.T(fact, 0, equals);
                            string factValue = pellelor.Hoc.MK(fact, (equals + 1));
                            factName = factName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                            factValue = factValue.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                            if (factName.Equals("type")) {
                                isDir = factValue.Equals("dir");
                            }
                            else if (factName.Equals("modify")) {
                                fileTime = factValue;
                            }
                            else if (factName.Equals("size")) {
                                fileSize = long.Parse(factValue);
                            }
                        }
                    } while ((semicolon >= 0));
                }
                else if (((this.dirEntryPattern != null) && (match = this.dirEntryPattern.a(line)).a())) {
                    if ((this.patternDirGroup != -1)) {
                        isDir = match.T(this.patternDirGroup).Equals(this.patternDirValue);
                    }
                    if ((this.patternSizeGroup != -1)) {
                        string sizeText = match.T(this.patternSizeGroup);
                        if (((sizeText != null) 
                                    && (sizeText.Length > 0))) {
                            fileSize = long.Parse(HoS.E(sizeText, ",", ""));
                        }
                    }
                    if ((this.patternTimeGroup != -1)) {
                        fileTime = match.T(this.patternTimeGroup);
                    }
                    if ((this.patternNameGroup != -1)) {
                        fileName = match.T(this.patternNameGroup);
                    }
                }
                else if ((this.dirEntryFormat != null)) {
                    this.dirEntryFormat.E(line);
                    isDir = this.dirEntryFormat.M();
                    fileSize = this.dirEntryFormat.E();
                    fileTime = this.dirEntryFormat.h();
                    fileName = this.dirEntryFormat.I();
                }
                else if ((match = this.unixListPattern.a(line)).a()) {
                    isDir = pellelor.Hoc.Mc(match.T(1), "d");
                    fileSize = long.Parse(match.T(2));
                    fileTime = match.T(3);
                    fileName = match.T(4);
                }
                else if ((match = this.windowsListPattern.a(line)).a()) {
                    // A size is parsed only when group 2 is not <DIR>.
                    fileTime = match.T(1);
                    isDir = pellelor.Hoc.Mc(match.T(2), "<DIR>");
                    if ((!isDir)) {
                        fileSize = long.Parse(HoS.E(match.T(2), ",", ""));
                    }
                    fileName = match.T(3);
                }
                else if ((match = this.tcpListPattern.a(line)).a()) {
                    fileName = match.T(3);
                    string sizeText = match.T(1);
                    if (((sizeText != null) 
                                && (sizeText.Length > 0))) {
                        fileSize = long.Parse(HoS.E(sizeText, ",", ""));
                    }
                    fileTime = match.T(2);
                    isDir = false;
                }
                // Filtering happens after parsing, so entries dropped by the mask raise no
                // FireDirList and are not stored.
                if (this.applyFileMaskLocally && !pellelor.HoF.W(fileName, this.remoteFile, true)) return;
                this.rF(line, fileName, isDir, fileSize, fileTime);
            }
            catch (System.Exception) {
                this.rF(line, line, false, 0, "");
            }
        }

        /// <summary>
        /// Only the first three values reach the owner; extra is not passed on.
        /// </summary>
        public override void Hm(string description, int code, string text, string extra) {
            if ((this.owner != null)) {
                this.owner.FireConnectionStatus(description, code, text);
            }
        }

        /// <summary>
        /// When the event must be synchronized, it is queued and the caller waits until the queue
        /// has been drained through Fr. Otherwise the owner is called directly.
        /// </summary>
        public override void go(int direction) {
            if ((this.synchronizeDataEvents 
                        && (this.vkf != null) 
                        && (HoA.I() != this.vkf))) {
                this.eventQueue.a(direction);
                this.WaitForEvents();
            }
            else if ((this.owner != null)) {
                this.owner.FireStartTransfer(direction);
            }
        }

        public override void wB(int direction, long bytesTransferred, byte[] text) {
            if ((this.synchronizeDataEvents 
                        && (this.vkf != null) 
                        && (HoA.I() != this.vkf))) {
                this.eventQueue.a(direction, bytesTransferred, text);
                this.WaitForEvents();
            }
            else if ((this.owner != null)) {
                // The percentage comes from vxx[direction], which Perform fills with the upload
                // size (index 0) or download size (index 1). It is 0 when CalculatePercentDone is
                // off.
                this.owner.FireTransfer(direction, bytesTransferred, (this.calculatePercentDone ? this.vxx[direction].M(bytesTransferred) : 0), text);
            }
        }

        public override void gc(int direction) {
            if ((this.synchronizeDataEvents 
                        && (this.vkf != null) 
                        && (HoA.I() != this.vkf))) {
                this.eventQueue.k(direction);
                this.WaitForEvents();
            }
            else if ((this.owner != null)) {
                this.owner.FireEndTransfer(direction);
            }
        }

        public override void pF(int code, string description) {
            if ((this.owner != null)) {
                this.owner.FireError(code, description);
            }
        }

        /// <summary>
        /// Direction 0 is used for sent command lines, 1 for received reply lines and 2 for status
        /// messages such as connecting.
        /// </summary>
        public override void pN(int direction, string message) {
            if ((this.owner != null)) {
                this.owner.FirePITrail(direction, message);
            }
        }

        /// <summary>
        /// Off the vkf thread with synchronization on, the entry is queued and the caller waits.
        /// Otherwise it is stored under the maxDirEntries cap and FireDirList is raised even when
        /// the cap drops it.
        /// </summary>
        public void rF(string entry, string fileName, bool isDir, long fileSize, string fileTime) {
            if ((this.synchronizeDataEvents 
                        && (this.vkf != null) 
                        && (HoA.I() != this.vkf))) {
                this.eventQueue.G(entry, fileName, isDir, fileSize, fileTime);
                this.WaitForEvents();
            }
            else {
                // For example, with a cap of 2, the third and later entries are not stored but are
                // still passed to the owner.
                if (((this.maxDirEntries == -1) 
                            || ((this.maxDirEntries > 0) 
                            && (this.dirEntries.Count < this.maxDirEntries)))) {
                    pellelor.rSS dirEntry = (new pellelor.rSS(entry, fileName, isDir, false, fileSize, fileTime));
                    this.dirEntries.Nr(dirEntry);
                }
                if ((this.owner != null)) {
                    this.owner.FireDirList(entry, fileName, isDir, fileSize, fileTime);
                }
            }
        }
    }
}
