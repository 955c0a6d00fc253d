/*
 * Runs an NNTP news session. Public methods pick an action code, and DoAction runs those actions
 * one at a time, connecting and logging in first when needed. SendCommand sends each command and
 * ends on a 2xx or 3xx reply. Commands that return multi-line data call ReceiveList, which sets
 * parseState and pumps the connection until the line handler dj sets it back to 0. dj sends each
 * line, by that state, to header parsing, body collection or the group, overview and search
 * parsers. Their results go into capped lists and, when the owner is an Rxx, out as events.
 */
using System;
using melnoLor;

namespace melnoLor {
internal sealed class RFJ : FzY
{
	private int transferred = 0;
	private int currentAction = 0;
	private int parseState = 0;
	private long maxBodyLines = 0L;
	private int maxHeaderLength = 80;
	private long firstArticle = 0L;
	private long lastArticle = 0L;
	private long articleCount = 0L;
	private long bodyLineCount = 0L;
	private string fromAddress = "";
	private string replyTo = "";
	private string subject = "";
	private string newsgroups = "";
	private string references = "";
	private string organization = "";
	private string extraHeaders = "";
	private string rawCommand = "";
	private RiF messageHeaders = null;
	private RMt messageBody = null;
	private string user = "";
	private string password = "";
	private string currentGroup = "";
	private string currentArticle = "";
	private string lastHeaderName = "";
	private string newGroupsSince = "000101 000000";
	private string range = "-";
	private string searchHeader = "";
	private string searchPattern = "";
	private string searchRange = "";
	private RMt lineBuffer = new RMt();
	private bool lastLineComplete = false;
	private string date = "";
	private string messageId = "";
	private Rxx eventSink = null;
	private RMG headerList = new RMG();
	private RMG overviewList = new RMG();
	private RMG groupList = new RMG();
	/// <summary>
	/// A limit of -1 means no cap; n, J and F apply these counts.
	/// </summary>
	private int headerLimit = -1;
	private int articleInfoLimit = -1;
	private int groupInfoLimit = -1;

	/// <summary>
	/// Errors from cW and ha are ignored so construction still reaches Reset.
	/// </summary>
	public RFJ(object owner, object context) : base(owner, context)
	{
		if (owner is Rxx) {
			this.eventSink = (Rxx)owner;
		}
		
		try {
			cW(5000);
			ha(119);  
		} catch (RMF ) {
		}
		Reset();
	}

	public override void xB()
	{
		Reset();
	}
	
	private void Reset()
	{
		this.transferred = 0;
		this.currentAction = 0;
		this.parseState = 0;
		this.maxBodyLines = 0L;
		maxHeaderLength = 80;
		this.firstArticle = 0L;
		this.lastArticle = 0L;
		this.articleCount = 0L;
		this.bodyLineCount = 0L;
		this.fromAddress = "";
		this.replyTo = "";
		this.subject = "";
		this.newsgroups = "";
		this.references = "";
		this.organization = "";
		this.extraHeaders = "";
		this.rawCommand = "";
		this.messageHeaders = null;
		this.messageBody = null;
		this.user = "";
		this.password = "";
		this.currentGroup = "";
		this.currentArticle = "";
		this.lastHeaderName = "";
		this.newGroupsSince = "000101 000000";
		this.range = "-";
		this.searchHeader = "";
		this.searchPattern = "";
		this.searchRange = "";
		this.lineBuffer = new RMt();
		this.lastLineComplete = false;
		this.date = "";
		this.messageId = "";
		this.headerList = new RMG();
		this.overviewList = new RMG();
		this.groupList = new RMG();
		this.headerLimit = -1;
		this.articleInfoLimit = -1;
		this.groupInfoLimit = -1;
		// Besides clearing every field, Reset sets base.g again and calls ClearMessage, which also
		// empties base.Q.
		base.g = 119;
		hi(RoB.f);
		ClearMessage();
	}

	public override void cA(object owner)
	{
		if (owner is Rxx) {
			this.eventSink = (Rxx)owner;
		}
		base.cA(owner);
	}
	
	/// <summary>
	/// When setting.H() is true the current value is returned as text; otherwise setting.U() is
	/// stored and "" is returned. MaxHeaderLength goes through XN, so negatives become 0. Other
	/// names go to the base class.
	/// </summary>
	protected internal override string AR(RoW setting)
	{
		if (setting.X("MaxHeaderLength")) {
			if (setting.H()) {
				return Ba().ToString() ?? "";
			}
			this.XN(setting.U());
		} else if (setting.X("ArticleInfoLimit")) {
			if (setting.H()) {
				return this.articleInfoLimit.ToString() ?? "";
			}
			this.articleInfoLimit = setting.U();
		} else if (setting.X("GroupInfoLimit")) {
			if (setting.H()) {
				return this.groupInfoLimit.ToString() ?? "";
			}
			this.groupInfoLimit = setting.U();
		} else if (setting.X("HeaderLimit")) {
			if (setting.H()) {
				return this.headerLimit.ToString() ?? "";
			}
			this.headerLimit = setting.U();
		} else {
			return base.AR(setting);
		}
		return "";
	}

	public override void Ah()
	{
		C(1);
	}

	public override void cE()
	{
		C(2);
	}

	public void w()
	{
		C(6);
	}

	public void Y()
	{
		C(8);
	}

	public void S()
	{
		C(7);
	}
	public void C()
	{
		C(5);
	}

	public void k()
	{
		C(11);
	}

	public void G()
	{
		C(3);
	}

	public void X()
	{
		C(4);
	}

	public string X(string value)
	{
		return FVn.Y(value);
	}

	public void m()
	{
		C(9);
	}

	public void U()
	{
		C(10);
	}

	public void D(RiR target)
	{
		k(target);
		if (this.urb != null)
			base.s = "";
	}

	public void H(string command)
	{
		// Same as XG: null is stored as empty, and action 12 then sends nothing.
		this.rawCommand = (object)command != null ? command : "";
		DoAction(12);
	}

	private void SendCommand(string command)
	{
		// AUTHINFO PASS is logged with the password masked. A null command skips the log line;
		// ConnectAndLogin passes null right after connecting.
		if ((object)command != null) {
			df(0, command.StartsWith("AUTHINFO PASS ", StringComparison.Ordinal) ? "AUTHINFO PASS ********" : command);
		}
		this.S(command, "\r\n");
		bool failed = false;
		while (true) {
			df(1, this.e);
			int length = this.e.Length;
			// A reply whose fourth character is '-' is a continuation line and is not classified.
			// Otherwise the first digit decides: 1 keeps reading, 2 or 3 returns, and any other
			// digit or an empty reply throws RMF 181 with the reply text. Example: "211 1234 3000
			// 4233 misc.test" returns.
			if (length <= 3 || !(this.e[3] == '-')) {
				if (length > 0) {
					switch (this.e[0]) {
					case '1':
						break;
					case '2':
					case '3':
						return;
					case '5':
					default:
						failed = true;
						break;
					}
				} else {
					failed = true;
				}
			}
			if (failed) {
				throw new RMF(181, "NNTP protocol error. " + this.e + ".");
			}
			cy();
		}
	}

	private void ReceiveList(int state)
	{	
		// Only header, group and overview results are cleared. Search results have no list, and
		// BODY (state 2) keeps the earlier header list.
		switch (state) {
			case 1:
				this.headerList.Clear();
				break;
			case 4:
				this.groupList.Clear();
				break;
			case 5:
				this.overviewList.Clear();
				break;
			default: 
				break;
		
		}
		this.parseState = state;
		this.transferred = 0;
		this.lineBuffer.k();
		this.Ws(true);
		// The loop ends only when dj sets parseState to 0 at the list terminator; a closed
		// connection throws RMF 32000 instead.
		while (this.parseState != 0) {
			if (!this.At()) {
				throw new RMF(32000, "Connection closed.");
			}
			this.xh();
		}
		this.Ws(false);
	}
	private void ClearMessage()
	{
		// Clears only message and search fields; user, password, currentGroup, currentArticle,
		// range and the result lists are kept.
		this.lastHeaderName = this.searchHeader = this.searchRange = this.searchPattern = this.rawCommand = base.Q = this.extraHeaders = this.organization = this.references = this.newsgroups = this.subject = this.messageId = this.date = this.replyTo = this.fromAddress = "";
		this.messageHeaders = null;
		this.messageBody = null;
		this.bodyLineCount = 0L;
	}

	private void ConnectAndLogin()
	{
		// Does nothing when already connected. After cQ the first reply is checked, then USER and
		// PASS are sent only if set. On any protocol error it tries Quit, discards that error and
		// rethrows the original.
		if (!this.At()) {
			df(2, "Connecting to news server.");
			this.cQ();
			try {
				this.SendCommand(null);
				if (this.user.Length > 0)
					this.SendCommand("AUTHINFO USER " + this.user);
				if (this.password.Length > 0)
					this.SendCommand("AUTHINFO PASS " + this.password);
			} catch (RMF error) {
				try {
					Quit();
				} catch (RMF ) {
				}
				throw error;
			}
		}
	}
	private void Quit()
	{
		// QUIT is sent only on a live connection; cI(false) runs in finally, so it still runs when
		// the QUIT reply throws.
		if (At()) {
			try {
				df(2, "Forcing disconnection from NNTP server.");
				SendCommand("QUIT");
			} finally {
				cI(false);
			}
		}
	}

	private void Post()
	{
		// Sender, subject and a target group must be set before anything is sent; Newsgroups wins
		// over CurrentGroup. POST must get a 2xx or 3xx reply before the headers are built.
		if (this.fromAddress.Length == 0) {
			throw new RMF(184, "Please specify a sender (From).");
		}
		if (this.subject.Length == 0) {
			throw new RMF(185, "Please specify a subject (Subject).");
		}
		if (this.newsgroups.Length == 0 && this.currentGroup.Length == 0) {
			throw new RMF(186, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");
		}
		string groups = this.newsgroups.Length > 0 ? this.newsgroups : this.currentGroup;
		this.SendCommand("POST");
		RiF headers = new RiF();
		headers.fN(wtf.F("From: ", this.fromAddress, this.maxHeaderLength) + "\r\n");
		headers.fN(wtf.F("Subject: ", this.subject, this.maxHeaderLength) + "\r\n");
		headers.fN(wtf.n("Newsgroups: " + groups, this.maxHeaderLength) + "\r\n");
		// Content-Type is added only when wtf.n() is not empty and extraHeaders has no
		// content-type (any case) at the start of a line. Example: "X-A: 1\r\nContent-Type: x"
		// matches at 8 after the CRLF at 6, so none is added. "X-Note: content-type x" matches at
		// 8 with no CRLF before it (-1 + 2 = 1 ≠ 8), so one is added. A match at index 0
		// suppresses it.
		if (wtf.n().Length > 0) {
			int contentTypeIndex = this.extraHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", System.StringComparison.Ordinal);
			if (contentTypeIndex == -1 || contentTypeIndex > 0 && !(this.extraHeaders.LastIndexOf("\r\n", contentTypeIndex, System.StringComparison.Ordinal)+2 == contentTypeIndex)) {
				headers.fN(wtf.n("Content-Type: text/plain; charset=" + wtf.n(), this.maxHeaderLength) + "\r\n");
			}
		}
		if (this.replyTo.Length > 0)
			headers.fN(wtf.F("Reply-To: ", this.replyTo, this.maxHeaderLength) + "\r\n");
		if (this.references.Length > 0)
			headers.fN(wtf.n("References: " + this.references, this.maxHeaderLength) + "\r\n");
		if (this.organization.Length > 0)
			headers.fN(wtf.F("Organization: ", this.organization, this.maxHeaderLength) + "\r\n");
		if (this.extraHeaders.Length > 0)
			headers.fN(this.extraHeaders);
		headers.fN("\r\n");
		F(headers.w());
		long headerSize = base.w();
		long totalSize = headerSize;
		if (this.messageBody != null) {
			totalSize += this.messageBody.L();
		}
		// totalSize is base.w() plus messageBody.L(). When it is non-zero, it is stored in
		// base.j[0].l and AI(0) and Aj(0) bracket the body and header sends. The lone "." then
		// ends the article, as NNTP requires.
		if (totalSize != 0L) {
			base.j[0].l = totalSize;
			this.urd = 0L;
			AI(0);
			if (this.messageBody != null)
				Qy(RMu.k(this.messageBody).H(), 2);
			if (headerSize != 0L)
				base.J(base.Q, 2, 1, false);
			Aj(0);
		}
		T(RoB.f);
		this.SendCommand(".");
	}

	private void Search()
	{
		// Fields are joined with single spaces even when empty.
		string arguments = this.searchHeader + " " + this.searchRange + " " + this.searchPattern;
		this.SendCommand("XPAT " + arguments);
	}
	private void SelectGroup()
	{
		try {
			SendCommand("GROUP " + this.currentGroup);
			// The status code is skipped, then count, first and last are read; "211 1234 3000 4233
			// misc.test" gives 1234, 3000 and 4233. Any failure clears currentGroup but keeps the
			// previous numbers.
			RaF tokens = new RaF(this.e, " ");
			tokens.L();
			this.articleCount = long.Parse(tokens.L());
			this.firstArticle = long.Parse(tokens.L());
			this.lastArticle = long.Parse(tokens.L());
		} catch (System.FormatException ) {
			this.currentGroup = "";
			throw new RMF(181, "NNTP protocol error.");
		} catch (RMF error) {
			this.currentGroup = "";
			throw error;
		}
	}

	private void PrepareArticle()
	{
		ClearMessage();
		// Header and body buffers exist only when base.l is non-zero; otherwise RG and Rp return
		// "" after a fetch.
		if (base.l != 0L) {
			this.messageHeaders = new RiF();
			this.messageBody = new RMt();
		}
	}

	private void ParseGroupLine(string line)
	{
		// Lines carry group, last, first and a posting flag, in that order; "misc.test 4233 3000
		// y" gives first 3000 and last 4233. Unparseable numbers become 0, and canPost comes from
		// Roz.Di against "Y".
		RaF tokens = new RaF(line, " ");
		string group = tokens.L();
		string last = tokens.L();
		string first = tokens.L();
		bool canPost = Roz.Di(tokens.L(), "Y");
		long firstNumber = 0L;
		long lastNumber = 0L;
		try {
			firstNumber = long.Parse(first);
			lastNumber = long.Parse(last);
		} catch (System.FormatException ) {
		}
		J(group, firstNumber, lastNumber, canPost);
	}

	private void ParseOverviewLine(string line)
	{
		// Tab-separated fields are number, subject, from, date, message-id, references, byte size
		// and line count, with the rest passed as otherHeaders. Numbers are parsed in order, so a
		// bad article number leaves size and lines at 0 even when they are valid.
		RaF tokens = new RaF(line, "\t");
		long articleNumber = 0L;
		long articleSize = 0L;
		long lineCount = 0L;
		string numberText = tokens.L();
		string articleSubject = wtf.a(tokens.L());
		string articleFrom = wtf.a(tokens.L());
		string articleDate = tokens.L();
		string articleMessageId = tokens.L();
		string articleReferences = tokens.L();
		string sizeText = tokens.L();
		string linesText = tokens.L();
		try {
			articleNumber = long.Parse(numberText);
			articleSize = long.Parse(sizeText);
			lineCount = long.Parse(linesText);
		} catch (System.FormatException ) {
		}
		F(articleNumber, articleSubject, articleFrom, articleDate, articleMessageId, articleReferences, articleSize, lineCount, tokens.a());
	}

	private void ParseSearchLine(string line)
	{
		// Any failure becomes an RMF, which dj reports through jt without stopping the list.
		try {
			RMp tokens = new RMp(line);
			long articleNumber = long.Parse(tokens.U());
			Y(articleNumber, tokens.U());
		} catch (System.Exception error) {
			throw new RMF(error);
		}
	}
	internal override void xl()
	{
		base.xl();
		this.wtf.Y();
	}

	public bool Ra()
	{
		return this.currentAction == 0;
	}

	public void C(int action)
	{
		DoAction(action);
	}

	private void DoAction(int action)
	{
		// Action 0 calls xA and skips the busy check. Other actions run one at a time. All except
		// connect (1), quit (2) and clear (10) connect and log in before currentAction is set.
		if (action == 0) {
			xA();
		} else {
			if (this.currentAction != 0) {
				throw new RMF(187, "Busy performing current action.");
			}
			this.xl();
			if (!this.At() && action != 1 && action != 2 && !(action == 10)) {
				this.ConnectAndLogin();
			}
			this.currentAction = action;
			try {
				// Codes: 3 LIST, 4 NEWGROUPS, 5 XOVER, 6 ARTICLE, 7 HEAD, 8 BODY, 9 POST, 11 XPAT,
				// 12 raw command, 13 GROUP. Each list command is followed by ReceiveList with the
				// state dj needs.
				switch (action) {
				case 1:
					this.ConnectAndLogin();
					break;
				case 2:
					this.Quit();
					break;
				case 3:
					this.SendCommand("LIST");
					this.ReceiveList(4);
					break;
				case 4:
					this.SendCommand("NEWGROUPS " + this.newGroupsSince);
					this.ReceiveList(4);
					break;
				case 5:
					if (wtf.a() == 1) {
						wtf.J("ISO-2022-JP");
					}
					this.SendCommand("XOVER " + this.range);
					this.ReceiveList(5);
					break;
				case 6:
					this.PrepareArticle();
					this.SendCommand("ARTICLE " + this.currentArticle);
					this.ReceiveList(1);
					break;
				case 7:
					this.PrepareArticle();
					this.SendCommand("HEAD " + this.currentArticle);
					this.ReceiveList(1);
					break;
				case 8:
					this.PrepareArticle();
					if (wtf.a() == 1) {
						wtf.J("ISO-2022-JP");
					}
					this.SendCommand("BODY " + this.currentArticle);
					// BODY has no header block, so this makes dj treat the first body line as a
					// line start when checking for a leading dot.
					this.lastLineComplete = true;
					this.ReceiveList(2);
					break;
				case 10:
					this.ClearMessage();
					break;
				case 9:
					this.Post();
					break;
				case 11:
					this.Search();
					this.ReceiveList(6);
					break;
				case 13:
					this.SelectGroup();
					break;
				case 12:
					if (this.rawCommand.Length > 0)
						SendCommand(this.rawCommand);
					break;
				}
			} catch (RMF error) {
				this.cf(error);
			} finally {
				// When wtg.X() is 201, cI(false) runs before q(). The inner finally clears
				// currentAction even if this cleanup throws, so a failed action does not leave the
				// client busy.
				try {
					if (this.wtg != null) {
						if (this.wtg.X() == 201)
							cI(false);
						this.q();
					}
				} finally {
					this.currentAction = 0;
				}
			}
		}
	}

	public string Rh()
	{
		return this.ic();
	}

	public void v(string value)
	{
		try {
			this.cc(value);
		} catch (RMF error) {
			throw error;
		}
	}

	public int Rd()
	{
		return this.ia();
	}

	public void m(int value)
	{
		try {
			this.ha(value);
		} catch (RMF error) {
			throw error;
		}
	}

	public string Rw()
	{
		return this.user;
	}

	public void L(string value)
	{
		this.user = (object)value != null ? value : "";
	}

	public string RY()
	{
		return this.password;
	}

	public void z(string value)
	{
		this.password = (object)value != null ? value : "";
	}

	public string RV()
	{
		return this.fromAddress;
	}

	public void Xj(string value)
	{
		this.fromAddress = Roz.Y(value);
	}

	public string RO()
	{
		return this.replyTo;
	}

	public void XX(string value)
	{
		this.replyTo = (object)value != null ? value : "";
	}

	public string RN()
	{
		return this.subject;
	}

	public void XD(string value)
	{
		this.subject = Roz.Y(value);
	}

	public string RS()
	{
		return this.newsgroups;
	}

	public void Xf(string value)
	{
		this.newsgroups = (object)value != null ? value : "";
	}

	public string RE()
	{
		return this.references;
	}

	public void XE(string value)
	{
		this.references = Roz.Y(value);
	}

	public string RC()
	{
		return this.organization;
	}

	public void XH(string value)
	{
		this.organization = (object)value != null ? value : "";
	}

	public string Rk()
	{
		return this.extraHeaders;
	}

	public void Xy(string value)
	{
		this.extraHeaders = Roz.a(value);
	}

	public string RG()
	{
		return this.messageHeaders == null ? "" : this.messageHeaders.w();
	}

	public string Rp()
	{
		return this.messageBody != null ? this.messageBody.J() : "";
	}

	/// <summary>
	/// null removes the body; other text goes through wtf.q and is tagged with wtf.n().
	/// </summary>
	public void XS(string value)
	{
		if ((object) value == null) {
			this.messageBody = null;
		} else {
			this.messageBody = new RMt().U(wtf.q(value));
			this.messageBody.X(wtf.n());
		}
	}

	public string RX()
	{
		return this.newGroupsSince;
	}

	public void XO(string value)
	{
		this.newGroupsSince = (object)value != null ? value : "";
	}

	public string RI()
	{
		return this.currentGroup;
	}

	public void Xi(string value)
	{
		this.XA(value);
	}

	/// <summary>
	/// A non-empty group runs GROUP at once, connecting if needed and refreshing the article
	/// counts.
	/// </summary>
	public void XA(string value)
	{
		this.currentGroup = (object)value != null ? value : "";
		if (this.currentGroup.Length > 0)
			this.DoAction(13);
	}

	public long Rm()
	{
		if (this.firstArticle > long.MaxValue) {
			return -1L;
		}
		return this.firstArticle;
	}

	public long RU()
	{
		if (this.lastArticle > long.MaxValue) {
			return -1L;
		}
		return this.lastArticle;
	}

	public long RT()
	{
		if (this.articleCount > long.MaxValue) {
			return -1L;
		}
		return this.articleCount;
	}

	public string RQ()
	{
		return this.currentArticle;
	}

	public void Xq(string value)
	{
		if ((object)value == null) {
			value = "";
		}
		if (value.Equals(this.currentArticle)) {
		} else 
			this.currentArticle = value;
	}

	public string Rz()
	{
		return this.range;
	}

	public void Xt(string value)
	{
		this.range = (object)value != null ? value : "";
	}

	public int Ba()
	{
		return this.maxHeaderLength;
	}

	public void XN(int value)
	{
		this.maxHeaderLength = value > 0 ? value : 0;
	}

	public void XG(string command)
	{
		this.rawCommand = (object)command != null ? command : "";
		this.DoAction(12);
	}

	public long Bw()
	{
		return this.maxBodyLines;
	}

	public void XU(long value)
	{
		this.maxBodyLines = value;
	}

	public string BY()
	{
		return this.searchHeader;
	}

	public void XC(string value)
	{
		this.searchHeader = (object)value == null ? "" : value;
	}

	public string BS()
	{
		return this.searchPattern;
	}

	public void XR(string value)
	{
		this.searchPattern = (object)value != null ? value : "";
	}

	public string BC()
	{
		return this.searchRange;
	}

	public void XW(string value)
	{
		this.searchRange = (object)value != null ? value : "";
	}

	public string Bk()
	{
		return this.date;
	}

	public string BG()
	{
		return this.messageId;
	}

	public RMG BX()
	{
		return this.headerList;
	}

	public RMG Bm()
	{
		return this.overviewList;
	}

	public RMG BU()
	{
		return this.groupList;
	}

	public override void ux(string connectionEvent, int statusCode, string description, string extra)
	{
		if (this.eventSink != null) {
			this.eventSink.FireConnectionStatus(connectionEvent, statusCode, description);
		}
	}

	/// <summary>
	/// Status 0 logs the connection; any other status is reported through jt as RMF 182.
	/// </summary>
	public override void dx(int statusCode, string description)
	{
		if (statusCode == 0) {
			this.df(2, "Connected.");
		} else {
			this.jt(new RMF(182, "Error communicating with server."));
		}
	}

	public override void dA(int statusCode, string description)
	{
		if (statusCode == 0) {
			this.df(2, "Disconnected.");
		} else {
			this.jt(new RMF(182, "Error communicating with server."));
		}
	}
	
	/// <summary>
	/// State 0 hands the line to the base class, 1 parses article headers, 2 and 3 collect body
	/// lines, and 4 to 6 buffer list lines.
	/// </summary>
	public override  void dj(byte[] line, bool complete)
	{
		switch (this.parseState) {
		case 0:
			base.dj(line, complete);
			return;
		case 1:
			// Only complete header lines are used. A blank line ends the headers, calling
			// base.n(0L) when base.s is not empty, with errors sent to cf and jt. A lone "." ends
			// a HEAD reply.
			if (complete) {
				if (line.Length == 0) {
					if (base.s.Length != 0) {
						try {
							base.n(0L);
						} catch (RMF error) {
							this.cf(error);
							this.jt(error);
						}
					}
					this.lastLineComplete = true;
					this.parseState = 2;
				} else if (line.Length == 1 && line[0] == 46) {
					this.parseState = 0;
				} else {
					string headerLine = Roz.YS(line);
					// An empty name marks a continuation line: lastHeaderName keeps the previous
					// name, n extends the last list entry, and the value is appended to the same
					// field as before.
					string name = RKM.P(headerLine);
					string value = RKM.D(headerLine);
					this.n(name, value);
					if (name.Length > 0) {
						this.lastHeaderName = name;
					}
					if (this.messageHeaders != null) {
						if (name.Length > 0) {
							this.messageHeaders.fN(name).fN(":");
						}
						this.messageHeaders.fN(" ").fN(value).fN("\r\n");
					}
					// The Content-Type value goes to wtf.n, and wtf.r() is applied to any body
					// buffer through X. Subject, From and Reply-To values pass through wtf.a
					// before being stored.
					if (Roz.Di(this.lastHeaderName, "Content-Type")) {
						this.wtf.n(value);
						if (this.messageBody != null) {
							this.messageBody.X(this.wtf.r());
						}
					} else if (!(!Roz.Di(this.lastHeaderName, "Subject") && !Roz.Di(this.lastHeaderName, "From")) || Roz.Di(this.lastHeaderName, "Reply-To")) {
						value = this.wtf.a(value);
					}
					if (Roz.Di(this.lastHeaderName, "from")) {
						this.fromAddress += value;
					} else if (Roz.Di(this.lastHeaderName, "reply-to")) {
						this.replyTo += value;
					} else if (Roz.Di(this.lastHeaderName, "newsgroups")) {
						this.newsgroups += value;
					} else if (Roz.Di(this.lastHeaderName, "references")) {
						this.references += value;
					} else if (Roz.Di(this.lastHeaderName, "organization")) {
						this.organization += value;
					} else if (Roz.Di(this.lastHeaderName, "subject")) {
						this.subject += value;
					} else if (Roz.Di(this.lastHeaderName, "message-id")) {
						this.messageId += value;
					} else if (Roz.Di(this.lastHeaderName, "date")) {
						this.date += value;
					}
				}
			}
			break;
		case 2:
		case 3:
			// The first body line fires AI(1) and moves to state 3; an empty first line is
			// skipped.
			if (this.parseState == 2) {
				this.AI(1);
				this.parseState = 3;
				this.bodyLineCount = 0L;
				if (line.Length == 0) {
					return;
				}
			}
			// A dot is checked only at a line start, which lastLineComplete tracks across
			// fragments. A lone "." runs base.C() and Aj(1) and sets state 0, ending ReceiveList.
			// Any other leading dot is removed, following NNTP dot-stuffing.
			if (this.lastLineComplete && line.Length != 0 && line[0] == 46) {
				if (line.Length == 1) {
					base.C();
					this.Aj(1);
					this.parseState = 0;
					return;
				}
				line = Roz.L(line, 1, line.Length - 1);
			}
			this.lastLineComplete = complete;
			try {
				this.q(line, complete ? RoB.f : RoB.j);
			} catch (RMF error) {
				this.cf(error);
				this.jt(error);
			}
			// Only complete lines are counted. Lines are stored while maxBodyLines is 0 or not yet
			// passed; with a limit of 2, the third line is counted but not stored. transferred
			// adds 2 for each line end.
			if (complete)
				this.bodyLineCount++;
			if (this.messageBody != null && (maxBodyLines == 0L || !(this.bodyLineCount > this.maxBodyLines))) {
				this.messageBody.i(line);
				if (complete) this.messageBody.U(RoB.f);
			}
			this.transferred += line.Length + (complete ? 2 : 0);
			this.F(1, this.transferred, line, complete);
			break;
		default:
			// Fragments build up in lineBuffer. An empty line or a lone "." ends the list, and a
			// parser error goes to jt while reading goes on.
			this.lineBuffer.i(line);
			if (this.lineBuffer.L() == 0 || this.lineBuffer.L() == 1 && this.lineBuffer.G()[0] == 46) {
				this.parseState = 0;
			} else if (complete) {
				try {
					switch (this.parseState) {
					case 4:
						this.ParseGroupLine(this.lineBuffer.X());
						break;
					case 5:
						this.ParseOverviewLine(this.lineBuffer.X());
						break;
					case 6:
						this.ParseSearchLine(this.lineBuffer.X());
						break;
					}
				} catch (RMF error) {
					this.jt(error);
				}
				this.lineBuffer.k();
			}
			break;
		}
	}
	public override void AI(int direction)
	{
		if (this.eventSink != null) {
			this.eventSink.FireStartTransfer(direction);
		}
	}

	public override void Aj(int direction)
	{
		if (this.eventSink != null) {
			this.eventSink.FireEndTransfer(direction);
		}
	}

	public void F(int direction, int bytesTransferred, byte[] text, bool endOfLine)
	{
		if (this.eventSink != null) {
			this.eventSink.FireTransfer(direction, bytesTransferred, base.j[direction].b(bytesTransferred), text, endOfLine);
		}
	}

	public override void EV(int direction, long bytesTransferred, byte[] text)
	{
		if (this.eventSink != null) {
			this.eventSink.FireTransfer(direction, bytesTransferred, base.j[direction].b(bytesTransferred), text, false);
		}
	}

	public override void dc(int errorCode, string description)
	{
		if (this.eventSink != null) {
			this.eventSink.FireError(errorCode, description);
		}
	}

	/// <summary>
	/// With headerLimit 2, two headers are stored and continuations still extend the second (Count
	/// 2 is not above 2), but a third header is dropped. A limit of 0 stores none. FireHeader is
	/// raised either way.
	/// </summary>
	public void n(string field, string value)
	{
		if (field.Length == 0 && this.headerLimit != 0 && (this.headerLimit == -1 || !(this.headerList.Count > this.headerLimit))) {
			((FWW)this.headerList.n()).U(value);
		} else if (this.headerLimit == -1 || this.headerList.Count < this.headerLimit) {
			this.headerList.C(new FWW(field, value));
		}
		if (this.eventSink != null) {
			this.eventSink.FireHeader(field, value);
		}
	}

	public void J(string group, long firstNumber, long lastNumber, bool canPost)
	{
		// Entries past the cap are not stored, but the event is still raised; F below works the
		// same way.
		if (this.groupInfoLimit == -1 || this.groupList.Count < this.groupInfoLimit) {
			FWV entry = new FWV(group, firstNumber, lastNumber, canPost);
			this.groupList.C(entry);
		}
		if (this.eventSink != null) {
			this.eventSink.FireGroupList(group, firstNumber, lastNumber, canPost);
		}
	}

	public void F(long articleNumber, string articleSubject, string articleFrom, string articleDate, string articleMessageId, string articleReferences, long articleSize, long lineCount, string otherHeaders)
	{
		if (this.articleInfoLimit == -1 || this.overviewList.Count < this.articleInfoLimit) {
			FVt entry = new FVt(articleNumber, articleSubject, articleFrom, articleDate, articleMessageId, articleReferences, articleSize, lineCount, otherHeaders);
			this.overviewList.C(entry);
		}
		if (this.eventSink != null) {
			this.eventSink.FireGroupOverview(articleNumber, articleSubject, articleFrom, articleDate, articleMessageId, articleReferences, articleSize, lineCount, otherHeaders);
		}
	}

	public void Y(long articleNumber, string header)
	{
		if (this.eventSink != null) {
			this.eventSink.FireGroupSearch(articleNumber, header);
		}
	}

	public override void df(int direction, string message)
	{
		if (this.eventSink != null) {
			this.eventSink.FirePITrail(direction, message);
		}
	}
}
}
