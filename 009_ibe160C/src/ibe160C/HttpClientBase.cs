namespace ibe160C {
    // HTTP client base of the AS2 engines: POST (y), HEAD (T) and GET (C) over TCP or TLS, with
    // basic authentication, cookies, redirects, a proxy, and events for the bytes sent and
    // received (transfer events: direction 0 the request sent, 1 the response received).
    internal class HttpClientBase : TcpClientEngineBase {
        private string url = "";
        private string httpVersion = "1.1";
        private string userAgent = "";
        private string user = "", password = "", from = "", accept = "", referer = "", pragma = "";
        private int authScheme;
        private int followRedirects;
        private string otherHeaders = "";
        private byte[] postData;
        private EngineStream postStream;
        private string attachedFile;
        private int bufferSize = 65536;
        private long startByte;
        private bool errorOnStatus = true;
        private bool acceptAnyServerCert;
        private ProxySettings proxy = new ProxySettings();
        private string responseHeaders = "";
        private byte[] responseBody = um.X;
        private int statusCode;
        private EngineArrayList cookies = new EngineArrayList();
        private string recordToFile = "";
        private string contentType = "";
        /// <summary>Error of an operation that ran on another thread.</summary>
        protected internal EdiEngineException adc;
        /// <summary>The thread running the current operation.</summary>
        protected internal System.Threading.Thread aem;
        /// <summary>Second certificate the server may present.</summary>
        protected internal CertificateObject ags;
        /// <summary>The head of the last request sent.</summary>
        protected internal byte[] ajz = um.X;
        /// <summary>Whether a stream handed in is closed once read (nothing in the built code sets it).</summary>
        protected internal bool afs;

        public HttpClientBase(object owner, object context) : base(owner, context) {
        }

        /// <summary>The settings object the engine shares with the engines it creates.</summary>
        protected internal new object adf {
            get { return ((um)this).adf; }
            set { ((um)this).adf = value; }
        }

        public override void ca() {
            base.ca();
            ResetHeaders();
        }

        /// <summary>Resets the engine as ca() does; the AS4 engines extend it with their own state.</summary>
        protected internal virtual void Eh() {
            base.ca();
            ResetHeaders();
        }

        /// <summary>Clears the state of the last request.</summary>
        public void ResetHeaders() {
            responseHeaders = "";
            responseBody = um.X;
            statusCode = 0;
            postData = null;
            postStream = null;
            adc = null;
        }

        public virtual void FireEndTransfer(int direction) { }
        public virtual void FireError(int code, string description) { }
        public virtual void FireHeader(string field, string value) { }
        public virtual void FireSSLStatus(string message) { }
        public virtual void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
        public virtual void FireStartTransfer(int direction) { }
        public virtual void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
        /// <summary>Request bytes sent.</summary>
        public virtual void p(int code, byte[] data) { }
        /// <summary>A redirect came in; accept[0] says whether it is followed.</summary>
        public virtual void t(string location, bool[] accept) { }
        /// <summary>A cookie was set by the server.</summary>
        public virtual void c(string name, string value, string expires, string domain, string path, bool secure) { }

        public string GetURL() { return url; }
        /// <summary>Content-Type of the request (nothing in the built code sets it).</summary>
        public string jr() { return contentType; }
        public void SetURL(string value) { url = value ?? ""; }
        public void ky(string value) { httpVersion = value; }
        public void SetUserAgent(string value) { userAgent = value ?? ""; }
        public string GetUserAgent() { return userAgent; }
        public void cB(int value) { bufferSize = value; }
        public void Pw(string value) { user = value ?? ""; }
        public string jy() { return user; }
        public void Pi(string value) { password = value ?? ""; }
        public string jq() { return password; }
        public void Pn(int value) { authScheme = value; }
        public int jS() { return authScheme; }
        public void kQ(int value) { followRedirects = value; }
        public int ju() { return followRedirects; }
        public void Pz(string value) { from = value ?? ""; }
        public string jo() { return from; }
        public void PF(string value) { accept = value ?? ""; }
        public void kk(string value) { referer = value ?? ""; }
        public void kl(string value) { pragma = value ?? ""; }
        public void km(string value) { otherHeaders = value ?? ""; }
        public void Pj(byte[] value) { postData = value; }
        /// <summary>The request body set with Pj.</summary>
        public byte[] jj() { return postData; }
        public void A(EngineStream value) { postStream = value; }
        public void Pa(string file) { attachedFile = file; }
        public void kS(long value) { startByte = value; }
        public void Pe(bool value) { errorOnStatus = value; }
        public void Tz(bool value) { acceptAnyServerCert = value; }
        public bool jf() { return errorOnStatus; }
        public ProxySettings GetProxy() { return proxy; }
        public void SetProxy(ProxySettings value) { proxy = value ?? new ProxySettings(); }
        public EngineArrayList GetCookies() { return cookies; }
        /// <summary>Whether the request body may be sent as it is read (HTTP/1.1 chunked); else it is buffered first.</summary>
        public bool jm() { return httpVersion == "1.1"; }
        /// <summary>Headers of the last response.</summary>
        public string jn() { return responseHeaders; }
        /// <summary>Status line of the last response.</summary>
        public string jp() { return responseHeaders.Split('\n')[0].Trim(); }
        /// <summary>Body of the last response.</summary>
        public byte[] jA() { return responseBody; }
        /// <summary>Bytes received after the last block handed to Q (none: bodies are read whole).</summary>
        public byte[] oR() { return um.X; }

        protected internal override string cs(qz setting) {
            if (setting.w("RecordToFile")) {
                if (setting.r()) return recordToFile;
                recordToFile = setting.j() ?? "";
                return "";
            }
            if (setting.w("HTTPVersion")) {
                if (setting.r()) return httpVersion;
                httpVersion = setting.U();
                return "";
            }
            return base.cs(setting);
        }

        /// <summary>The request header lines for the method (no request line).</summary>
        public string i(string method) {
            System.Text.StringBuilder headers = new System.Text.StringBuilder();
            System.Uri target = Target(url);
            headers.Append("Host: ").Append(target.IsDefaultPort ? target.Host : target.Host + ":" + target.Port).Append("\r\n");
            if (accept.Length > 0) headers.Append("Accept: ").Append(accept).Append("\r\n");
            if (referer.Length > 0) headers.Append("Referer: ").Append(referer).Append("\r\n");
            if (pragma.Length > 0) headers.Append("Pragma: ").Append(pragma).Append("\r\n");
            if (from.Length > 0) headers.Append("From: ").Append(from).Append("\r\n");
            if (userAgent.Length > 0) headers.Append("User-Agent: ").Append(userAgent).Append("\r\n");
            if (user.Length > 0 && authScheme == 0) headers.Append("Authorization: Basic ").Append(System.Convert.ToBase64String(Pb.DS(user + ":" + password))).Append("\r\n");
            if (cookies.j() > 0) {
                headers.Append("Cookie: ");
                for (int c = 0; c < cookies.j(); c++) headers.Append(c > 0 ? "; " : "").Append(((HeaderField)cookies.q(c)).v()).Append('=').Append(((HeaderField)cookies.q(c)).C());
                headers.Append("\r\n");
            }
            string extra = otherHeaders.Trim('\r', '\n');
            if (extra.Length > 0) headers.Append(extra).Append("\r\n");
            return headers.ToString();
        }

        /// <summary>The whole request head for the method: request line, header lines and the empty line.</summary>
        public string n(string method) {
            System.Uri target = Target(url);
            return method + " " + target.PathAndQuery + " HTTP/" + httpVersion + "\r\n" + i(method) + "\r\n";
        }

        private static System.Uri Target(string address) {
            System.Uri target;
            if (!System.Uri.TryCreate(address ?? "", System.UriKind.Absolute, out target) || (target.Scheme != "http" && target.Scheme != "https"))
                throw new EdiEngineException(151, "Invalid URL: " + address);
            return target;
        }

        /// <summary>Posts the request body (post data, post stream or attached file) to the URL.</summary>
        public void y(string address) {
            SetURL(address);
            byte[] body = postData;
            if (body == null && postStream != null) {
                MemoryOutputStream all = new MemoryOutputStream();
                byte[] chunk = new byte[bufferSize];
                int read;
                while ((read = postStream.k(chunk, 0, chunk.Length)) > 0) all.Q(chunk, 0, read);
                body = all.x();
            }
            if (body == null && !string.IsNullOrEmpty(attachedFile)) body = System.IO.File.ReadAllBytes(attachedFile);
            Send("POST", body ?? um.X);
        }

        /// <summary>Asks the URL for its headers only.</summary>
        public void T(string address) {
            SetURL(address);
            Send("HEAD", null);
        }

        /// <summary>Gets the URL.</summary>
        public void C(string address) {
            SetURL(address);
            Send("GET", null);
        }

        private void Send(string method, byte[] body) {
            aem = System.Threading.Thread.CurrentThread;
            for (int hops = 0; ; hops++) {
                System.Uri target = Target(url);
                Exchange(method, target, body);
                string location = MimeHeaders.d(Fields(), "Location");
                bool redirect = statusCode >= 301 && statusCode <= 308 && statusCode != 304 && location.Length > 0;
                bool[] follow = { redirect && hops < 10 && (followRedirects == 1 || (followRedirects == 2 && new System.Uri(target, location).Scheme == target.Scheme)) };
                if (redirect) t(location, follow);
                if (follow[0]) {
                    url = new System.Uri(target, location).ToString();
                    continue;
                }
                break;
            }
            if (errorOnStatus && (statusCode < 200 || statusCode >= 300)) {
                string line = responseHeaders.Split('\n')[0].Trim();
                throw new EdiEngineException(151, "HTTP protocol error. " + line);
            }
        }

        private EngineArrayList Fields() {
            EngineArrayList fields = new EngineArrayList();
            int lineEnd = responseHeaders.IndexOf("\r\n");
            MimeHeaders.F(fields, lineEnd < 0 ? "" : responseHeaders.Substring(lineEnd + 2));
            return fields;
        }

        private void Exchange(string method, System.Uri target, byte[] body) {
            bool viaProxy = proxy != null && proxy.Server.Length > 0;
            string host = viaProxy ? proxy.Server : target.Host;
            int port = viaProxy ? proxy.Port : target.Port;
            System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient();
            try {
                client.ReceiveTimeout = client.SendTimeout = GetTimeout() > 0 ? GetTimeout() * 1000 : 0;
                System.IAsyncResult pending = client.BeginConnect(host, port, null, null);
                if (GetTimeout() > 0 && !pending.AsyncWaitHandle.WaitOne(GetTimeout() * 1000)) throw new EdiEngineException(301, "Timeout connecting to " + host + ".");
                client.EndConnect(pending);
                k(0, "Connected to " + host + ":" + port + ".");
                System.IO.Stream stream = client.GetStream();
                if (target.Scheme == "https") {
                    if (viaProxy) {
                        Write(stream, Pb.DS("CONNECT " + target.Host + ":" + target.Port + " HTTP/1.1\r\nHost: " + target.Host + ":" + target.Port + "\r\n\r\n"));
                        string reply = ReadHead(stream);
                        if (reply.IndexOf(" 200") < 0) throw new EdiEngineException(151, "Proxy refused the tunnel: " + reply.Split('\n')[0].Trim());
                    }
                    System.Net.Security.SslStream tls = new System.Net.Security.SslStream(stream, false, Check);
                    System.Security.Cryptography.X509Certificates.X509CertificateCollection mine = new System.Security.Cryptography.X509Certificates.X509CertificateCollection();
                    if (cW() != null && cW().Cert() != null) mine.Add(cW().Cert());
                    tls.AuthenticateAsClient(target.Host, mine, System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls, false);
                    FireSSLStatus("Negotiated SSL parameters: " + tls.SslProtocol + ", " + tls.CipherAlgorithm + " " + tls.CipherStrength);
                    stream = tls;
                }
                string head = (viaProxy && target.Scheme == "http" ? method + " " + target.AbsoluteUri + " HTTP/" + httpVersion + "\r\n" + i(method) : n(method).TrimEnd('\r', '\n') + "\r\n");
                if (viaProxy && target.Scheme == "http" && proxy.User.Length > 0) head += "Proxy-Authorization: Basic " + System.Convert.ToBase64String(Pb.DS(proxy.User + ":" + proxy.Password)) + "\r\n";
                if (body != null && head.IndexOf("\nContent-Length:", System.StringComparison.OrdinalIgnoreCase) < 0) head += "Content-Length: " + body.Length + "\r\n";
                head += "Connection: close\r\n\r\n";
                ajz = Pb.DS(head);
                Write(stream, ajz);
                if (body != null) {
                    FireStartTransfer(0);
                    int offset = (int)System.Math.Min(startByte, body.Length);
                    while (offset < body.Length) {
                        int count = System.Math.Min(bufferSize, body.Length - offset);
                        byte[] block = Pb.o(body, offset, count);
                        Write(stream, block);
                        offset += count;
                        p(0, block);
                        FireTransfer(0, offset, body.Length == 0 ? 100 : (int)(offset * 100L / body.Length), block);
                    }
                    FireEndTransfer(0);
                }
                responseHeaders = ReadHead(stream);
                string[] status = responseHeaders.Split('\n')[0].Trim().Split(' ');
                statusCode = status.Length > 1 ? int.Parse(status[1]) : 0;
                EngineArrayList fields = Fields();
                for (int f = 0; f < fields.j(); f++) {
                    HeaderField field = (HeaderField)fields.q(f);
                    FireHeader(field.v(), field.C());
                    if (Pb.fq(field.v(), "Set-Cookie")) {
                        string pair = field.C().Split(';')[0];
                        int eq = pair.IndexOf('=');
                        if (eq > 0) {
                            cookies.Add(new HeaderField(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim()));
                            string expires = "", domain = "", path = "";
                            bool secure = false;
                            foreach (string attribute in field.C().Split(';')) {
                                string[] nv = attribute.Split(new char[] { '=' }, 2);
                                string name = nv[0].Trim(), value = nv.Length > 1 ? nv[1].Trim() : "";
                                if (Pb.fq(name, "expires")) expires = value;
                                else if (Pb.fq(name, "domain")) domain = value;
                                else if (Pb.fq(name, "path")) path = value;
                                else if (Pb.fq(name, "secure")) secure = true;
                            }
                            c(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim(), expires, domain, path, secure);
                        }
                    }
                }
                responseBody = method == "HEAD" || statusCode == 204 || statusCode == 304 ? um.X : ReadBody(stream, fields);
                V(0, "Disconnected.");
            } catch (EdiEngineException) {
                throw;
            } catch (System.Exception ex) {
                throw new EdiEngineException(ex, 151, "HTTP error: " + ex.Message);
            } finally {
                client.Close();
            }
        }

        private bool Check(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
            if (acceptAnyServerCert || errors == System.Net.Security.SslPolicyErrors.None) return true;
            byte[] presented = certificate == null ? um.X : certificate.GetRawCertData();
            return (vm() != null && Pb.fx(presented, vm().pm())) || (ags != null && Pb.fx(presented, ags.pm()));
        }

        private static void Write(System.IO.Stream stream, byte[] data) {
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        private static string ReadHead(System.IO.Stream stream) {
            ByteBuffer head = new ByteBuffer();
            int c;
            while ((c = stream.ReadByte()) >= 0) {
                head.i(c);
                int length = head.U();
                if (length >= 4 && head.KP(length - 4) == 13 && head.KP(length - 3) == 10 && head.KP(length - 2) == 13 && head.KP(length - 1) == 10) break;
            }
            if (head.U() == 0) throw new EdiEngineException(151, "The server closed the connection without a response.");
            return head.j();
        }

        private byte[] ReadBody(System.IO.Stream stream, EngineArrayList fields) {
            ByteBuffer body = new ByteBuffer();
            FireStartTransfer(1);
            if (Pb.fq(MimeHeaders.d(fields, "Transfer-Encoding"), "chunked")) {
                while (true) {
                    string size = ReadLine(stream);
                    int semicolon = size.IndexOf(';');
                    int count = System.Convert.ToInt32((semicolon >= 0 ? size.Substring(0, semicolon) : size).Trim(), 16);
                    if (count == 0) { ReadLine(stream); break; }
                    Receive(stream, count, body);
                    ReadLine(stream);
                }
            } else {
                string length = MimeHeaders.d(fields, "Content-Length");
                Receive(stream, length.Length > 0 ? long.Parse(length) : long.MaxValue, body);
            }
            FireEndTransfer(1);
            return body.S();
        }

        private void Receive(System.IO.Stream stream, long count, ByteBuffer body) {
            byte[] chunk = new byte[bufferSize];
            while (count > 0) {
                int read = stream.Read(chunk, 0, (int)System.Math.Min(chunk.Length, count));
                if (read <= 0) break;
                byte[] block = Pb.o(chunk, 0, read);
                body.d(block);
                count -= read;
                Q(block, count <= 0);
                FireTransfer(1, body.U(), 0, block);
            }
        }

        private static string ReadLine(System.IO.Stream stream) {
            System.Text.StringBuilder line = new System.Text.StringBuilder();
            int c;
            while ((c = stream.ReadByte()) >= 0 && c != '\n') if (c != '\r') line.Append((char)c);
            return line.ToString();
        }
    }
}
