/*
 * Runs an IMAP client session over the inherited connection. Each public action method goes
 * through h into doAction, which takes the ho lock, refuses to start while another action runs,
 * connects and logs in first when needed, then builds the command. sendCommand writes a tagged
 * line, plus a literal when one is given, and reads replies until the line with its own tag
 * arrives. Untagged "*" lines are routed by currentAction to parsers that fill the message and
 * mailbox fields and raise the virtual callbacks, which forward to bn. Most ipw50v setters store
 * ipw50q.l in place of null.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {

  internal class ipw50br : ipw50bk {

    /// <summary>
    /// Action codes for currentAction and subAction. ACTION_IDLE also marks "nothing running".
    /// ACTION_SEARCH_FETCH is only ever set as subAction; passing it to h reaches the default case
    /// and throws 304.
    /// </summary>
    private const int ACTION_IDLE = 0;
    private const int ACTION_NOOP = 1;
    private const int ACTION_CONNECT = 2;
    private const int ACTION_DISCONNECT = 3;
    private const int ACTION_SELECT = 4;
    private const int ACTION_EXAMINE = 5;
    private const int ACTION_CREATE = 6;
    private const int ACTION_DELETE = 7;
    private const int ACTION_RENAME = 8;
    private const int ACTION_SEARCH = 9;
    private const int ACTION_APPEND = 10;
    private const int ACTION_COPY = 11;
    private const int ACTION_CHECK = 12;
    private const int ACTION_EXPUNGE = 13;
    private const int ACTION_CLOSE = 14;
    private const int ACTION_LIST = 15;
    private const int ACTION_LSUB = 16;
    private const int ACTION_SUBSCRIBE = 17;
    private const int ACTION_UNSUBSCRIBE = 18;
    private const int ACTION_FETCH = 19;
    private const int ACTION_FETCH_HEADERS = 20;
    private const int ACTION_FETCH_TEXT = 21;
    private const int ACTION_FETCH_PART = 22;
    private const int ACTION_SET_FLAGS = 23;
    private const int ACTION_ADD_FLAGS = 24;
    private const int ACTION_DELETE_FLAGS = 25;
    private const int ACTION_CUSTOM = 26;
    private const int ACTION_SEARCH_FETCH = 27;

    /// <summary>
    /// Direction values passed as the first argument of b(direction, message) for the protocol
    /// trail.
    /// </summary>
    private const int TRAIL_CLIENT = 0;
    private const int TRAIL_SERVER = 1;
    private const int TRAIL_INFO = 2;

    /// <summary>
    /// The constructor hands wm to ag when the owner is an ipw50cf, and wl otherwise.
    /// </summary>
    internal const int wl = 143;
    internal const int wm = 993;

    /// <summary>
    /// Holds the last untagged line starting "* SEARCH" seen during ACTION_SEARCH; it is reset to
    /// empty before each search.
    /// </summary>
    private ipw50v searchResult;
    private int startByte;
    private int endByte;
    private bool sessionReady;
    /// <summary>
    /// Read and written only under lock (ho). Any value other than ACTION_IDLE means a command is
    /// in progress, and doAction then throws 312.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Set to ACTION_SEARCH_FETCH while a search fetches its hits. Untagged lines are then parsed
    /// as FETCH responses and BODY items are skipped.
    /// </summary>
    private int subAction = 0;
    private ipw50v customCommand = ipw50v.a("");
    private ipw50v mailbox = ipw50v.a("Inbox");
    private ipw50v mailboxFlags = ipw50v.a("");
    /// <summary>
    /// These three lists are replaced with fresh ones on every parsed FETCH line. The indexed
    /// getters b, e and f return an empty value instead of throwing.
    /// </summary>
    private ipw50x toList = new ipw50x();
    private ipw50x ccList = new ipw50x();
    private ipw50x bccList = new ipw50x();
    private ipw50v bodyParameters = ipw50v.a("");
    private ipw50v contentType = ipw50v.a("");
    private int messageCount = 0;
    private ipw50v messageDate = ipw50v.a("");
    private ipw50v internalDate = ipw50v.a("");
    private ipw50v messageFlags = ipw50v.a("");
    private ipw50v fromAddress = ipw50v.a("");
    private ipw50v messageHeaders = ipw50v.a("");
    private ipw50v messageId = ipw50v.a("");
    private ipw50v inReplyTo = ipw50v.a("");
    private ipw50v messageIdHeader = ipw50v.a("");
    private ipw50v replyTo = ipw50v.a("");
    private ipw50v sender = ipw50v.a("");
    private ipw50v messageSet = ipw50v.a("");
    private int messageSize = 0;
    private ipw50v subject = ipw50v.a("");
    private ipw50v messageText = ipw50v.a("");
    private ipw50v newMailbox = ipw50v.a("");
    private ipw50v messagePart = ipw50v.a("");
    private ipw50v password = ipw50v.a("");
    private int recentCount = 0;
    private ipw50v searchCriteria = ipw50v.a("");
    private bool useUid = false;
    private bool peekMode = false;
    private ipw50v user = ipw50v.a("");
    /// <summary>
    /// Set only after SELECT or EXAMINE returns OK, and checked by v() before mailbox-bound
    /// commands.
    /// </summary>
    private bool mailboxSelected = false;
    /// <summary>
    /// Each command takes the next value, written in hexadecimal: the 10th command is tagged "a"
    /// and the 16th "10".
    /// </summary>
    private int tagCounter = 1;

    internal ipw50cb bn = null;

    /// <summary>
    /// When the owner is an ipw50cb it becomes bn, the target of every callback. Exceptions from
    /// the ah, aj and ag setup calls are swallowed, so construction still succeeds.
    /// </summary>
    public ipw50br(Object owner, Object context) : base(owner, context) {

      if (owner is ipw50cb) {
        bn = (ipw50cb)owner;
      }

      base.j(ipw50q.r);

      try {
        ah(20000);
        aj(20000);
        ag(owner is ipw50cf ? wm : wl);
      } catch (ipw50ax) {
      }

    }

    /// <summary>
    /// Index 0 passes null to base.y.e and index 1 passes ipw50bm.k. Any other index only runs the
    /// base behaviour.
    /// </summary>
    public override void ac(int index) {

      base.ac(index);

      if (index == 0) {
        base.y.e(null);
      }
      else if (index == 1) {
        base.y.e(ipw50bm.k);
      }

    }

    /// <summary>
    /// Each parameterless action method below runs synchronously through h and returns once the
    /// server's tagged reply has been handled. bd is the exception: ACTION_IDLE only calls ay().
    /// </summary>
    public void h() {

      h(ACTION_APPEND);

    }

    public void a7() {

      h(ACTION_CHECK);

    }

    public void bj() {

      h(ACTION_CLOSE);

    }

    public void bg() {

      h(ACTION_CONNECT);

    }

    public void p() {

      h(ACTION_COPY);

    }

    public void ar() {

      h(ACTION_CREATE);

    }

    public void bc() {

      h(ACTION_DELETE);

    }

    public void ad() {

      h(ACTION_DISCONNECT);

    }

    public void aw() {

      h(ACTION_EXAMINE);

    }

    public void an() {

      h(ACTION_EXPUNGE);

    }

    public void ab() {

      h(ACTION_FETCH_HEADERS);

    }

    public void n() {

      h(ACTION_FETCH);

    }

    public void a1() {

      h(ACTION_FETCH_PART);

    }

    public void r() {

      h(ACTION_FETCH_TEXT);

    }

    public void bd() {

      h(ACTION_IDLE);

    }

    public void u() {

      h(ACTION_LIST);

    }

    public void aq() {

      h(ACTION_LSUB);

    }

    public void ap() {

      h(ACTION_NOOP);

    }

    public void a5() {

      h(ACTION_RENAME);

    }

    public void ag() {

      h(ACTION_SET_FLAGS);

    }

    public void m() {

      h(ACTION_SEARCH);

    }

    public void a3() {

      h(ACTION_SELECT);

    }

    /// <summary>
    /// The flags stay in messageFlags after the call, so later APPEND or STORE actions reuse them.
    /// </summary>
    public void m(ipw50v flags) {

      messageFlags = flags;
      h(ACTION_ADD_FLAGS);

    }

    public void af() {

      h(ACTION_SUBSCRIBE);

    }

    public void w() {

      h(ACTION_DELETE_FLAGS);

    }

    public void al() {

      h(ACTION_UNSUBSCRIBE);

    }

    public bool aj() {

      bool value = peekMode;
      return value;

    }

    public void a(bool value) {

      peekMode = value;

    }

    public int ac() {

      int value = currentAction;
      return value;

    }

    public void c(int value) {

      startByte = value;

    }

    public int k() {

      int value = startByte;
      return value;

    }

    public void g(int value) {

      endByte = value;

    }

    public int t() {

      int value = endByte;
      return value;

    }

    /// <summary>
    /// The text is sent verbatim after the tag with no arguments, and it is sent at once. Untagged
    /// replies are not parsed, because ACTION_CUSTOM has no case in sendCommand's switch.
    /// </summary>
    public void k(ipw50v value) {

      customCommand = value != null ? value : ipw50q.l;
      h(ACTION_CUSTOM);

    }

    public ipw50v au() {

      ipw50v value = mailbox;
      return value;

    }

    public void v(ipw50v value) {

      mailbox = value != null ? value : ipw50q.l;

    }

    public ipw50v a6() {

      ipw50v value = mailboxFlags;
      return value;

    }

    public int bi() {

      int value = bz();
      return value;

    }

    public void d(int value) {

      ag(value);

    }

    public ipw50v ba() {

      ipw50v value = b9();
      return value;

    }

    public void l(ipw50v value) {

      am(value);

    }

    /// <summary>
    /// Any failure, such as an index past the end, yields a new empty value rather than an
    /// exception.
    /// </summary>
    public ipw50v b(int index) {

      try {
        return (ipw50v)bccList.a(index);
      }
      catch(Exception) {
        return ipw50v.a("");
      }

    }

    public ipw50v e(int index) {

      try {
        return (ipw50v)ccList.a(index);
      }
      catch(Exception) {
        return ipw50v.a("");
      }

    }

    public ipw50v at() {

      ipw50v value = bodyParameters;
      return value;

    }

    public ipw50v bb() {

      ipw50v value = contentType;
      return value;

    }

    public int i() {

      int value = messageCount;
      return value;

    }

    public ipw50v a9() {

      ipw50v value = messageDate;
      return value;

    }

    public ipw50v a8() {

      ipw50v value = internalDate;
      return value;

    }

    public ipw50v a2() {

      ipw50v value = messageFlags;
      return value;

    }

    public void q(ipw50v value) {

      messageFlags = value != null ? value : ipw50q.l;

    }

    public ipw50v z() {

      ipw50v value = fromAddress;
      return value;

    }

    public ipw50v bf() {

      ipw50v value = messageHeaders;
      return value;

    }

    public void j(ipw50v value) {

      messageHeaders = value != null ? value : ipw50q.l;

    }

    public ipw50v y() {

      ipw50v value = messageId;
      return value;

    }

    public ipw50v o() {

      ipw50v value = inReplyTo;
      return value;

    }

    public ipw50v x() {

      ipw50v value = messageIdHeader;
      return value;

    }

    public ipw50v ao() {

      ipw50v value = replyTo;
      return value;

    }

    public ipw50v av() {

      ipw50v value = sender;
      return value;

    }

    public ipw50v j() {

      ipw50v value = messageSet;
      return value;

    }

    public void o(ipw50v value) {

      messageSet = value != null ? value : ipw50q.l;

    }

    public int a4() {

      int value = messageSize;
      return value;

    }

    public ipw50v ak() {

      ipw50v value = subject;
      return value;

    }

    public ipw50v q() {

      ipw50v value = messageText;
      return value;

    }

    public void p(ipw50v value) {

      messageText = value != null ? value : ipw50q.l;

    }

    public ipw50v f(int index) {

      try {
        return (ipw50v)toList.a(index);
      }
      catch(Exception) {
        return ipw50v.a("");
      }

    }

    public ipw50v ae() {

      ipw50v value = newMailbox;
      return value;

    }

    public void n(ipw50v value) {

      newMailbox = value != null ? value : ipw50q.l;

    }

    public ipw50v ah() {

      ipw50v value = messagePart;
      return value;

    }

    public void u(ipw50v value) {

      messagePart = value != null ? value : ipw50q.l;

    }

    public ipw50v s() {

      ipw50v value = password;
      return value;

    }

    public void s(ipw50v value) {

      password = value != null ? value : ipw50q.l;

    }

    public int aa() {

      int value = recentCount;
      return value;

    }

    public ipw50v @as() {

      ipw50v value = searchCriteria;
      return value;

    }

    public void w(ipw50v value) {

      searchCriteria = value != null ? value : ipw50q.l;

    }

    public bool ax() {

      bool value = useUid;
      return value;

    }

    public void b(bool value) {

      useUid = value;

    }

    public ipw50v am() {

      ipw50v value = user;
      return value;

    }

    public void r(ipw50v value) {

      user = value != null ? value : ipw50q.l;

    }

    /// <summary>
    /// A null text skips the write, leaving only the read. The method always ends by reading the
    /// next reply into mu, so callers find the server's first answer there.
    /// </summary>
    private void sendLine(ipw50v text, ipw50v eol) {

      if (text != null) {
        a(ipw50bm.c(ipw50v.a(text, eol)), base.k, 1);
      }

      readLine();

    }

    /// <summary>
    /// Handles IMAP literals, where a line ending in {n} is followed by n raw bytes. The count
    /// between '{' and the final character is parsed with i. aj gets that count and j is switched
    /// to ipw50q.j for one bm call. Then ipw50q.r and the saved ca() value are restored for the
    /// rest of the line. The pieces are joined, with ipw50q.o before each literal, and the result
    /// replaces mu. The loop repeats while the continuation itself announces another literal.
    /// </summary>
    private void readLine() {

      bm();

      if (mu.b("}")) {
        ipw50g response = new ipw50g(ipw50v.a(mu));

        while (mu.b("}")) {
          response.a(ipw50v.a(ipw50q.o));
          int literalLength = i(ipw50v.a(mu.a(mu.a('{') + 1, mu.d() - 1)));
          int lineLength = ca();
          aj(literalLength);
          base.j(ipw50q.j);
          bm();
          response.a(ipw50v.a(mu));
          base.j(ipw50q.r);
          aj(lineLength);
          bm();
          response.a(ipw50v.a(mu));
        }

        mu = response.h();
      }

    }

    /// <summary>
    /// Text that is not a number, such as "NIL", gives 0, so missing sizes and counts read as zero.
    /// </summary>
    internal static int i(ipw50v value) {

      try {
        return int.Parse(ipw50v.a(value));
      }
      catch(FormatException) {
        return 0;
      }

    }

    /// <summary>
    /// Reads the list as attribute/value pairs and returns the value after the first attribute
    /// matching "NAME". For example, "CHARSET us-ascii NAME a.txt" gives "a.txt". If there is no
    /// NAME, the result is an empty value.
    /// </summary>
    private ipw50v findNameParameter(ipw50v parameters) {

      ipw50bo items = new ipw50bo(parameters);
      ipw50v attribute;
      ipw50v name;

      while (items.c()) {
        attribute = items.b();
        name = items.b();
        if (attribute.e("NAME")) {
          return name;
        }
      }

      return ipw50v.a("");

    }

    /// <summary>
    /// Expects untagged lines of the form "* &lt;x&gt; &lt;y&gt;". For "* FLAGS (...)" the list
    /// goes to mailboxFlags. For "* 12 EXISTS" the number sits in type, so messageCount becomes 12,
    /// and RECENT works the same way. Any other line changes nothing.
    /// </summary>
    private void parseMailboxStatus() {

      ipw50bo items = new ipw50bo(mu);
      items.b();
      ipw50v type = items.b();
      ipw50v val = items.b();

      if (type.e("FLAGS")) {
        mailboxFlags = val;
      }
      else if (val.e("EXISTS")) {
        messageCount = i(type);
      }
      else if (val.e("RECENT")) {
        recentCount = i(type);
      }

    }

    /// <summary>
    /// For "* LIST (flags) delim name" the first two tokens are skipped and the remaining three go
    /// to the c callback in name, delimiter, flags order. LSUB lines have the same shape.
    /// </summary>
    private void parseListResponse() {

      ipw50bo items = new ipw50bo(mu);
      items.b();
      items.b();
      ipw50v flags = items.b();
      ipw50v delimiter = items.b();
      ipw50v name = items.b();

      c(name, delimiter, flags);

    }

    /// <summary>
    /// Takes an IMAP address of four items: personal name, route, mailbox and host. A name other
    /// than NIL passes through base.y.f and is followed by a space. The route is skipped. The
    /// result ends "&lt;mailbox@host&gt;", so name NIL box host gives "name &lt;box@host&gt;".
    /// </summary>
    private ipw50v formatAddress(ipw50v address) {

      ipw50bo items = new ipw50bo(address, true);
      ipw50g result = new ipw50g();
      ipw50v personal = items.b();

      if (!(personal.e("NIL"))) {
        result.a(ipw50v.a(ipw50v.a(base.y.f(personal), ipw50v.a(" "))));
      }

      items.b();

      result.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("<"), items.b()), ipw50v.a("@")),
          items.b()), ipw50v.a(">"))));

      ipw50v ret = result.h();
      return ret;

    }

    /// <summary>
    /// NIL gives an empty value. Otherwise each address is formatted and joined with ", ", stopping
    /// at the first empty token.
    /// </summary>
    private ipw50v formatAddressList(ipw50v v) {

      ipw50bo items;
      ipw50v addr;
      ipw50g ret;
      ipw50v retV;

      if (v.e("NIL")) {
        retV = ipw50v.a("");
      }
      else {
        items = new ipw50bo(v, true);
        addr = items.b();
        ret = new ipw50g(ipw50v.a(formatAddress(addr)));

        while ((addr = items.b()).d() > 0) {
          ret.a(", ").a(ipw50v.a(formatAddress(addr)));
        }

        retV = ret.h();
      }

      return retV;

    }

    /// <summary>
    /// Same walk as formatAddressList, but each formatted address becomes its own list entry. NIL
    /// gives an empty list.
    /// </summary>
    private ipw50x parseAddressList(ipw50v v) {

      ipw50x ret = new ipw50x();
      ipw50bo items;
      ipw50v addr;
      ipw50x retObj;

      if (v.e("NIL")) {
        retObj = ret;
      }
      else {
        items = new ipw50bo(v, true);
        addr = items.b();
        ret.a((object)formatAddress(addr));

        while ((addr = items.b()).d() > 0) {
          ret.a((object)formatAddress(addr));
        }

        retObj = ret;
      }

      return retObj;

    }

    /// <summary>
    /// The reads follow the IMAP envelope field order: date, subject, from, sender, reply-to, to,
    /// cc, bcc, in-reply-to, message-id. Reordering or removing any read shifts every later field.
    /// NIL values become empty.
    /// </summary>
    private void parseEnvelope(ipw50v v) {

      ipw50bo items = new ipw50bo(v, true);

      messageDate = items.b();
      if (messageDate.c("NIL")) {
        messageDate = ipw50v.a("");
      }

      subject = base.y.f(items.b());
      if (subject.c("NIL")) {
        subject = ipw50v.a("");
      }

      fromAddress = formatAddressList(items.b());
      sender = formatAddressList(items.b());
      replyTo = formatAddressList(items.b());

      toList = parseAddressList(items.b());
      ccList = parseAddressList(items.b());
      bccList = parseAddressList(items.b());

      inReplyTo = items.b();
      if (inReplyTo.c("NIL")) {
        inReplyTo = ipw50v.a("");
      }

      messageIdHeader = items.b();
      if (messageIdHeader.c("NIL")) {
        messageIdHeader = ipw50v.a("");
      }

    }

    /// <summary>
    /// A first token opening with "(" means multipart. The value from items.a() is appended to
    /// "multipart/" and passed to each part. Top-level parts are numbered "1", "2" and so on, while
    /// tokens keep opening with "(". A single-part body gives type/subtype and parameters, skips
    /// three items, then reads the size.
    /// </summary>
    private void parseBodyStructure(ipw50v v) {

      ipw50bo items = new ipw50bo(v, true);
      ipw50v type = items.b();

      if (type.g(ipw50v.a(ai))) {
        ipw50v boundary = items.a();

        contentType = ipw50v.a(ipw50v.a("multipart/"), boundary);

        int partNo = 1;
        while (type.g(ipw50v.a(ai))) {
          parseBodyPart(type, ipw50v.a(string.Concat("", partNo++)), boundary);
          type = items.b();
        }
      }
      else {
        contentType = ipw50v.a(ipw50v.a(type, ipw50v.a("/")), items.b());
        bodyParameters = items.b();
        items.b();
        items.b();
        items.b();
        messageSize = i(items.b());
      }

    }

    /// <summary>
    /// Nested parts get dotted numbers: the children of part "2" become "2.1" and "2.2", with no
    /// prefix when partNo is empty. A message/rfc822 part is reported, one item is skipped, and the
    /// inner body follows. If the inner body's second character is not "(", it is a single part
    /// numbered partNo + ".1". Otherwise it is multipart and keeps partNo, so its children become,
    /// for example, "3.1" and "3.2".
    /// </summary>
    private void parseBodyPart(ipw50v v, ipw50v partNo, ipw50v boundary) {

      ipw50bo items = new ipw50bo(v, true);
      ipw50v type = items.b();

      if (type.g(ipw50v.a(ai))) {
        ipw50v b = items.a();
        int childPartNo = 1;
        while (type.g(ipw50v.a(ai))) {
          ipw50v prefix = partNo.d() != 0 ? ipw50v.a(partNo, ipw50v.a(".")) : partNo;
          parseBodyPart(type, ipw50v.a(string.Concat(ipw50v.a(prefix), childPartNo++)), b);
          type = items.b();
        }
      }
      else {
        ipw50v partType = ipw50v.a(string.Concat(type.e(), "/", items.b().e()));
        ipw50v parameters = items.b();
        items.b();
        items.b();
        ipw50v encoding = items.b();
        int partSize = i(items.b());
        if (partType.e("message/rfc822")) {
          a(partNo, partSize, partType, ipw50v.a(""), encoding, parameters, boundary);
          items.b();

          ipw50v rfcContent = items.b();
          if (rfcContent.d() != 0) {
            ipw50v pn;
            if (rfcContent.d() > 1 && rfcContent.b(1) != ai.b(0)) {
              pn = ipw50v.a(partNo, ipw50v.a(".1"));
            }
            else {
              pn = partNo;
            }

            parseBodyPart(rfcContent, pn, ipw50v.a(""));
          }
        }
        else {
          // The parameters' outer parentheses are stripped. If that fails, the list stays empty
          // and no file name is found.
          ipw50v paramList = ipw50v.a("");
          try {
            paramList = ipw50v.a(parameters.a(1, parameters.d() - 1));
          }
          catch(Exception) {
          }

          ipw50v fileName = findNameParameter(paramList);

          a(partNo, partSize, partType, fileName, encoding, parameters, boundary);
        }
      }

    }

    /// <summary>
    /// Every message field is cleared first so values from the previous FETCH line cannot leak into
    /// this one. Token order is "*", sequence number, "FETCH", then the item list, read as
    /// name/value pairs. With useUid the UID item replaces the sequence number as messageId. The a
    /// callback fires once per parsed line.
    /// </summary>
    private void parseFetchResponse() {

      subject = ipw50v.a("");
      contentType = ipw50v.a("");
      bodyParameters = ipw50v.a("");
      messageId = inReplyTo = ipw50v.a("");
      messageIdHeader = ipw50v.a("");
      messageFlags = ipw50v.a("");
      fromAddress = ipw50v.a("");
      sender = ipw50v.a("");
      replyTo = ipw50v.a("");
      messageDate = ipw50v.a("");
      internalDate = ipw50v.a("");
      messageText = ipw50v.a("");
      messageHeaders = ipw50v.a("");
      messageSize = 0;
      ccList = new ipw50x();
      bccList = new ipw50x();
      toList = new ipw50x();

      ipw50bo items = new ipw50bo(mu);
      items.b();

      messageId = items.b();

      items.b();

      items = new ipw50bo(items.b(), true);

      ipw50v tag;
      ipw50v value;

      while ((tag = items.b()).d() > 0) {
        value = items.b();
        if (useUid && tag.e("UID")) {
          messageId = value;
        }
        else if (tag.e("FLAGS")) {
          messageFlags = value.c("NIL") ? ipw50q.l : value;
        }
        else if (tag.e("INTERNALDATE")) {
          internalDate = value.c("NIL") ? ipw50q.l : value;
        }
        else if (tag.e("RFC822.SIZE")) {
          messageSize = i(value);
        }
        else if (tag.e("ENVELOPE")) {
          parseEnvelope(value);
        }
        else if (tag.e("BODY") && subAction != ACTION_SEARCH_FETCH) {
          parseBodyStructure(value);
        }
      }

      a(messageId, subject, messageDate, fromAddress, messageFlags, messageSize);

    }

    /// <summary>
    /// For "* n FETCH (item value)" the first three tokens are skipped, and the value after the
    /// first item name becomes messageHeaders.
    /// </summary>
    private void parseHeadersResponse() {

      ipw50bo items = new ipw50bo(mu);
      items.b();
      items.b();
      items.b();
      ipw50bo body = new ipw50bo(items.b(), true);
      body.b();
      messageHeaders = body.b();

    }

    /// <summary>
    /// Skips to the first item whose name starts with RFC822 or BODY. If the list runs out first,
    /// error 311 is reported through a(error) and no callbacks fire. Otherwise bk fires with
    /// messageText empty. messageText is then set, and when base.h is non-empty the content is also
    /// passed through base.bn and base.a, with any errors reported rather than thrown. The
    /// a(length, text), be and bs calls follow.
    /// </summary>
    private void parseTextResponse() {

      ipw50bo items = new ipw50bo(mu);
      items.b();
      items.b();
      items.b();
      ipw50bo body = new ipw50bo(items.b(), true);
      ipw50v tag;

      while (true) {
        if (!(body.c())) {
          a(new ipw50ax(311));
          return;
        }
        tag = body.b();
        if (tag.g("RFC822") || tag.g("BODY")) {
          break;
        }
      }

      ipw50v content = body.b();

      messageText = ipw50v.a("");

      bk();

      messageText = ipw50v.a(content, ipw50q.o);

      if (base.h.d() > 0) {
        try {
          base.bn();

          base.a(ipw50bm.c(content), ipw50q.j);
        }
        catch(ipw50ax ex) {
          a(ex);
        }
      }

      a(messageText.d(), messageText);

      be();
      bs();

    }

    /// <summary>
    /// A null argument is left out, while an empty one is written as "" so the server still sees
    /// it. A literal adds " {n}" using the literal's d() length. The reply to the command line is
    /// logged, then the literal is written.
    /// </summary>
    private void sendCommand(ipw50v command, ipw50v argument1, ipw50v argument2, ipw50v literal) {

      ipw50g line = new ipw50g();
      string tag = string.Format("{0:x}", tagCounter++);
      line.a(tag).a(' ');
      line.a(ipw50v.a(command));
      if (argument1 != null) {
        line.a(" ").a(ipw50v.a(argument1.d() > 0 ? argument1 : ipw50v.a("\"\"")));
      }
      if (argument2 != null) {
        line.a(" ").a(ipw50v.a(argument2.d() > 0 ? argument2 : ipw50v.a("\"\"")));
      }
      if (literal != null) {
        line.a(" {").a((object)literal.d()).a("}");
      }

      // The trail shows LOGIN with the user only and "********" in place of the password, though
      // the real line still carries it.
      if (command.e("LOGIN") && argument1 != null) {
        b(TRAIL_CLIENT, ipw50v.a(string.Concat(tag, " LOGIN ", ipw50v.a(argument1), " ********")));
      }
      else {
        b(TRAIL_CLIENT, line.h());
      }
      sendLine(line.h(), ipw50q.o);
      if (literal != null) {
        b(TRAIL_SERVER, mu);
        b(TRAIL_CLIENT, literal);
        ag(literal);
        base.g(ipw50q.r);
      }

      // Untagged "*" lines go to the parser for currentAction. A line starting with this command's
      // tag ends the loop on " OK " and throws 311 with the line otherwise. Any other line, such
      // as a continuation, is only logged before the next read.
      for (;;) {
        b(TRAIL_SERVER, mu);

        if (mu.g("*")) {
          switch (currentAction) {
            case ACTION_NOOP:
            case ACTION_SELECT:
            case ACTION_EXAMINE:
              parseMailboxStatus();
              break;
            case ACTION_SEARCH:
              if (subAction == ACTION_SEARCH_FETCH) {
                parseFetchResponse();
              }
              else if (mu.g("* SEARCH")) {
                searchResult = mu;
              }
              break;
            case ACTION_LIST:
            case ACTION_LSUB:
              parseListResponse();
              break;
            case ACTION_FETCH:
              parseFetchResponse();
              break;
            case ACTION_FETCH_HEADERS:
              parseHeadersResponse();
              break;
            case ACTION_FETCH_TEXT:
            case ACTION_FETCH_PART:
              parseTextResponse();
              break;
          }
        }
        else if (mu.g(tag)) {
          if (mu.g(string.Concat(tag, " OK "))) {
            break;
          }

          throw new ipw50ax(311, mu);
        }

        readLine();
      }

    }

    private void sendCommand(ipw50v command) {

      sendCommand(command, null, null, null);

    }

    private void sendCommand(ipw50v command, ipw50v argument1) {

      sendCommand(command, argument1, null, null);

    }

    private void sendCommand(ipw50v command, ipw50v argument1, ipw50v argument2) {

      sendCommand(command, argument1, argument2, null);

    }

    /// <summary>
    /// Throws 314 until a SELECT or EXAMINE has succeeded.
    /// </summary>
    internal void v() {

      if (!(mailboxSelected)) {
        throw new ipw50ax(314);
      }

    }

    /// <summary>
    /// Throws 316 when no message set has been given.
    /// </summary>
    private void requireMessageSet() {

      if (messageSet.d() == 0) {
        throw new ipw50ax(316);
      }

    }

    /// <summary>
    /// Wraps the flags in parentheses unless they already open with "(": "\Seen \Flagged" becomes
    /// "(\Seen \Flagged)".
    /// </summary>
    private ipw50v formatFlagList(ipw50v v) {

      ipw50v ret;

      if (v.g(ipw50v.a(ai))) {
        ret = v;
      }
      else {
        ret = ipw50v.a(ipw50v.a(ai, v), wn);
      }

      return ret;

    }

    public void h(int action) {

      doAction(action);

    }

    /// <summary>
    /// ACTION_IDLE only calls ay(), without the lock or the busy check. All other actions run the
    /// state checks under ho and send commands outside the lock, then reset the state in finally.
    /// </summary>
    private void doAction(int action) {

      if (action == ACTION_IDLE) {
        ay();
      }
      else {
        ipw50v flags;
        ipw50v fetchCommand;
        ipw50bo results;
        ipw50v number;
        ipw50v searchFetch;
        ipw50v section;
        ipw50v range;

        lock (ho) {
          if (currentAction != ACTION_IDLE) {
            throw new ipw50ax(312);
          }
          base.ai();
          // The nested CONNECT passes the busy check because currentAction is still idle at this
          // point. C# locks are re-entrant, so taking ho again here does not deadlock, and
          // CONNECT's own finally returns the state to idle before this action claims it.
          if (!b4() && action != ACTION_CONNECT && action != ACTION_DISCONNECT) {
            doAction(ACTION_CONNECT);
          }
          currentAction = action;
          subAction = 0;
        }

        flags = null;
        try {
          switch (action) {
            case ACTION_NOOP:
              sendCommand(ipw50v.a("NOOP"));
              break;
            case ACTION_CONNECT:
              // A connection is opened and its greeting read only when b4() is false. LOGIN is
              // sent in every case, so CONNECT on a live session logs in again.
              if (!b4()) {
                b(TRAIL_INFO, ipw50v.a("Connecting to IMAP server."));
                sessionReady = false;
                bt();
                readLine();
                b(TRAIL_SERVER, mu);
              }
              sendCommand(ipw50v.a("LOGIN"), user, password);
              break;
            case ACTION_DISCONNECT:
              if (b4()) {
                sendCommand(ipw50v.a("LOGOUT"));
                b(TRAIL_INFO, ipw50v.a("Forcing disconnection from IMAP server."));
                f(false);
              }
              break;
            case ACTION_SELECT:
              // The counts are cleared before sending so the untagged FLAGS, EXISTS and RECENT
              // replies fill fresh values. mailboxSelected is set only if sendCommand returns
              // without throwing.
              mailboxFlags = ipw50v.a("");
              recentCount = messageCount = 0;
              sendCommand(ipw50v.a("SELECT"), mailbox);
              mailboxSelected = true;
              break;
            case ACTION_EXAMINE:
              mailboxFlags = ipw50v.a("");
              recentCount = messageCount = 0;
              sendCommand(ipw50v.a("EXAMINE"), mailbox);
              mailboxSelected = true;
              break;
            case ACTION_CREATE:
              sendCommand(ipw50v.a("CREATE"), mailbox);
              break;
            case ACTION_DELETE:
              sendCommand(ipw50v.a("DELETE"), mailbox);
              break;
            case ACTION_RENAME:
              sendCommand(ipw50v.a("RENAME"), mailbox, newMailbox);
              break;
            case ACTION_SEARCH:
              v();
              searchResult = ipw50v.a("");
              sendCommand(ipw50v.a(useUid ? "UID SEARCH" : "SEARCH"), searchCriteria);
              // searchResult holds the last untagged SEARCH line, for example "* SEARCH 4 9 12". The
              // first two tokens are skipped. Each remaining number is then fetched with its own
              // FULL request, and an empty result sends no fetch.
              results = new ipw50bo(searchResult);
              results.b();
              results.b();
              subAction = ACTION_SEARCH_FETCH;
              searchFetch = ipw50v.a(useUid ? "UID FETCH" : "FETCH");
              while ((number = results.b()).d() > 0) {
                sendCommand(searchFetch, number, ipw50v.a("FULL"));
              }
              break;
            case ACTION_APPEND:
              v();
              // The flags argument is left out when messageFlags is empty. messageText is sent as
              // a literal after the command line.
              if (messageFlags.d() > 0) {
                flags = formatFlagList(messageFlags);
              }
              sendCommand(ipw50v.a("APPEND"), mailbox, flags, messageText);
              break;
            case ACTION_COPY:
              v();
              requireMessageSet();
              sendCommand(ipw50v.a(useUid ? "UID COPY" : "COPY"), messageSet, mailbox);
              break;
            case ACTION_CHECK:
              v();
              sendCommand(ipw50v.a("CHECK"));
              break;
            case ACTION_EXPUNGE:
              v();
              sendCommand(ipw50v.a("EXPUNGE"));
              break;
            case ACTION_CLOSE:
              v();
              sendCommand(ipw50v.a("CLOSE"));
              break;
            case ACTION_LIST:
              sendCommand(ipw50v.a("LIST \"\""), mailbox);
              break;
            case ACTION_LSUB:
              sendCommand(ipw50v.a("LSUB \"\""), mailbox);
              break;
            case ACTION_SUBSCRIBE:
              sendCommand(ipw50v.a("SUBSCRIBE"), mailbox);
              break;
            case ACTION_UNSUBSCRIBE:
              sendCommand(ipw50v.a("UNSUBSCRIBE"), mailbox);
              break;
            case ACTION_FETCH:
              v();
              requireMessageSet();
              fetchCommand = ipw50v.a(useUid ? "UID FETCH" : "FETCH");
              sendCommand(fetchCommand, messageSet, ipw50v.a("FULL"));
              break;
            case ACTION_FETCH_HEADERS:
              v();
              requireMessageSet();
              fetchCommand = ipw50v.a(useUid ? "UID FETCH" : "FETCH");
              sendCommand(fetchCommand, messageSet, ipw50v.a(peekMode ? "BODY.PEEK[HEADER]" : "RFC822.HEADER"));
              break;
            case ACTION_FETCH_TEXT:
              v();
              requireMessageSet();
              fetchCommand = ipw50v.a(useUid ? "UID FETCH" : "FETCH");
              sendCommand(fetchCommand, messageSet, ipw50v.a(peekMode ? "BODY.PEEK[TEXT]" : "RFC822.TEXT"));
              break;
            case ACTION_FETCH_PART:
              v();
              // A range is sent only when startByte or endByte is non-zero, and both are treated
              // as 1-based and inclusive. For example, 11 and 20 give "<10.10>". endByte 0 with a
              // positive startByte fails the check above and throws 315. The message set is not
              // checked here.
              if (messagePart.d() == 0 || endByte < startByte) {
                throw new ipw50ax(315);
              }
              fetchCommand = ipw50v.a(useUid ? "UID FETCH" : "FETCH");
              section = ipw50v.a(ipw50v.a(ipw50v.a(string.Concat("BODY", peekMode ? ".PEEK" : "", "[")), messagePart),
                  ipw50v.a("]"));
              range = ipw50v.a("");
              if (startByte > 0 || endByte > 0) {
                range = ipw50v.a(string.Concat("<", startByte == 0 ? 0 : startByte - 1, ".",
                    endByte > 0 ? endByte - startByte + 1 : 0, ">"));
              }
              sendCommand(fetchCommand, messageSet, ipw50v.a(section, range));
              break;
            case ACTION_SET_FLAGS:
              v();
              requireMessageSet();
              // The three STORE variants differ only in the prefix: FLAGS replaces the flags,
              // +FLAGS adds and -FLAGS removes.
              flags = ipw50v.a(ipw50v.a("FLAGS "), formatFlagList(messageFlags));
              sendCommand(ipw50v.a(useUid ? "UID STORE" : "STORE"), messageSet, flags);
              break;
            case ACTION_ADD_FLAGS:
              v();
              requireMessageSet();
              flags = ipw50v.a(ipw50v.a("+FLAGS "), formatFlagList(messageFlags));
              sendCommand(ipw50v.a(useUid ? "UID STORE" : "STORE"), messageSet, flags);
              break;
            case ACTION_DELETE_FLAGS:
              v();
              requireMessageSet();
              flags = ipw50v.a(ipw50v.a("-FLAGS "), formatFlagList(messageFlags));
              sendCommand(ipw50v.a(useUid ? "UID STORE" : "STORE"), messageSet, flags);
              break;
            case ACTION_CUSTOM:
              sendCommand(customCommand);
              break;
            default:
              throw new ipw50ax(304);
          }
        }
        catch(ipw50ax ex) {
          // Only the first error is kept when hp is already set. The finally block rethrows it
          // after resetting the state.
          if (hp == null) {
            hp = ex;
          }
        }
        finally {
          lock (ho) {
            currentAction = ACTION_IDLE;
            subAction = 0;
            if (hp != null) {
              // For error code 201, a(false, 0L) is called first, and its own failure is ignored
              // so the original error is what gets thrown.
              if (hp.b() == 201) {
                try {
                  a(false, 0L);
                }
                catch(ipw50ax) {
                }
              }

              throw hp;
            }
          }
        }
      }

    }

    /// <summary>
    /// Unlike j, null is stored as given here.
    /// </summary>
    internal void t(ipw50v value) {

      messageHeaders = value;

    }

    internal ipw50v l() {

      ipw50v value = bf();
      return value;

    }

    /// <summary>
    /// The bytes are converted to and from messageText with ipw50bm.b.
    /// </summary>
    internal void a(byte[] value) {

      messageText = ipw50bm.b(value);

    }

    internal byte[] bh() {

      byte[] value = ipw50bm.b(messageText);
      return value;

    }

    /// <summary>
    /// Each callback below forwards to bn when an ipw50cb owner was bound, and does nothing
    /// otherwise. They are virtual so a subclass can handle them directly.
    /// </summary>
    public virtual void b(int direction, ipw50v message) {

      if (bn != null) {
        bn.b(direction, message);
      }

    }

    public virtual void c(ipw50v mailboxName, ipw50v delimiter, ipw50v flags) {

      if (bn != null) {
        bn.a(mailboxName, delimiter, flags);
      }

    }

    public virtual void a(ipw50v id, ipw50v messageSubject, ipw50v date, ipw50v from, ipw50v flags, int size) {

      if (bn != null) {
        bn.a(id, messageSubject, date, from, flags, size);
      }

    }

    public virtual void a(ipw50v partId, int size, ipw50v partType, ipw50v fileName, ipw50v encoding,
        ipw50v parameters, ipw50v multipartType) {

      if (bn != null) {
        bn.a(partId, size, partType, fileName, encoding, parameters, multipartType);
      }

    }

    public virtual void bk() {

      if (bn != null) {
        bn.b();
      }

    }

    public virtual void a(int bytesTransferred, ipw50v text) {

      if (bn != null) {
        bn.c(bytesTransferred, text);
      }

    }

    public virtual void be() {

      if (bn != null) {
        bn.a();
      }

    }

    /// <summary>
    /// Forwards the error's b() and c() values to bn. parseTextResponse relies on this to report a
    /// failure without throwing.
    /// </summary>
    public override void a(ipw50ax error) {

      if (bn != null) {
        bn.a(error.b(), error.c());
      }

    }

    /// <summary>
    /// Used to detect lists by their first character and to wrap flag lists.
    /// </summary>
    internal static ipw50v ai = ipw50v.a("(");
    internal static ipw50v wn = ipw50v.a(")");

  }

}
