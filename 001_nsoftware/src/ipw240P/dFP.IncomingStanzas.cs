namespace ipw240P {
using System;
using System.Runtime;
using System.Threading.Tasks;

using System.Runtime.CompilerServices;

internal sealed partial class dFP: cQ, dBk {
  private static string mdh  = "</stream:stream>"; // Used often -- save globally.
  /// <summary>
  /// Byte form of the closing tag, encoded once when the type is initialized so it need not be
  /// re-encoded on each use.
  /// </summary>
  private static byte[] mdi = dxa.so(mdh);

  private static string[] U = new string[] {};

  /// <summary>
  /// Each tag-name array is paired by index with the namespace array that follows it, so j[1]
  /// "challenge" goes with M[1].
  /// </summary>
  private static string[] j = new string[] { "success", "challenge", "failure" };

  private static string[] M = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl",
                                             "urn:ietf:params:xml:ns:xmpp-sasl",
                                             "urn:ietf:params:xml:ns:xmpp-sasl" };

  private static string[] mdn = new string[] {"success", "failure"};

  private static string[] y = new string[] {"urn:ietf:params:xml:ns:xmpp-sasl",
                                            "urn:ietf:params:xml:ns:xmpp-sasl"};

  private static string[] B = new string[] {"success", "challenge", "failure"};

  private static string[] p = new string[] {"urn:ietf:params:xml:ns:xmpp-sasl",
                                            "urn:ietf:params:xml:ns:xmpp-sasl",
                                            "urn:ietf:params:xml:ns:xmpp-sasl"};

  private static string[] mdo = new string[] {"success", "challenge", "failure"};

  private static string[] mdp = new string[] {"urn:ietf:params:xml:ns:xmpp-sasl",
                                              "urn:ietf:params:xml:ns:xmpp-sasl",
                                              "urn:ietf:params:xml:ns:xmpp-sasl"};

  /// <summary>
  /// Pairs with C by index: the stream:error tag in the streams namespace.
  /// </summary>
  private static string[] D = new string [] {"stream:error"};

  private static string[] C = new string [] {"http://etherx.jabber.org/streams"};

  private static string[] T = new string[] {"success", "challenge", "failure"};

  private static string[] mdq = new string[] {"urn:ietf:params:xml:ns:xmpp-sasl",
                                              "urn:ietf:params:xml:ns:xmpp-sasl",
                                              "urn:ietf:params:xml:ns:xmpp-sasl"};

  /// <summary>
  /// An availability code indexes both mef and O, so code 2 gives "away" and its description
  /// "Away.".
  /// </summary>
  private static string[] mef = new string[] {"offline", "chat", "away", "xa", "dnd"};

  private static string[] O  = new string[] {"Offline.", "Available for Chat.", "Away.",
                                              "Extended Away.", "Do Not Disturb."};

  /// <summary>
  /// Mechanism names use the same "SASL/…" and "AuthIQ/…" forms that IX and DN add to mek.
  /// </summary>
  private static string[] x  = new string[] {"SASL/DIGEST-MD5", "AuthIQ/Digest",
                                              "SASL/PLAIN", "AuthIQ/Plaintext",
                                              "SASL/NTLM", "SASL/GSSAPI",
                                              "SASL/X-FACEBOOK-PLATFORM",
                                              "SASL/X-MESSENGER-OAUTH2",
                                              "SASL/EXTERNAL",
                                              "SASL/CRAM-MD5"};

  // Holds the subscription states used by the app object.
  internal static string[] meo = new string[] {"none", "to", "from", "both", "remove"};

  // Message type names.
  private static string[] mfb = new string[] {"normal", "chat", "groupchat", "headline", "error"};

  /// <summary>
  /// Thin private wrappers that forward straight to the base-class methods.
  /// </summary>
  private Task<string> DD(dxV af) => base.H(af);

  private Task DC(bool af) => base.Mv(af);

  private Task IV() => base.NE();
  private Task Is() => base.Mf();

  /// <summary>
  /// Builds a code-600 error from a stream:error element: the name of the root's first child
  /// becomes the message, and any str:text is appended, so "conflict" with text "Replaced" gives
  /// "conflict: Replaced".
  /// </summary>
  private void Qf(bool closeConnection) {
    int code = 600;
    string message = "XMPP protocol error.";
    this.Q.XW("/");
    // With no child element the default message text stays.
    if (this.Q.LE().Count > 0) {
      this.Q.XW("[1]");
      message = this.Q.WW();
      this.Q.XW("..");
    }
    if (this.Q.Xm("str:text")) {
      this.Q.XW("str:text");
      // The ": " separator is added only when a condition name was found, so text alone is used as
      // it stands.
      message = (message.Length > 0 ? message + ": " : "") + this.Q.Wx();
      this.Q.XW("..");
    }
    T(new dxQ(code, message));
    G(bgi);
    if (closeConnection) {
      l();
    }
  }

  private void IH() {
    this.QI(true);
  }

  /// <summary>
  /// Builds a code-600 error from the error child of an iq, preferring the code attribute, e.g.
  /// "XMPP protocol error (404): Not found". When throwError is false the error is passed to G
  /// instead of thrown.
  /// </summary>
  private void QI(bool throwError) {
    string message = "XMPP protocol error";
    dxQ error = null;
    try {
      this.Q.XW("error");
      string code = this.Q.fm("code");
      string type = this.Q.fm("type");
      string text;
      if (code.Length > 0) {
        message = message + " (" + code + ")";
      } else if (type.Equals("cancel") && this.Q.WK() == 1) {
        dFJ condition = (dFJ)this.Q.LE()[0];
        message = message + " (" + condition.Ey() + ")";
      }
      // If there is no text child, Wx reads the text of the error element itself.
      if (this.Q.Xm("text")) {
        this.Q.XW("text");
      }
      // No text gives a closing period instead, e.g. "XMPP protocol error (404).".
      text = this.Q.Wx();
      if (text.Length > 0) {
        message = message + ": " + text;
      } else {
        message += ".";
      }
      error = new dxQ(600, message);
    } catch (dxQ ex) {
      message = "XML data is invalid: " + dxQ.g(error);
      error = new dxQ((Exception)ex, 603, message);
    }
    if (throwError) {
      throw error;
    }
    G(error);
  }

  /// <summary>
  /// Feature children are read only on version 1.0 streams (mdr set in DN). Each XW into a child is
  /// matched by a ".." so the cursor is back on the features element for the next index. mfg is set
  /// whatever was found.
  /// </summary>
  private void IX() {
    if (mdr >= 1) {
      for (int index = 1; index <= this.Q.LE().Count; index++) {
        this.Q.XW("[" + index.ToString() + "]");
        if (MG("mechanisms", "urn:ietf:params:xml:ns:xmpp-sasl")) {
          for (int mechanism = 1; mechanism <= this.Q.LE().Count && !L; mechanism++) {
            this.Q.XW("mechanism[" + mechanism.ToString() + "]");
            // The "SASL/" prefix gives the same form as the entries in x, e.g. "PLAIN" becomes
            // "SASL/PLAIN".
            mek.Add((object)("SASL/" + this.Q.Wx()));
            this.Q.XW("..");
          }
        } else if (MG("auth", "jabber:iq:auth")) {
          mek.Add((object)"AuthIQ/Plaintext");
          mek.Add((object)"AuthIQ/Digest");
        } else if (MG("bind", "urn:ietf:params:xml:ns:xmpp-bind")) {
          mds = true;
        } else if (MG("session", "urn:ietf:params:xml:ns:xmpp-session")) {
          mdt = true;
        } else if (MG("starttls", "urn:ietf:params:xml:ns:xmpp-tls")) {
          // A required starttls fails with 605 when pI() is false or po() returns 3; otherwise mdx
          // records that TLS is offered while pI() holds.
          if (this.Q.Xm("required")) {
            if (!pI()) {
              throw new dxQ(605, "TLS required but component is operating in plaintext mode.");
            }
            if (po() == 3) {
              throw new dxQ(605, "TLS required but SSL has been disabled.");
            }
          }
          if (pI()) {
            mdx = true;
          }
        } else if (MG("compression", "http://jabber.org/features/compress")) {
          // Compression method names are stored as given in mel, in document order.
          for (int method = 1; method <= this.Q.LE().Count; method++) {
            this.Q.XW("method[" + method.ToString() + "]");
            mel.Add((object)this.Q.Wx());
            this.Q.XW("..");
          }
        }
        this.Q.XW("..");
      }
    }
    mfg = true;
  }

  private bool QK(string name) {
    return MG(name, "");
  }

  /// <summary>
  /// An empty namespace matches on tag name alone, which is how QK is used.
  /// </summary>
  private bool MG(string name, string ns) {
    if (ns.Length > 0 && !this.Q.Wm().Equals(ns)) return false;
    else return this.Q.WW().Equals(name);
  }

  private bool QL(string ns) {
    return this.Q.Wm().Equals(ns);
  }

  internal override void Ny() {
    base.U = 3;
  }

  /// <summary>
  /// Linear search of mfv for the first dFT whose h (or t when byOther is set) equals id; kind -1
  /// accepts any mlr. Returns null when nothing matches.
  /// </summary>
  private dFT g(string id, bool byOther, int kind) {
    for (int index = 0; index < mfv.Count; index++) {
      dFT transfer = (dFT)mfv[index];
      if (!byOther && transfer.h.Equals(id) && (kind == -1 || transfer.mlr == kind)) return transfer;
      if (byOther && transfer.t.Equals(id) && (kind == -1 || transfer.mlr == kind)) return transfer;
    }
    return null;
  }

  /// <summary>
  /// A "result" roster replaces men (cleared and then filled in order), while "set" merges each
  /// item through DM. Items are parsed for any type, so a malformed item throws even when nothing
  /// is stored. Ir fires in every case that does not throw.
  /// </summary>
  private void DU(string type) {
    int count = this.Q.LE().Count;
    if (dxa.sF(type, "result")) {
      men.Clear();
    }
    for (int index = 0; index < count; index++) {
      dFx buddy = Dj(index);
      if (dxa.sF(type, "result")) {
        men.Add((object)buddy);
      } else if (dxa.sF(type, "set")) {
        DM(buddy);
      }
    }
    this.Ir();
  }

  /// <summary>
  /// index is zero-based, but path selectors are one-based, hence position = index + 1.
  /// </summary>
  private dFx Dj(int index) {
    dFx buddy = new dFx(this);
    string subscription;
    int count;
    int position = index + 1;
    this.Q.XW("[" + position.ToString() + "]");
    if (!QK("item")) {
      string message = "XML data is invalid: expected \"item\" tag but found \"" + this.Q.WW() + "\".";
      throw new dxQ(603, message);
    }
    buddy.mlt = ET(this.Q.fm("jid"));
    buddy.u = this.Q.fm("name");
    buddy.i = this.Q.fm("ask");
    buddy.mlu = this.Q.fm("nickname");
    subscription = this.Q.fm("subscription");
    // mlv becomes the matching position in meo, so "remove" gives 4, the value DM checks. An
    // unknown value leaves whatever dFx's constructor set.
    for (int state = 0; state < meo.Length; state++) {
      if (dxa.sF(subscription, meo[state])) {
        buddy.mlv = state;
      }
    }
    count = this.Q.LE().Count;
    for (int group = 1; group <= count; group++) {
      this.Q.XW("[" + group.ToString() + "]");
      if (!QK("group")) {
        string message = "XML data is invalid: expected \"group\" tag but found \"" + this.Q.WW() + "\".";
        throw new dxQ(603, message);
      }
      // Groups are joined with commas, so Friends and Work give "Friends,Work".
      buddy.M = buddy.M + (group > 1 ? "," : "") + this.Q.Wx();
      this.Q.XW("..");
    }
    // Returns the cursor to the roster query so the caller's next index resolves correctly.
    this.Q.XW("..");
    return buddy;
  }

  /// <summary>
  /// The loop leaves index equal to gr() when no entry Equals the buddy. For a non-remove item a
  /// placeholder is appended first so q has a slot at that index. A remove is fired through DE
  /// before RemoveAt, so listeners still see the entry.
  /// </summary>
  private void DM(dFx buddy) {
    int index = 0;
    for (; index < this.gr(); index++) {
      if (QU(index).Equals((object)buddy)) {
        break;
      }
    }
    if (buddy.mlv != 4) {
      if (index == this.gr()) {
        men.Add((object)new dFx(this));
      }
      q(index, buddy);
      DE(index);
    } else {
      if (index == men.Count) {
        return;
      }
      q(index, buddy);
      DE(index);
      men.RemoveAt(index);
    }
  }

  /// <summary>
  /// Encodes K (the stream id read in DN) joined with med to bytes, passes them through dxa.h with
  /// selector 7 and then 8, and converts the result back with dxa.sy.
  /// </summary>
  private string IQ() {
    byte[] data = dxa.so(K + med);
    data = dxa.h(7, data);
    data = dxa.h(8, data);
    return dxa.sy(data);
  }

  /// <summary>
  /// A version other than "1.0" means no features element is expected, so both legacy AuthIQ
  /// mechanisms are offered and mfg is set at once. mdm marks that the header has been seen.
  /// </summary>
  public void DN(string text) {
    jE(1, text);
    K = this.N.fm("id");
    string version = this.N.fm("version");
    if (version.Equals("1.0")) {
      mdr = 1;
    } else {
      mek.Add((object)"AuthIQ/Plaintext");
      mek.Add((object)"AuthIQ/Digest");
      mfg = true;
    }
    mdm = true;
  }

  public void Dy(string text) {
    jE(1, text);
    dSN.b(gK());
  }

  /// <summary>
  /// The raw text is kept in gyh before parsing. When mfh is set, expected decides whether errors
  /// go to T (awaited reply) or to G.
  /// </summary>
  public void Dp(string text) {
    gyh = text;
    jE(1, text);
    this.Q.l(text, true);
    string tagName = this.Q.WW();
    string rootName = this.Q.WV();
    string ns = this.Q.Wm();
    bool expected = false;
    if (mfh) {
      if (!(mfi == null || mfi.Length == 0) || mfj != null && mfj.Length != 0) {
        // With name lists set, a stanza is expected when its namespace equals mfj[i] and its tag
        // equals mfi[i] at the same i.
        for (int index = 0; index < mfj.Length && !expected; index++) {
          if (dxa.sF(ns, mfj[index])) {
            expected = dxa.sF(tagName, mfi[index]);
          }
        }
      } else {
        this.Q.XW("/");
        if (QK("iq")) {
          string id = this.Q.fm("id");
          string type = this.Q.fm("type");
          // With no name lists, an iq is expected only as a "result" whose id equals mff; any
          // other root counts as expected.
          expected = dxa.sF(id, mff) && dxa.sF(type, "result");
        } else {
          expected = true;
        }
      }
    }
    try {
      if (dxa.sF(tagName, "stream:features")) {
        IX();
      } else if (dxa.sF(tagName, "presence")) {
        dSN.b(ID());
      } else if (dxa.sF(tagName, "message")) {
        dSN.b(QZ(text));
      } else if (dxa.sF(tagName, "iq")) {
        dSN.b(Im());
      } else if (dxa.sF(tagName, "stream:error") && !expected) {
        Qf(false);
      } else if (dxa.sF(rootName, "stream:stream")) {
        string message = "XML data is invalid: encountered unknown root element tag \"" + this.Q.WW() + "\".";
        T(new dxQ(603, message));
      }
    } catch (dxQ ex) {
      if (expected) {
        T(ex);
      } else {
        G(ex);
      }
    }
    // The waiting state is cleared only after an expected stanza, so unrelated stanzas leave it
    // armed.
    if (mfh & expected) {
      mfi = mfj = null;
      mfh = false;
    }
    MM.f(bgm);
  }

  /// <summary>
  /// Each event forwarder does nothing while mfm is null.
  /// </summary>
  public void DE(int index) {
    if (mfm != null) {
      mfm.FireBuddyUpdate(index);
    }
  }

  public override void W(string connectionEvent, int statusCode, string description, string extra) {
    if (mfm != null) {
      mfm.FireConnectionStatus(connectionEvent, statusCode, description);
    }
  }

  public override void FireError(int errorCode, string description) {
    if (mfm != null) {
      mfm.FireError(errorCode, description);
    }
  }

  public void S(string messageId, string from, int messageType, string subject, string messageThread,
                string messageText, string messageHtml, string other) {
    if (mfm != null) {
      // The sender address is split by dFk and its parts are passed as separate arguments.
      dFk jid = new dFk(from);
      mfm.FireMessageIn(messageId, jid.M, jid.N, jid.y, messageType, subject, messageThread, messageText, messageHtml, other);
    }
  }

  public override void jE(int direction, string text) {
    if (mfm != null) {
      mfm.FirePITrail(direction, text);
    }
  }

  public void I(string iq, string id, string from, string iqType, bool[] ignore) {
    if (mfm != null) {
      mfm.FireIQ(iq, id, from, iqType, ignore);
    }
  }

  public void Ir() {
    if (mfm != null) {
      mfm.FireSync();
    }
  }

  public void X(string from, int availability, string status) {
    if (mfm != null) {
      dFk jid = new dFk(from);
      mfm.FirePresence(jid.M, jid.N, jid.y, availability, status);
    }
  }

  public void Mq(string from, bool[] accept) {
    if (mfm != null) {
      dFk jid = new dFk(from);
      mfm.FireSubscriptionRequest(jid.M, jid.N, accept);
    }
  }

  public void i(int direction, string fileId, string from, string[] fileName, string description, long size, bool[] accept) {
    if (mfm != null) {
      dFk jid = new dFk(from);
      mfm.FireStartTransfer(direction, fileId, jid.M, jid.N, jid.y, fileName, description, size, accept);
    }
  }

  public void S(int direction, string fileId, string fileName, long bytesTransferred, int percentDone, byte[] text, bool[] cancel) {
    if (mfm != null) {
      mfm.FireTransfer(direction, fileId, fileName, bytesTransferred, percentDone, text, cancel);
    }
  }

  public void m(int direction, string fileId, string fileName, bool success) {
    if (mfm != null) {
      mfm.FireEndTransfer(direction, fileId, fileName, success);
    }
  }

  /// <summary>
  /// Escapes the five XML special characters, so "a&lt;b &amp; 'c'" becomes "a&amp;lt;b &amp;amp;
  /// &amp;apos;c&amp;apos;".
  /// </summary>
  private string DQ(string text) {
    dSr result = new dSr();
    char current;
    int index = 0;
    for (; index < text.Length; index++) {
      current = text[index];
      switch (current) {
        case '<':
          result.CL("&lt;");
          break;
        case '>':
          result.CL("&gt;");
          break;
        case '\'':
          result.CL("&apos;");
          break;
        case '"':
          result.CL("&quot;");
          break;
        case '&':
          result.CL("&amp;");
          break;
        default:
          result.CL(current);
          break;
      }
    }
    return result.Y();
  }

  /// <summary>
  /// Null-safe appenders, so either output buffer may be absent.
  /// </summary>
  private static void Me(dSr buffer, string text) {
    if (buffer != null) {
      buffer.CL(text);
    }
  }

  private static void MV(dSr buffer, char c) {
    if (buffer != null) {
      buffer.CL(c);
    }
  }

  /// <summary>
  /// mew gets collapsed text: a run of whitespace becomes one space unless mez (inside PRE) keeps
  /// it verbatim. mex gets the raw characters. lastWasSpace starts from the last character of mes,
  /// so "a  \n b" arriving after a space yields "a b" with no leading space.
  /// </summary>
  public void BM(string text) {
    bool lastWasSpace = false;
    if (mes.Length > 0) {
      char last = mes[mes.Length - 1];
      if (last == ' ' || last == '\n') {
        lastWasSpace = true;
      }
    }
    for (int index = 0; index < text.Length; index++) {
      char current = text[index];
      switch (current) {
        case '\t':
        case '\n':
        case '\r':
        case ' ':
          MV(mex, current);
          if (mez) {
            MV(mew, current);
          } else {
            if (lastWasSpace) {
              break;
            }
            MV(mew, ' ');
          }
          lastWasSpace = true;
          break;
        // Placeholder characters from jT give the literal character in mew and the entity again in
        // mex.
        case '\u0001':
          MV(mew, '<');
          lastWasSpace = false;
          Me(mex, "&lt;");
          break;
        case '\u0002':
          MV(mew, '>');
          lastWasSpace = false;
          Me(mex, "&gt;");
          break;
        case '\u0003':
          MV(mew, '&');
          lastWasSpace = false;
          Me(mex, "&amp;");
          break;
        case '\u0004':
          // nbsp counts as whitespace in mew, so whitespace right after it is dropped outside PRE.
          MV(mew, ' ');
          lastWasSpace = true;
          Me(mex, "&nbsp;");
          break;
        case '\u0005':
          MV(mew, '"');
          lastWasSpace = false;
          Me(mex, "&quot;");
          break;
        default:
          MV(mew, current);
          lastWasSpace = false;
          MV(mex, current);
          break;
      }
    }
  }

  public void jC(string name, string value) {
  }

  public void BN(string text) {
  }

  /// <summary>
  /// Adds a separating space to mew unless mes already ends in a space or newline, and copies the
  /// text unchanged to mex.
  /// </summary>
  public void By(string text) {
    if (mes.Length > 0) {
      char last = mes[mes.Length - 1];
      if (last != ' ' && last != '\n') {
        MV(mew, ' ');
      }
    }
    Me(mex, text);
  }

  /// <summary>
  /// Only these five entity names are mapped; for any other name value[0] is left as the caller set
  /// it.
  /// </summary>
  public void jT(string entity, string[] value) {
    if (dxa.sF(entity, "lt")) {
      value[0] = "\u0001";
    } else if (dxa.sF(entity, "gt")) {
      value[0] = "\u0002";
    } else if (dxa.sF(entity, "amp")) {
      value[0] = "\u0003";
    } else if (dxa.sF(entity, "nbsp")) {
      value[0] = "\u0004";
    } else if (dxa.sF(entity, "quot")) {
      value[0] = "\u0005";
    }
  }

  /// <summary>
  /// Rebuilds the start tag in mex from the attributes in mdk.lvq and lays out mew: P adds a blank
  /// line, block tags add a newline, and cell or list-item tags indent by two spaces.
  /// </summary>
  public void a(string ns, string name, string qualifiedName, bool isEmpty) {
    Me(mex, "<" + qualifiedName);
    if (dxa.sF(qualifiedName, "PRE")) mez = true;
    for (int index = 0; index < mdk.lvq.Count; index++) {
      daI attribute = (daI)mdk.lvq[index];
      string attributeName = attribute.k();
      string attributeValue = attribute.q();
      Me(mex, " " + attributeName);
      // An empty value writes the bare attribute name, with no "=" and no quotes.
      if (attributeValue.Length > 0) {
        // A value containing a double quote is wrapped in single quotes, so say "hi" is written as
        // 'say "hi"'.
        char quote = attributeValue.IndexOf("\"", StringComparison.Ordinal) >= 0 ? '\'' : '"';
        Me(mex, "=" + quote.ToString());
        char[] chars = attributeValue.ToCharArray();
        for (int pos = 0; pos < chars.Length; pos++) {
          switch (chars[pos]) {
            case '\u0001':
              Me(mex, "&lt;");
              break;
            case '\u0002':
              Me(mex, "&gt;");
              break;
            case '\u0003':
              Me(mex, "&amp;");
              break;
            case '\u0004':
              Me(mex, "&nbsp;");
              break;
            case '\u0005':
              Me(mex, "&quot;");
              break;
            default:
              MV(mex, chars[pos]);
              break;
          }
        }
        MV(mex, quote);
      }
    }
    Me(mex, ">");
    if (dxa.sF(qualifiedName, "P")) {
      Me(mew, "\r\n\r\n");
    } else if (dxa.sF(qualifiedName, "BR") || dxa.sF(qualifiedName, "LI") || dxa.sF(qualifiedName, "DT")
               || dxa.sF(qualifiedName, "DD") || dxa.sF(qualifiedName, "UL") || dxa.sF(qualifiedName, "H1")
               || dxa.sF(qualifiedName, "H2") || dxa.sF(qualifiedName, "H3") || dxa.sF(qualifiedName, "H4")
               || dxa.sF(qualifiedName, "H5") || dxa.sF(qualifiedName, "H6") || dxa.sF(qualifiedName, "H7")
               || dxa.sF(qualifiedName, "H8") || dxa.sF(qualifiedName, "H9") || dxa.sF(qualifiedName, "DIV")
               || dxa.sF(qualifiedName, "OL") || dxa.sF(qualifiedName, "TR")) {
      Me(mew, "\r\n");
    }
    if (dxa.sF(qualifiedName, "TD") || dxa.sF(qualifiedName, "TH") || dxa.sF(qualifiedName, "LI")
        || dxa.sF(qualifiedName, "DT") || dxa.sF(qualifiedName, "DD")) {
      Me(mew, "  ");
    }
  }

  /// <summary>
  /// Leaving a PRE clears mez, so whitespace collapsing in BM resumes.
  /// </summary>
  public void f(string ns, string name, string qualifiedName, bool isEmpty) {
    if (dxa.sF(qualifiedName, "PRE")) mez = false;
    Me(mex, "</" + qualifiedName + ">");
  }

  /// <summary>
  /// Processing instructions, comments, marked sections and declarations go only to mex, so they
  /// never appear in the plain text.
  /// </summary>
  public void BB(string text) {
    Me(mex, "<?" + text + ">");
  }

  public void Bp(string text) {
    Me(mex, "<!--" + text + "-->");
  }

  public void jW(string sectionId, string text) {
    Me(mex, "<![ " + sectionId + " [" + text + "]]>");
  }

  public void BE(string text) {
    Me(mex, "<!" + text + ">");
  }
}
}
