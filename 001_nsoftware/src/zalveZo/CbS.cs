/*
 * Runs the client side of an XMPP session: JO parses each incoming element into kqz and routes it
 * by name to stream-feature negotiation (FB), presence, message or IQ handling, while the
 * fire-style methods pass results to kul only when one is attached. An awaited reply is described
 * by kug with the parallel arrays kuh and kui, or by the IQ id kue. JO checks each element against
 * that description and clears it once a match arrives. A second group of callbacks (qE, qI, mx, j,
 * W and the markup emitters) turns a parsed HTML body into plain text in ktu and re-escaped markup
 * in ktv. The roster list ktc and the pending-transfer list kuu are kept up to date from parsed
 * stanzas, and each Task-returning method starts a state-machine object that holds its arguments
 * and returns that object's task.
 */
using System;

namespace zalveZo 
{
    internal sealed partial class CbS : rl, CAE
    {
        /// <summary>
        /// Handles the stream header held in kqy: it keeps the stream id in ksm and chooses between
        /// feature negotiation and the older IQ-based login, then sets C.
        /// </summary>
        public void Jl(string data)
        {
            this.mf(1, data);
            this.ksm = this.kqy.YD("id");
            var version = this.kqy.YD("version");
            // Only the exact string "1.0" sets kro to 1, which FB needs before it reads any
            // features. Any other version, including an empty one, offers only the two AuthIQ
            // mechanisms and sets kuf just as FB does when it finishes.
            if (version.Equals("1.0"))
            {
                this.kro = 1;
            }
            else
            {
                this.ksx.Add("AuthIQ/Plaintext");
                this.ksx.Add("AuthIQ/Digest");
                this.kuf = true;
            }
            this.C = true;
        }
        /// <summary>
        /// Traces the data as direction 1, then passes the task returned by FY to COd.u without
        /// awaiting it here.
        /// </summary>
        public void Jh(string data)
        {
            this.mf(1, data);
            COd.u(this.FY());
        }
        /// <summary>
        /// Stores this instance and the data in a DMz state machine, sets its state field to -1,
        /// starts it through AsyncTaskMethodBuilder and returns the builder's task. Every
        /// Task-returning method below follows the same sequence with its own state-machine type
        /// and argument fields.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMz))]
        public System.Threading.Tasks.Task Jp(string data)
        {
            CbS.DMz machine = new CbS.DMz();
            machine.U = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.T = this;
            machine.o = data;
            machine.c = -1;
            machine.U.Start<CbS.DMz>(ref machine);
            return machine.U.Task;
        }
        /// <summary>
        /// Entry point for each complete incoming element. It records and traces the raw XML,
        /// parses it into kqz, works out whether this is the awaited reply, dispatches by element
        /// name, routes any CpJ failure and then clears the wait state if it was satisfied.
        /// </summary>
        public void JO(string xml)
        {
			base.W = xml;
			mf(1, xml);
			kqz.s(xml, true);
			var name = kqz.JX();
			var root = kqz.Jd();
			var ns = kqz.JJ();
			// expected stays false whenever kug is clear, so without a pending wait every failure
			// goes to A and stream:error is always handled.
			var expected = false;
			if (kug)
			{
				// With the arrays set, the element matches entry i only when both its namespace
				// equals kui[i] and its name equals kuh[i]. For example, with kui holding three
				// SASL namespaces and kuh = {"success","challenge","failure"}, an incoming
				// challenge fails on the name at i=0 and matches at i=1, which ends the loop.
				if ((null != kuh && 0 != kuh.Length) || (null != kui && 0 != kui.Length))
				{
					for (var i = 0; i < kui.Length && !expected; i++)
					{
						if (CpX.sG(ns, kui[i])) expected = CpX.sG(name, kuh[i]);
					}
				}
				else
				{
					// With no arrays set, an iq counts as awaited only when its id equals kue and
					// its type is "result". Any element that is not an iq counts as awaited.
					kqz.pV("/");
					if (JE("iq"))
					{
						string key = kqz.YD("id");
						string type = kqz.YD("type");
						expected = CpX.sG(key, kue) && CpX.sG(type, "result");
					}
					else
					{
						expected = true;
					}
				}
			}
			try
			{
	            // The presence, message and iq handlers are started without being awaited here, so
	            // a failure they raise later does not reach the catch below.
	            if (CpX.sG(name, "stream:features"))
	            {
	                this.FB();
	            }
	            else if (CpX.sG(name, "presence"))
	            {
	                COd.u(this.FE());
	            }
	            else if (CpX.sG(name, "message"))
	            {
	                COd.u(this.JI(xml));
	            }
	            else if (CpX.sG(name, "iq"))
	            {
	                COd.u(this.FR());
	            }
	            else if (CpX.sG(name, "stream:error") && !expected)
	            {
	                this.JS(false);
	            }
	            else if (CpX.sG(root, "stream:stream"))
	            {
	                string msg = "XML data is invalid: encountered unknown root element tag \"" + kqz.JX() + "\".";
	                this.x(new CpJ(603, msg));
	            }
            }
            catch (CpJ e)
            {
                // The same CpJ goes to x when the element was the awaited one and to A otherwise.
                if (expected) this.x(e);
                else this.A(e);
            }
            // Clearing kuh, kui and kug after a match stops the next element from being checked
            // against an old wait. The non-short-circuit & gives the same result as && for two
            // bools.
            if (kug & expected)
            {
                kuh = kui = null;
                kug = false;
            }
			// Runs after every element whose failure was a CpJ. Other exception types leave the
			// method before reaching this call.
			zalveZo.JK.J(bjo);
		}
        /// <summary>
        /// Forwards a roster index change to kul. Like the other fire-style methods, it does
        /// nothing when no kul is attached.
        /// </summary>
        public void Jm(int index)
        {
            if (kul != null)
            {
                kul.FireBuddyUpdate(index);
            }
        }
        /// <summary>
        /// Only the first three arguments reach FireConnectionStatus; extra is not forwarded.
        /// </summary>
        public override void L(string connectionEvent, int statusCode, string description, string extra)
        {
            if (kul != null)
            {
                kul.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.Dpf))]
        public override System.Threading.Tasks.Task A(int code, string description)
        {
            CbS.Dpf machine = new CbS.Dpf();
            machine.u = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.G = this;
            machine.N = code;
            machine.x = description;
            machine.J = -1;
            machine.u.Start<CbS.Dpf>(ref machine);
            return machine.u.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.Dps))]
        public override System.Threading.Tasks.Task j(int code, string description)
        {
            CbS.Dps machine = new CbS.Dps();
            machine.W = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.lat = this;
            machine.lar = code;
            machine.las = description;
            machine.t = -1;
            machine.W.Start<CbS.Dps>(ref machine);
            return machine.W.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.Dpk))]
        public override System.Threading.Tasks.Task kh()
        {
            CbS.Dpk machine = new CbS.Dpk();
            machine.lau = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.lav = this;
            machine.W = -1;
            machine.lau.Start<CbS.Dpk>(ref machine);
            return machine.lau.Task;
        }
        /// <summary>
        /// Forwards an error code and description to kul.FireError.
        /// </summary>
        public override void m(int code, string description)
        {
            if (kul != null)
            {
                kul.FireError(code, description);
            }
        }
        /// <summary>
        /// CbA parses the sender string, and its B, i and c values are passed in that order ahead
        /// of the message fields.
        /// </summary>
        public void h(string messageId, string from, int messageType, string subject, string messageThread, string messageText, string messageHtml, string other)
        {
            if (kul != null)
            {
                var addr = new CbA(from);
                kul.FireMessageIn(messageId, addr.B, addr.i, addr.c, messageType, subject, messageThread, messageText, messageHtml, other);
            }
        }
        /// <summary>
        /// Every trace goes through here, including the direction-1 traces that JO, Jl and Jh write
        /// for received data.
        /// </summary>
        public override void mf(int direction, string text)
        {
            if (kul != null)
            {
                kul.FirePITrail(direction, text);
            }
        }
        /// <summary>
        /// The single-element bool array is passed by reference, so a handler can set ignore[0] and
        /// the caller reads it after the call.
        /// </summary>
        public void i(string iq, string id, string from, string iqType, bool[] ignore)
        {
            if (kul != null)
            {
                kul.FireIQ(iq, id, from, iqType, ignore);
            }
        }
        public void FJ()
        {
            if (kul != null)
            {
                kul.FireSync();
            }
        }
        /// <summary>
        /// The sender is split by CbA and its B, i and c values go to FirePresence with the
        /// availability and status.
        /// </summary>
        public void M(string from, int availability, string status)
        {
            if (kul != null)
            {
                var addr = new CbA(from);
                kul.FirePresence(addr.B, addr.i, addr.c, availability, status);
            }
        }
        /// <summary>
        /// Only the B and i parts of the sender are passed, and the handler answers through
        /// accept[0].
        /// </summary>
        public void bb(string from, bool[] accept)
        {
            if (kul != null)
            {
                var addr = new CbA(from);
                kul.FireSubscriptionRequest(addr.B, addr.i, accept);
            }
        }
        /// <summary>
        /// The handler can change fileName[0] and accept[0], which the caller reads after the event
        /// returns.
        /// </summary>
        public void v(int direction, string fileId, string from, string[] fileName, string dateTime, long size, bool[] accept)
        {
            if (kul != null)
            {
                var addr = new CbA(from);
                kul.FireStartTransfer(direction, fileId, addr.B, addr.i, addr.c, fileName, dateTime, size, accept);
            }
        }
        /// <summary>
        /// Setting cancel[0] in the handler lets the caller stop the transfer it is reporting.
        /// </summary>
        public void f(int direction, string fileId, string fileName, long bytesTransferred, int percentDone, byte[] text, bool[] cancel)
        {
            if (kul != null)
            {
                kul.FireTransfer(direction, fileId, fileName, bytesTransferred, percentDone, text, cancel);
            }
        }
        public void K(int direction, string fileId, string fileName, bool error)
        {
            if (kul != null)
            {
                kul.FireEndTransfer(direction, fileId, fileName, error);
            }
        }
        /// <summary>
        /// Replaces the five XML-special characters with their entities and keeps every other
        /// character. For example, "a&lt;b&amp;c" becomes "a&amp;lt;b&amp;amp;c".
        /// </summary>
        private string Ju(string value)
        {
            COY sb = new COY();
            for (var i = 0; i < value.Length; i++)
            {
                var ch = value[i];
                switch (ch) 
                {
                case '<':  sb.Uj("&lt;");  break;
                case '>':  sb.Uj("&gt;");  break;
                case '\'': sb.Uj("&apos;");break;
                case '"':  sb.Uj("&quot;");break;
                case '&':  sb.Uj("&amp;"); break;
                default :  sb.Uj(ch);      break;
                };
            }
            return sb.K();
        }
        /// <summary>
        /// bk and bh skip a null buffer, so leaving ktu or ktv null turns off that output without
        /// changing the callers.
        /// </summary>
        private static void bk(COY sbuf, string s)
        {
            if (null != sbuf) sbuf.Uj(s);
        }
        private static void bh(COY sbuf, char ch)
        {
            if (null != sbuf) sbuf.Uj(ch);
        }
        public void qE(string text)
        {
            var preIsWhiteSpace = false;
            // The collapse state starts from the last character of kto, so whitespace arriving at
            // the start of this chunk is dropped if kto already ends in a space or newline.
            if (kto.Length > 0)
            {
                var ch = kto[kto.Length-1];
                if (ch == ' ' || ch == '\n') preIsWhiteSpace = true;
            }
            for (var i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                switch (ch) 
                {
                case '\t':
                case '\n':
                case '\r':
                case ' ' :
                    bh(ktv, ch);
                    if (I)
                    {
                        bh(ktu, ch);
                    }
                    else
                    {
                        // This break leaves the switch with preIsWhiteSpace already true, so a run
                        // of whitespace adds only one space to ktu.
                        if (preIsWhiteSpace) break;
                        bh(ktu, ' ');
                    }
                    preIsWhiteSpace = true;
                    break;
                // The codes \x01 to \x05 are the placeholders that mx puts in for decoded
                // entities. ktu gets the literal character, and ktv gets the entity again so the
                // markup stays well-formed.
                case '\x01' :
                    bh(ktu, '<');
                    preIsWhiteSpace = false;
                    bk(ktv, "&lt;");
                    break;
                case '\x02' :
                    bh(ktu, '>');
                    preIsWhiteSpace = false;
                    bk(ktv, "&gt;");
                    break;
                case '\x03':
                    bh(ktu, '&');
                    preIsWhiteSpace = false;
                    bk(ktv, "&amp;");
                    break;
                // A non-breaking space is always written as a space to ktu, but it counts as
                // whitespace for collapsing, so ordinary whitespace right after it is dropped.
                case '\x04':
                    bh(ktu, ' ');
                    preIsWhiteSpace = true;
                    bk(ktv, "&nbsp;");
                    break;
                case '\x05':
                    bh(ktu, '"');
                    preIsWhiteSpace = false;
                    bk(ktv, "&quot;");
                    break;
                default  :
                    bh(ktu, ch);
                    preIsWhiteSpace = false;
                    bh(ktv, ch);
                    break;
                };
            }
        }
        public void mU(string name, string value)
        {

        }
        public void qm(string name)
        {

        }
        /// <summary>
        /// Writes the text to ktv only. A separating space goes into ktu only when kto is non-empty
        /// and does not already end in a space or newline.
        /// </summary>
        public void qI(string text)
        {
            if (kto.Length > 0)
            {
                var ch = kto[kto.Length-1];
                if (ch != ' ' && ch != '\n') bh(ktu, ' ');
            }
            bk(ktv, text);
        }
        /// <summary>
        /// Maps the five entity names to placeholders \x01 to \x05 in result[0]. Any other entity
        /// leaves result[0] unchanged. The placeholders let qE and j tell decoded entities apart
        /// from literal text.
        /// </summary>
        public void mx(string entity, string[] result)
        {
            if      (CpX.sG(entity, "lt")  ) result[0] = "\x01";
            else if (CpX.sG(entity, "gt")  ) result[0] = "\x02";
            else if (CpX.sG(entity, "amp") ) result[0] = "\x03";
            else if (CpX.sG(entity, "nbsp")) result[0] = "\x04";
            else if (CpX.sG(entity, "quot")) result[0] = "\x05";
        }
        public void j(string ns, string prefix, string tag, bool isEmpty)
        {
            bk(ktv, "<" + tag);
            if (CpX.sG(tag, "PRE")) I = true;
            for (var k = 0; k < kra.I.Count; k++)
            {
                // Each entry of kra.I is a Cdr whose V() gives the written name and Q() the value.
                // An empty value is written as a bare name with no "=".
                var pair = (Cdr)kra.I[k];
                var key = pair.V();
                var value = pair.Q();
                bk(ktv, " " + key);
                if (value.Length > 0)
                {
                    // Double quotes are used unless the value has a '"' after its first character.
                    // For example, the value say "hi" has one at index 4, so it is wrapped in
                    // single quotes.
                    var quote = value.IndexOf("\"", StringComparison.Ordinal) > 0 ? '\'' : '"';
                    bk(ktv, "="+quote);
                    var chars = value.ToCharArray();
                    for (var n = 0; n < chars.Length; n++)
                    {
                        switch (chars[n])
                        {
                        case '\x01' :  bk(ktv, "&lt;");   break;
                        case '\x02' :  bk(ktv, "&gt;");   break;
                        case '\x03':   bk(ktv, "&amp;");  break;
                        case '\x04':   bk(ktv, "&nbsp;"); break;
                        case '\x05':   bk(ktv, "&quot;"); break;
                        default :      bh(ktv, chars[n]); break;
                        }
                    }
                    bh(ktv, quote);
                }
            }
            bk(ktv, ">");
            // P adds a blank line to ktu. LI, DT and DD get both a line break from the second test
            // and a two-space indent from the third, while TD and TH get only the indent.
            if (CpX.sG(tag, "P"))
            {
                bk(ktu, "\r\n\r\n");
            }
            else if (CpX.sG(tag, "BR")  || CpX.sG(tag, "LI")  || CpX.sG(tag, "DT")  || CpX.sG(tag, "DD") ||
                     CpX.sG(tag, "UL")  || CpX.sG(tag, "H1")  || CpX.sG(tag, "H2")  || CpX.sG(tag, "H3") || 
                     CpX.sG(tag, "H4")  || CpX.sG(tag, "H5")  || CpX.sG(tag, "H6")  || CpX.sG(tag, "H7") || 
                     CpX.sG(tag, "H8")  || CpX.sG(tag, "H9")  || CpX.sG(tag, "DIV") || CpX.sG(tag, "OL") ||
                     CpX.sG(tag, "TR"))
            {
                bk(ktu, "\r\n");
            }
            if (CpX.sG(tag, "TD")  || CpX.sG(tag, "TH")  || CpX.sG(tag, "LI")  || CpX.sG(tag, "DT")  || CpX.sG(tag, "DD"))
            {
                bk(ktu, "  ");
            }
        }
        public void W(string ns, string prefix, string tag, bool isEmpty)
        {
            if (CpX.sG(tag, "PRE")) I = false;
            bk(ktv, "</" + tag + ">");
        }
        /// <summary>
        /// This method and the three after it copy processing instructions, comments, bracketed
        /// sections and declarations to ktv only, so they never add text to ktu.
        /// </summary>
        public void qk(string text)
        {
            bk(ktv, "<?" + text + ">");
        }
        public void qS(string comment)
        {
            bk(ktv, "<!--" + comment + "-->");
        }
        public void mL(string name, string content)
        {
            bk(ktv, "<![ " + name + " [" + content + "]]>");
        }
        public void qq(string text)
        {
            bk(ktv, "<!" + text + ">");
        }
        /// <summary>
        /// kqw is the stream closing tag, and kqx holds its bytes as produced by CpX.se when the
        /// class is first used.
        /// </summary>
        private static string kqw = "</stream:stream>";
        private static byte[] kqx = CpX.se(kqw);
        private static string[] krc = new string[0];
        /// <summary>
        /// The name and namespace arrays come in pairs with matching lengths. Entry i of names goes
        /// with entry i of namespaces, which is the layout JO reads from kuh and kui.
        /// </summary>
        private static string[] q = new string[] { "success", "challenge", "failure" };
        private static string[] b = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
        private static string[] t = new string[] { "success", "failure" };
        private static string[] P = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
        private static string[] krd = new string[] { "success", "challenge", "failure" };
        private static string[] N = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
        private static string[] krg = new string[] { "success", "challenge", "failure" };
        private static string[] krj = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
        private static string[] G = new string[] { "stream:error" };
        private static string[] krk = new string[] { "http://etherx.jabber.org/streams" };
        private static string[] krl = new string[] { "success", "challenge", "failure" };
        private static string[] krm = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
        /// <summary>
        /// kso and ksq are aligned by index, pairing each show value with its readable description.
        /// </summary>
        private static string[] kso = new string[] { "offline", "chat", "away", "xa", "dnd" };
        private static string[] ksq = new string[] { "Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb." };
        /// <summary>
        /// These entries use the same "SASL/name" and "AuthIQ/name" form that FB and Jl add to ksx.
        /// </summary>
        private static string[] ksv = new string[] { "SASL/DIGEST-MD5", "AuthIQ/Digest", "SASL/PLAIN", "AuthIQ/Plaintext", "SASL/NTLM", "SASL/GSSAPI", "SASL/X-FACEBOOK-PLATFORM", "SASL/X-MESSENGER-OAUTH2", "SASL/EXTERNAL", "SASL/CRAM-MD5" };
        /// <summary>
        /// JF stores a roster item's subscription as its index here, and Jt treats index 4,
        /// "remove", as deleting the item.
        /// </summary>
        internal static string[] ktd = new string[] { "none", "to", "from", "both", "remove" };
        private static string[] kua = new string[] { "normal", "chat", "groupchat", "headline", "error" };
		/// <summary>
		/// These four one-line methods only forward to the matching base-class methods.
		/// </summary>
		private System.Threading.Tasks.Task<string> Jr(Chn request) => base.Y(request);
		private System.Threading.Tasks.Task JW(bool flag) => base.IP(flag);
		private System.Threading.Tasks.Task Fo() => base.kv();
		private System.Threading.Tasks.Task Fz() => base.IW();
		/// <summary>
		/// Takes one request with a single element name, a namespace and a wait flag. R below takes
		/// parallel arrays of names and namespaces in their place.
		/// </summary>
		[System.Runtime.CompilerServices.AsyncStateMachine(typeof(DMn))]
		private System.Threading.Tasks.Task H(string request, string name, string ns, bool wait)
		{
			var machine = new DMn();
			machine.v = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.kyd = this;
			machine.f = request;
			machine.kyb = name;
			machine.k = ns;
			machine.kyc = wait;
			machine.x = -1;
			machine.v.Start(ref machine);
			return machine.v.Task;
		}
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMj))]
        private System.Threading.Tasks.Task R(string request, string[] names, string[] namespaces, bool wait)
        {
            CbS.DMj machine = new CbS.DMj();
            machine.v = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.E = this;
            machine.kyf = request;
            machine.kyg = names;
            machine.q = namespaces;
            machine.kyh = wait;
            machine.x = -1;
            machine.v.Start<CbS.DMj>(ref machine);
            return machine.v.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMB))]
        private System.Threading.Tasks.Task Jb(string data)
        {
            CbS.DMB machine = new CbS.DMB();
            machine.x = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.kyj = this;
            machine.v = data;
            machine.W = -1;
            machine.x.Start<CbS.DMB>(ref machine);
            return machine.x.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMM))]
        private System.Threading.Tasks.Task JY(string data)
        {
            CbS.DMM machine = new CbS.DMM();
            machine.X = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.p = this;
            machine.kyl = data;
            machine.v = -1;
            machine.X.Start<CbS.DMM>(ref machine);
            return machine.X.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMp))]
        private System.Threading.Tasks.Task Fs()
        {
            CbS.DMp machine = new CbS.DMp();
            machine.kyo = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.f = this;
            machine.x = -1;
            machine.kyo.Start<CbS.DMp>(ref machine);
            return machine.kyo.Task;
        }
        /// <summary>
        /// Builds a CpJ 600 from the stream:error held in kqz, reports it through x, then calls A
        /// with bjk and disconnects through JJ.l only when asked. JO passes false.
        /// </summary>
        private void JS(bool disconnect)
        {
            var errCode = 600;
            var errMsg = "XMPP protocol error.";
            this.kqz.pV("/");
            // When the element has children, the JX value of the first child replaces the default
            // text, and the navigation returns with ".." before the str:text check.
            if (this.kqz.CF().Count > 0)
            {
                this.kqz.pV("[1]");
                errMsg = this.kqz.JX();
                this.kqz.pV("..");
            }
            if (this.kqz.pp("str:text"))
            {
                this.kqz.pV("str:text");
                // With a str:text child, its text is appended after ": ", or it stands alone when
                // the message has become empty.
                errMsg = (errMsg.Length > 0 ? errMsg + ": " : "") + this.kqz.Jb();
                this.kqz.pV("..");
            }
            this.x(new CpJ(errCode, errMsg));
            this.A(bjk);
            if (disconnect)
            {
                ((JJ)this).l();
            }
        }
        private void Fk()
        {
            this.JA(true);
        }
        /// <summary>
        /// Builds a CpJ 600 from the error child of the current stanza and either throws it or
        /// passes it to A.
        /// </summary>
        private void JA(bool throwError)
        {
            var errMsg = "XMPP protocol error";
            CpJ exception = null;
            try
            {
                this.kqz.pV("error");
                var code = this.kqz.YD("code");
                var etype = this.kqz.YD("type");
                // A code attribute takes priority. For example, code="404" with no text gives
                // "XMPP protocol error (404).". The condition name is read only for type "cancel"
                // with exactly one child.
                if (code.Length > 0)
                {
                    errMsg = errMsg + " (" + code + ")";
                }
                else if (etype.Equals("cancel"))
                {
                    if (this.kqz.JQ() == 1)
                    {
                        var condition = (CbC)this.kqz.CF()[0];
                        errMsg = errMsg + " (" + condition.a() + ")";
                    }
                }
                if (this.kqz.pp("text"))
                {
                    this.kqz.pV("text");
                }
                // If there is no text child, Jb is read at the error element itself.
                var text = this.kqz.Jb();
                if (text.Length > 0)
                {
                    errMsg = errMsg + ": " + text;
                }
                else
                {
                    errMsg += ".";
                }
                exception = new CpJ(600, errMsg);
            }
            catch (CpJ e)
            {
                errMsg = "XML data is invalid: " + CpJ.s(e);
                exception = new CpJ(e, 603, errMsg);
            }
            if (throwError) throw exception;
            else this.A(exception);
        }
        /// <summary>
        /// Reads each child of a stream:features element when kro is at least 1, recording
        /// mechanisms, bind and session support, TLS and compression methods. It always sets kuf at
        /// the end.
        /// </summary>
        private void FB()
        {
            if (1 <= kro)
            {
                for (var i = 1; i <= kqz.CF().Count; i++)
                {
                    // Each child step ends with pV("..") at the bottom of the loop, so the next
                    // index is reached from the same parent.
                    kqz.pV("[" + i.ToString() + "]");
                    if (this.R("mechanisms", "urn:ietf:params:xml:ns:xmpp-sasl"))
                    {
                        // kru is checked on every pass, so once it is true no more mechanisms are
                        // added to ksx.
                        for (var j = 1; j <= this.kqz.CF().Count && !this.kru; j++)
                        {
                            kqz.pV("mechanism[" + j.ToString() + "]");
                            this.ksx.Add("SASL/" + kqz.Jb());
                            kqz.pV("..");
                        }
                    }
                    else if (this.R("auth", "jabber:iq:auth"))
                    {
                        this.ksx.Add("AuthIQ/Plaintext");
                        this.ksx.Add("AuthIQ/Digest");
                    }
                    else if (this.R("bind", "urn:ietf:params:xml:ns:xmpp-bind"))
                    {
                        this.krq = true;
                    }
                    else if (this.R("session", "urn:ietf:params:xml:ns:xmpp-session"))
                    {
                        this.krs = true;
                    }
                    else if (this.R("starttls", "urn:ietf:params:xml:ns:xmpp-tls"))
                    {
                        // A required starttls raises 605 when sl() is false or when sr() returns
                        // 3. Otherwise S is set only when sl() is true.
                        if (this.kqz.pp("required"))
                        {
                            if (!this.sl()) throw new CpJ(605, "TLS required but component is operating in plaintext mode.");
                            if (this.sr() == 3) throw new CpJ(605, "TLS required but SSL has been disabled.");
                        }
                        if (this.sl())
                        {
                            S = true;
                        }
                    }
                    else if (this.R("compression", "http://jabber.org/features/compress"))
                    {
                        for (var j = 1; j <= this.kqz.CF().Count; j++)
                        {
                            this.kqz.pV("method[" + j.ToString() + "]");
                            this.kta.Add(this.kqz.Jb());
                            this.kqz.pV("..");
                        }
                    }
                    this.kqz.pV("..");
                }
            }
            this.kuf = true;
        }
        /// <summary>
        /// The empty namespace makes R skip its namespace test, so JE matches on the name alone.
        /// </summary>
        private bool JE(string name)
        {
            return this.R(name, "");
        }
        /// <summary>
        /// Uses string.Equals, an ordinal and case-sensitive comparison, unlike the CpX.sG
        /// comparisons used elsewhere. A non-empty ns must match exactly before the name is
        /// checked.
        /// </summary>
        private bool R(string name, string ns)
        {
            if (ns.Length > 0 && !this.kqz.JJ().Equals(ns)) return false;
            return this.kqz.JX().Equals(name);
        }
        private bool Jv(string ns)
        {
            return this.kqz.JJ().Equals(ns);
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMG))]
        private System.Threading.Tasks.Task FW()
        {
            CbS.DMG machine = new CbS.DMG();
            machine.f = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.v = this;
            machine.x = -1;
            machine.f.Start<CbS.DMG>(ref machine);
            return machine.f.Task;
        }
        internal override void kk()
        {
            clk = 3;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMC))]
        private System.Threading.Tasks.Task FE()
        {
            CbS.DMC machine = new CbS.DMC();
            machine.W = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.E = this;
            machine.G = -1;
            machine.W.Start<CbS.DMC>(ref machine);
            return machine.W.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMU))]
        private System.Threading.Tasks.Task JI(string xml)
        {
            CbS.DMU machine = new CbS.DMU();
            machine.x = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.f = this;
            machine.j = xml;
            machine.q = -1;
            machine.x.Start<CbS.DMU>(ref machine);
            return machine.x.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMW))]
        private System.Threading.Tasks.Task FR()
        {
            CbS.DMW machine = new CbS.DMW();
            machine.x = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.kzg = this;
            machine.f = -1;
            machine.x.Start<CbS.DMW>(ref machine);
            return machine.x.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMy))]
        private System.Threading.Tasks.Task Z(Cbv transfer, string data)
        {
            CbS.DMy machine = new CbS.DMy();
            machine.x = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.kzu = this;
            machine.v = transfer;
            machine.kzq = data;
            machine.W = -1;
            machine.x.Start<CbS.DMy>(ref machine);
            return machine.x.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMr))]
        private System.Threading.Tasks.Task bn(string id, string value)
        {
            CbS.DMr machine = new CbS.DMr();
            machine.x = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.v = this;
            machine.laa = id;
            machine.q = value;
            machine.X = -1;
            machine.x.Start<CbS.DMr>(ref machine);
            return machine.x.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMi))]
        private System.Threading.Tasks.Task s(Cbv transfer, string id, bool optionA, bool optionB)
        {
            CbS.DMi machine = new CbS.DMi();
            machine.p = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.x = this;
            machine.E = transfer;
            machine.lag = id;
            machine.h = optionA;
            machine.c = optionB;
            machine.X = -1;
            machine.p.Start<CbS.DMi>(ref machine);
            return machine.p.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMt))]
        private System.Threading.Tasks.Task l(Cbv transfer, string id, bool optionA, bool optionB, bool optionC)
        {
            CbS.DMt machine = new CbS.DMt();
            machine.t = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.n = this;
            machine.E = transfer;
            machine.q = id;
            machine.lai = optionA;
            machine.o = optionB;
            machine.v = optionC;
            machine.x = -1;
            machine.t.Start<CbS.DMt>(ref machine);
            return machine.t.Task;
        }
        /// <summary>
        /// Returns the first Cbv in kuu whose f, or lbg when matchAlternate is set, equals key and
        /// whose C equals kind. A kind of -1 accepts any C, and null is returned when nothing
        /// matches.
        /// </summary>
        private Cbv K(string key, bool matchAlternate, int kind)
        {
            for (var i = 0; i < this.kuu.Count; i++)
            {
                var pend = (Cbv)this.kuu[i];
                if (!matchAlternate && pend.f.Equals(key) && (kind == -1 || pend.C == kind)) return pend;
                if (matchAlternate && pend.lbg.Equals(key) && (kind == -1 || pend.C == kind)) return pend;
            }
            return null;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMO))]
        private System.Threading.Tasks.Task e(string first, string second, string third)
        {
            CbS.DMO machine = new CbS.DMO();
            machine.E = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.V = this;
            machine.j = first;
            machine.C = second;
            machine.o = third;
            machine.lak = -1;
            machine.E.Start<CbS.DMO>(ref machine);
            return machine.E.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMe))]
        private System.Threading.Tasks.Task u(string first, string second, string third)
        {
            CbS.DMe machine = new CbS.DMe();
            machine.G = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.x = this;
            machine.v = first;
            machine.e = second;
            machine.S = third;
            machine.E = -1;
            machine.G.Start<CbS.DMe>(ref machine);
            return machine.G.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DML))]
        private System.Threading.Tasks.Task n(string first, string second, string third)
        {
            CbS.DML machine = new CbS.DML();
            machine.x = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            machine.W = this;
            machine.X = first;
            machine.C = second;
            machine.J = third;
            machine.v = -1;
            machine.x.Start<CbS.DML>(ref machine);
            return machine.x.Task;
        }
        /// <summary>
        /// Handles a roster IQ. "result" replaces ktc with the parsed items, "set" merges each item
        /// through Jt, any other type only parses, and FJ fires in every case.
        /// </summary>
        private void Jg(string iqType)
        {
            var num = this.kqz.CF().Count;
            if (CpX.sG(iqType, "result"))
            {
                this.ktc.Clear();
            }
            for (var i = 0; i < num; i++)
            {
                // A 603 from JF stops the loop partway, and for "result" ktc has already been
                // cleared and holds only the items parsed so far.
                var roster = this.JF(i);
                if (CpX.sG(iqType, "result"))
                {
                    this.ktc.Add(roster);
                }
                else if (CpX.sG(iqType, "set"))
                {
                    this.Jt(roster);
                }
            }
            FJ();
        }
        /// <summary>
        /// Reads child n+1 (paths are 1-based) as a roster item and returns to the parent before
        /// returning the item.
        /// </summary>
        private CbI JF(int n)
        {
            var rost = new CbI(this);
            this.kqz.pV("[" + (n+1).ToString() + "]");
            if (!this.JE("item"))
            {
                var errMsg = "XML data is invalid: expected \"item\" tag but found \"" + this.kqz.JX() + "\".";
                throw new CpJ(603, errMsg);
            }
            rost.G = this.u(this.kqz.YD("jid"));
            rost.f = this.kqz.YD("name");
            rost.D = this.kqz.YD("ask");
            rost.s = this.kqz.YD("nickname");
            var subscription = this.kqz.YD("subscription");
            // A subscription value not found in ktd leaves rost.x as CbI's constructor set it.
            for (var j = 0; j < ktd.Length; j++)
            {
                if (CpX.sG(subscription, ktd[j])) rost.x = j;
            }
            var num = this.kqz.CF().Count;
            for (var i = 1; i<= num; i++)
            {
                this.kqz.pV("[" + i.ToString() + "]");
                if (!this.JE("group"))
                {
                    var errMsg = "XML data is invalid: expected \"group\" tag but found \"" + this.kqz.JX() + "\".";
                    throw new CpJ(603, errMsg);
                }
                // Group texts are joined with commas. Groups "Friends" and "Work" add
                // "Friends,Work" to rost.k.
                rost.k = rost.k + (i > 1 ? "," : "") + this.kqz.Jb();
                this.kqz.pV("..");
            }
            this.kqz.pV("..");
            return rost;
        }
        /// <summary>
        /// Finds the item's index by Equals among the vz() entries. A non-remove item is appended
        /// when not found, and the update events then fire for index n.
        /// </summary>
        private void Jt(CbI item)
        {
            var n = 0;
            for (; n < this.vz(); n++)
            {
                if (this.Cg(n).Equals(item)) break;
            }
            if (item.x != 4)
            {
                if (n == this.vz())
                {
                    this.ktc.Add(new CbI(this));
                }
                i(n, item);
                Jm(n);
            }
            else
            {
                // For a removal, the events fire before RemoveAt, so a handler still sees the
                // entry at index n. An unknown item is ignored.
                if (n == ktc.Count) return;
                i(n, item);
                Jm(n);
                this.ktc.RemoveAt(n);
            }
        }
        /// <summary>
        /// Concatenates ksm, the stream id kept by Jl, with ksg, converts the result to bytes,
        /// applies CpX.M with 7 and then 8, and returns the CpX.si result.
        /// </summary>
        private string FI()
        {
            var hash = CpX.se(this.ksm + this.ksg);
            hash = CpX.M(7, hash);
            hash = CpX.M(8, hash);
            return CpX.si(hash);
        }
    /// <summary>
    /// Takes the byte data and flag through the DMh state machine, using the same start sequence as
    /// the other Task-returning methods.
    /// </summary>
    [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CbS.DMh))]
    public override System.Threading.Tasks.Task v(byte[] data, bool flag)
    {
        CbS.DMh machine = new CbS.DMh();
        machine.X = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        machine.lap = this;
        machine.t = data;
        machine.V = flag;
        machine.E = -1;
        machine.X.Start<CbS.DMh>(ref machine);
        return machine.X.Task;
    }

}
}
