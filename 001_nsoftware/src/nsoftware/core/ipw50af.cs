/*
 * Implements a newsgroup client over the NNTP text protocol. DoAction runs one public command at a
 * time under the ho lock and connects on demand, reading the greeting and sending AUTHINFO when a
 * user or password is set. It writes each command line through d, and for multi-line replies calls
 * WaitForResponse, which blocks until the socket callback a(byte[], bool) sees the terminating
 * dot. That callback parses by receiveMode (header lines, dot-unstuffed body lines, or
 * LIST/NEWGROUPS, XOVER and XPAT result lines) and raises a listener event for each item. Errors
 * met during an action are kept in hp and rethrown when the action ends, and most listener events
 * are skipped while hp is set.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core
{
    internal class ipw50af : ipw50bk
    {
        // Command constants.
        internal const int acl = 0;
        /// <summary>
        /// Each value selects a branch in DoAction: acm connect, acn disconnect, aco LIST, acp
        /// NEWGROUPS, acq XOVER, acr ARTICLE, acs HEAD, act BODY, acu POST, acv property reset, acw
        /// XPAT, acx raw command, acy GROUP; acl (0) also marks that no action is running.
        /// </summary>
        internal const int acm = 1;
        internal const int acn = 2;
        internal const int aco = 3;
        internal const int acp = 4;
        internal const int acq = 5;
        internal const int acr = 6;
        internal const int acs = 7;
        internal const int act = 8;
        internal const int acu = 9;
        internal const int acv = 10;
        internal const int acw = 11;
        internal const int acx = 12;
        internal const int acy = 13;
        // Receive modes.
        private const int ModeIdle = 0;
        /// <summary>
        /// WaitForResponse blocks until the receive callback sets receiveMode back to ModeIdle;
        /// modes 3 to 5 share the line-buffered list parsing path.
        /// </summary>
        private const int ModeHeaders = 1;
        private const int ModeBody = 2;
        private const int ModeGroupList = 3;
        private const int ModeOverview = 4;
        private const int ModeSearch = 5;
        // Default ports.
        internal const int adg = 119;
        internal const int adh = 563;
        // Property variables.
        private int bodyBytes;
        /// <summary>
        /// Holds the running command constant while DoAction executes and acl otherwise; any
        /// non-zero value makes a second DoAction call fail with error 187.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Set by WaitForResponse and read by the receive callback to decide how each incoming
        /// chunk is parsed.
        /// </summary>
        private int receiveMode = 0;
        private int maxLines = 0;
        /// <summary>
        /// Passed with every outgoing header line in PostArticle; the setter c turns negative
        /// values into 0.
        /// </summary>
        private int foldLength = 80;
        /// <summary>
        /// firstArticle, lastArticle and articleCount are filled only from a successful GROUP reply
        /// in SelectGroup.
        /// </summary>
        private int firstArticle = 0;
        private int lastArticle = 0;
        private int articleCount = 0;
        private ipw50v user = ipw50v.a("");
        private ipw50v password = ipw50v.a("");
        private ipw50v from;
        private ipw50v replyTo;
        /// <summary>
        /// Setting a non-empty value through s(value) sends GROUP at once; SelectGroup clears it
        /// again if that fails.
        /// </summary>
        private ipw50v currentGroup = ipw50v.a("");
        private ipw50v subject;
        private ipw50v newsgroups;
        private ipw50v references;
        private ipw50v organization;
        private ipw50v otherHeaders;
        /// <summary>
        /// Appended to the ARTICLE, HEAD and BODY commands.
        /// </summary>
        private ipw50v currentArticle = ipw50v.a("");
        private ipw50v rawCommand;
        /// <summary>
        /// Last non-empty header name seen, so a continuation line without a name is treated as
        /// part of that header.
        /// </summary>
        private ipw50v headerName = ipw50v.a("");
        /// <summary>
        /// Sent verbatim as the argument of NEWGROUPS.
        /// </summary>
        private ipw50v checkDate = ipw50v.a("000101 000000");
        /// <summary>
        /// Sent verbatim as the argument of XOVER.
        /// </summary>
        private ipw50v overviewRange = ipw50v.a("-");
        private ipw50v searchHeader = ipw50v.a("");
        private ipw50v searchPattern = ipw50v.a("");
        private ipw50v searchRange = ipw50v.a("");
        // Other internals.
        private bool atLineStart;
        /// <summary>
        /// Filled with received header lines only when PrepareArticle allocated it, that is when
        /// base.k is non-zero.
        /// </summary>
        private ipw50g articleHeaders;
        /// <summary>
        /// Gathers partial chunks of a list-mode reply line until a chunk arrives with a line end.
        /// </summary>
        private ipw50bs lineBuffer = new ipw50bs();
        private ipw50bs articleText;
        private ipw50r listener = null;

        // The constructor.
        public ipw50af(System.Object component, System.Object context) : base(component, context)
        {
            // Events are raised only when the component itself is an ipw50r; otherwise listener
            // stays null and every event method does nothing.
            if (component is ipw50r)
            {
                listener = (ipw50r)component;
            }
            
            // Errors from this setup are swallowed so construction does not fail; the default port
            // is 563 when the component is an ipw50cf and 119 otherwise.
            try
            {
                ah(5000);
                aj(5000);
                ag(component is ipw50cf ? 563 : 119);
            }
            catch (ipw50ax)
            {
            }
            j(ipw50q.r);
            ResetProperties();
        } // ipw50af

        // Connect and disconnect are called automatically by the other methods
        // as needed, but can also be called directly.
        public void av()
        {
            e(acm);
        } // av

        public void ad()
        {
            e(acn);
        } // ad

        /// <summary>
        /// t runs ARTICLE, al BODY, aj HEAD, z XOVER, ag XPAT, w LIST, k NEWGROUPS, af POST and j a
        /// property reset; each goes through e and DoAction, so all share the busy check,
        /// auto-connect and error rethrow.
        /// </summary>
        public void t()
        {
            e(acr);
        } // t

        public void al()
        {
            e(act);
        } // al

        public void aj()
        {
            e(acs);
        } // aj

        public void z()
        {
            e(acq);
        } // z

        public void ag()
        {
            e(acw);
        } // ag

        /// <summary>
        /// The acl action skips locking and the busy check and just calls ay.
        /// </summary>
        public void ao()
        {
            e(acl);
        } // ao

        public void w()
        {
            e(aco);
        } // w

        public void k()
        {
            e(acp);
        } // k

        public void af()
        {
            e(acu);
        } // af

        public void j()
        {
            e(acv);
        } // j

        /// <summary>
        /// Sends one command line (or none when line is null, as for the connection greeting) and
        /// reads reply lines until it gets a final 2xx or 3xx reply.
        /// </summary>
        internal void d(ipw50v line)
        {
            bool failed = false;
            if (line != null)
            {
                // Reports the outgoing command to the listener with direction 0; reply lines are
                // reported with direction 1 and status messages with 2.
                b(0, line);
            }
            e(line, ipw50q.o);
            while (true)
            {
                b(1, mu);
                int length = mu.d();
                // A reply whose fourth character is '-' is a continuation line: it is neither
                // checked nor accepted, and the loop reads the next line.
                if (length <= 3 || mu.b(3) != '-')
                {
                    if (length > 0)
                    {
                        switch (mu.b(0))
                        {
                            // A 1xx final line is informational, so reading continues; for example
                            // "100 help follows" loops, while "211 ..." or "340 ..." returns.
                            case '1':
                                break;
                            case '2':
                            case '3':
                                return;
                            default:
                                // Any other first digit, such as a 4xx or 5xx reply, or an empty
                                // line, raises error 181 carrying the reply text.
                                failed = true;
                                break;
                        } // switch
                    }
                    else
                    {
                        failed = true;
                    }
                }
                
                if (failed)
                {
                    throw new ipw50ax(181, mu);
                }
                
                bm();
            }
        } // d

        /// <summary>
        /// Blocks the calling thread until the receive callback sets receiveMode to ModeIdle after
        /// the reply's terminating dot; it must be called right after the command is sent so no
        /// reply data is parsed under the wrong mode.
        /// </summary>
        private void WaitForResponse(int mode)
        {
            // Mode, byte count, line-start flag and line buffer are reset before any data can
            // arrive for the new reply.
            receiveMode = mode;
            bodyBytes = 0;
            atLineStart = true;
            lineBuffer.c();
            c(true);
            object syncRoot;
            lock (syncRoot = ho)
            {
                ((ipw50ao)this).a(System.Threading.Thread.CurrentThread);
                // The wait is repeated after every wake-up because the callback may wake the lock
                // before the mode changes; losing the connection ends the wait with error 32000.
                while (receiveMode != ModeIdle)
                {
                    if (b4() != true)
                    {
                        throw new ipw50ax(System.Convert.ToInt32(32000));
                    }
                    
                    ((ipw50al)this).b(base.k);
                }
            }
            
            c(false);
        } // WaitForResponse

        private void ResetProperties()
        {
            // Clears every outgoing header, search field and raw command to empty, and drops any
            // stored article headers and text.
            from = replyTo = subject = newsgroups = references = organization = otherHeaders = base.i = rawCommand = searchHeader = searchPattern = searchRange = headerName = ipw50v.a("");
            articleHeaders = null;
            articleText = null;
        } // ResetProperties

        /// <summary>
        /// Does nothing when b4() reports a connection; otherwise d(null) reads the server greeting
        /// without sending a command, then AUTHINFO USER and PASS are each sent only when their
        /// value is non-empty.
        /// </summary>
        private void Connect()
        {
            if (b4() != true)
            {
                b(System.Convert.ToInt32(2), ipw50v.a("Connecting to news server."));
                bt();
                try
                {
                    d(null);
                    if (user.d() > 0)
                    {
                        d(ipw50v.a(ipw50v.a("AUTHINFO USER "), user));
                    }
                    
                    if (password.d() > 0)
                    {
                        d(ipw50v.a(ipw50v.a("AUTHINFO PASS "), password));
                    }
                }
                catch (ipw50ax error)
                {
                    // On any failure the half-open session is torn down, errors from that are
                    // ignored, and the original error is rethrown.
                    try
                    {
                        Disconnect();
                    }
                    catch (ipw50ax)
                    {
                    }
                    
                    throw error;
                }
            }
        } // Connect

        private void Disconnect()
        {
            // QUIT is attempted only when b4() reports a connection, and f(false) runs in the
            // finally block even if QUIT fails.
            if (b4() == true)
            {
                try
                {
                    b(System.Convert.ToInt32(2), ipw50v.a("Forcing disconnection from NNTP server."));
                    d(ipw50v.a("QUIT"));
                }
                finally
                {
                    ((ipw50ao)this).f(false);
                }
            }
        } // Disconnect

        /// <summary>
        /// Posts an article: From and Subject are required, and Newsgroups falls back to
        /// currentGroup when empty, so a session with a selected group can post without naming one.
        /// </summary>
        private void PostArticle()
        {
            ipw50v groups;
            ipw50g headers;
            if (from.d() == 0)
            {
                throw new ipw50ax(System.Convert.ToInt32(184));
            }
            
            if (subject.d() == 0)
            {
                throw new ipw50ax(System.Convert.ToInt32(185));
            }
            
            if (newsgroups.d() == 0 && currentGroup.d() == 0)
            {
                throw new ipw50ax(System.Convert.ToInt32(186));
            }
            
            groups = newsgroups.d() > 0 ? newsgroups : currentGroup;
            // d accepts the 3xx reply to POST, so the article is sent only after the server has
            // invited it; a rejection throws before any header is written.
            d(ipw50v.a("POST"));
            // Headers.
            headers = new ipw50g();
            // Each header line goes through base.y with foldLength and ends with ipw50q.o; From,
            // Subject, Reply-To and Organization use y.a while Newsgroups, References and
            // Content-Type use y.b.
            headers.a(ipw50v.a(ipw50v.a(base.y.a(ipw50v.a(ipw50v.a("From: "), from), foldLength), ipw50q.o)));
            headers.a(ipw50v.a(ipw50v.a(base.y.a(ipw50v.a(ipw50v.a("Subject: "), subject), foldLength), ipw50q.o)));
            headers.a(ipw50v.a(ipw50v.a(base.y.b(ipw50v.a(ipw50v.a("Newsgroups: "), groups), foldLength), ipw50q.o)));
            // A Content-Type line is added only when base.y.d() is non-empty and the search on
            // otherHeaders does not pass as an existing entry; a match at index 0 counts as
            // present, so none is added then.
            if (base.y.d().d() > 0)
            {
                int index = otherHeaders.e().IndexOf("content-type:");
                if (index == -1 || index > 0 && otherHeaders.a(ipw50v.a(ipw50q.o), index) + 2 != index)
                {
                    // Add content-type to headers.
                    headers.a(ipw50v.a(ipw50v.a(base.y.b(ipw50v.a(ipw50v.a("Content-Type: text/plain; charset="), base.y.d()), foldLength), ipw50q.o)));
                }
            }
            
            if (replyTo.d() > 0)
            {
                headers.a(ipw50v.a(ipw50v.a(base.y.a(ipw50v.a(ipw50v.a("Reply-To: "), replyTo), foldLength), ipw50q.o)));
            }
            
            if (references.d() > 0)
            {
                headers.a(ipw50v.a(ipw50v.a(base.y.b(ipw50v.a(ipw50v.a("References: "), references), foldLength), ipw50q.o)));
            }
            
            if (organization.d() > 0)
            {
                headers.a(ipw50v.a(ipw50v.a(base.y.a(ipw50v.a(ipw50v.a("Organization: "), organization), foldLength), ipw50q.o)));
            }
            
            if (otherHeaders.d() > 0)
            {
                headers.a(ipw50v.a(otherHeaders));
            }
            
            // The blank line that ends the header block.
            headers.a(ipw50v.a(ipw50q.o));
            ag(headers.h());
            // The body is bracketed by ax and at, which raise the start and end events;
            // articleText is sent first, then ms when base.i is non-empty, and both may be sent in
            // one post.
            if (articleText != null)
            {
                base.l = 0;
                ax();
                a(ipw50bm.a(articleText).f(), 2);
                at();
            }
            
            if (base.i.d() > 0)
            {
                base.l = 0;
                ax();
                a(ms, 2);
                at();
            }
            
            // A final line end and then the "." line end the article; d reads the server's
            // verdict, and a non-2xx/3xx reply throws.
            ag(ipw50q.o);
            d(ipw50v.a("."));
        } // PostArticle

        private void SearchArticles()
        {
            // Builds "XPAT header range pattern" with single spaces; result lines are parsed in
            // ModeSearch by ParseSearchLine.
            ipw50v arguments = ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(searchHeader, ipw50v.a(" ")), searchRange), ipw50v.a(" ")), searchPattern);
            d(ipw50v.a(ipw50v.a("XPAT "), arguments));
        } // SearchArticles

        private void SelectGroup()
        {
            try
            {
                // The GROUP reply is "211 count first last name", so after skipping the code
                // token, "211 1234 3000 4234 misc.test" gives articleCount 1234, firstArticle 3000
                // and lastArticle 4234.
                d(ipw50v.a(ipw50v.a("GROUP "), currentGroup));
                ipw50aa tokens = new ipw50aa(mu, ipw50v.a(" "));
                tokens.a();
                articleCount = int.Parse(ipw50v.a(tokens.a()));
                firstArticle = int.Parse(ipw50v.a(tokens.a()));
                lastArticle = int.Parse(ipw50v.a(tokens.a()));
            }
            catch (System.FormatException)
            {
                // On a malformed number or a failed command the selected group is forgotten, so
                // later POST and article commands do not use a group the server did not accept.
                currentGroup = ipw50v.a("");
                throw new ipw50ax(System.Convert.ToInt32(181));
            }
            catch (ipw50ax error)
            {
                currentGroup = ipw50v.a("");
                throw error;
            }
        } // SelectGroup

        /// <summary>
        /// Clears any previous article and allocates new header and text buffers only when base.k
        /// is non-zero; otherwise the article is delivered only through events.
        /// </summary>
        private void PrepareArticle()
        {
            headerName = ipw50v.a("");
            articleHeaders = null;
            articleText = null;
            if (base.k != 0L)
            {
                articleHeaders = new ipw50g();
                articleText = new ipw50bs();
            }
        } // PrepareArticle

        /// <summary>
        /// A LIST or NEWGROUPS line reads "group last first flag"; for "misc.test 4234 3000 y" last
        /// is 4234, first 3000, and canPost comes from e("Y") on the fourth token.
        /// </summary>
        private void ParseGroupLine(ipw50v line)
        {
            ipw50aa tokens = new ipw50aa(line, ipw50v.a(" "));
            ipw50v group = tokens.a();
            ipw50v last = tokens.a();
            ipw50v first = tokens.a();
            bool canPost = tokens.a().e("Y");
            int firstNumber = 0;
            int lastNumber = 0;
            // A non-numeric count leaves the values at 0 instead of failing the whole listing;
            // because last is parsed after first, a bad first value leaves last at 0 as well.
            try
            {
                firstNumber = int.Parse(ipw50v.a(first));
                lastNumber = int.Parse(ipw50v.a(last));
            }
            catch (System.FormatException)
            {
            }
            
            a(group, firstNumber, lastNumber, canPost);
        } // ParseGroupLine

        /// <summary>
        /// XOVER lines are tab-separated: number, subject, from, date, message-id, references, byte
        /// size and line count, with any remaining fields passed on as extra headers.
        /// </summary>
        private void ParseOverviewLine(ipw50v line)
        {
            ipw50aa tokens = new ipw50aa(line, ipw50v.a("\x9"));
            int number = 0;
            int size = 0;
            int lineCount = 0;
            ipw50v numberText = tokens.a();
            ipw50v subjectText = base.y.f(tokens.a());
            ipw50v fromText = base.y.f(tokens.a());
            ipw50v date = tokens.a();
            ipw50v messageId = tokens.a();
            ipw50v referenceList = tokens.a();
            ipw50v sizeText = tokens.a();
            ipw50v lineCountText = tokens.a();
            
            // Parsing stops at the first bad number, so if size is non-numeric, lineCount stays 0
            // even when it is valid.
            try
            {
                number = int.Parse(ipw50v.a(numberText));
                size = int.Parse(ipw50v.a(sizeText));
                lineCount = int.Parse(ipw50v.a(lineCountText));
            }
            catch (System.FormatException)
            {
            }
            
            a(number, subjectText, fromText, date, messageId, referenceList, size, lineCount, tokens.b());
        } // ParseOverviewLine

        /// <summary>
        /// An XPAT line is "number value"; unlike the other parsers, any parsing failure here is
        /// wrapped in ipw50ax and passed to the error event by the receive callback.
        /// </summary>
        private void ParseSearchLine(ipw50v line)
        {
            try
            {
                ipw50e tokens = new ipw50e(line);
                int number = int.Parse(ipw50v.a(tokens.d()));
                a(number, tokens.d());
            }
            catch (System.Exception error)
            {
                throw new ipw50ax(error);
            }
        } // ParseSearchLine

        /// <summary>
        /// Runs before every non-idle action, resetting base state and then base.y.
        /// </summary>
        internal void ai()
        {
            base.ai();
            base.y.a();
        } // ai

        public void e(int action)
        {
            DoAction(action);
        } // e

        /// <summary>
        /// Executes one command: everything but acl first claims currentAction under the lock, and
        /// all commands except connect and disconnect connect first.
        /// </summary>
        private void DoAction(int action)
        {
            object syncRoot;
            if (action == acl)
            {
                ay();
                return;
            }
            
            lock (syncRoot = ho)
            {
                // A second command while one runs, whether from another thread or from a listener
                // event, fails with error 187 rather than waiting.
                if (currentAction != 0)
                {
                    throw new ipw50ax(System.Convert.ToInt32(187));
                }
                
                ai();
                if (b4() != true && action != acm && action != acn)
                {
                    Connect();
                }
                
                currentAction = action;
            }
            
            try
            {
                switch (action)
                {
                    case acm:
                        Connect();
                        break;
                    case acn:
                        Disconnect();
                        break;
                    case aco:
                        d(ipw50v.a("LIST"));
                        WaitForResponse(ModeGroupList);
                        break;
                    case acp:
                        d(ipw50v.a(ipw50v.a("NEWGROUPS "), checkDate));
                        WaitForResponse(ModeGroupList);
                        break;
                    case acq:
                        // XOVER and BODY switch base.y to ipw50bm.k when base.y.c() is 1, before
                        // the command is sent.
                        if (base.y.c() == 1)
                        {
                            base.y.e(ipw50bm.k);
                        }
                        
                        d(ipw50v.a(ipw50v.a("XOVER "), overviewRange));
                        WaitForResponse(ModeOverview);
                        break;
                    case acr:
                        PrepareArticle();
                        d(ipw50v.a(ipw50v.a("ARTICLE "), currentArticle));
                        WaitForResponse(ModeHeaders);
                        break;
                    case acs:
                        PrepareArticle();
                        d(ipw50v.a(ipw50v.a("HEAD "), currentArticle));
                        WaitForResponse(ModeHeaders);
                        break;
                    case act:
                        PrepareArticle();
                        if (base.y.c() == 1)
                        {
                            base.y.e(ipw50bm.k);
                        }
                        
                        d(ipw50v.a(ipw50v.a("BODY "), currentArticle));
                        WaitForResponse(ModeBody);
                        break;
                    case acv:
                        // The reset runs after the auto-connect above, so it also opens a
                        // connection if none exists.
                        ResetProperties();
                        break;
                    case acu:
                        PostArticle();
                        break;
                    case acw:
                        SearchArticles();
                        WaitForResponse(ModeSearch);
                        break;
                    case acy:
                        SelectGroup();
                        break;
                    case acx:
                        // An empty raw command sends nothing but still connects.
                        if (rawCommand.d() > 0)
                        {
                            d(rawCommand);
                        }
                        
                        break;
                } // switch
            }
            catch (ipw50ax error)
            {
                // The first error wins: an error already in hp, for example one reported by the
                // receive callback during WaitForResponse, is kept and this one is dropped.
                if (hp == null)
                {
                    hp = error;
                }
            }
            finally
            {
                lock (syncRoot = ho)
                {
                    // currentAction is released before the error is thrown, so the next command
                    // can run even after a failure.
                    currentAction = acl;
                    if (hp != null)
                    {
                        // For error code 201 a(false, 0L) is called first, with its own errors
                        // ignored, and then the error is rethrown.
                        if (hp.b() == 201)
                        {
                            try
                            {
                                ((ipw50ao)this).a(false, 0L);
                            }
                            catch (ipw50ax)
                            {
                            }
                        }
                        
                        throw hp;
                    }
                }
            }
        } // DoAction

        public int q()
        {
            int result = currentAction;
            return result;
        } // q

        public ipw50v n()
        {
            ipw50v result = b9();
            return result;
        } // n

        /// <summary>
        /// Host and port setters forward to base methods and rethrow their errors unchanged.
        /// </summary>
        public void n(ipw50v host)
        {
            try
            {
                am(host);
                return;
            }
            catch (ipw50ax error)
            {
                throw error;
            }
        } // n

        public int x()
        {
            int result = bz();
            return result;
        } // x

        public void f(int port)
        {
            try
            {
                ag(port);
                return;
            }
            catch (ipw50ax error)
            {
                throw error;
            }
        } // f

        public ipw50v ar()
        {
            ipw50v result = user;
            return result;
        } // ar

        /// <summary>
        /// String setters in this class replace a null value with ipw50q.l, so the getters return
        /// ipw50q.l rather than null.
        /// </summary>
        public void p(ipw50v value)
        {
            user = value != null ? value : ipw50q.l;
        } // p

        public ipw50v m()
        {
            ipw50v result = password;
            return result;
        } // m

        public void r(ipw50v value)
        {
            password = value != null ? value : ipw50q.l;
        } // r

        public ipw50v l()
        {
            ipw50v result = from;
            return result;
        } // l

        public void e(ipw50v value)
        {
            from = value != null ? value : ipw50q.l;
        } // e

        public ipw50v p()
        {
            ipw50v result = replyTo;
            return result;
        } // p

        public void i(ipw50v value)
        {
            replyTo = value != null ? value : ipw50q.l;
        } // i

        public ipw50v am()
        {
            ipw50v result = subject;
            return result;
        } // am

        public void q(ipw50v value)
        {
            subject = value != null ? value : ipw50q.l;
        } // q

        public ipw50v s()
        {
            ipw50v result = newsgroups;
            return result;
        } // s

        public void v(ipw50v value)
        {
            newsgroups = value != null ? value : ipw50q.l;
        } // v

        public ipw50v v()
        {
            ipw50v result = references;
            return result;
        } // v

        public void x(ipw50v value)
        {
            references = value != null ? value : ipw50q.l;
        } // x

        public ipw50v ac()
        {
            ipw50v result = organization;
            return result;
        } // ac

        public void h(ipw50v value)
        {
            organization = value != null ? value : ipw50q.l;
        } // h

        public ipw50v o()
        {
            ipw50v result = otherHeaders;
            return result;
        } // o

        public void m(ipw50v value)
        {
            otherHeaders = ipw50bk.a(value);
        } // m

        /// <summary>
        /// Returns the header lines gathered by the last ARTICLE or HEAD, or ipw50q.l when no
        /// buffer was allocated.
        /// </summary>
        public ipw50v ae()
        {
            ipw50v result = articleHeaders == null ? ipw50q.l : articleHeaders.h();
            return result;
        } // ae

        public ipw50v aq()
        {
            ipw50v result;
            object syncRoot;
            // Reads under ho so it does not race with the receive callback appending to
            // articleText; if articleText.a() throws, articleText.d() is returned instead.
            lock (syncRoot = ho)
            {
                if (articleText == null)
                {
                    result = ipw50q.l;
                }
                else
                {
                    try
                    {
                        result = articleText.a();
                    }
                    catch (ipw50ax)
                    {
                        result = articleText.d();
                    }
                }
            }
            
            return result;
        } // aq

        internal void t(ipw50v value)
        {
            articleHeaders = new ipw50g(ipw50v.a(value));
        } // t

        internal ipw50v i()
        {
            ipw50v result = ae();
            return result;
        } // i

        internal void a(byte[] value)
        {
            articleText = new ipw50bs().a(value);
        } // a

        internal byte[] aw()
        {
            byte[] result = articleText == null ? ipw50q.j : articleText.f();
            return result;
        } // aw

        /// <summary>
        /// Stores the text's bytes as the body for the next post and tags them with base.y.d();
        /// null removes the body so PostArticle sends none.
        /// </summary>
        public void w(ipw50v value)
        {
            if (value == null)
            {
                articleText = null;
            }
            else
            {
                articleText = new ipw50bs().e(value.f());
                articleText.a(base.y.d());
            }
        } // w

        public ipw50v an()
        {
            ipw50v result = checkDate;
            return result;
        } // an

        public void k(ipw50v value)
        {
            checkDate = value != null ? value : ipw50q.l;
        } // k

        public ipw50v h()
        {
            ipw50v result = currentGroup;
            return result;
        } // h

        /// <summary>
        /// Selecting a group has a side effect: a non-empty value runs GROUP at once through
        /// DoAction, so it throws the same busy and server errors as any command.
        /// </summary>
        public void s(ipw50v value)
        {
            currentGroup = value != null ? value : ipw50q.l;
            if (currentGroup.d() > 0)
            {
                DoAction(acy);
            }
        } // s

        public int @as()
        {
            int result = firstArticle;
            return result;
        } // as

        public int aa()
        {
            int result = lastArticle;
            return result;
        } // aa

        public int au()
        {
            int result = articleCount;
            return result;
        } // au

        public ipw50v y()
        {
            ipw50v result = currentArticle;
            return result;
        } // y

        public void l(ipw50v value)
        {
            currentArticle = value != null ? value : ipw50q.l;
        } // l

        public ipw50v ak()
        {
            ipw50v result = overviewRange;
            return result;
        } // ak

        public void j(ipw50v value)
        {
            overviewRange = value != null ? value : ipw50q.l;
        } // j

        public int ab()
        {
            int result = foldLength;
            return result;
        } // ab

        /// <summary>
        /// Negative and zero values both give 0.
        /// </summary>
        public void c(int value)
        {
            foldLength = value > 0 ? value : 0;
        } // c

        /// <summary>
        /// Stores the command and sends it at once; the reply is read by d, so a 4xx or 5xx reply
        /// throws.
        /// </summary>
        public void g(ipw50v value)
        {
            rawCommand = value != null ? value : ipw50q.l;
            DoAction(acx);
        } // g

        public int u()
        {
            int result = maxLines;
            return result;
        } // u

        public void d(int value)
        {
            maxLines = value;
        } // d

        public ipw50v ap()
        {
            ipw50v result = searchHeader;
            return result;
        } // ap

        public void u(ipw50v value)
        {
            searchHeader = value == null ? ipw50q.l : value;
        } // u

        public ipw50v ah()
        {
            ipw50v result = searchPattern;
            return result;
        } // ah

        public void f(ipw50v value)
        {
            searchPattern = value != null ? value : ipw50q.l;
        } // f

        public ipw50v r()
        {
            ipw50v result = searchRange;
            return result;
        } // r

        public void o(ipw50v value)
        {
            searchRange = value != null ? value : ipw50q.l;
        } // o

        // This is called when a pending connect has completed.
        public override void c(ipw50ax error)
        {
            // On a failed connect the error is recorded as error 182 through a(ipw50ax) instead of
            // being raised here.
            base.c(error);
            if (error == null)
            {
                b(System.Convert.ToInt32(2), ipw50v.a("Connected."));
            }
            else
            {
                ((ipw50ao)this).a(new ipw50ax(System.Convert.ToInt32(182)));
            }
        } // c

        // This is called when a pending disconnect has completed, or actively
        // disconnected by the server.
        public override void b(ipw50ax error)
        {
            base.b(error);
            if (error == null)
            {
                b(System.Convert.ToInt32(2), ipw50v.a("Disonnected."));
            }
            else
            {
                ((ipw50ao)this).a(new ipw50ax(System.Convert.ToInt32(182)));
            }
        } // b

        // This is called when any data comes in on the socket.
        public override void a(byte[] data, bool lineEnd)
        {
            ipw50v line;
            ipw50v name;
            ipw50v value;
            int length;
            byte[] original;
            // Runs for each incoming chunk; data holds one line or part of one, and lineEnd says
            // whether it ended with a line break.
            switch (receiveMode)
            {
                case ModeIdle:
                    base.a(data, lineEnd);
                    break;
                case ModeHeaders:
                    if (lineEnd)
                    {
                        // The empty line between headers and body switches to ModeBody and raises
                        // the start event; bn runs first when base.h is non-empty.
                        if (data.Length == 0)
                        {
                            if (base.h.d() > 0)
                            {
                                try
                                {
                                    bn();
                                }
                                catch (ipw50ax error)
                                {
                                    ((ipw50ao)this).a(error);
                                }
                            }
                            
                            atLineStart = true;
                            receiveMode = ModeBody;
                            ax();
                        }
                        else if (data.Length == 1 && data[0] == 46)
                        {
                            // End of data.
                            receiveMode = ModeIdle;
                            ipw50b.a(ho);
                        }
                        else
                        {
                            line = ipw50bm.b(data);
                            name = ipw50b0.b(line);
                            value = ipw50b0.a(line);
                            // A line without a name is a folded continuation, so headerName keeps
                            // the previous name and Content-Type or Subject continuations get the
                            // same treatment.
                            if (name.d() > 0)
                            {
                                headerName = name;
                            }
                            
                            if (headerName.e("Content-Type"))
                            {
                                // The Content-Type value is handed to base.y, and the stored text
                                // buffer is tagged with base.y.b().
                                base.y.d(value);
                                if (articleText != null)
                                {
                                    articleText.a(base.y.b());
                                }
                            }
                            else if (headerName.e("Subject") || headerName.e("From") || headerName.e("Reply-To"))
                            {
                                // Subject, From and Reply-To values pass through base.y.f before
                                // they are stored or reported.
                                value = base.y.f(value);
                            }
                            
                            if (articleHeaders != null)
                            {
                                // "Subject: x" is stored as "Subject:" + " x" + ipw50q.o, while a
                                // continuation line adds only " value" + ipw50q.o.
                                if (name.d() > 0)
                                {
                                    articleHeaders.a(ipw50v.a(name)).a(":");
                                }
                                
                                articleHeaders.a(" ").a(ipw50v.a(value)).a(ipw50v.a(ipw50q.o));
                            }
                            
                            a(name, value);
                        }
                    }
                    
                    break;
                case ModeBody:
                    length = data.Length;
                    // Dot-stuffing: a body line that begins with '.' loses that dot, so "..foo" is
                    // delivered as ".foo", while a line that is just "." ends the reply.
                    if (atLineStart && length > 0 && data[0] == 46)
                    {
                        length--;
                        if (length == 0)
                        {
                            // End of body: bs runs, the end event fires, and the waiting thread is
                            // woken.
                            bs();
                            at();
                            receiveMode = ModeIdle;
                            ipw50b.a(ho);
                            break;
                        }
                        
                        original = data;
                        data = new byte[length];
                        Array.Copy(original, 1, data, 0, length);
                    }
                    
                    // A chunk without a line end means the next chunk continues the same line, so
                    // no dot check is made on it.
                    atLineStart = lineEnd;
                    // Counts delivered bytes plus 2 per line break; the line "abc" with a line end
                    // adds 5.
                    bodyBytes += length;
                    if (lineEnd)
                    {
                        bodyBytes += 2;
                    }
                    
                    try
                    {
                        base.a(data, lineEnd ? ipw50q.r : ipw50q.j);
                    }
                    catch (ipw50ax error)
                    {
                        ((ipw50ao)this).a(error);
                    }
                    
                    // articleText keeps the bytes as received after unstuffing, before the
                    // conversion below, so the stored body and the listener's copy can differ.
                    if (articleText != null)
                    {
                        articleText.c(data).e(lineEnd ? ipw50q.r : ipw50q.j);
                    }
                    
                    // When base.y.b() is non-empty, the listener gets the bytes after base.y.d and
                    // ipw50bm.c.
                    if (base.y.b().d() > 0)
                    {
                        data = ipw50bm.c(base.y.d(data));
                    }
                    
                    a(bodyBytes, data, lineEnd);
                    break;
                default:
                    // List-mode chunks are joined in lineBuffer; an empty line or a lone "." ends
                    // the reply.
                    lineBuffer.c(data);
                    if (lineBuffer.b() == 0 || lineBuffer.b() == 1 && lineBuffer.e()[0] == 46)
                    {
                        // End of data.
                        receiveMode = ModeIdle;
                        ipw50b.a(ho);
                    }
                    else if (lineEnd)
                    {
                        // Each complete line goes to the parser for the current mode; a parser
                        // error is reported through a(ipw50ax) and the next lines are still read.
                        try
                        {
                            switch (receiveMode)
                            {
                                case ModeGroupList:
                                    ParseGroupLine(lineBuffer.d());
                                    break;
                                case ModeOverview:
                                    ParseOverviewLine(lineBuffer.d());
                                    break;
                                case ModeSearch:
                                    ParseSearchLine(lineBuffer.d());
                                    break;
                            }
                        }
                        catch (ipw50ax error)
                        {
                            ((ipw50ao)this).a(error);
                        }
                        
                        // The buffer is cleared only after a complete line, so a line split across
                        // chunks is parsed once as a whole.
                        lineBuffer.c();
                    }
                    
                    break;
            } // switch
        } // a

        /// <summary>
        /// Every event method below forwards to the listener only when one exists and hp is empty,
        /// so no events follow a recorded error; some of them take the ho lock first.
        /// </summary>
        public virtual void b(int direction, ipw50v message)
        {
            object syncRoot;
            lock (syncRoot = ho)
            {
                if (hp == null && listener != null)
                {
                    listener.c(direction, message);
                }
            }
        } // b

        public virtual void ax()
        {
            object syncRoot;
            lock (syncRoot = ho)
            {
                if (hp == null && listener != null)
                {
                    listener.b();
                }
            }
        } // ax

        public virtual void a(int bytes, byte[] text, bool lineEnd)
        {
            if (hp == null && listener != null)
            {
                listener.a(bytes, text, lineEnd);
            }
        } // a

        public virtual void at()
        {
            object syncRoot;
            lock (syncRoot = ho)
            {
                if (hp == null && listener != null)
                {
                    listener.a();
                }
            }
        } // at

        /// <summary>
        /// The error event is forwarded even while hp is set, passing the error's b() and c()
        /// values.
        /// </summary>
        public override void a(ipw50ax error)
        {
            if (listener != null)
            {
                listener.a(error.b(), error.c());
            }
        } // a

        public virtual void a(ipw50v field, ipw50v value)
        {
            if (hp == null && listener != null)
            {
                listener.a(field, value);
            }
        } // a

        public virtual void a(ipw50v group, int first, int last, bool canPost)
        {
            if (hp == null && listener != null)
            {
                listener.a(group, first, last, canPost);
            }
        } // a

        public virtual void a(int number, ipw50v subjectText, ipw50v fromText, ipw50v date, ipw50v messageId, ipw50v referenceList, int size, int lineCount, ipw50v extraHeaders)
        {
            if (hp == null && listener != null)
            {
                listener.a(number, subjectText, fromText, date, messageId, referenceList, size, lineCount, extraHeaders);
            }
        } // a

        public virtual void a(int number, ipw50v header)
        {
            if (hp == null && listener != null)
            {
                listener.b(number, header);
            }
        } // a
    } // ipw50af
} // nsoftware.core
