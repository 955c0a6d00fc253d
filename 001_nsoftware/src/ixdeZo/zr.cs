/*
 * Runs an NNTP news client whose public methods map to numeric action codes that Execute carries
 * out one at a time, connecting and logging in first when needed. Each action sends a command
 * through SendCommand, which checks the status line, and, for multi-line replies, waits in
 * ReceiveResponse until the incoming-data handler E sees the terminating line. E routes every
 * received line by the state in iet: article headers, article body with leading-dot removal, or
 * per-line parsing of group, overview and search listings. Parsed items go into size-limited lists
 * and to the optional listener ifi, and iet, O and the article fields are shared by all of these
 * steps.
 */
namespace ixdeZo {
  using System;
  using System.Windows.Forms;
  using System.Net.Sockets;

  internal sealed partial class zr : cQ {
    public override async System.Threading.Tasks.Task Nj() {
      SetDefaults();
    }

    /// <summary>
    /// Puts every field back to its starting value. SetDefaults sets the -1 limits, the empty lists
    /// and the 80-column header width; the closing ResetArticle call also clears gyi, which this
    /// method does not set itself.
    /// </summary>
    private void SetDefaults() {
      ies = 0;
      O = 0;
      iet = 0;
      this.Q = 0L;
      // ieu is the header line width passed to bgh.V and bgh.b when PostArticle builds its header
      // lines.
      ieu = 80;
      iev = 0L;
      iew = 0L;
      I = 0L;
      iex = 0L;
      iey = "";
      S = "";
      iez = "";
      this.y = "";
      ifa = "";
      k = "";
      j = "";
      q = "";
      ifb = null;
      f = null;
      ifc = "";
      r = "";
      T = "";
      U = "";
      this.P = "";
      // M is the argument sent with NEWGROUPS in action 4, and ifd is the range argument sent with
      // XOVER in action 5.
      M = "000101 000000";
      ifd = "-";
      n = "";
      ife = "";
      this.d = "";
      iff = new dxo();
      ifg = false;
      c = "";
      ifh = "";
      ifj = new dSJ();
      ifk = new dSJ();
      ifl = new dSJ();
      // A limit of -1 means unlimited: s, R and L store items only while the count is under a
      // non-negative limit.
      ifm = -1;
      ifn = -1;
      ifo = -1;
      base.a = 119;
      EE(Md.bga);
      this.ResetArticle();
    }

    /// <summary>
    /// A listener of type dHM is kept in ifi, and every event method below forwards to it only when
    /// it is set; other listener types go to the base class alone.
    /// </summary>
    public override void ME(object listener) {
      if (listener is dHM) {
        ifi = (dHM)listener;
      }
      base.ME(listener);
    }

    /// <summary>
    /// Handles named settings: when setting.Dj() is true, the current value comes back as text,
    /// otherwise setting.Dp() is stored and an empty string is returned. Unknown names go to the
    /// base class.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<string> H(dxV setting) {
      if (setting.u("MaxHeaderLength")) {
        if (setting.Dj()) {
          return ts().ToString() ?? "";
        }
        // Goes through gI, so a negative length is stored as 0.
        gI(setting.Dp());
        return "";
      }
      if (setting.u("ArticleInfoLimit")) {
        if (setting.Dj()) {
          return ifn.ToString() ?? "";
        }
        ifn = setting.Dp();
        return "";
      }
      if (setting.u("GroupInfoLimit")) {
        if (setting.Dj()) {
          return ifo.ToString() ?? "";
        }
        ifo = setting.Dp();
        return "";
      }
      if (setting.u("HeaderLimit")) {
        if (setting.Dj()) {
          return ifm.ToString() ?? "";
        }
        ifm = setting.Dp();
        return "";
      }
      return await base.H(setting);
    }

    public override async System.Threading.Tasks.Task Np() {
      await A(1);
    }

    public override async System.Threading.Tasks.Task NE() {
      await A(2);
    }

    public async System.Threading.Tasks.Task t() {
      await A(6);
    }

    public async System.Threading.Tasks.Task Y() {
      await A(8);
    }

    public async System.Threading.Tasks.Task g() {
      await A(7);
    }

    public async System.Threading.Tasks.Task i() {
      await A(5);
    }

    public async System.Threading.Tasks.Task m() {
      await A(11);
    }

    public async System.Threading.Tasks.Task s() {
      await A(3);
    }

    public async System.Threading.Tasks.Task b() {
      await A(4);
    }

    public async System.Threading.Tasks.Task<string> g(string text) {
      return TP.yH(text);
    }

    public async System.Threading.Tasks.Task R() {
      await A(9);
    }

    public async System.Threading.Tasks.Task V() {
      await A(10);
    }

    public async System.Threading.Tasks.Task X(dSy source) {
      h(source);
      if (base.j != null) base.W = "";
    }

    /// <summary>
    /// Stores the raw command for action 12; null becomes empty, and action 12 sends nothing for an
    /// empty command.
    /// </summary>
    public async System.Threading.Tasks.Task Y(string command) {
      q = (command != null) ? command :  "";
      await Execute(12);
    }

    /// <summary>
    /// Sends one command line, or with null only reads a reply, then checks status lines in gyh. It
    /// returns on the first 2xx or 3xx line and throws error 181 on an empty line or any other
    /// status.
    /// </summary>
    private async System.Threading.Tasks.Task SendCommand(string command) {
      if (command != null) {
        // The password is masked before it reaches the log listener; the real text is still sent.
        jE(0, command.StartsWith("AUTHINFO PASS ", StringComparison.Ordinal) ? "AUTHINFO PASS ********" : command);
      }
      await k(command, "\r\n");

      bool failed = false;
      while (true) {
        jE(1, gyh);
        int length = gyh.Length;
        // A fourth character of '-' marks a continuation line, so the code fetches the next line
        // without checking that one.
        if (length <= 3 || gyh[3] != '-') {
          if (length > 0) {
            switch (gyh[0]) {
              // A 1xx line is informational, so the code keeps reading instead of returning.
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
          throw new dxQ(181, "NNTP protocol error. " + gyh + ".");
        }
        await Bf();
      }
    }

    /// <summary>
    /// Waits for a multi-line reply. The mode picks which list to clear (1 headers, 4 groups, 5
    /// overview) and becomes the starting state for E.
    /// </summary>
    private async System.Threading.Tasks.Task ReceiveResponse(int mode) {
      switch (mode) {
        case 1:
          ifj.Clear();
          break;
        case 4:
          ifl.Clear();
          break;
        case 5:
          ifk.Clear();
          break;
      }

      iet = mode;
      ies = 0;
      iff.QZ();

      await MH(true);

      // E sets iet back to 0 on the lone "." line. Until then, each MG call handles more input,
      // and a dropped connection ends the wait with error 32000.
      while (iet != 0) {
        if (!NC()) {
          throw new dxQ(32000, "Connection closed.");
        }

        await MG();
      }

      await MH(false);
    }

    /// <summary>
    /// Clears every article field, including gyi, the body text that PostArticle sends, so action
    /// 10 also discards text queued for posting.
    /// </summary>
    private void ResetArticle() {
      this.P = this.d = ife = n = q = gyi = j = k = ifa = this.y = iez = ifh = c = S = iey = "";
      ifb = null;
      f = null;
      iex = 0L;
    }

    /// <summary>
    /// Connects only when not already connected, reads the greeting, then sends AUTHINFO USER and
    /// PASS for whichever of ifc and r is non-empty.
    /// </summary>
    private async System.Threading.Tasks.Task ConnectToServer() {
      if (NC()) {
        return;
      }

      jE(2, "Connecting to news server.");

      await BK();

      bool failed = false;
      dxQ error = null;
      try {
        await SendCommand(null);

        if (ifc.Length > 0) {
          await SendCommand("AUTHINFO USER " + ifc);
        }

        if (r.Length > 0) {
          await SendCommand("AUTHINFO PASS " + r);
        }
      } catch (dxQ ex) {
        error = ex;
        failed = true;
      }

      // Errors from the forced disconnect are dropped, so the caller sees the login or greeting
      // error.
      if (failed) {
        try {
          await ForceDisconnect();
        } catch (dxQ) {
        }

        throw error;
      }
    }

    /// <summary>
    /// Mv(false) sits in finally, so the connection is closed even when QUIT fails or gets an error
    /// reply.
    /// </summary>
    private async System.Threading.Tasks.Task ForceDisconnect() {
      if (!NC()) {
        return;
      }

      try {
        jE(2, "Forcing disconnection from NNTP server.");
        await SendCommand("QUIT");
      } finally {
        await Mv(false);
      }
    }

    /// <summary>
    /// Requires From, Subject and a target group before sending POST. It then writes the header
    /// block, sends f and then gyi with progress events, and ends with a lone ".".
    /// </summary>
    private async System.Threading.Tasks.Task PostArticle() {
      if (iey.Length == 0) {
        throw new dxQ(184, "Please specify a sender (From).");
      }
      if (iez.Length == 0) {
        throw new dxQ(185, "Please specify a subject (Subject).");
      }
      if (this.y.Length == 0 && T.Length == 0) {
        throw new dxQ(186, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");
      }

      // The Newsgroups field y wins over the selected group T.
      string newsgroups = this.y.Length > 0 ? this.y : T;

      await SendCommand("POST");

      dSr headers = new dSr();
      headers.CL(bgh.V("From: ", iey, ieu) + "\r\n");
      headers.CL(bgh.V("Subject: ", iez, ieu) + "\r\n");
      headers.CL(bgh.b("Newsgroups: " + newsgroups, ieu) + "\r\n");
      if (bgh.V().Length > 0) {
        // Content-Type is added only if j lacks one at a line start. With j = "X-A:
        // 1\r\nContent-Type: x", index is 8 and the CRLF sits at 6, so 6+2 = 8 and nothing is
        // added; an index of 0 also suppresses it.
        int index = j.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);
        if (index == -1 || index > 0 && j.LastIndexOf("\r\n", index, StringComparison.Ordinal) + 2 != index) {
          headers.CL(bgh.b("Content-Type: text/plain; charset=" + bgh.V(), ieu) + "\r\n");
        }
      }
      if (S.Length > 0) headers.CL(bgh.V("Reply-To: ", S, ieu) + "\r\n");
      if (ifa.Length > 0) headers.CL(bgh.b("References: " + ifa, ieu) + "\r\n");
      if (k.Length > 0) headers.CL(bgh.V("Organization: ", k, ieu) + "\r\n");
      // j is appended as written, so its own lines must already end in CRLF before the blank
      // separator line.
      if (j.Length > 0) headers.CL(j);
      headers.CL("\r\n");

      await base.m(headers.Y());

      // The total is the text length plus the length of f. It is set as the upload total in gyl[0]
      // before NZ(0) starts the progress events.
      long textLength = base.t();
      long totalLength = textLength;
      if (f != null) {
        totalLength += f.DM();
      }

      if (totalLength != 0L) {
        gyl[0].Q = totalLength;
        gyk = 0L;
        NZ(0);

        if (f != null) {
          await H(dxF.z(f).Dj(), 2);
        }

        if (textLength != 0L) {
          await R(gyi, 2, 1, false);
        }

        yU(0);
      }

      await s(Md.bga);
      // The lone "." ends the posted article, and its reply decides success.
      await SendCommand(".");
    }

    private async System.Threading.Tasks.Task SearchHeaders() {
      // n, d and ife are joined by single spaces into the XPAT arguments.
      string pattern = n + " " + this.d + " " + ife;
      await SendCommand("XPAT " + pattern);
    }

    /// <summary>
    /// Reads count, first and last article numbers from the GROUP reply, skipping its status code.
    /// On a parse or command error the selected group T is cleared and an error is thrown.
    /// </summary>
    private async System.Threading.Tasks.Task SelectGroup() {
      try {
        await SendCommand("GROUP " + T);
        dad reply = new dad(gyh, " ");
        reply.h();
        I = long.Parse(reply.h());
        iev = long.Parse(reply.h());
        iew = long.Parse(reply.h());
      } catch (FormatException) {
        T = "";
        throw new dxQ(181, "NNTP protocol error.");
      } catch (dxQ) {
        T = "";
        throw;
      }
    }

    /// <summary>
    /// Header and body buffers are created only when byc is non-zero. Otherwise ifb and f stay null
    /// and E skips building them.
    /// </summary>
    private void PrepareArticle() {
      this.ResetArticle();
      if (byc != 0L) {
        ifb = new dSr();
        f = new dxo();
      }
    }

    /// <summary>
    /// LIST and NEWGROUPS lines give the last number before the first. The canPost flag comes from
    /// comparing the fourth token with "Y" through dxa.sF.
    /// </summary>
    private void ParseGroupLine(string line) {
      dad tokens = new dad(line, " ");
      string group = tokens.h();
      string lastText = tokens.h();
      string firstText = tokens.h();
      bool canPost = dxa.sF(tokens.h(), "Y");
      long firstArticle = 0L;
      long lastArticle = 0L;
      // Parsing runs in order: if firstText fails, both numbers stay 0; if only lastText fails,
      // the first number is kept and the last is 0.
      try {
        firstArticle = long.Parse(firstText);
        lastArticle = long.Parse(lastText);
      } catch (FormatException) {
      }
      L(group, firstArticle, lastArticle, canPost);
    }

    /// <summary>
    /// Splits an XOVER line on tabs into number, subject, from, date, message-id, references, byte
    /// size and line count. Subject and From are decoded by bgh.n, and whatever follows is passed
    /// on as other headers.
    /// </summary>
    private void ParseOverviewLine(string line) {
      dad fields = new dad(line, "\t");
      long articleNumber = 0L;
      long articleSize = 0L;
      long articleLines = 0L;
      string numberText = fields.h();
      string subject = bgh.n(fields.h());
      string from = bgh.n(fields.h());
      string date = fields.h();
      string messageId = fields.h();
      string references = fields.h();
      string sizeText = fields.h();
      string linesText = fields.h();
      // A failed parse stops the remaining ones too. For example, a bad size leaves both size and
      // line count at 0 while the number is kept.
      try {
        articleNumber = long.Parse(numberText);
        articleSize = long.Parse(sizeText);
        articleLines = long.Parse(linesText);
      } catch (FormatException) {
      }
      R(articleNumber, subject, from, date, messageId, references, articleSize, articleLines, fields.t());
    }

    /// <summary>
    /// An XPAT line is an article number then the matched header text; any failure, including a bad
    /// number, becomes a dxQ.
    /// </summary>
    private void ParseSearchLine(string line) {
      try {
        dSe tokens = new dSe(line);
        long articleNumber = long.Parse(tokens.k());
        R(articleNumber, tokens.k());
      } catch (Exception ex) {
        throw new dxQ(ex);
      }
    }

    /// <summary>
    /// Also resets bgh, so charset state from a previous action does not carry over.
    /// </summary>
    internal override void Ma() {
      base.Ma();
      bgh.X();
    }

    public async System.Threading.Tasks.Task A(int action) {
      await Execute(action);
    }

    /// <summary>
    /// Action codes: 1 connect, 2 disconnect, 3 LIST, 4 NEWGROUPS, 5 XOVER, 6 ARTICLE, 7 HEAD, 8
    /// BODY, 9 post, 10 reset, 11 XPAT, 12 raw command, 13 GROUP. Action 0 calls jB directly and
    /// skips the busy check.
    /// </summary>
    private async System.Threading.Tasks.Task Execute(int action) {
      if (action == 0) {
        await jB();
        return;
      }

      if (O != 0) {
        throw new dxQ(187, "Busy performing current action.");
      }

      Ma();

      // Every action except connect, disconnect and reset logs in first when the client is not
      // connected. O is set before this step, so a second action is refused while the login runs.
      O = action;

      // Connect, disconnect and reset do not log in first; a failed login clears O so later
      // actions are not refused.
      if (!NC() && action != 1 && action != 2 && action != 10) {
        try {
          await ConnectToServer();
        } catch {
          O = 0;
          throw;
        }
      }

      try {
        try {
          switch (action) {
            case 1:
              await ConnectToServer();
              break;
            case 2:
              await ForceDisconnect();
              break;
            case 3:
              await SendCommand("LIST");
              await ReceiveResponse(4);
              break;
            case 4:
              await SendCommand("NEWGROUPS " + M);
              await ReceiveResponse(4);
              break;
            case 5:
              // When bgh.g() returns 1, the body charset is set to ISO-2022-JP before the reply
              // arrives.
              if (bgh.g() == 1) {
                bgh.k("ISO-2022-JP");
              }
              await SendCommand("XOVER " + ifd);
              await ReceiveResponse(5);
              break;
            case 6:
              PrepareArticle();
              await SendCommand("ARTICLE " + U);
              await ReceiveResponse(1);
              break;
            case 7:
              PrepareArticle();
              await SendCommand("HEAD " + U);
              await ReceiveResponse(1);
              break;
            case 8:
              PrepareArticle();
              if (bgh.g() == 1) {
                bgh.k("ISO-2022-JP");
              }
              await SendCommand("BODY " + U);
              // BODY replies have no headers, so the wait starts in body state 2 with ifg true,
              // which makes the first line subject to the dot check.
              ifg = true;
              await ReceiveResponse(2);
              break;
            case 9:
              await PostArticle();
              break;
            case 10:
              this.ResetArticle();
              break;
            case 11:
              await SearchHeaders();
              await ReceiveResponse(6);
              break;
            case 12:
              if (q.Length > 0) {
                await SendCommand(q);
              }
              break;
            case 13:
              await SelectGroup();
              break;
          }
        } catch (dxQ ex) {
          // dxQ errors from the action go to T instead of being thrown from here.
          T(ex);
        }
      } finally {
        try {
          // When bgi reports 201 the connection is closed; l() runs whenever bgi is set, and O is
          // cleared last even if either step throws.
          if (bgi != null) {
            if (bgi.b() == 201) {
              await Mv(false);
            }
            l();
          }
        } finally {
          O = 0;
        }
      }
    }

    public async System.Threading.Tasks.Task gf(string group) {
      await gg(group);
    }

    /// <summary>
    /// An empty or null group only clears T and sends no GROUP command.
    /// </summary>
    public async System.Threading.Tasks.Task gg(string group) {
      T = (group != null) ? group : "";
      if (T.Length > 0) {
        await Execute(13);
      }
    }

    public int ts() {
      return ieu;
    }

    public void gI(int length) {
      ieu = length > 0 ? length : 0;
    }

    public async System.Threading.Tasks.Task gU(string command) {
      q = (command != null) ? command : "";
      await Execute(12);
    }

    /// <summary>
    /// Only the name, code and text reach the listener; detail is dropped.
    /// </summary>
    public override void W(string name, int code, string text, string detail) {
      if (ifi != null) {
        ifi.R(name, code, text);
      }
    }

    /// <summary>
    /// A code of 0 only logs; any other code raises error 182. The disconnect handler below behaves
    /// the same way.
    /// </summary>
    public override async System.Threading.Tasks.Task G(int code, string description) {
      if (code == 0) {
        jE(2, "Connected.");
      } else {
        G(new dxQ(182, "Error communicating with server."));
      }
    }

    public override async System.Threading.Tasks.Task a(int code, string description) {
      if (code == 0) {
        jE(2, "Disconnected.");
      } else {
        G(new dxQ(182, "Error communicating with server."));
      }
    }

    /// <summary>
    /// Handles each received chunk according to iet, where endOfLine tells whether the chunk ends a
    /// line.
    /// </summary>
    public override async System.Threading.Tasks.Task E(byte[] data, bool endOfLine) {
      switch (iet) {
        case 0:
          await base.E(data, endOfLine);
          break;
        case 1:
          if (endOfLine) {
            // An empty line ends the headers: state 2 begins the body and ifg marks the next chunk
            // as a line start.
            if (data.Length == 0) {
              if (base.W.Length != 0) {
                try {
                  base.R(0L);
                } catch (dxQ ex) {
                  T(ex);
                  G(ex);
                }
              }
              ifg = true;
              iet = 2;
            } else if (data.Length == 1 && data[0] == 46) {
              iet = 0;
            } else {
              string line = dxa.sD(data);
              string name = deV.V(line);
              string value = deV.s(line);
              s(name, value);
              // Continuation lines have an empty name, so P keeps the previous header name and the
              // value is appended to that field below.
              if (name.Length > 0) {
                this.P = name;
              }
              if (ifb != null) {
                if (name.Length > 0) {
                  ifb.CL(name).CL(":");
                }
                ifb.CL(" ").CL(value).CL("\r\n");
              }
              if (dxa.sF(this.P, "Content-Type")) {
                bgh.b(value);
                if (f != null) {
                  f.g(bgh.m());
                }
              } else if (dxa.sF(this.P, "Subject") || dxa.sF(this.P, "From") || dxa.sF(this.P, "Reply-To")) {
                value = bgh.n(value);
              }
              if (dxa.sF(this.P, "from")) {
                iey += value;
              } else if (dxa.sF(this.P, "reply-to")) {
                S += value;
              } else if (dxa.sF(this.P, "newsgroups")) {
                this.y += value;
              } else if (dxa.sF(this.P, "references")) {
                ifa += value;
              } else if (dxa.sF(this.P, "organization")) {
                k += value;
              } else if (dxa.sF(this.P, "subject")) {
                iez += value;
              } else if (dxa.sF(this.P, "message-id")) {
                ifh += value;
              } else if (dxa.sF(this.P, "date")) {
                c += value;
              }
            }
          }
          break;
        case 2:
        case 3:
          // The first body chunk fires NZ(1) and resets the line count. An empty first chunk, the
          // blank separator line itself, is not written.
          if (iet == 2) {
            NZ(1);
            iet = 3;
            iex = 0L;
            if (data.Length == 0) {
              break;
            }
          }
          // Only a chunk that starts a line is checked for a dot: a lone "." ends the body, and a
          // leading dot is otherwise dropped.
          if (ifg && data.Length != 0 && data[0] == 46) {
            if (data.Length == 1) {
              base.R();
              yU(1);
              iet = 0;
              break;
            }
            data = dxa.s(data, 1, data.Length - 1);
          }
          // The next chunk starts a line only if this one ended one.
          ifg = endOfLine;
          try {
            await q(data, endOfLine ? Md.bga : Md.bfx);
          } catch (dxQ ex) {
            T(ex);
            G(ex);
          }
          if (endOfLine) iex = iex + 1L;
          // f keeps body lines only up to Q lines, with Q of 0 meaning all. For example, with Q =
          // 2 the third line is counted but not buffered.
          if (f != null && (this.Q == 0L || iex <= this.Q)) {
            f.n(data);
            if (endOfLine) f.e(Md.bga);
          }
          // ies counts body bytes plus 2 for each line end and feeds the progress event.
          ies = ies + (data.Length + (endOfLine ? 2 : 0));
          K(1, ies, data, endOfLine);
          break;
        default:
          // Listing states gather partial chunks in iff and parse only complete lines. An empty or
          // single "." line ends the listing, and parse errors are reported without stopping it.
          iff.n(data);
          if (iff.DM() == 0 || iff.DM() == 1 && iff.DN()[0] == 46) {
            iet = 0;
          } else if (endOfLine) {
            try {
              switch (iet) {
                case 4:
                  ParseGroupLine(iff.Dy());
                  break;
                case 5:
                  ParseOverviewLine(iff.Dy());
                  break;
                case 6:
                  ParseSearchLine(iff.Dy());
                  break;
              }
            } catch (dxQ ex) {
              G(ex);
            }
            iff.QZ();
          }
          break;
      }
    }

    public override void NZ(int direction) {
      if (ifi != null) {
        ifi.R(direction);
      }
    }

    public override void yU(int direction) {
      if (ifi != null) {
        ifi.L(direction);
      }
    }

    /// <summary>
    /// Progress goes to the listener with the byte count and the value gyl computes from it for
    /// that direction.
    /// </summary>
    public void K(int direction, int bytesTransferred, byte[] text, bool endOfLine) {
      if (ifi != null) {
        ifi.k(direction, bytesTransferred, gyl[direction].J(bytesTransferred), text, endOfLine);
      }
    }

    public override async System.Threading.Tasks.Task G(int direction, long bytesTransferred, byte[] text) {
      if (ifi != null) {
        ifi.k(direction, bytesTransferred, gyl[direction].J(bytesTransferred), text, false);
      }
    }

    public override void FireError(int code, string description) {
      if (ifi != null) {
        ifi.U(code, description);
      }
    }

    /// <summary>
    /// Stores a header under limit ifm. A continuation (empty field) may still join the last stored
    /// header when the count equals the limit: with ifm = 2 and two stored, a folded line is
    /// appended but a new header is not added.
    /// </summary>
    public void s(string field, string value) {
      if (field.Length == 0 && ifm != 0 && (ifm == -1 || ifj.Count <= ifm)) {
        ((SH)dSH.X(ifj)).By(value);
      } else if (ifm == -1 || ifj.Count < ifm) {
        ifj.Add(new SH(field, value));
      }
      if (ifi != null) {
        ifi.g(field, value);
      }
    }

    /// <summary>
    /// Groups past limit ifo are not stored but are still sent to the listener. The overview method
    /// R below does the same with limit ifn.
    /// </summary>
    public void L(string group, long firstArticle, long lastArticle, bool canPost) {
      if (ifo == -1 || ifl.Count < ifo) {
        SF groupInfo = new SF(group, firstArticle, lastArticle, canPost);
        ifl.Add(groupInfo);
      }
      if (ifi != null) {
        ifi.Q(group, firstArticle, lastArticle, canPost);
      }
    }

    public void R(long articleNumber, string subject, string from, string date, string messageId, string references, long articleSize, long articleLines, string otherHeaders) {
      if (ifn == -1 || ifk.Count < ifn) {
        Pz articleInfo = new Pz(articleNumber, subject, from, date, messageId, references, articleSize, articleLines, otherHeaders);
        ifk.Add(articleInfo);
      }
      if (ifi != null) {
        ifi.b(articleNumber, subject, from, date, messageId, references, articleSize, articleLines, otherHeaders);
      }
    }

    public void R(long articleNumber, string header) {
      if (ifi != null) {
        ifi.f(articleNumber, header);
      }
    }

    /// <summary>
    /// Direction 0 logs commands sent, 1 logs server replies, and 2 logs status messages.
    /// </summary>
    public override void jE(int direction, string message) {
      if (ifi != null) {
        ifi.I(direction, message);
      }
    }
  }
}
