/*
 * Processes incoming XMPP message and iq stanzas, and runs the send and receive sides of in-band
 * bytestream file transfers. t walks a message's child elements and collects body, thread, html
 * and subject. It answers receipt requests, then hands the collected fields to h while holding a
 * lock on bjo. w routes an iq by the element name and namespace of its first child, and answers
 * set requests with a result or an error. s sends one chunk of a session per call. SV applies an
 * incoming open, data or close request to the session named by its sid.
 */
namespace zalveZo {
  using System;
  using System.Drawing.Design;
  using System.IO;
  using System.Threading.Tasks;
  using System.Runtime.ExceptionServices;
  using System.Security;
  using nsoftware.IPWorks;

  internal sealed partial class CbS : rl, CAE {
    internal async Task t(string rawStanza) {
      string from;
      string to;
      string id;
      string typeName;
      int messageType;
      string errorCodeToken;
      int errorCode;
      int index;
      int childCount;
      string subject;
      string thread;
      string body;
      string html;
      string elementName;
      string errorDescription;
      COY otherElements;
      errorCode = 0;
      from = kqz.YD("from");
      to = kqz.YD("to");
      id = kqz.YD("id");
      typeName = kqz.YD("type");
      messageType = 0;
      // messageType becomes the index of the first kua entry that matches the type, or stays 0
      // when none matches. Index 4 is the error case.
      for (index = 0; index < kua.Length; index++) {
        if (CpX.sG(typeName, kua[index])) {
          messageType = index;
          break;
        }
      }
      errorCodeToken = "";
      if (messageType == 4) {
        kqz.pV("error");
        // If the code text cannot be parsed, 700 is kept. The token wraps the code in commas, so
        // code 404 gives ",404,", which only matches a full comma-delimited entry in ktx.
        errorCode = 700;
        try {
          errorCode = int.Parse(kqz.YD("code"));
        }
        catch (FormatException) {
        }
        errorDescription = kqz.Cz();
        m(errorCode, errorDescription);
        errorCodeToken = "," + errorCode + ",";
        errorDescription = null;
      }
      // Non-error messages are always processed. Error messages continue only when their code is
      // listed in ktx.
      if (messageType != 4 || errorCodeToken.Length > 0 && ktx.IndexOf(errorCodeToken, StringComparison.Ordinal) >= 0) {
        subject = "";
        thread = "";
        body = "";
        html = "";
        otherElements = new COY();
        kqz.pV("/message");
        childCount = kqz.CF().Count;
        // Child positions in the path start at 1, not 0.
        for (index = 1; index <= childCount; index++) {
          kqz.pV("/message/[" + index + "]");
          elementName = kqz.JX();
          if (CpX.sG(elementName, "body")) {
            body = kqz.Jb();
          }
          else if (CpX.sG(elementName, "thread")) {
            thread = kqz.Jb();
          }
          else if (CpX.sG(elementName, "html")) {
            html = kqz.Cn();
          }
          else if (CpX.sG(elementName, "subject")) {
            subject = kqz.Jb();
          }
          else if (kuw && R("received", "urn:xmpp:receipts")) {
            kux = kqz.YD("id");
          }
          else if (kuw && R("request", "urn:xmpp:receipts")) {
            // The reply swaps from and to, and echoes the incoming message id inside the received
            // element.
            await JY("<message from='" + SecurityElement.Escape(to) + "' to='" + SecurityElement.Escape(from) + "' id='XMPPMessage" + FA() + "'><received xmlns='urn:xmpp:receipts' id='" + SecurityElement.Escape(id) + "'/></message>");
          }
          else {
            if (R("delay", "urn:xmpp:delay")) {
              V = kqz.YD("stamp");
            }
            else {
              // Any child not recognised above, including a receipt element when kuw is false, is
              // kept as a whole in otherElements.
              otherElements.Uj(kqz.Cn());
            }
          }
          elementName = null;
        }
        // ktq, kux and V hold their values only for the duration of the h call. They are cleared
        // under the same lock, so one message's values do not carry over into the next.
        lock (bjo) {
          ktq = rawStanza;
          h(id, from, messageType, subject, thread, body, html, otherElements.K());
          ktq = "";
          kux = "";
          V = "";
        }
        subject = null;
        thread = null;
        body = null;
        html = null;
        otherElements = null;
      }
    }

    internal async Task w(string stanza) {
      string id;
      string type;
      string from;
      bool[] eventHandled;
      bool handled;
      bool failed;
      Cbv session;
      id = "";
      type = "";
      from = "";
      id = kqz.YD("id");
      type = kqz.YD("type");
      from = kqz.YD("from");
      eventHandled = new bool[1];
      // When the handler sets eventHandled[0], the iq is treated as consumed and none of the
      // processing below runs.
      i(base.W, id, from, type, eventHandled);
      if (!eventHandled[0]) {
        // An error iq still falls through to the dispatch below after l and Fk run.
        if (CpX.sG(type, "error")) {
          await l(K(id, false, -1), from, false, false, false);
          Fk();
        }
        handled = false;
        failed = false;
        try {
          // Only the first child element decides the route.
          if (kqz.CF().Count > 0) {
            kqz.pV("[1]");
            if (R("query", "jabber:iq:roster")) {
              Jg(type);
            }
            else if (R("query", "jabber:iq:register")) {
              FD();
            }
            else if (R("bind", "urn:ietf:params:xml:ns:xmpp-bind")) {
              kqz.pV("jid");
              H(kqz.Jb(), "", "");
            }
            else if (R("query", "http://jabber.org/protocol/disco#info")) {
              await n(id, type, from);
            }
            else if (R("ping", "urn:xmpp:ping")) {
              // Only ping, si and ibb mark the iq as handled. Roster, register, bind and disco
              // leave handled false, so a set of those kinds also gets the automatic result
              // further down.
              handled = true;
              // When from is empty, the reply goes to n() instead.
              await JY("<iq from='" + B() + "' to='" + SecurityElement.Escape((from.Length > 0) ? from : n()) + "' id='" + SecurityElement.Escape(id) + "' type='result'/>");
            }
            else if (R("si", "http://jabber.org/protocol/si")) {
              handled = true;
              await e(id, type, from);
            }
            else if (Jv("http://jabber.org/protocol/ibb")) {
              handled = true;
              await bn(id, from);
            }
          }
        }
        catch (Exception) {
          failed = true;
        }
        // Any exception during dispatch turns a set iq that has an id into an error reply. Other
        // types are dropped silently.
        if (failed) {
          if (CpX.sG(type, "set") && id.Length > 0) {
            await JY("<iq from='" + B() + "' to='" + n() + "' id='" + SecurityElement.Escape(id) + "' type='error'/>");
          }
        }
        else if (CpX.sG(type, "result")) {
          // An unhandled result is looked up with K; Z is called only when K returns a session.
          if (handled == false) {
            session = K(id, false, 0);
            if (session != null) {
              await Z(session, from);
            }
            session = null;
          }
        }
        else if (handled == false && CpX.sG(type, "set") && id.Length > 0) {
          await JY("<iq from='" + B() + "' to='" + n() + "' id='" + SecurityElement.Escape(id) + "' type='result'/>");
        }
      }
    }

    internal async Task s(Cbv session, string to) {
      byte[] buffer;
      bool[] cancel;
      string packet;
      int bytesRead;
      IOException readError;
      readError = null;
      // Each call reads at most kuv bytes, so one call sends one packet.
      buffer = new byte[kuv];
      try {
        bytesRead = await session.B(buffer);
        // A read of zero bytes counts as end of data and calls s with true for success.
        if (bytesRead > 0) {
          cancel = new bool[1];
          f(session.C, session.lbg, session.k, session.lbi, session.y(), JJ.biy, cancel);
          if (cancel[0]) {
            await s(session, to, false, true);
          }
          else {
            // Every chunk gets a fresh id stored in session.f. The seq value is session.X, which
            // goes up by one after each packet: 0, 1, 2 and so on.
            session.f = Fl();
            packet = "<iq from='" + B() + "' to='" + SecurityElement.Escape((to.Length > 0) ? to : n()) + "' id='" + session.f + "' type='set'><data xmlns='http://jabber.org/protocol/ibb' sid='" + SecurityElement.Escape(session.lbg) + "' seq='" + session.X + "'>" + CpX.si(CpX.l(buffer, 0, bytesRead, false)) + "</data></iq>";
            session.X++;
            await JY(packet);
            packet = null;
          }
          cancel = null;
        }
        else {
          await s(session, to, true, true);
        }
      }
      catch (IOException e) {
        readError = e;
      }
      // On a read failure the session is closed as unsuccessful before error 611 is raised.
      if (readError != null) {
        await s(session, to, false, true);
        m(611, "Read file error: " + CpJ.s(readError));
      }
    }

    internal async Task SV(string to, string id) {
      Cbv session;
      byte[] data;
      bool[] cancel;
      CpJ openError;
      IOException writeError;
      if (to == null || to.Length == 0) {
        to = n();
      }
      // The session is looked up by the sid of the current element. An unknown sid raises 612 and
      // is answered with item-not-found.
      session = K(kqz.YD("sid"), true, 1);
      if (session == null) {
        m(612, "XMPP file transfer protocol error: Unknown file transfer session.");
        await u(id, to, "item-not-found");
        return;
      }
      if (JE("open")) {
        openError = null;
        try {
          session.e(kup, kus, kut);
        }
        catch (CpJ e) {
          openError = e;
        }
        // If session.e throws CpJ, the request is refused with not-acceptable, the session is
        // ended, and the exception's own code and text are passed to m.
        if (openError != null) {
          await u(id, to, "not-acceptable");
          await s(session, to, false, false);
          m(openError.c(), openError.X());
          return;
        }
      }
      else if (JE("data")) {
        data = CpX.M(kqz.Jb());
        cancel = new bool[1];
        // f gets the byte position after this chunk. For example, with lbi at 4096 and 1024 bytes
        // it gets 5120. The raw data is passed only when session.x is null.
        f(session.C, session.lbg, session.k, session.lbi + data.Length, session.e(session.lbi + data.Length), 
        (session.x == null) ? data : JJ.biy, cancel);
        if (cancel[0]) {
          await u(id, to, "not-acceptable");
          await s(session, to, false, false);
          return;
        }
        writeError = null;
        try {
          session.s(data);
        }
        catch (IOException e) {
          writeError = e;
        }
        if (writeError != null) {
          await u(id, to, "not-acceptable");
          await s(session, to, false, false);
          m(611, "Write file error: " + CpJ.s(writeError));
          return;
        }
        data = null;
        cancel = null;
      }
      else if (JE("close")) {
        await s(session, to, true, true);
      }
      // Every path that does not return early acknowledges with a result, including an element
      // that is not open, data or close.
      await JY("<iq from='" + B() + "' to='" + SecurityElement.Escape(to) + "' id='" + SecurityElement.Escape(id) + "' type='result'/>");
    }

    /// <summary>
    /// Forwards to l, with true as its final argument.
    /// </summary>
    internal async Task O(Cbv session, string to, bool success, bool sendClose) {
      await l(session, to, success, sendClose, true);
    }
  }
}
