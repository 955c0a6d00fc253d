/*
 * Receives markup parser callbacks and rebuilds the document as text in two builders. Every start
 * tag, end tag, processing instruction, comment, CDATA section and declaration is written back as
 * markup into _serverNonceSource. Start tags of block, list and table elements also add line
 * breaks or two-space indents to _clientNonceSource. Start-tag attributes are read from
 * _secureWriter when the callback runs, and a PRE start or end tag toggles inPreformatted. The
 * class also holds fixed XMPP name tables and thin async wrappers that forward to the base
 * session.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
namespace FtpClient {
    internal partial class XmppClient : ImapSessionBase, IFtpCommands {

        /// <summary>
        /// Bytes of the closing stream tag, converted once when the type loads.
        /// </summary>
        private static readonly byte[] streamCloseBytes = StringUtil.ToBytes(@"</stream:stream>");
        /// <summary>
        /// Gets only whitespace in this file: blank lines, line breaks and two-space indents,
        /// chosen by start-tag name.
        /// </summary>
        private FtpLogging.TextBuilder _clientNonceSource;
        /// <summary>
        /// Gets the rebuilt markup from every callback below.
        /// </summary>
        private FtpLogging.TextBuilder _serverNonceSource;
        ///<summary>Indicates if we are in a preformatted block.</summary>
        private bool inPreformatted = false;
        /// <summary>
        /// Supplies the attribute list for the current start tag, so the parser must still be on
        /// that tag when SetFileTimes runs.
        /// </summary>
        private XmlParser _secureWriter;

        // 
        // * Process the starting tag.
        // 
        public void SetFileTimes(string ns, string prefix, string tagName, bool empty) {
            // The tag name is written with its case kept; only the name checks below ignore case.
            AppendText(_serverNonceSource, "<" + tagName);
            if (StringUtil.EqualsIgnoreCase(tagName, "PRE")) {
                inPreformatted = true;
            }
            // Each attribute name is always written, but a value only when it is non-empty, so an
            // empty value comes out bare, e.g. " checked".
            for (int i = 0; i < _secureWriter.Attributes.Count; i++) {
                SecurityToken attribute = (SecurityToken)_secureWriter.Attributes[i];
                string name = attribute.GetName();
                string value = attribute.GetValue();
                AppendText(_serverNonceSource, " " + name);
                if (value.Length > 0) {
                    // A value holding a double quote is wrapped in single quotes, e.g. a"b becomes
                    // 'a"b'; otherwise double quotes are used.
                    char quote = (value.IndexOf("\"", StringComparison.Ordinal) >= 0) ? '\'' : '"';
                    AppendText(_serverNonceSource, "=" + quote);
                    char[] chars = value.ToCharArray();
                    for (int j = 0; j < chars.Length; j++) {
                        switch (chars[j]) {
                            case '\u0001': AppendText(_serverNonceSource, "&lt;"); break;
                            case '\u0002': AppendText(_serverNonceSource, "&gt;"); break;
                            case '\u0003': AppendText(_serverNonceSource, "&amp;"); break;
                            case '\u0004': AppendText(_serverNonceSource, "&nbsp;"); break;
                            case '\u0005': AppendText(_serverNonceSource, "&quot;"); break;
                            default: AppendChar(_serverNonceSource, chars[j]); break;
                        }
                    }
                    AppendChar(_serverNonceSource, quote);
                }
            }
            AppendText(_serverNonceSource, ">");
            // P yields a blank line via two CRLF pairs, while the other listed block tags add a
            // single LineBreak.
            if (StringUtil.EqualsIgnoreCase(tagName, "P")) {
                AppendText(_clientNonceSource, "\r\n\r\n");
            } else if (StringUtil.EqualsIgnoreCase(tagName, "BR") || StringUtil.EqualsIgnoreCase(tagName, "LI") ||
              StringUtil.EqualsIgnoreCase(tagName, "DT") || StringUtil.EqualsIgnoreCase(tagName, "DD") ||
              StringUtil.EqualsIgnoreCase(tagName, "UL") || StringUtil.EqualsIgnoreCase(tagName, "H1") ||
              StringUtil.EqualsIgnoreCase(tagName, "H2") || StringUtil.EqualsIgnoreCase(tagName, "H3") ||
              StringUtil.EqualsIgnoreCase(tagName, "H4") || StringUtil.EqualsIgnoreCase(tagName, "H5") ||
              StringUtil.EqualsIgnoreCase(tagName, "H6") || StringUtil.EqualsIgnoreCase(tagName, "H7") ||
              StringUtil.EqualsIgnoreCase(tagName, "H8") || StringUtil.EqualsIgnoreCase(tagName, "H9") ||
              StringUtil.EqualsIgnoreCase(tagName, "DIV") || StringUtil.EqualsIgnoreCase(tagName, "OL") ||
              StringUtil.EqualsIgnoreCase(tagName, "TR")) {
                AppendText(_clientNonceSource, LineBreak);
            }
            // LI, DT and DD match both checks, so they get a line break followed by a two-space
            // indent; TD and TH get only the indent.
            if (StringUtil.EqualsIgnoreCase(tagName, "TD") || StringUtil.EqualsIgnoreCase(tagName, "TH") ||
              StringUtil.EqualsIgnoreCase(tagName, "LI") || StringUtil.EqualsIgnoreCase(tagName, "DT") ||
              StringUtil.EqualsIgnoreCase(tagName, "DD")) {
                AppendText(_clientNonceSource, "  ");
            }
        }

        // 
        // * Process the ending tag.
        // 
        public void RenameFile(string ns, string prefix, string tagName, bool empty) {
            // The flag is a single bool, so the end of an inner PRE clears it even while an outer
            // PRE is still open.
            if (StringUtil.EqualsIgnoreCase(tagName, "PRE")) {
                inPreformatted = false;
            }
            // End tags add nothing to _clientNonceSource, so spacing comes only from start tags.
            AppendText(_serverNonceSource, "</" + tagName + ">");
        }

        // 
        // * Process the processing instruction data.
        // * text - the processing instruction.
        // 
        public void GetFileSize(string text) {
            // The text is wrapped as given, so a closing question mark appears only if the text
            // carries it.
            AppendText(_serverNonceSource, "<?" + text + ">");
        }

        // 
        // * Process the comment.
        // * text - the comment text.
        // 
        public void RemoveDirectory(string text) {
            AppendText(_serverNonceSource, "<!--" + text + "-->");
        }

        // 
        // * Process the CDATA section.
        // 
        public void UploadFile(string keyword, string text) {
            // Output keeps a space after the opening bracket, e.g. keyword CDATA and text x give
            // "<![ CDATA [x]]>".
            AppendText(_serverNonceSource, "<![ " + keyword + " [" + text + "]]>");
        }

        // 
        // * Process the declaration.
        // * text - the declaration text.
        // 
        public void ListDirectory(string text) {
            AppendText(_serverNonceSource, "<!" + text + ">");
        }

        /// <summary>
        /// Shared zero-length array.
        /// </summary>
        private static string[] emptyStrings = new String[] { };
        private static string[] saslResultNames = new string[] { "success", "challenge", "failure" };
        /// <summary>
        /// Each namespace array matches its name array in length and order, here three names all in
        /// the XMPP SASL namespace.
        /// </summary>
        private static string[] saslMechanismNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
        private static string[] saslFinalResults = new string[] { "success", "failure" };
        private static string[] saslFinalNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
        private static string[] saslOutcomeNames = new string[] { "success", "challenge", "failure" };
        private static string[] saslOutcomeNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
        private static string[] saslStateNames = new string[] { "success", "challenge", "failure" };
        private static string[] saslStateNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
        /// <summary>
        /// One stream error name paired with the single stream namespace below.
        /// </summary>
        private static string[] streamErrorNames = new string[] { "stream:error" };
        private static string[] streamNamespaces = new string[] { "http://etherx.jabber.org/streams" };
        private static string[] saslResponseNames = new string[] { "success", "challenge", "failure" };
        private static string[] saslResponseNamespaces = new String[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
        /// <summary>
        /// Five presence show values; the array below holds five readable labels in the same order.
        /// </summary>
        private static string[] presenceShowValues = new string[] { "offline", "chat", "away", "xa", "dnd" };
        private static string[] _defaultMethodNames = new string[] { "Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb." };
        /// <summary>
        /// Ten authentication method labels, each prefixed with SASL or AuthIQ.
        /// </summary>
        private static string[] _allMethods = new string[] { "SASL/DIGEST-MD5", "AuthIQ/Digest", "SASL/PLAIN", "AuthIQ/Plaintext", "SASL/NTLM", "SASL/GSSAPI", "SASL/X-FACEBOOK-PLATFORM", "SASL/X-MESSENGER-OAUTH2", "SASL/EXTERNAL", "SASL/CRAM-MD5" };
        /// <summary>
        /// Internal, so other classes in the assembly can read these five subscription names.
        /// </summary>
        internal static string[] SubscriptionNames = new string[] { "none", "to", "from", "both", "remove" };
        private static string[] messageTypes = new String[] { "normal", "chat", "groupchat", "headline", "error" };
        /// <summary>
        /// The base call skips any override in this class, and DebuggerHidden keeps the debugger
        /// from stepping into these wrappers.
        /// </summary>
        [DebuggerHidden]
        private Task<string> ReadStringAsync(ConfigLine request) {
            return base.ProcessAsync(request);
        }

        [DebuggerHidden]
        private Task RestartAsync(bool secure) {
            return base.SetSecureAsync(secure);
        }

        [DebuggerHidden]
        private Task ReceiveAsync() {
            return base.ReadAsync();
        }

        /// <summary>
        /// Returns the task from base.ConnectAsync.
        /// </summary>
        [DebuggerHidden]
        private Task ShutdownAsync() {
            return base.ConnectAsync();
        }
    }
}
