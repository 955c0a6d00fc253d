namespace FtpClient {
	internal sealed partial class FtpConnection : FileAttachable {
		private bool authenticated = false;
		private bool passiveMode = false;
		private bool keepAlive = false;
		private bool autoLogin = true;
		private bool connected = false;
		private bool resumeEnabled = false;
		private bool keepTimestamps = true;
		private bool skipHidden = true;
		private string hostName = "";
		private FileTransferChannel connectionHandler = null;
		private int pendingCount = 0;
		internal int lastReplyCode = 0;
		private string restartOffset = "0";
		private string[] supportedFeatures = new string[0];
		private string[] passiveAddresses = new string[0];
		private bool allowOverwrite = false;
		private bool mustReconnect = false;
		private string host = "";
		private string remotePath = "";
		private string serverDirectory = "";
		private int pendingLength = 0;
		private string userName = "";
		private string password = "";
		private bool verbose = false;
		private string welcomeMessage = "";
		private string fileName = "";
		private string statusText = "";
		private bool transferring = false;
		private bool waitingForReply = false;
		private bool notifyProgress = true;
		private bool listingRequested = false;
		private bool cancelled = false;
		private bool paused = false;
		private bool busy = false;
		private bool hasData = false;
		private bool useBinary = true;
		private string lastListing = "";
		private int remoteFileIndex = -1;
		private string dateFormat = "M/d/yyyy hh:mm:ss tt";
		private string rawListing = "";
		private FileInfoParser listingParser = null;
		private PatternMatcher customListingMatcher = null;
		private string parserRule = "";
		private int sizeIndex = -1;
		private int dateIndex = -1;
		private int nameIndex = -1;
		private int typeIndex = -1;
		private string typeLabel = "";
		private PatternMatcher unixListingPattern = new PatternMatcher("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
		private PatternMatcher dosListingPattern = new PatternMatcher("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
		private PatternMatcher mainframeListingPattern = new PatternMatcher("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
		private IFtpListEvents sessionContext = null;
		private PendingCommand dataChannel = null;
		private bool allowRestart = true;
		private ObjectList listingCache = new ObjectList();
		private bool autoDetectType = true;
		private bool forceAscii = false;
		private bool debugTrace = false;
		private int defaultMode = 7;
		private bool closeOnError = false;
		private bool closed = false;
		private bool useCompression = true;
		private string pendingReply = "";
		private string lastCommand = "";
		private bool restarting = false;
		private int bytesTransferred = 0;
		public byte[] DefaultBuffer = ILicenseGate.D;
		public FtpConnection(object ac, object af) : base(ac, af) {
			this.AttachContext(ac);
			this.ResetState();
		}

		public override void AttachContext(object ac) {
			// Only a context implementing IFtpListEvents replaces sessionContext; any other object
			// leaves the previous one in place and still goes to the base class.
			if (ac is IFtpListEvents) {
				this.sessionContext = (IFtpListEvents)ac;
			}
			base.AttachContext(ac);
		}

		private void ResetState() {
			this.dataChannel = new PendingCommand(this, this.alr);
			// Any existing handler is given p(true) and dropped before a new one is created, so
			// the connection holds one handler at a time.
			if (this.connectionHandler != null) {
				this.connectionHandler.p(true);
				this.connectionHandler = null;
			}
			this.connectionHandler = new FileTransferChannel(this, this.alr);
			// ParseUrl passes its parsed port to this same setter, so 21 here is the default FTP
			// port used until a URL supplies another.
			this.jR(21);
			this.jB(ILicenseGate.Q);
			this.sa(true);
			this.pendingCount = 0;
			this.lastReplyCode = 0;
			this.mustReconnect = false;
			this.notifyProgress = true;
			this.keepAlive = false;
			this.autoLogin = true;
			this.cancelled = false;
			this.paused = false;
			this.busy = false;
			this.useBinary = true;
			this.hasData = false;
			this.verbose = false;
			this.transferring = false;
			this.ResetFields();
			// An empty URL fails the scheme check in ParseUrl, so this only clears the base URL
			// and changes no parsed setting.
			this.SetUrl("");
		}

		public override void Dispose(bool ac) {
			if (this.connectionHandler != null) {
				this.connectionHandler.Dispose();
			}
			base.Dispose(ac);
		}

		/// <summary>
		/// Every URL part goes through PayloadQueue before use; input for which ByteSlicer.qm holds
		/// yields an empty string instead.
		/// </summary>
		private string DecodeText(string ac) {
			if (ByteSlicer.qm(ac)) return "";
			PayloadQueue af = new PayloadQueue();
			af.M(ac);
			af.X();
			return af.q();
		}

		private bool ParseUrl(string ac) {
			bool af = false;
			bool ag = false;
			string ah = "";
			string aj = "";
			string ak = "";
			int al = 21;
			string am = "";
			string an = "";
			string ao = "";
			int ap = 0;
			int aq = 0;
			try {
				ac = ac.Trim();
				if (ac.StartsWith("ftp://", System.StringComparison.Ordinal)) {
					ac = ByteSlicer.cO(ac, "ftp://".Length);
					al = 21;
				} else if (ac.StartsWith("ftps://", System.StringComparison.Ordinal)) {
					ac = ByteSlicer.cO(ac, "ftps://".Length);
					// The ftps scheme sets the flag later passed to sB and changes the default
					// port from 21 to 990.
					af = true;
					al = 990;
				} else {
					return false;
				}
				string ar;
				if (ac.Contains("@")) {
					ap = ac.IndexOf("@", System.StringComparison.Ordinal);
					string aw = ByteSlicer.g(ac, 0, ap);
					ac = ByteSlicer.cO(ac, ap + 1).Trim();
					string[] ay = ByteSlicer.cm(aw, ":");
					// A user part that splits into neither one nor two pieces, such as "a:b:c",
					// rejects the whole URL.
					if (ay.Length != 2 && !(ay.Length == 1)) return false;
					ah = ay[0];
					aj = ay.Length > 1 ? ay[1] : "";
				}
				ap = ac.IndexOf("/", System.StringComparison.Ordinal);
				if (ap < 0) ap = ac.Length;
				ar = ByteSlicer.g(ac, 0, ap);
				ac = ByteSlicer.cO(ac, ap);
				ap = ar.LastIndexOf(":", System.StringComparison.Ordinal);
				aq = ar.LastIndexOf("]", System.StringComparison.Ordinal);
				// A colon counts as a port separator only after the last ']', so in "[::1]" the
				// colons inside the brackets are ignored; a colon at index 0 is ignored too.
				if (ap > 0 && ap > aq) {
					string be = ByteSlicer.cO(ar, ap + 1);
					ar = ByteSlicer.g(ar, 0, ap);
					// A non-numeric port throws here, which the catch turns into a false result.
					al = int.Parse(be);
				}
				ar = ar.Trim();
				if (ar.StartsWith("[", System.StringComparison.Ordinal) && ar.EndsWith("]", System.StringComparison.Ordinal)) {
					ak = ByteSlicer.g(ar, 1, ar.Length - 1);
					ag = true;
				} else {
					ak = ar;
				}
				if (ac.Contains(";")) {
					ap = ac.LastIndexOf(";", System.StringComparison.Ordinal);
					ao = ByteSlicer.cO(ac, ap + 1).Trim();
					ac = ByteSlicer.g(ac, 0, ap).Trim();
					// The text after the last ';' must read "type" then "="; any other parameter
					// rejects the URL. A "+" suffix is dropped and the value is lowercased, so
					// "type=I" becomes "i".
					if (ao.StartsWith("type", System.StringComparison.Ordinal)) ao = ByteSlicer.cO(ao, 4).Trim(); else return false;
					if (ao.StartsWith("=", System.StringComparison.Ordinal)) ao = ByteSlicer.cO(ao, 1).Trim(); else return false;
					ap = ao.IndexOf("+", System.StringComparison.Ordinal);
					if (!(ap < 0)) ao = ByteSlicer.g(ao, 0, ap);
					ao = ao.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				}
				ap = ac.LastIndexOf("/", System.StringComparison.Ordinal);
				// With no '/' left in the path, directory and file name both stay empty.
				if (ap == 0) {
					am = "/";
					an = ByteSlicer.cO(ac, 1);
				} else if (ap > 0) {
					am = ByteSlicer.g(ac, 0, ap);
					an = ByteSlicer.cO(ac, ap + 1);
				}
			} catch (System.Exception) {
				return false;
			}
			// Empty credentials keep the existing user name and password. The host goes to
			// base.SetUrl, not this class's override, which would call ParseUrl again.
			this.sL(ag);
			this.sB(af);
			if (!ByteSlicer.qm(this.DecodeText(ah))) this.SetUserName(this.DecodeText(ah));
			if (!ByteSlicer.qm(this.DecodeText(aj))) this.SetPassword(this.DecodeText(aj));
			base.SetUrl(this.DecodeText(ak));
			this.jR(al);
			CommandSender.g(this.MoveToDirectoryAsync(this.DecodeText(am)));
			this.SetFileName(this.DecodeText(an));
			// Only type "i" triggers XK(2); other type codes leave the mode as it is.
			if (ao.Equals("i")) CommandSender.g(this.XK(2));
			return true;
		}

		public override void SetUrl(string ac) {
			// The base class keeps the raw string even when ParseUrl returns false, since its
			// result is ignored.
			base.SetUrl(ac);
			this.ParseUrl(ac);
		}

		/// <summary>
		/// Reports the authenticated flag, not the connected flag.
		/// </summary>
		public bool IsOpen() {
			return this.authenticated;
		}

		public void SetPassiveMode(bool ac) {
			this.passiveMode = ac;
		}

		public bool GetPassiveMode() {
			return this.passiveMode;
		}

		public void SetKeepAlive(bool ac) {
			this.keepAlive = ac;
		}

		public bool GetKeepAlive() {
			return this.keepAlive;
		}

		public bool GetResumeEnabled() {
			return this.resumeEnabled;
		}

		public void SetResumeEnabled(bool ac) {
			this.resumeEnabled = ac;
		}

		public bool GetKeepTimestamps() {
			return this.keepTimestamps;
		}

		public void SetKeepTimestamps(bool ac) {
			this.keepTimestamps = ac;
		}

		public bool GetSkipHidden() {
			return this.skipHidden;
		}

		public void SetSkipHidden(bool ac) {
			this.skipHidden = ac;
		}

		public override void OnPathChanged(string ac) {
			base.OnPathChanged(ac);
			if (this.dsl.Length != 0) {
				this.dsj = null;
			}
		}

		public bool GetAutoDetectType() {
			return this.autoDetectType;
		}

		public void SetAutoDetectType(bool ac) {
			this.autoDetectType = ac;
		}

		public bool GetForceAscii() {
			return this.forceAscii;
		}

		public void SetForceAscii(bool ac) {
			this.forceAscii = ac;
		}

		private bool IsBusy() {
			return this.busy;
		}

		private void SetBusy(bool ac) {
			this.busy = ac;
		}

		/// <summary>
		/// The handler, when present, receives the value before the base class does.
		/// </summary>
		public override void ReportProgress(int ac) {
			if (this.connectionHandler != null) {
				this.connectionHandler.U(ac);
			}
			base.ReportProgress(ac);
		}

		public override void SetConnectTimeout(int ac) {
			base.SetConnectTimeout(ac);
			// Relies on connectionHandler being non-null, which ResetState ensures once the
			// constructor has run.
			this.connectionHandler.xc(ac);
		}

		public override void SetReadTimeout(int ac) {
			base.SetReadTimeout(ac);
			this.connectionHandler.xR(ac);
		}

		private void ResetFields() {
			FtpConnection af = this;
			FtpConnection ag = this;
			FtpConnection ah = this;
			FtpConnection aj = this;
			FtpConnection ak = this;
			string ac;
			// The chained assignments leave fileName, welcomeMessage, dsl, password, userName and
			// host all set to "".
			this.fileName = ac = "";
			ak.welcomeMessage = ac = "";
			aj.dsl = ac = ac;
			ah.password = ac = "";
			ag.userName = ac = "";
			af.host = ac;
			this.autoDetectType = true;
			this.forceAscii = false;
			this.authenticated = false;
			this.passiveMode = false;
			this.connected = false;
			this.resumeEnabled = false;
			this.keepTimestamps = true;
			this.skipHidden = true;
			this.hostName = "";
			this.restartOffset = "0";
			this.supportedFeatures = new string[0];
			this.passiveAddresses = new string[0];
			this.allowOverwrite = false;
			this.remotePath = "";
			this.serverDirectory = "";
			this.pendingLength = 0;
			this.statusText = "";
			this.waitingForReply = false;
			this.listingRequested = false;
			this.lastListing = "";
			this.remoteFileIndex = -1;
			this.dateFormat = "M/d/yyyy hh:mm:ss tt";
			this.rawListing = "";
			this.listingParser = null;
			this.customListingMatcher = null;
			this.parserRule = "";
			this.sizeIndex = -1;
			this.dateIndex = -1;
			this.nameIndex = -1;
			this.typeIndex = -1;
			this.typeLabel = "";
			// These must match the field initializers above, so a reset restores the same built-in
			// listing patterns.
			this.unixListingPattern = new PatternMatcher("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", 5);
			this.dosListingPattern = new PatternMatcher("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", 5);
			this.mainframeListingPattern = new PatternMatcher("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", 5);
			this.allowRestart = true;
			this.listingCache = new ObjectList();
			this.debugTrace = false;
			this.defaultMode = 7;
			this.closeOnError = false;
			this.closed = false;
			this.useCompression = true;
			this.pendingReply = "";
			this.lastCommand = "";
			this.bytesTransferred = 0;
			this.restarting = false;
		}

		public void SetNotifyProgress(bool ac) {
			this.notifyProgress = ac;
		}

		public bool GetNotifyProgress() {
			return this.notifyProgress;
		}

		public string GetParserRule() {
			return this.parserRule;
		}

		/// <summary>
		/// The rule has the form "name,size,date,type[=label]|pattern"; for
		/// "3,1,0,2=&lt;DIR&gt;|..." nameIndex is 3, sizeIndex 1, dateIndex 0, typeIndex 2 and
		/// typeLabel "&lt;DIR&gt;". A null or empty rule clears only the matcher and leaves the
		/// indexes unchanged.
		/// </summary>
		public void SetParserRule(string ac) {
			if ((object)ac == null || ac.Length == 0) {
				this.customListingMatcher = null;
			} else {
				// The first '|' ends the column list, so the pattern after it may itself contain
				// '|'.
				int ag = ac.IndexOf("|", System.StringComparison.Ordinal);
				string[] ah = ByteSlicer.j(ByteSlicer.g(ac, 0, ag), ",", true);
				// Fewer than four fields or a non-numeric index throws here, before parserRule is
				// stored, so the old rule text stays.
				this.nameIndex = int.Parse(ah[0]);
				this.sizeIndex = int.Parse(ah[1]);
				this.dateIndex = int.Parse(ah[2]);
				string[] aj = ByteSlicer.j(ah[3], "=", true);
				this.typeIndex = int.Parse(aj[0]);
				this.typeLabel = "";
				if (aj.Length > 1) {
					this.typeLabel = aj[1];
				}
				this.customListingMatcher = new PatternMatcher(ByteSlicer.cO(ac, ag + 1), 5);
			}
			this.parserRule = ac;
		}

		protected internal override string DecodeBytes(byte[] ac, int af, int ag) {
			return ByteDecoder.Qx(ac, af, ag);
		}

		public void SetHost(string ac) {
			this.host = ac != null ? ac : "";
		}

		public string GetHost() {
			return this.host;
		}

		public void SetUserName(string ac) {
			this.userName = ac != null ? ac : "";
		}

		public string GetUserName() {
			return this.userName;
		}

		public void SetPassword(string ac) {
			this.password = ac != null ? ac : "";
		}

		public string GetPassword() {
			return this.password;
		}

		public void SetFileName(string ac) {
			this.fileName = ac != null ? ac : "";
		}

		public string GetFileName() {
			return this.fileName;
		}

		/// <summary>
		/// Expects a yyyyMMddHHmmss value with an optional fraction, as in FTP timestamp replies,
		/// and returns it formatted with dateFormat in local time.
		/// </summary>
		private string ParseTimestamp(string ac) {
			int af = 0;
			int ag = ac.IndexOf('.');
			System.DateTime ah;
			// A dot at index 0 is not taken as a fraction. The fraction is padded or cut to three
			// digits, so ".5" becomes 500 ms and ".12345" becomes 123 ms; a fraction that fails to
			// parse leaves 0 ms.
			if (ag > 0) {
				string ak = ByteSlicer.cO(ac, ag + 1);
				try {
					af = (int)ByteSlicer.cK(ak.PadRight(3, '0').Substring(0, 3));
				} catch (System.Exception) {
				}
				ac = ByteSlicer.g(ac, 0, ag);
			}
			// Seconds take all of the text from index 12 onward, which is why the fraction is
			// removed first.
			ah = new System.DateTime(int.Parse(ac.Substring(0, 4)), int.Parse(ac.Substring(4, 2)), int.Parse(ac.Substring(6, 2)), int.Parse(ac.Substring(8, 2)), int.Parse(ac.Substring(10, 2)), int.Parse(ac.Substring(12)), af);
			// The DateTime is built with no kind, so ToLocalTime treats it as UTC before
			// converting.
			return DateFormatter.w(ah.ToLocalTime(), this.dateFormat);
		}
	}
}
