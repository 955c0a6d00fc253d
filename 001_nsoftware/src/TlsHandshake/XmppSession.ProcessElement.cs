/*
 * Handles one received XMPP element, writes start tags with their attributes, and holds small
 * helpers for the session. ProcessElementAsync stores and reports the raw text and loads it into
 * reader. It then decides whether the element answers a pending request and dispatches by name to
 * the stream-features, presence, message or iq handlers, or closes the stream on an unsolicited
 * stream:error. WriteStartElementAsync writes a tag into digestOut and adds line breaks or
 * indentation to digestIn. The Fire methods forward events to errorSink only when it is set, and
 * StartConnectionAsync applies connection defaults before authenticating.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
  internal partial class XmppSession : TransferSession, IRemoteCommands {

    private async Task ProcessElementAsync(string text) {
      // The raw element is stored and reported before parsing, so ResponseText holds it even if a
      // handler below throws.
      ResponseText = text;
      await NotifyProgressAsync(1, text, GetCancelToken()).ConfigureAwait(false);
      await reader._EYH(text, true).ConfigureAwait(false);

      string name = reader._vYA();
      string rootName = reader._o8g();
      string ns = reader._DQD();

      // Set only while awaitingReply; it decides who receives a handler's MailException and
      // whether the pending-reply state is cleared at the end.
      bool isExpectedReply = false;

      if(awaitingReply) {
        if(expectedNames != null && expectedNames.Length > 0 || expectedNamespaces != null && expectedNamespaces.Length > 0) {
          // Names and namespaces are paired by index, so a match needs namespace i and name i from
          // the same slot.
          for(int i = 0; i < expectedNamespaces.Length && !isExpectedReply; i++) {
            if(StringUtil._f4b(ns, expectedNamespaces[i])) {
              isExpectedReply = StringUtil._f4b(name, expectedNames[i]);
            }
          }
        } else {
          reader._5YI("/");
          if(IsElement("iq")) {
            string id = reader._uIc("id");
            string type = reader._uIc("type");
            // With no expected names, an iq counts as the reply only when its id equals
            // lastRequestId and its type is result; any other element counts as the reply.
            isExpectedReply = StringUtil._f4b(id, lastRequestId) && StringUtil._f4b(type, "result");
          } else {
            isExpectedReply = true;
          }
        }
      }

      try {
        if(StringUtil._f4b(name, "stream:features")) {
          ProcessStreamFeatures();
        } else if(StringUtil._f4b(name, "presence")) {
          await HandlePresenceAsync().ConfigureAwait(false);
        } else if(StringUtil._f4b(name, "message")) {
          await HandleMessageAsync(text).ConfigureAwait(false);
        } else if(StringUtil._f4b(name, "iq")) {
          await HandleIqAsync().ConfigureAwait(false);
        } else if(StringUtil._f4b(name, "stream:error") && !isExpectedReply) {
          await CloseStreamAsync(false).ConfigureAwait(false);
        } else if(StringUtil._f4b(rootName, "stream:stream")) {
          string message = "XML data is invalid: encountered unknown root element tag \"" + reader._vYA() + "\".";
          OnError(new MailException(BadXmlErrorCode, message));
        }
      } catch(MailException ex) {
        // Errors from the awaited reply go to OnError, while errors from unsolicited elements go
        // to _waf.
        if(isExpectedReply) {
          OnError(ex);
        } else {
          await _waf(ex).ConfigureAwait(false);
        }
      }

      // Clearing the expectations here lets the next request set its own; an unmatched element
      // leaves them in place.
      if(awaitingReply && isExpectedReply) {
        expectedNames = expectedNamespaces = null;
        awaitingReply = false;
      }

      // Runs after every element, including after a caught MailException, but not when another
      // exception type escapes.
      NetworkHelpers.ResetHandle(_pMe);
    }

    private async Task WriteCdataAsync(string name, string content) {
      AppendIfNotNull(digestOut, "<![ " + name + " [" + content + "]]>");
    }

    private async Task WriteStartElementAsync(string tagName) {
      AppendIfNotNull(digestOut, "<" + tagName);
      if(StringUtil._f4b(tagName, "PRE")) {
        preserveWhitespace = true;
      }

      // Each attribute from xmlOut._LZe is written as a space and its local name; an empty value
      // writes the name alone, with no equals sign.
      for(int i = 0; i < xmlOut._LZe.Count; i++) {
        AttributeEntry2 attribute = (AttributeEntry2)xmlOut._LZe[i];

        string attributeName = attribute.GetLocalName();
        string attributeValue = attribute.GetValue();

        AppendIfNotNull(digestOut, " " + attributeName);
        if(attributeValue.Length > 0) {
          // The quote character avoids any double quote in the value: for a value a"b the output
          // is ='a"b'.
          char quote = attributeValue.IndexOf("\"", StringComparison.Ordinal) >= 0 ? '\'' : '"';
          AppendIfNotNull(digestOut, "=" + quote.ToString());

          char[] chars = attributeValue.ToCharArray();

          for(int j = 0; j < chars.Length; j++) {
            // Characters 1 to 5 in the value are written as the entities lt, gt, amp, nbsp and
            // quot; every other character is copied unchanged.
            switch(chars[j]) {
              case '\u0001':
                AppendIfNotNull(digestOut, "&lt;");
                break;
              case '\u0002':
                AppendIfNotNull(digestOut, "&gt;");
                break;
              case '\u0003':
                AppendIfNotNull(digestOut, "&amp;");
                break;
              case '\u0004':
                AppendIfNotNull(digestOut, "&nbsp;");
                break;
              case '\u0005':
                AppendIfNotNull(digestOut, "&quot;");
                break;
              default:
                AppendCharIfNotNull(digestOut, chars[j]);
                break;
            }
          }
          AppendCharIfNotNull(digestOut, quote);
        }
      }
      AppendIfNotNull(digestOut, ">");

      // P adds a blank line to digestIn, and each listed block tag adds one line break.
      if(StringUtil._f4b(tagName, "P")) {
        AppendIfNotNull(digestIn, "\r\n\r\n");
      } else if(StringUtil._f4b(tagName, "BR") ||
                StringUtil._f4b(tagName, "LI") ||
                StringUtil._f4b(tagName, "DT") ||
                StringUtil._f4b(tagName, "DD") ||
                StringUtil._f4b(tagName, "UL") ||
                StringUtil._f4b(tagName, "H1") ||
                StringUtil._f4b(tagName, "H2") ||
                StringUtil._f4b(tagName, "H3") ||
                StringUtil._f4b(tagName, "H4") ||
                StringUtil._f4b(tagName, "H5") ||
                StringUtil._f4b(tagName, "H6") ||
                StringUtil._f4b(tagName, "H7") ||
                StringUtil._f4b(tagName, "H8") ||
                StringUtil._f4b(tagName, "H9") ||
                StringUtil._f4b(tagName, "DIV") ||
                StringUtil._f4b(tagName, "OL") ||
                StringUtil._f4b(tagName, "TR")) {
        AppendIfNotNull(digestIn, "\r\n");
      }

      // Cells and list items also get two spaces of indent, so LI, DT and DD get both a line break
      // and the indent.
      if(StringUtil._f4b(tagName, "TD") ||
              StringUtil._f4b(tagName, "TH") ||
              StringUtil._f4b(tagName, "LI") ||
              StringUtil._f4b(tagName, "DT") ||
              StringUtil._f4b(tagName, "DD")) {
        AppendIfNotNull(digestIn, "  ");
      }
    }

    /// <summary>
    /// Returns a completed task and does nothing.
    /// </summary>
    private static async Task NoOpAsync() {
    }

    /// <summary>
    /// The Jid splits fileName into node, domain and resource before the event fires; with no
    /// errorSink nothing is parsed.
    /// </summary>
    private async Task FireStartTransferAsync(string fileName, int direction, string remoteName, string[] fileNames, string mimeType, long fileSize, bool[] flags) {
      if(errorSink != null) {
        Jid jid = new Jid(fileName);
        await errorSink.FireStartTransfer(direction, remoteName, jid.Node, jid.Domain, jid.Resource, fileNames, mimeType, fileSize, flags, GetCancelToken()).ConfigureAwait(false);
      }
    }

    private async Task HandleStreamHeaderAsync(string streamTo) {
      await NotifyProgressAsync(1, streamTo, GetCancelToken()).ConfigureAwait(false);
      lastError = plainStreamOut._uIc("id");
      // A stream version of 1.0 sets streamVersion to 1; any other version adds the two IQ auth
      // mechanisms directly and marks features as received.
      if(plainStreamOut._uIc("version").Equals("1.0")) {
        streamVersion = 1;
      } else {
        saslMechanisms.Add(AuthIqPlaintext);
        saslMechanisms.Add(AuthIqDigest);
        featuresReceived = true;
      }

      isCompressed = true;
    }

    private async Task FireSubscriptionRequestAsync(string fileName, bool[] subscriptions) {
      if(errorSink != null) {
        Jid jid = new Jid(fileName);
        await errorSink.FireSubscriptionRequest(jid.Node, jid.Domain, subscriptions, GetCancelToken()).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Like the other Fire methods, this does nothing when errorSink is null.
    /// </summary>
    private async Task FireSyncAsync() {
      if(errorSink != null) {
        await errorSink.FireSync(GetCancelToken()).ConfigureAwait(false);
      }
    }

    private async Task FireTransferAsync(int fileId, string fileName, string remotePath, long offset, int blockSize, byte[] data, bool[] dataFlags) {
      if(errorSink != null) {
        await errorSink.FireTransfer(fileId, fileName, remotePath, offset, blockSize, data, dataFlags, GetCancelToken()).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Resource, blocking mode, timeout, IP version and port are all set before AuthenticateAsync
    /// runs, so authentication sees these defaults.
    /// </summary>
    private async Task StartConnectionAsync() {
      SetResource("IPWorks XMPP Agent");
      SetBlocking(true);
      SetTimeout8(20);
      defaultMode = 2;
      SetServerAndProxy("");
      SetIpVersion(3);
      SetPortValue(DefaultPort);
      await AuthenticateAsync().ConfigureAwait(false);
    }
  }
}
