/*
 * Acts as an NNTP news client whose numbered actions in DoAction connect, log in, list and select
 * groups, fetch overviews, headers and bodies, search, post and send raw commands. SendCommand
 * hands one command line to U and then checks M in a loop until it starts with '2' or '3'.
 * ReadResponse sets parseState and keeps calling Jr until WC, fed line by line, sets it back to 0.
 * WC routes each line into header fields, the body, or the group, overview and search parsers,
 * whose results go into capped lists and to the owner's Fire events.
 */
using System;

namespace norviNor
{
  internal sealed class VVs : Vuh
  {
    private int transferred = 0;
    /// <summary>
    /// Non-zero while an action runs; DoAction refuses a second action with error 187 and clears
    /// this in a finally block.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Decides how WC treats each line: 0 goes to the base class, 1 is headers, 2 the first body
    /// line, 3 later body lines, 4 group list, 5 overview, 6 search results.
    /// </summary>
    private int parseState = 0;
    /// <summary>
    /// 0 keeps every body line in articleText, and a positive value keeps only that many complete
    /// lines.
    /// </summary>
    private long maxLines = 0;
    private int maxHeaderLength = 80;
    private long firstArticle = 0;
    private long lastArticle = 0;
    private long articleCount = 0;
    private long lineCount = 0;
    private String fromAddress = "";
    private String replyTo = "";
    private String subject = "";
    private String newsgroups = "";
    private String references = "";
    private String organization = "";
    private String otherHeaders = "";
    private String command = "";
    private Vhw articleHeaders = null;
    private VOT articleText = null;
    private String user = "";
    private String password = "";
    private String currentGroup = "";
    private String currentArticle = "";
    private String lastHeader = "";
    private String newGroupsSince = "000101 000000";
    private String overviewRange = "-";
    private String searchHeader = "";
    private String searchPattern = "";
    private String searchRange = "";
    private VOT lineBuffer = new VOT();
    /// <summary>
    /// True when the next body piece begins a line, so only such a piece is checked for the '.'
    /// terminator.
    /// </summary>
    private bool lineStart = false;
    private String articleDate = "";
    private String messageId = "";
    private Vlb owner = null;
    private VOe headers = new VOe();
    private VOe overviews = new VOe();
    private VOe groups = new VOe();
    /// <summary>
    /// The three limits cap how many entries the headers, overviews and groups lists keep; -1 means
    /// no cap and 0 keeps none.
    /// </summary>
    private int headerLimit = -1;
    private int articleInfoLimit = -1;
    private int groupInfoLimit = -1;

    /// <summary>
    /// Any VOw from the initial ue and ya calls is swallowed, then Reset puts every field back to
    /// its starting value.
    /// </summary>
    public VVs(System.Object component, System.Object context) : base(component, context)
    {
      // owner is set only when the component is a Vlb, and while it stays null every Fire call
      // below is skipped.
      if (component is Vlb) {
        owner = (Vlb) component;
      }
      try {
        this.ue(5000);
        this.ya(119);
      } catch (VOw) {}
      this.Reset();
    }

    public override void IT()
    {
      this.Reset();
    }

    private void Reset()
    {
      transferred = 0;
      currentAction = 0;
      parseState = 0;
      maxLines = 0;
      this.maxHeaderLength = 80;
      firstArticle = 0;
      this.lastArticle = 0;
      this.articleCount = 0;
      lineCount = 0;
      fromAddress = "";
      replyTo = "";
      subject = "";
      this.newsgroups = "";
      references = "";
      organization = "";
      otherHeaders = "";
      command = "";
      articleHeaders = null;
      articleText = null;
      user = "";
      password = "";
      currentGroup = "";
      currentArticle = "";
      lastHeader = "";
      newGroupsSince = "000101 000000";
      overviewRange = "-";
      searchHeader = "";
      searchPattern = "";
      searchRange = "";
      lineBuffer = new VOT();
      lineStart = false;
      articleDate = "";
      messageId = "";
      headers = new VOe();
      overviews = new VOe();
      groups = new VOe();
      headerLimit = -1;
      articleInfoLimit = -1;
      groupInfoLimit = -1;

      this.T = 119;
      this.yM(VOn.a);
      this.ResetArticle();
    }

    public override void TC(System.Object component)
    {
      if (component is Vlb) {
        owner = (Vlb) component;
      }
      base.TC(component);
    }

    protected internal override String TV(VOd config)
    {
      // A recognised key returns its current value as text when config.Q() is true and otherwise
      // stores config.k(). Other keys go to the base class, and a set returns an empty string.
      if (config.m("MaxHeaderLength")) {
        if (config.Q()) {
          return "" + this.AZ();
        }
        this.ha(config.k());
      } else if (config.m("ArticleInfoLimit")) {
        if (config.Q()) {
          return "" + articleInfoLimit;
        }
        articleInfoLimit = config.k();
      } else if (config.m("GroupInfoLimit")) {
        if (config.Q()) {
          return "" + groupInfoLimit;
        }
        groupInfoLimit = config.k();
      } else if (config.m("HeaderLimit")) {
        if (config.Q()) {
          return "" + headerLimit;
        }
        headerLimit = config.k();
      } else {
        return base.TV(config);
      }
      return "";
    }

    /// <summary>
    /// These public methods are fixed entries into DoAction: Tr 1, TS 2, g 3, l 4, Y 5, A 6, P 7, w
    /// 8, j 9, t 10 and N 11.
    /// </summary>
    public override void Tr()
    {
      this.x(1);
    }

    public override void TS()
    {
      this.x(2);
    }

    public void A()
    {
      this.x(6);
    }

    public void w()
    {
      this.x(8);
    }

    public void P()
    {
      this.x(7);
    }

    public void Y()
    {
      this.x(5);
    }

    public void N()
    {
      this.x(11);
    }

    public void g()
    {
      this.x(3);
    }

    public void l()
    {
      this.x(4);
    }

    public String P(String text)
    {
      return Xrb.TI(text);
    }

    public void j()
    {
      this.x(9);
    }

    public void t()
    {
      this.x(10);
    }

    public void h(Vhl stream)
    {
      this.l(stream);
      if (uhk != null) {
        this.n = "";
      }
    }

    public void E(String value)
    {
      command = (value != null ? value : "");
      this.DoAction(12);
    }

    private void SendCommand(String line)
    {
      if (line != null) {
        // The password command goes to the trail with its argument masked.
        this.Wz(0, line.StartsWith("AUTHINFO PASS ", StringComparison.Ordinal) ? "AUTHINFO PASS ********" : line);
      }
      this.U(line, "\r\n");

      bool failed = false;
      while (true) {
        this.Wz(1, base.M);
        int length = base.M.Length;

        // A '-' at the fourth character or a leading '1' sends the loop to TD and another check. A
        // leading '2' or '3' returns, and anything else, including an empty M, throws 181: "211 5
        // 1 5 misc.test" returns, "480 ..." throws.
        if (!(length > 3 && base.M[3] == '-')) {
          if (length > 0) {
            switch (base.M[0]) {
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
          throw new VOw(181, "NNTP protocol error. " + base.M + ".");
        }
        this.TD();
      }
    }

    private void ReadResponse(int state)
    {
      // Only states 1, 4 and 5 clear a list first; search results (6) are only forwarded to the
      // owner, and body reads (2) keep no list.
      switch (state) {
        case 1:
        headers.Clear();
        break;
        case 4:
        groups.Clear();
        break;
        case 5:
        overviews.Clear();
        break;
      }

      parseState = state;
      transferred = 0;
      this.lineBuffer.So();
      this.py(true);
      // The loop runs until parseState is 0, which WC sets when it sees the reply's end marker; a
      // false TB() first raises error 32000.
      while (parseState != 0) {
        if (!this.TB()) {
          throw new VOw(32000, "Connection closed.");
        }
        this.Jr();
      }
      this.py(false);
    }

    /// <summary>
    /// Clears the per-article fields before each fetch, on action 10 and in Reset, since WC appends
    /// header values with += and would otherwise mix two articles.
    /// </summary>
    private void ResetArticle()
    {
      lastHeader = "";
      this.searchRange = "";
      this.searchPattern = "";
      this.searchHeader = "";
      this.command = "";
      this.C = "";
      this.otherHeaders = "";
      this.organization = "";
      this.references = "";
      this.newsgroups = "";
      this.subject = "";
      this.messageId = "";
      this.articleDate = "";
      this.replyTo = "";
      this.fromAddress = "";
      articleHeaders = null;
      articleText = null;
      lineCount = 0;
    }

    private void ConnectAndLogin()
    {
      // Login runs only when TB() is false. A VOw during the first reply check or the AUTHINFO
      // commands drops the connection through ForceDisconnect, whose own errors are ignored, and
      // the first error is rethrown.
      if (!this.TB()) {
        this.Wz(2, "Connecting to news server.");
        this.Tq();
        try {
          SendCommand(null);
          // USER and PASS are each sent only when non-empty, and each must get a reply starting
          // with '2' or '3' from SendCommand.
          if (user.Length > 0) this.SendCommand("AUTHINFO USER " + user);
          if (password.Length > 0) this.SendCommand("AUTHINFO PASS " + password);
        } catch(VOw ex) {
          try {
            this.ForceDisconnect();
          }
          catch (VOw) {}
          throw ex;
        }
      }
    }

    private void ForceDisconnect()
    {
      // QUIT is tried only when TB() is true; ua(false) runs in finally even if QUIT fails, and
      // that failure still propagates.
      if (TB()) {
        try {
          this.Wz(2, "Forcing disconnection from NNTP server.");
          this.SendCommand("QUIT");
        } finally {
          this.ua(false);
        }
      }
    }

    private void PostArticle()
    {
      if (fromAddress.Length == 0) {
          throw new VOw(184, "Please specify a sender (From).");
      }
      if (subject.Length == 0) {
          throw new VOw(185, "Please specify a subject (Subject).");
      }
      if (newsgroups.Length == 0 && currentGroup.Length == 0) {
          throw new VOw(186, "Please specify at least a newsgroup to post to (CurrentGroup or Newsgroups).");
      }

      String group = newsgroups.Length > 0 ? newsgroups : currentGroup;
      SendCommand("POST");
      Vhw header = new Vhw();
      header.DJ(this.u.l("From: ", fromAddress, this.maxHeaderLength) + "\r\n");
      header.DJ(this.u.l("Subject: ", subject, this.maxHeaderLength) + "\r\n");
      // From, Subject, Reply-To and Organization go through u.l with the prefix kept apart, while
      // Newsgroups and References go through u.m as whole lines. All of them use maxHeaderLength,
      // and Newsgroups comes from newsgroups before currentGroup.
      header.DJ(this.u.m("Newsgroups: " + group, this.maxHeaderLength) + "\r\n");

      if (u.w().Length > 0) {
        int index = otherHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", StringComparison.Ordinal);
        // Content-Type is added only when otherHeaders has none at a line start. "X-A:
        // 1\r\nContent-Type: text/html" has it at index 8, right after the CRLF at 6, so nothing
        // is added. "X-Note: content-type: x" gives index 8 with no CRLF before it, so one is
        // added.
        if (index == -1 || (index > 0 && otherHeaders.LastIndexOf("\r\n", index, System.StringComparison.Ordinal) + 2 != index)) {
            header.DJ(this.u.m("Content-Type: text/plain; charset=" + u.w(), this.maxHeaderLength) + "\r\n");
        }
      }
      if (replyTo.Length > 0) header.DJ(this.u.l("Reply-To: ", replyTo, this.maxHeaderLength) + "\r\n");
      if (references.Length > 0) header.DJ(this.u.m("References: " + references, this.maxHeaderLength) + "\r\n");
      if (organization.Length > 0) header.DJ(this.u.l("Organization: ", organization, this.maxHeaderLength) + "\r\n");
      if (otherHeaders.Length > 0) header.DJ(otherHeaders);
      header.DJ("\r\n");

      this.s(header.w());
      long headerLength = this.R(), totalLength = headerLength;

      if (articleText != null) {
        totalLength += articleText.Sz();
      }

      // The header and body lengths are totalled into y[0].g. With a zero total the transfer
      // events and sends are skipped, but "." is still sent to close the post.
      if (totalLength != 0) {
        this.y[0].g = totalLength;
        this.uhn = 0;
        this.Ta(0);
        if (articleText != null) this.nT(VOs.iF(articleText).SC(), 2);
        if (headerLength != 0) this.aa(this.C, 2, 1, false);
        this.Tf(0);
      }

      this.i(VOn.a);
      this.SendCommand(".");
    }

    private void SearchGroup()
    {
      // The fields are joined with single spaces even when empty, so an unset range leaves two
      // spaces in the XPAT line.
      String arguments = searchHeader + " " + searchRange + " " + searchPattern;
      SendCommand("XPAT " + arguments);
    }

    private void SelectGroup()
    {
      try {
          SendCommand("GROUP " + currentGroup);
          // Splits M on spaces: the first token is skipped, then count, first and last follow, so
          // "211 1234 3000 4233 misc.test" gives 1234, 3000 and 4233. A parse failure or VOw
          // clears currentGroup before the error leaves.
          Vsw tokens = new Vsw(base.M, " ");
          tokens.pJ();
          articleCount = long.Parse(tokens.pJ());
          firstArticle = long.Parse(tokens.pJ());
          lastArticle = long.Parse(tokens.pJ());
      }
      catch(System.FormatException) {
        currentGroup = "";
        throw new VOw(181, "NNTP protocol error.");
      }
      catch(VOw ex) {
        currentGroup = "";
        throw ex;
      }
    }

    private void PrepareFetch()
    {
      this.ResetArticle();
      // The buffers are created only when tsl is non-zero; otherwise WC fills neither
      // articleHeaders nor articleText.
      if (tsl != 0) {
        articleHeaders = new Vhw();
        articleText = new VOT();
      }
    }

    private void ParseGroupLine(String line)
    {
      Vsw tokens = new Vsw(line, " ");
      String group = tokens.pJ();
      // LIST lines carry the highest number before the lowest, so "misc.test 4233 3000 y" gives
      // first 3000 and last 4233. A bad firstText leaves both at 0, and a bad lastText leaves only
      // last at 0.
      String lastText = tokens.pJ();
      String firstText = tokens.pJ();
      bool canPost = VOf.UO(tokens.pJ(), "Y");
      long first = 0, last = 0;
      try {
        first = long.Parse(firstText);
        last = long.Parse(lastText);
      } catch (System.FormatException) {}
      this.R(group, first, last, canPost);
    }

    private void ParseOverviewLine(String line)
    {
      Vsw tokens = new Vsw(line, "\t");
      long number = 0, size = 0, lines = 0;
      // The overview fields are tab separated in this order: number, subject, from, date, message
      // id, references, byte count and line count. Any remainder is passed on as extra, and
      // subject and from go through u.R.
      String numberText = tokens.pJ();
      String articleSubject = this.u.R(tokens.pJ());
      String articleFrom = this.u.R(tokens.pJ());
      String date = tokens.pJ();
      String id = tokens.pJ();
      String refs = tokens.pJ();
      String sizeText = tokens.pJ();
      String linesText = tokens.pJ();

      // The numbers parse in order, so the first bad one leaves itself and every later number at
      // 0.
      try {
        number = long.Parse(numberText);
        size = long.Parse(sizeText);
        lines = long.Parse(linesText);
      } catch (System.FormatException) {}
      this.R(number, articleSubject, articleFrom, date, id, refs, size, lines, tokens.pT());
    }


    private void ParseSearchLine(String line)
    {
      try
      {
        // Any exception, including a non-numeric first token, is wrapped in VOw so that WC can
        // hand it to DB.
        VOy tokens = new VOy(line);
        long number = long.Parse(tokens.w());
        this.A(number, tokens.w());
      }
      catch(System.Exception ex) {
        throw new VOw(ex);
      }
    }

    internal override void Io()
    {
      base.Io();
      this.u.v();
    }

    public bool AP()
    {
      return this.currentAction == 0;
    }

    public void x(int action)
    {
      this.DoAction(action);
    }

    private void DoAction(int action)
    {
      if (action == 0) {
        this.IC();
      } else {
        if (this.currentAction != 0) {
          throw new VOw(187, "Busy performing current action.");
        }
        // Io runs and connecting happens before currentAction is set, so a failed login leaves the
        // client free for the next call. Actions 1, 2 and 10 skip this automatic connect.
        this.Io();
        if (!TB() && action != 1 && action != 2 && action != 10) {
          ConnectAndLogin();
        }
        currentAction = action;

        try {
          try {
            switch (action) {
              case 1:
              this.ConnectAndLogin();
              break;
              case 2:
              this.ForceDisconnect();
              break;
              case 3:
              SendCommand("LIST");
              this.ReadResponse(4);
              break;
              case 4:
              SendCommand("NEWGROUPS " + this.newGroupsSince);
              this.ReadResponse(4);
              break;
              case 5:
              // When u.c() returns 1, the charset is switched to "ISO-2022-JP" before overview
              // data or a body is read.
              if (u.c() == 1) {
                u.c("ISO-2022-JP");
              }
              this.SendCommand("XOVER " + this.overviewRange);
              this.ReadResponse(5);
              break;
              case 6:
              this.PrepareFetch();
              this.SendCommand("ARTICLE " + currentArticle);
              this.ReadResponse(1);
              break;
              case 7:
              this.PrepareFetch();
              this.SendCommand("HEAD " + currentArticle);
              this.ReadResponse(1);
              break;
              case 8:
              this.PrepareFetch();
              if (u.c() == 1) {
                u.c("ISO-2022-JP");
              }
              this.SendCommand("BODY " + currentArticle);
              // A BODY reply has no header part, so lineStart is set here for the first line's '.'
              // check, which the header state would otherwise set.
              lineStart = true;
              this.ReadResponse(2);
              break;
              case 10:
              this.ResetArticle();
              break;
              case 9:
              this.PostArticle();
              break;
              case 11:
              SearchGroup();
              ReadResponse(6);
              break;
              case 13:
              this.SelectGroup();
              break;
              case 12:
              if (command.Length > 0) this.SendCommand(command);
              break;
            }
          } catch (VOw ex) {
            // Any VOw from an action is handed to uM, and the finally block below runs either way.
            uM(ex);
          }
        } finally {
          try {
            if (this.wkf != null) {
              // ua(false) is called before x() when wkf.P() gives 201, and currentAction is
              // cleared in a nested finally so it resets even if these calls throw.
              if (this.wkf.P() == 201) {
                ua(false);
              }
              this.x();
            }
          } finally {
            currentAction = 0;
          }
        }
      }
    }

    public System.String Aq()
    {
      return this.XS();
    }

    public void hh(System.String value)
    {
      try
      {
        this.Tz(value);
      }
      catch (VOw ex)
      {
        throw ex;
      }
    }

    public int AY()
    {
      return this.XD();
    }

    public void hf(int value)
    {
      try
      {
        this.ya(value);
      }
      catch (VOw ex)
      {
        throw ex;
      }
    }

    public System.String AD()
    {
      return user;
    }

    public void hW(System.String value)
    {
      user = value != null ? value : "";
    }

    public System.String AN()
    {
      return password;
    }

    public void hE(System.String value)
    {
      password = value != null ? value : "";
    }

    public System.String Af()
    {
      return fromAddress;
    }

    public void hL(System.String value)
    {
      fromAddress = VOf.h(value);
    }

    public System.String AI()
    {
      return replyTo;
    }

    public void hS(System.String value)
    {
      replyTo = value != null ? value : "";
    }

    public System.String AK()
    {
      return subject;
    }

    public void hO(System.String value)
    {
      subject = VOf.h(value);
    }

    public System.String AX()
    {
      return newsgroups;
    }

    public void hC(System.String value)
    {
      newsgroups = value != null ? value : "";
    }

    public System.String Ag()
    {
      return references;
    }

    public void hV(System.String value)
    {
      references = VOf.h(value);
    }

    public System.String AV()
    {
      return organization;
    }

    public void hu(System.String value)
    {
      organization = value != null ? value : "";
    }

    public System.String Ar()
    {
      return otherHeaders;
    }

    public void hT(System.String value)
    {
      otherHeaders = VOf.Q(value);
    }

    public System.String Ae()
    {
      return articleHeaders == null ? "" : articleHeaders.w();
    }

    public System.String AH()
    {
      return articleText != null ? articleText.yV() : "";
    }

    public void hk(System.String value)
    {
      // A null value drops the body, so PostArticle counts and sends only the header block.
      if (value == null) {
        this.articleText = null;
      } else {
        this.articleText = new VOT().g(u.iu(value));
        articleText.l(u.w());
      }
    }

    public System.String Al()
    {
      return newGroupsSince;
    }

    public void hI(System.String value)
    {
      newGroupsSince = value != null ? value : "";
    }

    public System.String Ao()
    {
      return currentGroup;
    }

    public void hy(System.String value)
    {
      this.hQ(value);
    }

    public void hQ(System.String value)
    {
      currentGroup = (value != null ? value : "");
      // Setting a non-empty group runs action 13 at once, connecting if needed, sending GROUP and
      // refreshing the counts; an empty value only clears the group.
      if (currentGroup.Length > 0) {
          this.DoAction(13);
      }
    }

    public long Aj()
    {
      if (firstArticle > System.Int64.MaxValue) {
        return -1;
      }
      return firstArticle;
    }

    public long AC()
    {
      if (lastArticle > System.Int64.MaxValue) {
        return -1;
      }
      return lastArticle;
    }

    public long At()
    {
      if (articleCount > System.Int64.MaxValue) {
        return -1;
      }
      return articleCount;
    }

    public System.String As()
    {
      return currentArticle;
    }

    public void hD(System.String value)
    {
      if (value == null)
      {
        value = "";
      }
      if (value.Equals(currentArticle))
      {
        return;
      }
      currentArticle = value;
    }

    public System.String Ab()
    {
      return overviewRange;
    }

    public void hM(System.String value)
    {
      overviewRange = (value != null ? value : "");
    }

    public int AZ()
    {
      return maxHeaderLength;
    }

    public void ha(int value)
    {
      maxHeaderLength = value > 0 ? value : 0;
    }

    public void hR(System.String value)
    {
      command = (value != null ? value : "");
      // An empty command runs action 12 without sending a line, though the automatic connect still
      // happens.
      this.DoAction(12);
    }

    public long um()
    {
      return maxLines;
    }

    public void hj(long value)
    {
      maxLines = value;
    }

    public System.String uA()
    {
      return searchHeader;
    }

    public void hG(System.String value)
    {
      searchHeader = (value == null ? "" : value);
    }

    public System.String uu()
    {
      return searchPattern;
    }

    public void hB(System.String value)
    {
      searchPattern = (value != null ? value : "");
    }

    public System.String uw()
    {
      return searchRange;
    }

    public void hx(System.String value)
    {
      searchRange = (value != null ? value : "");
    }

    public System.String uP()
    {
      return articleDate;
    }

    public System.String uq()
    {
      return messageId;
    }

    public VOe uY()
    {
      return headers;
    }

    public VOe uD()
    {
      return overviews;
    }

    public VOe uN()
    {
      return groups;
    }

    public override void Vq(String connectionEvent, int statusCode, String description, String extra)
    {
      if (owner != null) {
        owner.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public override void WS(int statusCode, String description)
    {
      // Status 0 only logs the change, and any other status hands error 182 to DB.
      if (statusCode == 0) {
          this.Wz(2, "Connected.");
      } else {
          this.DB(new VOw(182, "Error communicating with server."));
      }
    }

    public override void Wy(int statusCode, String description)
    {
      if (statusCode == 0) {
        this.Wz(2, "Disconnected.");
      } else {
        this.DB(new VOw(182, "Error communicating with server."));
      }
    }

    public override void WC(byte[] line, bool lineEnd)
    {
      switch (parseState) {
        case 0:
        base.WC(line, lineEnd);
        return;
        case 1:
        if (lineEnd) {
          // Header lines are handled only at a line end. The blank line that ends them moves to
          // state 2 and arms the '.' check for the first body line. A lone '.' instead ends a
          // reply with no body, such as HEAD.
          if (line.Length == 0) {
            if (this.n.Length != 0) {
              try {
                this.m(0L);
              } catch (VOw ex) {
                uM(ex);
                this.DB(ex);
              }
            }
            lineStart = true;
            parseState = 2;
          } else if (line.Length == 1 && line[0] == 46) {
            parseState = 0;
          } else {
            String text = VOf.hx(line);
            // When Vdc.A yields an empty name, the value continues the previous header, because
            // lastHeader keeps the last real name and the value is appended to that field.
            String name = Vdc.A(text);
            String value = Vdc.Y(text);
            this.m(name, value);
            if (name.Length > 0) {
              lastHeader = name;
            }
            if (articleHeaders != null) {
              if (name.Length > 0) {
                articleHeaders.DJ(name).DJ(":");
              }
              articleHeaders.DJ(" ").DJ(value).DJ("\r\n");
            }
            // Content-Type values go to u.ii and update articleText through u.P(). Subject, From
            // and Reply-To values pass through u.R before they are stored.
            if (VOf.UO(lastHeader, "Content-Type")) {
              this.u.ii(value);
              if (articleText != null) {
                articleText.l(u.P());
              }
            } else if (VOf.UO(lastHeader, "Subject") || VOf.UO(lastHeader, "From") || VOf.UO(lastHeader, "Reply-To")) {
              value = this.u.R(value);
            }
            if (VOf.UO(lastHeader, "from")) {
              fromAddress += value;
            } else if (VOf.UO(lastHeader, "reply-to")) {
              replyTo += value;
            } else if (VOf.UO(lastHeader, "newsgroups")) {
              newsgroups += value;
            } else if (VOf.UO(lastHeader, "references")) {
              references += value;
            } else if (VOf.UO(lastHeader, "organization")) {
              organization += value;
            } else if (VOf.UO(lastHeader, "subject")) {
              subject += value;
            } else if (VOf.UO(lastHeader, "message-id")) {
              messageId += value;
            } else if (VOf.UO(lastHeader, "date")) {
              articleDate += value;
            }
          }
        }
        return;
        case 2:
        // The first body line fires the start-transfer event for direction 1 and resets lineCount;
        // an empty first line is dropped rather than counted.
        this.Ta(1);
        parseState = 3;
        lineCount = 0;
        if (line.Length == 0) {
          return;
        }
        this.ReadBodyLine(line, lineEnd);
        return;
        case 3:
        this.ReadBodyLine(line, lineEnd);
        return;
        default:
        // List replies collect pieces in lineBuffer until a line end. A buffer that is empty or
        // holds only '.' ends the reply, and a parse error on one line goes to DB without stopping
        // the rest.
        this.lineBuffer.b(line);
        if (lineBuffer.Sz() == 0 || (lineBuffer.Sz() == 1 && lineBuffer.yr()[0] == 46)) {
          parseState = 0;
        } else if (lineEnd) {
          try {
            switch (parseState) {
              case 4:
              this.ParseGroupLine(lineBuffer.ye());
              break;
              case 5:
              this.ParseOverviewLine(lineBuffer.ye());
              break;
              case 6:
              this.ParseSearchLine(lineBuffer.ye());
              break;
            }
          } catch (VOw ex) {
            this.DB(ex);
          }
          this.lineBuffer.So();
        }
        return;
      }
    }

    private void ReadBodyLine(byte[] line, bool lineEnd)
    {
      // Only a piece that starts a line is tested, because lineStart copies the previous piece's
      // lineEnd. A lone '.' ends the body through Tf(1) and state 0, and a longer '.'-led line
      // becomes VOf.F(line, 1, line.Length - 1).
      if (lineStart && line.Length != 0 && line[0] == 46) {
        if (line.Length == 1) {
          base.j();
          this.Tf(1);
          parseState = 0;
          return;
        }
        line = VOf.F(line, 1, line.Length - 1);
      }
      lineStart = lineEnd;
      try {
        this.j(line, lineEnd ? VOn.a : VOn.wjw);
      } catch (VOw ex) {
        this.uM(ex);
        this.DB(ex);
      }
      if (lineEnd) lineCount++;

      if (articleText != null && (maxLines == 0 || lineCount <= maxLines))
      {
        this.articleText.b(line);
        if (lineEnd) this.articleText.g(VOn.a);
      }
      transferred += line.Length + (lineEnd ? 2 : 0);
      this.j(1, transferred, line, lineEnd);
    }

    public override void Ta(int direction)
    {
      if (owner != null) {
        owner.FireStartTransfer(direction);
      }
    }

    public override void Tf(int direction)
    {
      if (owner != null) {
        owner.FireEndTransfer(direction);
      }
    }

    public void j(int direction, int bytesTransferred, byte[] text, bool lineEnd)
    {
      if (owner != null) {
        owner.FireTransfer(direction, bytesTransferred, this.y[direction].v(bytesTransferred), text, lineEnd);
      }
    }

    public override void MG(int direction, long bytesTransferred, byte[] text)
    {
      if (owner != null) {
        owner.FireTransfer(direction, bytesTransferred, base.y[direction].v(bytesTransferred), text, false);
      }
    }

    public override void WD(int errorCode, String description)
    {
      if (owner != null) {
        owner.FireError(errorCode, description);
      }
    }

    public void m(String name, String value)
    {
      // A value with an empty name joins the last stored header while the list holds no more than
      // headerLimit entries, and a named header is stored only below the limit. With headerLimit
      // 2, a continuation after two headers still joins the second, and a third name is dropped.
      if (name.Length == 0 && headerLimit != 0 && (headerLimit == -1 || headers.Count <= headerLimit)) {
        ((XzV) Vhn.R(this.headers)).c(value);
      } else if (headerLimit == -1 || headers.Count < headerLimit) {
        XzV header = new XzV(name, value);
        headers.Add(header);
      }

      if (owner != null) {
        owner.FireHeader(name, value);
      }
    }

    public void R(String group, long first, long last, bool canPost)
    {
      // groupInfoLimit and articleInfoLimit cap only the stored lists, and the owner events below
      // fire for every line.
      if (groupInfoLimit == -1 || this.groups.Count < groupInfoLimit) {
        Xzu info = new Xzu(group, first, last, canPost);
        groups.Add(info);
      }

      if (owner != null) {
        owner.FireGroupList(group, first, last, canPost);
      }
    }

    public void R(long number, String articleSubject, String articleFrom, String date, String id, String refs, long size, long lines, String extra)
    {
      if (articleInfoLimit == -1 || this.overviews.Count < articleInfoLimit) {
        Xrl info = new Xrl(number, articleSubject, articleFrom, date, id, refs, size, lines, extra);
        overviews.Add(info);
      }

      if (owner != null) {
        owner.FireGroupOverview(number, articleSubject, articleFrom, date, id, refs, size, lines, extra);
      }
    }

    public void A(long number, String text)
    {
      if (owner != null) {
        owner.FireGroupSearch(number, text);
      }
    }

    public override void Wz(int direction, String message)
    {
      if (owner != null) {
        owner.FirePITrail(direction, message);
      }
    }

  }
}
