/*
 * Implements an NNTP client engine. Public methods map to numeric command codes that RunCommand
 * runs one at a time, connecting on demand first, and SendCommand sends each protocol line and
 * waits for a final reply. For multi-line replies, ReadResponse sets the parse state hgv, which
 * the per-line callback v(byte[], bool) consumes until a lone "." line sets it back to 0. Header
 * lines fill the article fields and the hhn list, LIST/NEWGROUPS, XOVER and XPAT lines become hhp
 * and hho entries or pattern callbacks, and body bytes are streamed on. Each result is also
 * forwarded to the owner f when one is attached.
 */
using System;

namespace zalveZo {
    internal sealed partial class nt : rl {

        /// <summary>
        /// Restores all fields through Reset.
        /// </summary>
        public override async System.Threading.Tasks.Task km() {
            Reset();
        }

        /// <summary>
        /// Returns the engine to its starting state: no command running (hgu 0), parse state idle
        /// (hgv 0), hgw 80 as the MaxHeaderLength value read by ip and set by T, and -1 in each of
        /// the limits hhq, g and hhr, which u, i and v treat as unlimited. It also creates empty
        /// result lists and clears the article fields through ClearArticle.
        /// </summary>
        private void Reset() {
            this.W = 0;
            hgu = 0;
            hgv = 0;
            q = 0L;
            hgw = 80;
            r = 0L;
            hgx = 0L;
            I = 0L;
            hgy = 0L;
            h = "";
            hgz = "";
            hha = "";
            hhb = "";
            hhc = "";
            N = "";
            P = "";
            hhd = "";
            S = null;
            x = null;
            hhe = "";
            hhf = "";
            this.d = "";
            hhg = "";
            k = "";
            // t is the argument appended to NEWGROUPS in RunCommand case 4.
            this.t = "000101 000000";
            // hhh is the argument appended to XOVER in RunCommand case 5.
            hhh = "-";
            G = "";
            U = "";
            hhi = "";
            hhj = new Cpb();
            hhk = false;
            hhl = "";
            hhm = "";
            hhn = new Cpm();
            hho = new Cpm();
            hhp = new Cpm();
            hhq = -1;
            g = -1;
            hhr = -1;
            gfd = 119;
            po(JJ.D);
            ClearArticle();
        }

        /// <summary>
        /// Keeps a typed reference to the owner only when it is a CYr; otherwise f keeps its
        /// earlier value. Every forwarding method below does nothing while f is null.
        /// </summary>
        public override void If(object owner) {
            if (owner is CYr) {
                f = (CYr)owner;
            }
            base.If(owner);
        }

        /// <summary>
        /// Each known setting is read when setting.y() is true, returning the current value as
        /// text, and written from setting.o() otherwise; unknown names fall through to the base.
        /// MaxHeaderLength goes through T, so -5 is stored as 0, while the three limits store any
        /// int as given, with -1 meaning no limit.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task<string> Y(Chn setting) {
            string result;
            if (setting.Uj("MaxHeaderLength")) {
                if (setting.y()) {
                    result = ip().ToString() ?? "";
                } else {
                    T(setting.o());
                    result = "";
                }
            } else if (setting.Uj("ArticleInfoLimit")) {
                if (setting.y()) {
                    result = g.ToString() ?? "";
                } else {
                    g = setting.o();
                    result = "";
                }
            } else if (setting.Uj("GroupInfoLimit")) {
                if (setting.y()) {
                    result = hhr.ToString() ?? "";
                } else {
                    hhr = setting.o();
                    result = "";
                }
            } else if (setting.Uj("HeaderLimit")) {
                if (setting.y()) {
                    result = hhq.ToString() ?? "";
                } else {
                    hhq = setting.o();
                    result = "";
                }
            } else {
                string baseResult = await BaseConfig(setting);
                result = baseResult;
            }
            return result;
        }

        /// <summary>
        /// This wrapper and those below pass a fixed code to B and RunCommand: 1 connect, 2
        /// disconnect, 3 LIST, 4 NEWGROUPS, 5 XOVER, 6 ARTICLE, 7 HEAD, 8 BODY, 9 POST, 10 clear
        /// article, 11 XPAT.
        /// </summary>
        public override async System.Threading.Tasks.Task kq() {
            await B(1);
        }

        public override async System.Threading.Tasks.Task kv() {
            await B(2);
        }

        public async System.Threading.Tasks.Task i() {
            await B(6);
        }

        public async System.Threading.Tasks.Task y() {
            await B(8);
        }

        public async System.Threading.Tasks.Task p() {
            await B(7);
        }

        public async System.Threading.Tasks.Task n() {
            await B(5);
        }

        public async System.Threading.Tasks.Task H() {
            await B(11);
        }

        public async System.Threading.Tasks.Task s() {
            await B(3);
        }

        public async System.Threading.Tasks.Task o() {
            await B(4);
        }

        public async System.Threading.Tasks.Task<string> H(string value) {
            string result = lm.Q(value);
            return result;
        }

        public async System.Threading.Tasks.Task D() {
            await B(9);
        }

        public async System.Threading.Tasks.Task M() {
            await B(10);
        }

        public async System.Threading.Tasks.Task R(COS message) {
            l(message);
            if (gey != null) gew = "";
        }

        /// <summary>
        /// Stores the raw command, with null turned into "", and runs code 12, which sends it only
        /// when it is non-empty. V below does the same.
        /// </summary>
        public async System.Threading.Tasks.Task s(string command) {
            hhd = command != null ? command : "";
            await RunCommand(12);
        }

        /// <summary>
        /// Logs the outgoing line at level 0, sends it with CRLF, and then checks each reply line
        /// held in the string base.W. A line whose fourth character is '-' is treated as a
        /// continuation. Otherwise a leading '1' keeps reading, '2' or '3' returns, and any other
        /// first character or an empty line throws CpJ 181 with the text. For example, "211 ..."
        /// returns and "411 ..." throws.
        /// </summary>
        private async System.Threading.Tasks.Task SendCommand(string command) {
            if (command != null) {
                mf(0, command);
            }
            await J(command, "\r\n");
            bool failed = false;
            while (true) {
                mf(1, base.W);
                int length = base.W.Length;
                // The check on length guards the index: a reply shorter than four characters is
                // classified by its first digit alone.
                if (length <= 3 || base.W[3] != '-') {
                    if (length > 0) {
                        switch (base.W[0]) {
                            case '1':
                                break;
                            case '2':
                            case '3':
                                return;
                            default:
                                failed = true;
                                break;
                        }
                    } else {
                        failed = true;
                    }
                }
                if (failed) {
                    throw new CpJ(181, "NNTP protocol error. " + base.W + ".");
                }
                // qj() is awaited before the next line is examined, and only for lines that
                // neither returned nor failed.
                await qj();
            }
        }

        /// <summary>
        /// Clears only the list that the new state fills (1 headers hhn, 4 groups hhp, 5 overview
        /// hho); states 2 and 6 keep theirs. It then sets hgv, zeroes the int byte counter this.W
        /// (not the string base.W) and empties the line buffer hhj. IA() is awaited until v sets
        /// hgv back to 0.
        /// </summary>
        private async System.Threading.Tasks.Task ReadResponse(int state) {
            switch (state) {
                case 1:
                    hhn.Clear();
                    break;
                case 4:
                    hhp.Clear();
                    break;
                case 5:
                    hho.Clear();
                    break;
            }
            hgv = state;
            W = 0;
            hhj.s();
            await IC(true);
            while (hgv != 0) {
                // If kd() turns false before the terminating line arrives, the read ends with CpJ
                // 32000 instead of looping forever.
                if (!kd()) {
                    throw new CpJ(32000, "Connection closed.");
                }
                await IA();
            }
            await IC(false);
        }

        /// <summary>
        /// Empties the per-article values that header parsing appends to and that PostArticle
        /// reads, plus hhd, gev and the collectors S and x. hgw, the limits, the group numbers and
        /// the result lists are left unchanged.
        /// </summary>
        private void ClearArticle() {
            k = "";
            hhi = "";
            U = "";
            G = "";
            hhd = "";
            gev = "";
            P = "";
            N = "";
            hhc = "";
            hhb = "";
            hha = "";
            hhm = "";
            hhl = "";
            hgz = "";
            h = "";
            S = null;
            x = null;
            hgy = 0L;
        }

        /// <summary>
        /// Does nothing while kd() is true. Otherwise it calls qr(), reads the greeting through
        /// SendCommand(null), which must be 2xx or 3xx, and sends AUTHINFO USER and PASS only for
        /// non-empty hhe and hhf. On CpJ it tries ForceDisconnect, ignores that call's own CpJ, and
        /// rethrows the first error.
        /// </summary>
        private async System.Threading.Tasks.Task EnsureConnected() {
            if (kd()) {
                return;
            }
            mf(2, "Connecting to news server.");
            await qr();
            try {
                await SendCommand(null);
                if (hhe.Length > 0) {
                    await SendCommand("AUTHINFO USER " + hhe);
                }
                if (hhf.Length > 0) {
                    await SendCommand("AUTHINFO PASS " + hhf);
                }
            } catch (CpJ ex) {
                try {
                    await ForceDisconnect();
                } catch (CpJ) {
                }
                throw ex;
            }
        }

        /// <summary>
        /// Sends QUIT only while kd() is true. IP(false) runs in finally, so it still runs when the
        /// QUIT reply is an error, which then propagates.
        /// </summary>
        private async System.Threading.Tasks.Task ForceDisconnect() {
            if (kd()) {
                try {
                    mf(2, "Forcing disconnection from NNTP server.");
                    await SendCommand("QUIT");
                } finally {
                    await IP(false);
                }
            }
        }

        /// <summary>
        /// Checks From (h), Subject (hha) and a target group before anything is sent, preferring
        /// Newsgroups (hhb) over the current group d. It sends POST, then the headers, the data and
        /// a "." line. The final SendCommand waits for the server's verdict on the posting.
        /// </summary>
        private async System.Threading.Tasks.Task PostArticle() {
            if (h.Length == 0) {
                throw new CpJ(184, "Please specify a sender (From).");
            }
            if (hha.Length == 0) {
                throw new CpJ(185, "Please specify a subject (Subject).");
            }
            if (hhb.Length == 0 && d.Length == 0) {
                throw new CpJ(186, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");
            }
            string newsgroups = hhb.Length > 0 ? hhb : d;
            await SendCommand("POST");
            COY headers = new COY();
            headers.Uj(bjj.J("From: ", h, hgw) + "\r\n");
            headers.Uj(bjj.J("Subject: ", hha, hgw) + "\r\n");
            headers.Uj(bjj.c("Newsgroups: " + newsgroups, hgw) + "\r\n");
            if (bjj.w().Length > 0) {
                int index = P.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);
                // A default Content-Type is added only when P has no content-type header at its
                // start or right after a CRLF. With P = "X-A: 1\r\nContent-Type: x", index is 8
                // and the CRLF sits at 6, so 6+2=8 and no header is added. With "X-Content-Type:
                // x", index is 2 and LastIndexOf gives -1, so -1+2=1 and the header is added.
                if (index == -1 || index > 0 && P.LastIndexOf("\r\n", index, StringComparison.Ordinal) + 2 != index) {
                    headers.Uj(bjj.c("Content-Type: text/plain; charset=" + bjj.w(), hgw) + "\r\n");
                }
            }
            if (hgz.Length > 0)
                headers.Uj(bjj.J("Reply-To: ", hgz, hgw) + "\r\n");
            if (hhc.Length > 0)
                headers.Uj(bjj.c("References: " + hhc, hgw) + "\r\n");
            if (N.Length > 0)
                headers.Uj(bjj.J("Organization: ", N, hgw) + "\r\n");
            if (P.Length > 0)
                headers.Uj(P);
            // The empty line ends the header block.
            headers.Uj("\r\n");
            await base.n(headers.K());
            // The size is the value of u() plus x.V() when x is set. Progress (kO/kb with
            // direction 0) is reported only when that total is nonzero, and the x data is written
            // before the body text gev.
            long bodySize = u();
            long totalSize = bodySize;
            if (x != null) {
                totalSize += x.V();
            }
            if (totalSize != 0L) {
                gfc[0].h = totalSize;
                gfb = 0L;
                kO(0);
                if (x != null) {
                    await Y(CpC.J(x).X(), 2);
                }
                if (bodySize != 0L) {
                    await u(gev, 2, 1, false);
                }
                kb(0);
            }
            await H(JJ.D);
            await SendCommand(".");
        }

        /// <summary>
        /// The three fields are joined with single spaces, so an empty field still leaves its
        /// separator in the XPAT line.
        /// </summary>
        private async System.Threading.Tasks.Task SendPatternSearch() {
            string arguments = G + " " + hhi + " " + U;
            await SendCommand("XPAT " + arguments);
        }

        private async System.Threading.Tasks.Task SelectGroup() {
            try {
                await SendCommand("GROUP " + d);
                CdJ tokens = new CdJ(base.W, " ");
                tokens.c();
                I = long.Parse(tokens.c());
                r = long.Parse(tokens.c());
                hgx = long.Parse(tokens.c());
            } catch (FormatException) {
                d = "";
                throw new CpJ(181, "NNTP protocol error.");
            } catch (CpJ ex) {
                d = "";
                throw ex;
            }
        }

        /// <summary>
        /// Collectors are created only when base.f, a numeric field distinct from the owner f, is
        /// nonzero. While S and x are null, v skips copying raw headers and content.
        /// </summary>
        private void PrepareArticle() {
            ClearArticle();
            if (base.f != 0L) {
                S = new COY();
                x = new Cpb();
            }
        }

        /// <summary>
        /// Reads "group high low flag"; for example "misc.test 3002322 3000234 Y" gives low
        /// 3000234, high 3002322 and posting allowed. If low fails to parse, high is not parsed
        /// either and both stay 0.
        /// </summary>
        private void ParseGroupLine(string line) {
            CdJ tokens = new CdJ(line, " ");
            string group = tokens.c();
            string high = tokens.c();
            string low = tokens.c();
            bool allowPost = CpX.sG(tokens.c(), "Y");
            long lowNumber = 0L;
            long highNumber = 0L;
            try {
                lowNumber = long.Parse(low);
                highNumber = long.Parse(high);
            } catch (FormatException) {
            }
            i(group, lowNumber, highNumber, allowPost);
        }

        /// <summary>
        /// Splits an overview line on tabs into number, subject, from, date, message-id,
        /// references, size and lines, with the rest passed on as other. Subject and from go
        /// through bjj.K. Parsing stops at the first bad number: a valid number with size "abc"
        /// keeps the number and leaves size and lines at 0.
        /// </summary>
        private void ParseOverviewLine(string line) {
            CdJ tokens = new CdJ(line, "\t");
            long number = 0L;
            long size = 0L;
            long lines = 0L;
            string numberText = tokens.c();
            string subject = bjj.K(tokens.c());
            string from = bjj.K(tokens.c());
            string date = tokens.c();
            string messageId = tokens.c();
            string references = tokens.c();
            string sizeText = tokens.c();
            string linesText = tokens.c();
            try {
                number = long.Parse(numberText);
                size = long.Parse(sizeText);
                lines = long.Parse(linesText);
            } catch (FormatException) {
            }
            v(number, subject, from, date, messageId, references, size, lines, tokens.V());
        }

        /// <summary>
        /// Takes the first token as the article number and the next as the matched value. Any
        /// exception is wrapped in CpJ, which v catches and reports through A, so one bad line does
        /// not end the listing.
        /// </summary>
        private void ParsePatternLine(string line) {
            try {
                CpW tokens = new CpW(line);
                long number = long.Parse(tokens.K());
                o(number, tokens.K());
            } catch (Exception ex) {
                throw new CpJ(ex);
            }
        }

        /// <summary>
        /// RunCommand calls this before each command except code 0.
        /// </summary>
        internal override void Ij() {
            base.Ij();
            bjj.M();
        }

        public async System.Threading.Tasks.Task B(int command) {
            await RunCommand(command);
        }

        /// <summary>
        /// Code 0 goes straight to mk() with no busy check. Any other code is refused with CpJ 187
        /// while hgu is nonzero. A CpJ raised inside the command is passed to base.x rather than
        /// thrown, while errors from the on-demand connect do propagate.
        /// </summary>
        private async System.Threading.Tasks.Task RunCommand(int command) {
            if (command == 0) {
                await mk();
                return;
            }
            if (hgu != 0) {
                throw new CpJ(187, "Busy performing current action.");
            }
            Ij();
            // Every command except connect (1), disconnect (2) and reset article (10) connects on
            // demand first. hgu is set first and cleared again when the connect fails, so the
            // engine is busy during the connect and free for the next call after a failure.
            hgu = command;
            if (!kd() && command != 1 && command != 2 && command != 10) {
                try {
                    await EnsureConnected();
                } catch {
                    hgu = 0;
                    throw;
                }
            }
            try {
                try {
                    switch (command) {
                        case 1:
                            await EnsureConnected();
                            break;
                        case 2:
                            await ForceDisconnect();
                            break;
                        case 3:
                            await SendCommand("LIST");
                            await ReadResponse(4);
                            break;
                        case 4:
                            // NEWGROUPS and LIST both use state 4, so both kinds of reply line are
                            // parsed by ParseGroupLine.
                            await SendCommand("NEWGROUPS " + t);
                            await ReadResponse(4);
                            break;
                        case 5:
                            if (bjj.V() == 1) {
                                bjj.c("ISO-2022-JP");
                            }
                            await SendCommand("XOVER " + hhh);
                            await ReadResponse(5);
                            break;
                        case 6:
                            PrepareArticle();
                            await SendCommand("ARTICLE " + hhg);
                            await ReadResponse(1);
                            break;
                        case 7:
                            PrepareArticle();
                            await SendCommand("HEAD " + hhg);
                            await ReadResponse(1);
                            break;
                        case 8:
                            PrepareArticle();
                            if (bjj.V() == 1) {
                                bjj.c("ISO-2022-JP");
                            }
                            await SendCommand("BODY " + hhg);
                            // hhk is set before the read so that the first body line is checked
                            // for a leading '.'.
                            hhk = true;
                            await ReadResponse(2);
                            break;
                        case 9:
                            await PostArticle();
                            break;
                        case 10:
                            ClearArticle();
                            break;
                        case 11:
                            await SendPatternSearch();
                            await ReadResponse(6);
                            break;
                        case 12:
                            // Code 12 only waits for the status reply; no multi-line read follows.
                            if (hhd.Length > 0) {
                                await SendCommand(hhd);
                            }
                            break;
                        case 13:
                            await SelectGroup();
                            break;
                    }
                } catch (CpJ ex) {
                    base.x(ex);
                }
            } finally {
                // When bjk is set and bjk.c() returns 201, IP(false) is called before l(). hgu is
                // cleared in the inner finally, so the engine accepts the next command even when
                // these calls throw.
                try {
                    if (bjk != null) {
                        if (bjk.c() == 201) {
                            await IP(false);
                        }
                        ((JJ)this).l();
                    }
                } finally {
                    hgu = 0;
                }
            }
        }

        public async System.Threading.Tasks.Task w(string group) {
            await a(group);
        }

        /// <summary>
        /// An empty or null group only clears d; GROUP is sent only for a non-empty name.
        /// </summary>
        public async System.Threading.Tasks.Task a(string group) {
            d = group != null ? group : "";
            if (d.Length > 0) {
                await RunCommand(13);
            }
        }

        public int ip() {
            return hgw;
        }

        /// <summary>
        /// Values of zero or below are stored as 0, so T(-3) leaves hgw at 0.
        /// </summary>
        public void T(int length) {
            hgw = length > 0 ? length : 0;
        }

        public async System.Threading.Tasks.Task V(string command) {
            hhd = command != null ? command : "";
            await RunCommand(12);
        }

        /// <summary>
        /// Forwards the event to the owner without the detail argument.
        /// </summary>
        public override void L(string connectionEvent, int statusCode, string description, string detail) {
            if (f != null) {
                f.L(connectionEvent, statusCode, description);
            }
        }

        /// <summary>
        /// Code 0 only logs; any other code is reported as CpJ 182 through A.
        /// </summary>
        public override async System.Threading.Tasks.Task A(int code, string description) {
            if (code == 0) {
                mf(2, "Connected.");
            } else {
                A(new CpJ(182, "Error communicating with server."));
            }
        }

        public override async System.Threading.Tasks.Task j(int code, string description) {
            if (code == 0) {
                mf(2, "Disconnected.");
            } else {
                A(new CpJ(182, "Error communicating with server."));
            }
        }

        /// <summary>
        /// Per-line callback, chosen by hgv. 0 uses base handling, 1 reads headers, 2 and 3 read
        /// body lines, and 4 to 6 read list lines. States move 1 to 2 on a blank line, 2 to 3 on
        /// the first body line, and back to 0 on a lone ".".
        /// </summary>
        public override async System.Threading.Tasks.Task v(byte[] line, bool eol) {
            int state = hgv;
            if (state == 0) {
                await BaseProcessLine(line, eol);
            } else if (state == 1) {
                if (eol) {
                    // A blank line ends the headers. base.o(0L) runs only when gew is non-empty,
                    // and its CpJ is reported rather than thrown, so the switch to body state 2
                    // always happens.
                    if (line.Length == 0) {
                        if (gew.Length != 0) {
                            try {
                                base.o(0L);
                            } catch (CpJ ex) {
                                base.x(ex);
                                A(ex);
                            }
                        }
                        hhk = true;
                        hgv = 2;
                    } else if (line.Length == 1 && line[0] == 46) {
                        hgv = 0;
                    } else {
                        // A line with an empty field is a continuation. k keeps the last named
                        // field, so the value is appended to the same article field as the line
                        // before it.
                        string headerLine = CpX.st(line);
                        string field = CJb.g(headerLine);
                        string value = CJb.e(headerLine);
                        u(field, value);
                        if (field.Length > 0) {
                            k = field;
                        }
                        if (S != null) {
                            if (field.Length > 0) {
                                S.Uj(field).Uj(":");
                            }
                            S.Uj(" ").Uj(value).Uj("\r\n");
                        }
                        // Content-Type values are passed to bjj.g and, when x exists, bjj.n() is
                        // handed to x. Subject, From and Reply-To values go through bjj.K before
                        // they are appended below.
                        if (CpX.sG(k, "Content-Type")) {
                            bjj.g(value);
                            if (x != null) {
                                x.M(bjj.n());
                            }
                        } else if (CpX.sG(k, "Subject") || CpX.sG(k, "From") || CpX.sG(k, "Reply-To")) {
                            value = bjj.K(value);
                        }
                        if (CpX.sG(k, "from")) {
                            h = h + value;
                        } else if (CpX.sG(k, "reply-to")) {
                            hgz = hgz + value;
                        } else if (CpX.sG(k, "newsgroups")) {
                            hhb = hhb + value;
                        } else if (CpX.sG(k, "references")) {
                            hhc = hhc + value;
                        } else if (CpX.sG(k, "organization")) {
                            N = N + value;
                        } else if (CpX.sG(k, "subject")) {
                            hha = hha + value;
                        } else if (CpX.sG(k, "message-id")) {
                            hhm = hhm + value;
                        } else if (CpX.sG(k, "date")) {
                            hhl = hhl + value;
                        }
                    }
                }
            } else if (state == 2 || state == 3) {
                // The first body line moves the state to 3, starts inbound progress and resets the
                // line count hgy. When that first line is empty it is dropped.
                if (state == 2) {
                    kO(1);
                    hgv = 3;
                    hgy = 0L;
                    if (line.Length == 0) {
                        return;
                    }
                }
                // hhk is true when the previous piece ended a line, so only a '.' at the start of
                // a line is special. A lone "." ends the body; otherwise one leading dot is
                // removed, so "..x" becomes ".x".
                if (hhk && line.Length != 0 && line[0] == 46) {
                    if (line.Length == 1) {
                        F();
                        kb(1);
                        hgv = 0;
                        return;
                    }
                    line = CpX.H(line, 1, line.Length - 1);
                }
                hhk = eol;
                try {
                    // A CpJ from writing the line is reported through base.x and A, and reading
                    // continues.
                    await g(line, eol ? JJ.D : JJ.biy);
                } catch (CpJ ex) {
                    base.x(ex);
                    A(ex);
                }
                if (eol) hgy = hgy + 1L;
                // q caps the number of lines copied into x, with 0 meaning no cap. With q=10, the
                // 11th complete line raises hgy to 11 and is not copied.
                if (x != null && (q == 0L || hgy <= q)) {
                    x.D(line);
                    if (eol) x.p(JJ.D);
                }
                // Counts bytes plus 2 for each line end, so "abc" with eol adds 5. The running
                // total feeds the progress report through l.
                W = W + (line.Length + (eol ? 2 : 0));
                l(1, W, line, eol);
            } else {
                hhj.D(line);
                // Pieces gather in hhj until eol. A line for which hhj.V() is 0, or is 1 with
                // first byte 46 ('.'), ends the listing. Parse errors go to A, and the buffer is
                // still emptied for the next line.
                if (hhj.V() == 0 || hhj.V() == 1 && hhj.Q()[0] == 46) {
                    hgv = 0;
                } else if (eol) {
                    try {
                        switch (hgv) {
                            case 4:
                                ParseGroupLine(hhj.n());
                                break;
                            case 5:
                                ParseOverviewLine(hhj.n());
                                break;
                            case 6:
                                ParsePatternLine(hhj.n());
                                break;
                        }
                    } catch (CpJ ex) {
                        A(ex);
                    }
                    hhj.s();
                }
            }
        }

        /// <summary>
        /// This method and those below forward to the owner f and do nothing while it is null.
        /// </summary>
        public override void kO(int direction) {
            if (f != null) {
                f.X(direction);
            }
        }

        public override void kb(int direction) {
            if (f != null) {
                f.J(direction);
            }
        }

        /// <summary>
        /// Also passes gfc[direction].e(byteCount) along with the raw text.
        /// </summary>
        public void l(int direction, int byteCount, byte[] text, bool eol) {
            if (f != null) {
                f.l(direction, byteCount, gfc[direction].e(byteCount), text, eol);
            }
        }

        public override void A(int direction, long byteCount, byte[] text) {
            if (f != null) {
                f.l(direction, byteCount, gfc[direction].e(byteCount), text, false);
            }
        }

        public override void m(int code, string description) {
            if (f != null) {
                f.S(code, description);
            }
        }

        /// <summary>
        /// Keeps headers in hhn up to hhq entries, where -1 means unlimited and 0 means none. With
        /// hhq=2 and two entries stored, a continuation still extends the second entry (2 &lt;= 2),
        /// while a new named field is dropped (2 &lt; 2 fails). The owner is told of every header
        /// either way.
        /// </summary>
        public void u(string field, string value) {
            if (field.Length == 0 && hhq != 0 && (hhq == -1 || hhn.Count <= hhq)) {
                ((mm)COK.B(hhn)).u(value);
            } else if (hhq == -1 || hhn.Count < hhq) {
                hhn.Add(new mm(field, value));
            }
            if (f != null) {
                f.I(field, value);
            }
        }

        /// <summary>
        /// Stores a group entry only while hhp is under hhr (-1 unlimited), but the owner is told
        /// of every group.
        /// </summary>
        public void i(string group, long low, long high, bool allowPost) {
            if (hhr == -1 || hhp.Count < hhr) {
                mp entry = new mp(group, low, high, allowPost);
                hhp.Add(entry);
            }
            if (f != null) {
                f.X(group, low, high, allowPost);
            }
        }

        /// <summary>
        /// Stores an overview entry only while hho is under g (-1 unlimited), but the owner is told
        /// of every entry.
        /// </summary>
        public void v(long number, string subject, string from, string date, string messageId, string references, long size, long lines, string other) {
            if (g == -1 || hho.Count < g) {
                lE entry = new lE(number, subject, from, date, messageId, references, size, lines, other);
                hho.Add(entry);
            }
            if (f != null) {
                f.U(number, subject, from, date, messageId, references, size, lines, other);
            }
        }

        public void o(long number, string value) {
            if (f != null) {
                f.E(number, value);
            }
        }

        /// <summary>
        /// In this file level 0 marks outgoing commands, 1 reply lines and 2 status messages.
        /// </summary>
        public override void mf(int level, string message) {
            if (f != null) {
                f.k(level, message);
            }
        }

        /// <summary>
        /// Gives the overrides Y and v access to the base implementations they fall back to.
        /// </summary>
        private async System.Threading.Tasks.Task<string> BaseConfig(Chn setting) => await base.Y(setting);

        private async System.Threading.Tasks.Task BaseProcessLine(byte[] line, bool eol) => await base.v(line, eol);

    }
}
