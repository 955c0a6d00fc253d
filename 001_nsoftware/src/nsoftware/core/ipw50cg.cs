/*
 * Runs one HTTP request and its reply on top of ipw50bk. Setters fill the URL parts, credentials
 * and header values, and d(int) (or ad, ae, af, k) runs a GET, HEAD, POST or PUT to completion on
 * the calling thread. BeginRequest picks the proxy or origin host, BuildRequestHeaders writes the
 * request line and headers, and ReadReply hands reading to the base before CheckStatus turns an
 * unaccepted status into error 151. Each reply piece comes back through a(byte[], bool), a
 * three-state parser that fills headerBuffer and bodyBuffer, raises header and cookie events and
 * records a Location header. When DoAction sees error 151 with a recorded Location, it re-aims the
 * URL and runs the same action again; the first error is kept in hp and silences most events.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core
{
    internal class ipw50cg : ipw50bk
    {
        /// <summary>
        /// Default port: ResetRequest starts urlPort at this value, ApplyUrl falls back to it when
        /// the parsed port is -1, and a proxied request line leaves the port out when urlPort
        /// equals it.
        /// </summary>
        internal const int te = 80;
        internal const int tf = 443;
        /// <summary>
        /// Parse states for a(byte[], bool). The first piece is taken as the status line and every
        /// later non-empty piece as a header line. An empty piece switches to StateBody for the
        /// rest of the reply.
        /// </summary>
        private const int StateStatusLine = 0;
        private const int StateHeaders = 1;
        private const int StateBody = 2;
        /// <summary>
        /// Where StateBody puts each chunk. BodyToBuffer appends to bodyBuffer up to maxBufferSize,
        /// BodyToFile passes it to base.a(data, ipw50q.j), and BodyDiscard only counts it.
        /// </summary>
        private const int BodyDiscard = 0;
        private const int BodyToBuffer = 1;
        private const int BodyToFile = 2;
        /// <summary>
        /// Action codes for d(int): tm idle, tn GET, to POST, tp HEAD, tq reset, tr PUT. action
        /// holds tm whenever no request runs, and DoAction refuses a new request with error 154
        /// otherwise.
        /// </summary>
        internal const int tm = 0;
        internal const int tn = 1;
        internal const int to = 2;
        internal const int tp = 3;
        internal const int tq = 4;
        internal const int tr = 5;
        /// <summary>
        /// Redirect modes. With ts no Location header is captured, so nothing is followed. With tu,
        /// a Location holding '://' is dropped when it fails g(scheme + ':'). tt adds no check
        /// here.
        /// </summary>
        internal const int ts = 0;
        internal const int tt = 1;
        internal const int tu = 2;

        private int replyState;
        private int bodyTarget;
        /// <summary>
        /// Body bytes seen in the current reply, reset by the empty line after the headers. It
        /// drives the maxBufferSize cut and the running total in the progress event.
        /// </summary>
        private int bytesReceived;
        private ipw50v url;
        private ipw50v urlScheme;
        private ipw50v urlServer;
        private ipw50v urlPath;
        private ipw50v user;
        private ipw50v password;
        private ipw50v authorization;
        private ipw50v accept;
        private ipw50v from;
        private ipw50v ifModifiedSince;
        private ipw50v referer;
        private ipw50v pragma;
        private ipw50v otherHeaders;
        private ipw50v statusLine;
        private int urlPort;
        /// <summary>
        /// Request body for POST and PUT. Its length plus AttachedFileLength gives the
        /// Content-Length value.
        /// </summary>
        private byte[] postData;
        private ipw50v contentType;
        private int connectionMode;
        private ipw50v proxyUser;
        private ipw50v proxyPassword;
        private ipw50v proxyAuthorization;
        private bool isExtendedOwner;
        /// <summary>
        /// Read and written under lock(ho), so two callers cannot both start a request.
        /// </summary>
        private int action;
        private ipw50v httpVersion;
        private ipw50v userAgent;
        private ipw50v proxyServer;
        private int proxyPort;
        private ipw50v customMethod;
        private int redirectMode;
        /// <summary>
        /// Limit on bytes kept in bodyBuffer; 0 means no limit.
        /// </summary>
        private int maxBufferSize;
        /// <summary>
        /// Parallel lists: the cookie at index i has its name in cookieNames and its value in
        /// cookieValues, so every append and resize touches both.
        /// </summary>
        private ipw50x cookieNames;
        private ipw50x cookieValues;
        /// <summary>
        /// Holds each received header line followed by ipw50q.r, and bf() returns it.
        /// </summary>
        private ipw50bs headerBuffer;
        private ipw50bs bodyBuffer;
        /// <summary>
        /// Non-empty while the current reply is being treated as a redirect. Header events, body
        /// target choice, the body start and end events and progress events are all skipped while
        /// it is set.
        /// </summary>
        private ipw50v redirectLocation;
        private ipw50b2 authEncoder;
        /// <summary>
        /// Set only when the owner is an ipw50aw; while null, every event forwarder below does
        /// nothing.
        /// </summary>
        private ipw50aw events;

        /// <summary>
        /// Sets defaults for fields that ResetRequest leaves alone. An ipw50ax from the ah/aj calls
        /// with 20000 is ignored, so construction still completes.
        /// </summary>
        public ipw50cg(object owner, object context) : base(owner, context)
        {
            this.action = tm;
            this.httpVersion = ipw50v.a("HTTP/1.0");
            this.userAgent = ipw50v.a("Contoso's HTTP Control");
            this.proxyServer = ipw50v.a("");
            this.proxyPort = 80;
            this.customMethod = ipw50v.a("");
            this.redirectMode = ts;
            this.maxBufferSize = 4096;
            this.cookieNames = new ipw50x();
            this.cookieValues = new ipw50x();
            this.headerBuffer = new ipw50bs();
            this.bodyBuffer = new ipw50bs();
            this.redirectLocation = ipw50v.a("");
            this.authEncoder = new ipw50b2(null, new object());
            this.events = null;
            if (owner is ipw50aw)
            {
                this.events = (ipw50aw)owner;
            }
            this.isExtendedOwner = owner is ipw50cf;
            try
            {
                this.ah(20000);
                this.aj(20000);
            }
            catch (ipw50ax)
            {
            }
            this.authEncoder.acc = 1;
            // Runs last so the URL, credential and header fields start from one empty value and
            // the cookie lists from aa(0).
            this.ResetRequest();
        }

        public int ax()
        {
            int mode = this.connectionMode;
            return mode;
        }

        public void x(int mode)
        {
            this.connectionMode = mode;
        }

        /// <summary>
        /// ad, ae, af and k store the URL through m, which splits it into parts, then run GET,
        /// HEAD, POST or PUT in turn through d(int).
        /// </summary>
        public void ad(ipw50v address)
        {
            this.m(address);
            this.d(tn);
        }

        public void ae(ipw50v address)
        {
            this.m(address);
            this.d(tp);
        }

        /// <summary>
        /// Passing tm makes DoAction call ay() instead of starting a request. ag() passes tq, which
        /// runs ResetRequest while holding the busy flag.
        /// </summary>
        public void f()
        {
            this.d(tm);
        }

        public void af(ipw50v address)
        {
            this.m(address);
            this.d(to);
        }

        public void k(ipw50v address)
        {
            this.m(address);
            this.d(tr);
        }

        public void ag()
        {
            this.d(tq);
        }

        /// <summary>
        /// Appends one cookie for the Cookie header. A repeated name gets its own entry and is sent
        /// again.
        /// </summary>
        public void d(ipw50v name, ipw50v value)
        {
            this.cookieNames.a(name);
            this.cookieValues.a(value);
        }

        /// <summary>
        /// Picks the host to connect to and sends the request line and headers. A URL whose server
        /// d() is 0 fails with 152 first, even when a proxy is set. A set proxyServer then wins;
        /// otherwise the scheme must pass e("http") or e(""), and anything else fails with 153.
        /// </summary>
        private void BeginRequest(ipw50v method)
        {
            base.j(ipw50q.r);
            if (this.urlServer.d() == 0)
            {
                throw new ipw50ax(152);
            }
            if (this.proxyServer.d() > 0)
            {
                this.am(this.proxyServer);
                this.ag(this.proxyPort);
            }
            else if (this.urlScheme.e("http"))
            {
                this.am(this.urlServer);
                this.ag(this.urlPort);
            }
            else if (this.urlScheme.e(""))
            {
                this.am(this.urlServer);
                this.ag(this.urlPort);
            }
            else
            {
                throw new ipw50ax(153);
            }
            this.bt();
            this.f(this.BuildRequestHeaders(method));
        }

        /// <summary>
        /// GET and HEAD path. BuildRequestHeaders adds nothing after the last header line, so
        /// ipw50q.r is sent next, followed by bm() and ReadReply.
        /// </summary>
        private void DoSimpleRequest(ipw50v method)
        {
            this.BeginRequest(method);
            this.f(ipw50q.r);
            this.bm();
            this.ReadReply();
        }

        /// <summary>
        /// POST and PUT path. After the common headers it writes its own Content-Type and
        /// Content-Length lines and ipw50q.o, then sends postData and, when base.i is set,
        /// ipw50bk.d, both with mode 2. For example, 10 bytes of postData and 90 from
        /// AttachedFileLength give 'Content-Length: 100'. When both are 0, no length line is
        /// written and no body is sent.
        /// </summary>
        private void DoRequestWithBody(ipw50v method)
        {
            this.BeginRequest(method);
            long length = this.postData.Length + this.AttachedFileLength();
            ipw50g headers = new ipw50g();
            if (this.contentType.d() > 0)
            {
                headers.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Content-Type: "), this.contentType), ipw50q.o)));
            }
            if (length > 0)
            {
                headers.a(ipw50v.a(ipw50v.a(ipw50v.a("Content-Length: " + length), ipw50q.o)));
            }
            headers.a(ipw50v.a(ipw50q.o));
            try
            {
                // mu is cleared under ho before the headers go out. After the body, bm() is called
                // only if mu is still null, and that test is made under the same lock.
                lock (this.ho)
                {
                    this.mu = null;
                    base.c(true);
                }
                this.ag(headers.h());
                if (length > 0)
                {
                    // base.l is zeroed before the body. The c(0) and b(0) events bracket the
                    // upload when no Location is recorded.
                    base.l = 0;
                    if (this.redirectLocation.d() == 0)
                    {
                        this.c(0);
                    }
                    if (this.postData.Length > 0)
                    {
                        base.a(this.postData, 2);
                    }
                    if (base.i.d() > 0)
                    {
                        base.a(ipw50bk.d, 2);
                    }
                    if (this.redirectLocation.d() == 0)
                    {
                        this.b(0);
                    }
                }
                lock (this.ho)
                {
                    if (this.mu == null)
                    {
                        this.bm();
                    }
                }
                this.ReadReply();
            }
            catch (ipw50ax error)
            {
                if ((object)this.hp == null)
                {
                    this.hp = error;
                }
            }
        }

        /// <summary>
        /// Takes the status line from mu and lets the base read the reply through br(). bs() and
        /// CheckStatus run even when br() throws, and in C# an exception raised by CheckStatus
        /// inside finally replaces one already leaving br().
        /// </summary>
        private void ReadReply()
        {
            this.statusLine = this.mu;
            try
            {
                this.br();
            }
            finally
            {
                this.bs();
                this.CheckStatus();
            }
            // b(1) fires only when the reply reached its body and is not a redirect; a reply cut
            // off in the headers raises nothing here.
            if (this.replyState == StateBody && this.redirectLocation.d() == 0)
            {
                this.b(1);
            }
        }

        /// <summary>
        /// Builds the status from statusLine.a(space + 1), or uses a fixed message when the line
        /// has no space, and throws 151 with it unless it passes g("2"). Before throwing,
        /// redirectLocation is cleared in three cases: a GET or HEAD got 304 or 305, redirectMode
        /// is ts, or under tu the Location holds '://' and fails g(scheme + ':'). A cleared
        /// Location makes DoAction rethrow 151 instead of following it.
        /// </summary>
        private void CheckStatus()
        {
            int space = this.statusLine.b(' ');
            ipw50v status = ipw50v.a(space == -1 ? "No reply code from server." : this.statusLine.a(space + 1));
            if (!status.g("2"))
            {
                if ((this.action == tn || this.action == tp) && (status.g("304") || status.g("305")) || (this.redirectMode == ts || this.redirectMode == tu && this.redirectLocation.f("://") != -1 && !this.redirectLocation.g(ipw50v.a(ipw50v.a(this.urlScheme, ipw50v.a(":"))))))
                {
                    this.redirectLocation = ipw50v.a("");
                }
                throw new ipw50ax(151, status);
            }
        }

        /// <summary>
        /// Returns 0 when base.i.d() is 0. Otherwise it returns l() of an ipw50t built from base.i.
        /// </summary>
        private long AttachedFileLength()
        {
            long length;
            if (base.i.d() == 0)
            {
                length = 0L;
            }
            else
            {
                length = new ipw50t(ipw50v.a(base.i)).l();
            }
            return length;
        }

        /// <summary>
        /// Receives the reply one piece at a time and advances replyState. Because redirectLocation
        /// is cleared per request, a Location recorded here only affects the rest of the current
        /// reply.
        /// </summary>
        public override void a(byte[] data, bool flag)
        {
            switch (this.replyState)
            {
                // The first piece goes to base.a unchanged and moves parsing to the headers.
                case StateStatusLine:
                    base.a(data, flag);
                    this.replyState = StateHeaders;
                    base.c(true);
                    break;
                case StateHeaders:
                    if (data.Length > 0)
                    {
                        // Every header line is kept in headerBuffer. The header event fires only
                        // until a Location has been recorded, so lines after a Location header are
                        // not reported.
                        this.headerBuffer.c(data).e(ipw50q.r);
                        ipw50v line = ipw50bm.b(data);
                        ipw50v field = ipw50b0.b(line);
                        ipw50v value = ipw50b0.a(line);
                        if (this.redirectLocation.d() == 0)
                        {
                            this.b(field, value);
                        }
                        // Location is captured only when redirectMode is not ts, and a later
                        // Location header replaces an earlier one.
                        if (this.redirectMode != ts && field.e().StartsWith("location"))
                        {
                            this.redirectLocation = value;
                        }
                        else if (field.e().StartsWith("set-cookie"))
                        {
                            // Splits the cookie on ';'. The first part gives name and value around
                            // part.f("="), and each later part is an attribute matched against
                            // expires, domain, path and secure; others are ignored. The loop has
                            // no exit of its own and ends only when a call in it throws. The catch
                            // takes every exception, then the cookie event fires with whatever was
                            // gathered, even an empty name.
                            ipw50e parts = new ipw50e(value, ipw50v.a(";"));
                            ipw50v expires = ipw50v.a("");
                            ipw50v domain = ipw50v.a("");
                            ipw50v path = ipw50v.a("");
                            bool secure = false;
                            ipw50v cookieName = ipw50v.a("");
                            ipw50v cookieValue = ipw50v.a("");
                            try
                            {
                                ipw50v part = parts.d().b();
                                int equals = part.f("=");
                                cookieName = ipw50v.a(part.a(0, equals));
                                cookieValue = ipw50v.a(part.a(equals + 1));
                                while (true)
                                {
                                    part = parts.d().b();
                                    equals = part.f("=");
                                    ipw50v attributeName = ipw50v.a(part.a(0, equals));
                                    ipw50v attributeValue = ipw50v.a(part.a(equals + 1));
                                    if (attributeName.e("expires"))
                                    {
                                        expires = attributeValue;
                                    }
                                    else if (attributeName.e("domain"))
                                    {
                                        domain = attributeValue;
                                    }
                                    else if (attributeName.e("path"))
                                    {
                                        path = attributeValue;
                                    }
                                    else if (attributeName.e("secure"))
                                    {
                                        secure = true;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            this.a(cookieName, cookieValue, expires, domain, path, secure);
                        }
                    }
                    else
                    {
                        // An empty piece ends the headers and restarts the body count. Unless a
                        // redirect is recorded, a set base.h selects BodyToFile once bn()
                        // succeeds; a failing bn() reports through a(ipw50ax) and discards the
                        // body rather than stopping the reply. Without base.h, the body goes to
                        // the buffer.
                        this.replyState = StateBody;
                        this.bytesReceived = 0;
                        if (this.redirectLocation.d() == 0)
                        {
                            if (base.h.d() > 0)
                            {
                                try
                                {
                                    this.bn();
                                    this.bodyTarget = BodyToFile;
                                }
                                catch (ipw50ax error)
                                {
                                    this.bodyTarget = BodyDiscard;
                                    ((ipw50ao)this).a(error);
                                }
                            }
                            else
                            {
                                this.bodyTarget = BodyToBuffer;
                            }
                            this.c(1);
                        }
                        base.j(ipw50q.j);
                    }
                    break;
                case StateBody:
                    // Example with maxBufferSize 4096: after 4000 bytes, a 200-byte chunk makes
                    // bytesReceived 4200, so remaining is 4096 - 4000 = 96 and a(data, 0, 96)
                    // keeps that much. Each later chunk gives a negative remaining and is dropped,
                    // while bytesReceived keeps counting.
                    this.bytesReceived += data.Length;
                    if (this.bodyTarget == BodyToBuffer)
                    {
                        if (this.maxBufferSize == 0 || this.bytesReceived <= this.maxBufferSize)
                        {
                            this.bodyBuffer.c(data);
                        }
                        else
                        {
                            int remaining = this.maxBufferSize - (this.bytesReceived - data.Length);
                            if (remaining > 0)
                            {
                                this.bodyBuffer.a(data, 0, remaining);
                            }
                        }
                    }
                    else if (this.bodyTarget == BodyToFile)
                    {
                        // A write failure switches to BodyDiscard and reports through a(ipw50ax),
                        // so later chunks are only counted and the reply still completes.
                        try
                        {
                            base.a(data, ipw50q.j);
                        }
                        catch (ipw50ax error)
                        {
                            this.bodyTarget = BodyDiscard;
                            ((ipw50ao)this).a(error);
                        }
                    }
                    // The progress event gets direction 1 and the running total, not the chunk
                    // size.
                    if (this.redirectLocation.d() == 0)
                    {
                        this.a(1, this.bytesReceived, data);
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears per-request settings: URL parts, statusLine, credentials, both authorization
        /// values, extra headers, content type, custom method, redirect Location, post data, base.i
        /// and base.h. urlPort goes back to te and cookies go through aa(0). proxyServer,
        /// proxyPort, userAgent, httpVersion, redirectMode and maxBufferSize keep their values.
        /// </summary>
        private void ResetRequest()
        {
            this.urlPort = te;
            this.postData = ipw50q.j;
            // The chained assignment gives every one of these fields the same single object.
            this.url = this.urlScheme = this.urlServer = this.urlPath = this.contentType = this.user = this.password = this.authorization = this.accept = this.from = this.ifModifiedSince = this.referer = this.pragma = this.otherHeaders = this.statusLine = base.i = base.h = ipw50v.a("");
            this.customMethod = this.proxyUser = this.proxyPassword = this.proxyAuthorization = this.redirectLocation = ipw50v.a("");
            try
            {
                this.aa(0);
            }
            catch (ipw50ax)
            {
            }
        }

        private byte[] BuildRequestHeaders(ipw50v method)
        {
            ipw50g builder = new ipw50g(ipw50v.a(ipw50v.a(method, ipw50v.a(" "))));
            if (this.proxyServer.d() > 0)
            {
                builder.a(ipw50v.a(ipw50v.a(ipw50v.a(this.urlScheme, ipw50v.a("://")), this.urlServer)));
                if (this.urlPort != te)
                {
                    builder.a(":" + this.urlPort);
                }
            }
            // Host is skipped only when otherHeaders begins with a Host line, tested on
            // otherHeaders.a(0, 5) when d() exceeds 4, so a Host line further down is not seen.
            // The Host value always carries the port, as in 'Host: example:80'.
            ipw50v prefix = ipw50v.a(this.otherHeaders.d() > 4 ? this.otherHeaders.a(0, 5) : "");
            bool hasHostHeader = prefix.e("host:");
            builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(this.urlPath, ipw50v.a(" ")), this.httpVersion), ipw50q.o)));
            if (!hasHostHeader)
            {
                builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Host: "), this.urlServer), ipw50v.a(":"))) + this.urlPort), ipw50q.o)));
            }
            if (this.authorization.d() > 0)
            {
                builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Authorization: "), this.authorization), ipw50q.o)));
            }
            if (this.proxyAuthorization.d() > 0)
            {
                builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Proxy-Authorization: "), this.proxyAuthorization), ipw50q.o)));
            }
            if (this.accept.d() > 0)
            {
                builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Accept: "), this.accept), ipw50q.o)));
            }
            if (this.from.d() > 0)
            {
                builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("From: "), this.from), ipw50q.o)));
            }
            if (this.userAgent.d() > 0)
            {
                builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("User-Agent: "), this.userAgent), ipw50q.o)));
            }
            if (this.ifModifiedSince.d() > 0)
            {
                builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("If-Modified-Since: "), this.ifModifiedSince), ipw50q.o)));
            }
            if (this.referer.d() > 0)
            {
                builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Referer: "), this.referer), ipw50q.o)));
            }
            if (this.pragma.d() > 0)
            {
                builder.a(ipw50v.a(ipw50v.a(ipw50v.a(ipw50v.a("Pragma: "), this.pragma), ipw50q.o)));
            }
            // All cookies share one Cookie line: names a and b with values 1 and 2 produce
            // 'Cookie: a=1; b=2'.
            if (this.am() > 0)
            {
                builder.a("Cookie: ").a(this.cookieNames.a(0)).a("=").a(this.cookieValues.a(0));
                int count = this.am();
                for (int index = 1; index < count; index++)
                {
                    builder.a("; ").a(this.cookieNames.a(index)).a("=").a(this.cookieValues.a(index));
                }
                builder.a(ipw50v.a(ipw50q.o));
            }
            // otherHeaders goes last, exactly as x(ipw50v) stored it.
            if (this.otherHeaders.d() > 0)
            {
                builder.a(ipw50v.a(this.otherHeaders));
            }
            byte[] request = builder.h().f();
            return request;
        }

        public int e()
        {
            int current = this.action;
            return current;
        }

        public void d(int requestedAction)
        {
            this.DoAction(requestedAction);
        }

        /// <summary>
        /// tm calls ay() without touching the busy flag. Any other code takes ho, fails with 154 if
        /// a request is running, calls ai() and marks action busy, then resets the reply state and
        /// calls c() on both buffers. A set customMethod replaces the default verb for every
        /// request code, so a custom method run through tp still gets the HEAD treatment of 304/305
        /// in CheckStatus.
        /// </summary>
        private void DoAction(int requestedAction)
        {
            if (requestedAction == tm)
            {
                this.ay();
            }
            else
            {
                lock (this.ho)
                {
                    if (this.action != tm)
                    {
                        throw new ipw50ax(154);
                    }
                    this.ai();
                    this.action = requestedAction;
                }
                this.statusLine = ipw50v.a("");
                this.redirectLocation = ipw50v.a("");
                this.replyState = StateStatusLine;
                this.headerBuffer.c();
                this.bodyBuffer.c();
                try
                {
                    try
                    {
                        switch (requestedAction)
                        {
                            case tn:
                                this.DoSimpleRequest(this.customMethod.d() > 0 ? this.customMethod : ipw50v.a("GET"));
                                break;
                            case to:
                                this.DoRequestWithBody(this.customMethod.d() > 0 ? this.customMethod : ipw50v.a("POST"));
                                break;
                            case tr:
                                this.DoRequestWithBody(this.customMethod.d() > 0 ? this.customMethod : ipw50v.a("PUT"));
                                break;
                            case tp:
                                this.DoSimpleRequest(this.customMethod.d() > 0 ? this.customMethod : ipw50v.a("HEAD"));
                                break;
                            case tq:
                                this.ResetRequest();
                                break;
                        }
                    }
                    catch (ipw50ax error)
                    {
                        // Only the first error is kept in hp; the finally block then decides
                        // between following a redirect and rethrowing.
                        if ((object)this.hp == null)
                        {
                            this.hp = error;
                        }
                    }
                }
                finally
                {
                    // action returns to tm under ho before the decision, so the retry below passes
                    // the busy check.
                    this.bs();
                    lock (this.ho)
                    {
                        this.action = tm;
                        if ((object)this.hp != null)
                        {
                            // Error 151 with a recorded Location re-aims the request. An absolute
                            // Location (one holding '://') replaces the whole URL through m; any
                            // other replaces only the path through h, keeping scheme, server and
                            // port. The same action then runs again while ho is still held, which
                            // C# allows because lock re-enters on the same thread.
                            if (this.hp.b() == 151 && this.redirectLocation.d() > 0)
                            {
                                if (this.redirectLocation.f("://") != -1)
                                {
                                    this.m(this.redirectLocation);
                                }
                                else
                                {
                                    this.h(this.redirectLocation);
                                }
                                // ((ipw50ao)this).a(false, 0L) runs before the retry and, for
                                // error 201, before the rethrow; its failures are ignored.
                                try
                                {
                                    ((ipw50ao)this).a(false, 0L);
                                }
                                catch (ipw50ax)
                                {
                                }
                                this.DoAction(requestedAction);
                            }
                            else
                            {
                                if (this.hp.b() == 201)
                                {
                                    try
                                    {
                                        ((ipw50ao)this).a(false, 0L);
                                    }
                                    catch (ipw50ax)
                                    {
                                    }
                                }
                                throw this.hp;
                            }
                        }
                    }
                }
            }
        }

        public ipw50v aq()
        {
            ipw50v value = this.url;
            return value;
        }

        /// <summary>
        /// A null value becomes ipw50q.l, and ParseUrl then splits the URL into urlScheme,
        /// urlServer, urlPort and urlPath.
        /// </summary>
        public void m(ipw50v value)
        {
            this.url = value != null ? value : ipw50q.l;
            this.ParseUrl();
        }

        /// <summary>
        /// System.UriBuilder is tried first; if it throws, ipw50a7 is built straight from the text
        /// instead.
        /// </summary>
        private void ParseUrl()
        {
            ipw50a7 parts = null;
            try
            {
                parts = new ipw50a7(new UriBuilder(ipw50v.a(this.url)));
            }
            catch (Exception)
            {
            }
            if (parts == null)
            {
                parts = new ipw50a7(this.url);
            }
            this.ApplyUrl(parts);
        }

        /// <summary>
        /// Rebuilds the URL after one component changed. A path failing g("/") gets a leading '/'.
        /// UriBuilder(scheme, host, port, path) is tried first and ipw50a7 with the same four parts
        /// is the fallback. ApplyUrl then rewrites all four fields, so a stored value can differ
        /// from the one set.
        /// </summary>
        private void BuildUrl()
        {
            ipw50a7 parts = null;
            if (!this.urlPath.g("/"))
            {
                this.urlPath = ipw50v.a(ipw50v.a("/"), this.urlPath);
            }
            try
            {
                parts = new ipw50a7(new UriBuilder(ipw50v.a(this.urlScheme), ipw50v.a(this.urlServer), this.urlPort, ipw50v.a(this.urlPath)));
            }
            catch (Exception)
            {
            }
            if (parts == null)
            {
                parts = new ipw50a7(this.urlScheme, this.urlServer, this.urlPort, this.urlPath);
            }
            this.ApplyUrl(parts);
        }

        /// <summary>
        /// The server test compares references, not text, so ((ipw50ao)this).f(false) runs whenever
        /// parts.b is a different object, even with equal text; its errors are ignored.
        /// </summary>
        private void ApplyUrl(ipw50a7 parts)
        {
            if ((object)this.urlServer != (object)parts.b)
            {
                try
                {
                    ((ipw50ao)this).f(false);
                }
                catch (ipw50ax)
                {
                }
            }
            this.urlScheme = parts.a;
            this.urlServer = parts.b;
            try
            {
                // ag gets parts.c, or te when it is -1, and urlPort is then read back from bz().
                // If ag throws, urlPort takes whatever bz() returns.
                this.ag(parts.c != -1 ? parts.c : te);
            }
            catch (ipw50ax)
            {
            }
            this.urlPort = this.bz();
            this.urlPath = parts.d;
            if (this.urlPath.d() == 0)
            {
                this.urlPath = ipw50v.a("/");
            }
        }

        public ipw50v bd()
        {
            ipw50v value = this.urlScheme;
            return value;
        }

        /// <summary>
        /// Each URL component setter (z, ab, w(int), h) changes one field and then runs BuildUrl,
        /// which rewrites all four from the combined URL.
        /// </summary>
        public void z(ipw50v value)
        {
            this.urlScheme = value != null ? value : ipw50q.l;
            this.BuildUrl();
        }

        public ipw50v a7()
        {
            ipw50v value = this.urlServer;
            return value;
        }

        public void ab(ipw50v value)
        {
            this.urlServer = value != null ? value : ipw50q.l;
            this.BuildUrl();
        }

        public int ap()
        {
            int value = this.urlPort;
            return value;
        }

        public void w(int value)
        {
            this.urlPort = value;
            this.BuildUrl();
        }

        public ipw50v a2()
        {
            ipw50v value = this.urlPath;
            return value;
        }

        public void h(ipw50v value)
        {
            this.urlPath = value != null ? value : ipw50q.l;
            this.BuildUrl();
        }

        public ipw50v ar()
        {
            ipw50v value = this.proxyUser;
            return value;
        }

        /// <summary>
        /// Setting the proxy user or password rebuilds proxyAuthorization from both and also passes
        /// the value to the base. A value set directly with s is overwritten by the next call to
        /// either.
        /// </summary>
        public void r(ipw50v value)
        {
            this.proxyUser = value == null ? ipw50q.l : value;
            this.proxyAuthorization = this.BasicAuthorization(this.proxyUser, this.proxyPassword);
            this.aj(this.proxyUser);
        }

        public ipw50v @as()
        {
            ipw50v value = this.proxyPassword;
            return value;
        }

        public void l(ipw50v value)
        {
            this.proxyPassword = value == null ? ipw50q.l : value;
            this.proxyAuthorization = this.BasicAuthorization(this.proxyUser, this.proxyPassword);
            this.ak(this.proxyPassword);
        }

        public ipw50v ao()
        {
            ipw50v value = this.proxyAuthorization;
            return value;
        }

        public void s(ipw50v value)
        {
            this.proxyAuthorization = value == null ? ipw50q.l : value;
        }

        public ipw50v a8()
        {
            ipw50v value = this.proxyServer;
            return value;
        }

        public void q(ipw50v value)
        {
            this.proxyServer = value != null ? value : ipw50q.l;
        }

        public int av()
        {
            int value = this.proxyPort;
            return value;
        }

        public void v(int value)
        {
            this.proxyPort = value;
        }

        public byte[] ah()
        {
            byte[] value = this.postData;
            return value;
        }

        /// <summary>
        /// Null becomes ipw50q.j, and the three-argument overload then takes the whole array.
        /// </summary>
        public void a(byte[] data)
        {
            if (data == null)
            {
                data = ipw50q.j;
            }
            this.a(data, 0, data.Length);
        }

        /// <summary>
        /// postData gets a new array of length bytes, filled by ipw50s.a from data starting at
        /// offset, so later changes to the caller's array do not reach the request body.
        /// </summary>
        public void a(byte[] data, int offset, int length)
        {
            if (data == null)
            {
                data = ipw50q.j;
            }
            else
            {
                this.postData = new byte[length];
                ipw50s.a(data, offset, this.postData, 0, length);
            }
        }

        public ipw50v bb()
        {
            ipw50v value = this.contentType;
            return value;
        }

        public void p(ipw50v value)
        {
            this.contentType = value != null ? value : ipw50q.l;
        }

        /// <summary>
        /// Both empty gives an empty value, which BuildRequestHeaders treats as no header.
        /// Otherwise name ':' secret passes through ipw50bm.c, authEncoder.a and f(4), with an
        /// ipw50ax from f(4) ignored, and w() is prefixed with 'Basic '. The one authEncoder serves
        /// both the user and the proxy credentials.
        /// </summary>
        private ipw50v BasicAuthorization(ipw50v name, ipw50v secret)
        {
            ipw50v header;
            if (name.d() == 0 && secret.d() == 0)
            {
                header = ipw50v.a("");
            }
            else
            {
                this.authEncoder.a(ipw50bm.c(ipw50v.a(ipw50v.a(name, ipw50v.a(":")), secret)));
                try
                {
                    this.authEncoder.f(4);
                }
                catch (ipw50ax)
                {
                }
                header = ipw50v.a(ipw50v.a("Basic "), ipw50bm.b(this.authEncoder.w()));
            }
            return header;
        }

        public ipw50v bc()
        {
            ipw50v value = this.user;
            return value;
        }

        /// <summary>
        /// As with the proxy pair, setting user or password rebuilds authorization from both,
        /// replacing any value given to ac.
        /// </summary>
        public void v(ipw50v value)
        {
            this.user = value != null ? value : ipw50q.l;
            this.authorization = this.BasicAuthorization(this.user, this.password);
        }

        public ipw50v at()
        {
            ipw50v value = this.password;
            return value;
        }

        public void y(ipw50v value)
        {
            this.password = value != null ? value : ipw50q.l;
            this.authorization = this.BasicAuthorization(this.user, this.password);
        }

        public ipw50v aj()
        {
            ipw50v value = this.authorization;
            return value;
        }

        public void ac(ipw50v value)
        {
            this.authorization = value != null ? value : ipw50q.l;
        }

        public ipw50v ba()
        {
            ipw50v value = this.accept;
            return value;
        }

        public void o(ipw50v value)
        {
            this.accept = value != null ? value : ipw50q.l;
        }

        public ipw50v a4()
        {
            ipw50v value = this.from;
            return value;
        }

        public void j(ipw50v value)
        {
            this.from = value != null ? value : ipw50q.l;
        }

        public ipw50v a1()
        {
            ipw50v value = this.userAgent;
            return value;
        }

        public void u(ipw50v value)
        {
            this.userAgent = value != null ? value : ipw50q.l;
        }

        public ipw50v ak()
        {
            ipw50v value = this.ifModifiedSince;
            return value;
        }

        public void n(ipw50v value)
        {
            this.ifModifiedSince = value != null ? value : ipw50q.l;
        }

        public ipw50v au()
        {
            ipw50v value = this.referer;
            return value;
        }

        public void aa(ipw50v value)
        {
            this.referer = value != null ? value : ipw50q.l;
        }

        public ipw50v be()
        {
            ipw50v value = this.pragma;
            return value;
        }

        public void w(ipw50v value)
        {
            this.pragma = value != null ? value : ipw50q.l;
        }

        public ipw50v al()
        {
            ipw50v value = this.otherHeaders;
            return value;
        }

        /// <summary>
        /// Stored after passing through ipw50bk.a; the Host test in BuildRequestHeaders looks only
        /// at its start.
        /// </summary>
        public void x(ipw50v value)
        {
            this.otherHeaders = ipw50bk.a(value);
        }

        public ipw50v an()
        {
            ipw50v value = this.statusLine;
            return value;
        }

        public ipw50v a6()
        {
            ipw50v value = this.httpVersion;
            return value;
        }

        public void t(ipw50v value)
        {
            this.httpVersion = value != null ? value : ipw50q.l;
        }

        public int aw()
        {
            int value = this.redirectMode;
            return value;
        }

        public void u(int value)
        {
            this.redirectMode = value;
        }

        public int a5()
        {
            int value = this.maxBufferSize;
            return value;
        }

        /// <summary>
        /// Negative sizes are stored as 0, which the body handler treats as no limit.
        /// </summary>
        public void ae(int value)
        {
            this.maxBufferSize = value > 0 ? value : 0;
        }

        public int am()
        {
            int count = this.cookieNames.c();
            return count;
        }

        /// <summary>
        /// Resizes both cookie lists to one count, with negatives taken as 0; ResetRequest passes
        /// 0.
        /// </summary>
        public void aa(int count)
        {
            count = count > 0 ? count : 0;
            this.cookieNames.b(count);
            this.cookieValues.b(count);
        }

        /// <summary>
        /// Accepts 0-based indexes from 0 to count-1; anything else fails with error 301.
        /// </summary>
        internal void y(int index)
        {
            if (index < 0 || index >= this.cookieNames.c())
            {
                throw new ipw50ax(301);
            }
        }

        /// <summary>
        /// Cookie accessors are 1-based: the index drops by one before the check, so with two
        /// cookies ad(1) reads the first and ad(0) or ad(3) fails with 301. Reads return a new
        /// ipw50v built from ToString().
        /// </summary>
        public ipw50v ad(int index)
        {
            index = index - 1;
            this.y(index);
            ipw50v value = ipw50v.a(this.cookieNames.a(index).ToString());
            return value;
        }

        public void g(int index, ipw50v value)
        {
            index = index - 1;
            this.y(index);
            this.cookieNames.a(value, index);
        }

        public ipw50v z(int index)
        {
            index = index - 1;
            this.y(index);
            ipw50v value = ipw50v.a(this.cookieValues.a(index).ToString());
            return value;
        }

        public void f(int index, ipw50v value)
        {
            index = index - 1;
            this.y(index);
            this.cookieValues.a(value, index);
        }

        public ipw50v a9()
        {
            ipw50v value = this.customMethod;
            return value;
        }

        public void i(ipw50v value)
        {
            this.customMethod = value == null ? ipw50q.l : value;
        }

        public byte[] a3()
        {
            byte[] body = this.bodyBuffer.f();
            return body;
        }

        public ipw50v bf()
        {
            ipw50v headers = this.headerBuffer.d();
            return headers;
        }

        /// <summary>
        /// The error overrides c and b forward even after hp is set; a null error is reported as
        /// code 0 with 'OK'.
        /// </summary>
        public override void c(ipw50ax error)
        {
            base.c(error);
            if (this.events != null)
            {
                if ((object)error != null)
                {
                    this.events.a(error.b(), error.c());
                }
                else
                {
                    this.events.a(0, ipw50v.a("OK"));
                }
            }
        }

        public override void b(ipw50ax error)
        {
            base.b(error);
            if (this.events != null)
            {
                if ((object)error != null)
                {
                    this.events.b(error.b(), error.c());
                }
                else
                {
                    this.events.b(0, ipw50v.a("OK"));
                }
            }
        }

        /// <summary>
        /// These forwarders stay silent once hp holds an error, so events stop after the first
        /// failure of a request.
        /// </summary>
        public virtual void b(ipw50v field, ipw50v value)
        {
            if (this.events != null && (object)this.hp == null)
            {
                this.events.a(field, value);
            }
        }

        /// <summary>
        /// Direction 0 brackets the upload in DoRequestWithBody, and direction 1 marks the start
        /// and end of the reply body.
        /// </summary>
        public virtual void c(int direction)
        {
            if (this.events != null && (object)this.hp == null)
            {
                this.events.b(direction);
            }
        }

        /// <summary>
        /// Progress reported by the base is passed on with direction 0, while reply body progress
        /// uses 1.
        /// </summary>
        public override void a(int bytesTransferred, byte[] data)
        {
            this.a(0, bytesTransferred, data);
        }

        public virtual void a(int direction, int bytesTransferred, byte[] data)
        {
            if (this.events != null && (object)this.hp == null)
            {
                this.events.a(direction, bytesTransferred, data);
            }
        }

        public virtual void b(int direction)
        {
            if (this.events != null && (object)this.hp == null)
            {
                this.events.a(direction);
            }
        }

        /// <summary>
        /// Unlike the forwarders around it, this one ignores hp, so body and file errors caught in
        /// a(byte[], bool) are reported even after an earlier error.
        /// </summary>
        public override void a(ipw50ax error)
        {
            if (this.events != null)
            {
                this.events.c(error.b(), error.c());
            }
        }

        /// <summary>
        /// Raised for each Set-Cookie line. expires, domain and path stay empty and secure stays
        /// false when the header lacks them.
        /// </summary>
        public virtual void a(ipw50v name, ipw50v value, ipw50v expires, ipw50v domain, ipw50v path, bool secure)
        {
            if (this.events != null && (object)this.hp == null)
            {
                this.events.a(name, value, expires, domain, path, secure);
            }
        }
    }
}
