using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace FtpClient {
	/// <summary>
	/// The HTTP engine of the Http component (a connection engine of its own: it keeps the
	/// base's lock object and attached file, and runs its own request/response exchange): builds a request from its properties, sends it over
	/// TCP (TLS for https, directly or through a proxy), reads the response and keeps its status
	/// line, headers, cookies and body. A status of 300 and above that is not followed fails with
	/// the status code as error code.
	/// </summary>
	internal partial class HttpEngine : ConnectionBase, ITimeoutControl, IDisposable {
		private IHttpComponent events;

		private string componentName = "", buildNumber = "";
		private string accept = "", authorization = "", contentType = "", from = "", httpMethod = "";
		private string httpVersion = "1.1", ifModifiedSince = "", localHost = "";
		private string otherHeaders = "", password = "", pragma = "", range = "", referer = "", user = "";
		private bool allowCompression = true;
		private int authScheme, followRedirects, sslProvider, timeout = 60;
		private long transferredDataLimit;
		private byte[] postData;
		private string urlScheme = "http", urlServer = "", urlPath = "/";
		private int urlPort = 80;
		private AuthenticationInfo proxy = new AuthenticationInfo();
		private FirewallSettings firewall;
		private CertificateHandle sslAcceptServerCert, sslCert, sslServerCert;
		private ArrayList cookies = new ArrayList();
		private DirEntryList2 parsedHeaders = new DirEntryList2();
		private string statusLine = "", transferredHeaders = "";
		private byte[] transferredData = new byte[0];
		protected internal MessageStream downloadStream, uploadStream;
		private bool idle = true;

		// The open connection, kept between requests when the server allows it.
		private TcpClient client;
		private Stream stream;
		private string connectedTo;

		public HttpEngine(object owner, object syncRoot) : base(owner, syncRoot) {
			events = owner as IHttpComponent;
			proxy.SetPort(0);
		}


		public void setComponentName(string value) { componentName = value ?? ""; }
		public void setBuildNumber(string value) { buildNumber = value ?? ""; }
		public string getCharset() { return ""; }
		public void throwException(EngineException2 ex) { throw ex; }

		public string getAccept() { return accept; }
		public void setAccept(string value) { accept = value ?? ""; }
		public bool getAllowHTTPCompression() { return allowCompression; }
		public void setAllowHTTPCompression(bool value) { allowCompression = value; }
		public void setAttachedFile(string value) { attachedFile = value ?? ""; }
		public string getAuthorization() { return authorization; }
		public void setAuthorization(string value) { authorization = value ?? ""; }
		public int getAuthScheme() { return authScheme; }
		public void setAuthScheme(int value) { authScheme = value; }
		public string getContentType() { return contentType; }
		public void setContentType(string value) { contentType = value ?? ""; }
		public IList getCookies() { return cookies; }
		public FirewallSettings getFirewall() { return firewall; }
		public void setFirewall(FirewallSettings value) { firewall = value; }
		public int getFollowRedirects() { return followRedirects; }
		public void setFollowRedirects(int value) { followRedirects = value; }
		public string getFrom() { return from; }
		public void setFrom(string value) { from = value ?? ""; }
		public string getHTTPMethod() { return httpMethod; }
		public void setHTTPMethod(string value) { httpMethod = value ?? ""; }
		public string getHTTPVersion() { return httpVersion; }
		public void setHTTPVersion(string value) { httpVersion = value ?? "1.1"; }
		public bool getIdle() { return idle; }
		public string getIfModifiedSince() { return ifModifiedSince; }
		public void setIfModifiedSince(string value) { ifModifiedSince = value ?? ""; }
		public string getLocalFile() { return localFile; }
		public void setLocalFile(string value) { localFile = value ?? ""; }
		public string getLocalHost() { return localHost; }
		public void setLocalHost(string value) { localHost = value ?? ""; }
		public string getOtherHeaders() { return otherHeaders; }
		public void setOtherHeaders(string value) { otherHeaders = value ?? ""; }
		public IList getParsedHeaders() { return parsedHeaders; }
		public string getPassword() { return password; }
		public void setPassword(string value) { password = value ?? ""; }
		public byte[] getPostDataB() { return postData ?? new byte[0]; }
		public void setPostDataB(byte[] value) { postData = value; }
		public string getPragma() { return pragma; }
		public void setPragma(string value) { pragma = value ?? ""; }
		public AuthenticationInfo getProxy() { return proxy; }
		public void setProxy(AuthenticationInfo value) { proxy = value ?? new AuthenticationInfo(); }
		public string getRange() { return range; }
		public void setRange(string value) { range = value ?? ""; }
		public string getReferer() { return referer; }
		public void setReferer(string value) { referer = value ?? ""; }
		public CertificateHandle getSSLAcceptServerCert() { return sslAcceptServerCert; }
		public void setSSLAcceptServerCert(CertificateHandle value) { sslAcceptServerCert = value; }
		public CertificateHandle getSSLCert() { return sslCert; }
		public void setSSLCert(CertificateHandle value) { sslCert = value; }
		public CertificateHandle getSSLServerCert() { return sslServerCert; }
		public int getSSLProvider() { return sslProvider; }
		public void setSSLProvider(int value) { sslProvider = value; }
		public string getStatusLine() { return statusLine; }
		public override int getTimeout() { return timeout; }
		public void setTimeout(int value) { timeout = value; }
		public byte[] getTransferredDataB() { return transferredData; }
		public long getTransferredDataLimit() { return transferredDataLimit; }
		public void setTransferredDataLimit(long value) { transferredDataLimit = value; }
		public string getTransferredHeaders() { return transferredHeaders; }
		public string getUser() { return user; }
		public void setUser(string value) { user = value ?? ""; }
		public void setDownloadStream(MessageStream value) { downloadStream = value; }
		public void setUploadStream(MessageStream value) { uploadStream = value; }

		public string getURL() {
			if (urlServer.Length == 0) return "";
			bool defaultPort = (urlScheme == "https" && urlPort == 443) || (urlScheme == "http" && urlPort == 80);
			return urlScheme + "://" + urlServer + (defaultPort ? "" : ":" + urlPort) + urlPath;
		}

		public void setURL(string value) {
			if (value == null || value.Length == 0) {
				urlServer = "";
				urlPath = "/";
				return;
			}
			Uri uri;
			if (!Uri.TryCreate(value, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
				throw new EngineException2(153, "Invalid URL: " + value + ".");
			urlScheme = uri.Scheme;
			urlServer = uri.Host;
			urlPort = uri.Port;
			urlPath = uri.PathAndQuery;
		}

		public string getURLPath() { return urlPath; }
		public void setURLPath(string value) { urlPath = value == null || value.Length == 0 ? "/" : value; }
		public int getURLPort() { return urlPort; }
		public void setURLPort(int value) { urlPort = value; }
		public string getURLScheme() { return urlScheme; }
		public void setURLScheme(string value) { urlScheme = (value ?? "http").ToLowerInvariant(); }
		public string getURLServer() { return urlServer; }
		public void setURLServer(string value) { urlServer = value ?? ""; }

		/// <summary>Settings given as "Name=Value" (set) or "Name" (query).</summary>
		public string cfg(string configurationString) {
			SettingAccessor setting = new SettingAccessor(configurationString);
			if (setting.Is("UserAgent")) {
				if (setting.IsGet()) return componentName;
				componentName = setting.GetString();
				return "";
			}
			throw new EngineException2(10000, "Unknown configuration setting: " + setting.GetName() + ".");
		}

		public void addCookie(string name, string value) {
			cookies.Add(new CookieEntry(name, value));
		}

		/// <summary>Builds the Authorization value from User and Password (Basic scheme).</summary>
		public void calcAuthorization() {
			if (user.Length == 0) {
				authorization = "";
				return;
			}
			if (authScheme != 0) throw new EngineException2(10000, "Only Basic authorization can be computed before a request.");
			authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
		}

		public bool getConnected() {
			return client != null && client.Connected;
		}

		public void setConnected(bool value) {
			if (value) connect(); else disconnect();
		}

		public void connect() {
			if (urlServer.Length == 0) throw new EngineException2(153, "No URL given.");
			OpenConnection();
		}

		public void disconnect() {
			CloseConnection();
		}

		/// <summary>Requests run to their end inside each call, so there are no events left to process.</summary>
		public override void doEvents() {
		}

		public void interrupt() {
			CloseConnection();
		}

		public void reset() {
			CloseConnection();
			resetHeaders();
			allowCompression = true;
			authScheme = followRedirects = sslProvider = 0;
			timeout = 60;
			transferredDataLimit = 0;
			httpMethod = "";
			httpVersion = "1.1";
			localFile = attachedFile = user = password = "";
			proxy = new AuthenticationInfo();
			proxy.SetPort(0);
			setURL("");
			statusLine = transferredHeaders = "";
			transferredData = new byte[0];
			parsedHeaders.Clear();
		}

		public void resetHeaders() {
			accept = authorization = contentType = from = ifModifiedSince = otherHeaders = pragma = range = referer = "";
			postData = null;
			cookies.Clear();
		}

		public void get(string url) { Request("GET", url); }
		public void head(string url) { Request("HEAD", url); }
		public void post(string url) { Request("POST", url); }
		public void put(string url) { Request("PUT", url); }
		public void delete(string url) { Request("DELETE", url); }

		public void Dispose() {
			CloseConnection();
		}

		private void Request(string method, string url) {
			if (!idle) throw new EngineException2(152, "Component is busy.");
			idle = false;
			try {
				if (url != null && url.Length > 0) setURL(url);
				if (urlServer.Length == 0) throw new EngineException2(153, "No URL given.");
				if (httpMethod.Length > 0) method = httpMethod;
				for (int redirects = 0; ; redirects++) {
					string location = Exchange(method);
					if (location == null) break;
					if (redirects >= 20) throw new EngineException2(151, "Too many redirects.");
					setURL(new Uri(new Uri(getURL()), location).ToString());
					if (method == "POST") method = "GET";
				}
			} finally {
				idle = true;
			}
		}

		/// <summary>One request and its response; returns the location to follow, or null.</summary>
		private string Exchange(string method) {
			byte[] body = RequestBody(method);
			OpenConnection();
			bool viaProxy = connectedTo.StartsWith("proxy:", StringComparison.Ordinal) && urlScheme == "http";
			StringBuilder request = new StringBuilder();
			request.Append(method).Append(' ').Append(viaProxy ? getURL() : urlPath).Append(" HTTP/").Append(httpVersion).Append("\r\n");
			request.Append("Host: ").Append(urlServer).Append((urlScheme == "https" && urlPort == 443) || (urlScheme == "http" && urlPort == 80) ? "" : ":" + urlPort).Append("\r\n");
			if (componentName.Length > 0) request.Append("User-Agent: ").Append(componentName).Append("\r\n");
			if (accept.Length > 0) request.Append("Accept: ").Append(accept).Append("\r\n");
			if (allowCompression) request.Append("Accept-Encoding: gzip, deflate\r\n");
			string auth = authorization;
			if (auth.Length == 0 && user.Length > 0 && authScheme == 0) auth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
			if (auth.Length > 0) request.Append("Authorization: ").Append(auth).Append("\r\n");
			if (viaProxy && proxy.GetAuthorization().Length > 0) request.Append("Proxy-Authorization: ").Append(proxy.GetAuthorization()).Append("\r\n");
			if (from.Length > 0) request.Append("From: ").Append(from).Append("\r\n");
			if (ifModifiedSince.Length > 0) request.Append("If-Modified-Since: ").Append(ifModifiedSince).Append("\r\n");
			if (pragma.Length > 0) request.Append("Pragma: ").Append(pragma).Append("\r\n");
			if (range.Length > 0) request.Append("Range: ").Append(range.StartsWith("bytes=", StringComparison.Ordinal) ? range : "bytes=" + range).Append("\r\n");
			if (referer.Length > 0) request.Append("Referer: ").Append(referer).Append("\r\n");
			if (cookies.Count > 0) {
				StringBuilder cookieLine = new StringBuilder();
				foreach (CookieEntry cookie in cookies) cookieLine.Append(cookieLine.Length > 0 ? "; " : "").Append(cookie.Name).Append('=').Append(cookie.Value);
				request.Append("Cookie: ").Append(cookieLine).Append("\r\n");
			}
			if (body != null) {
				request.Append("Content-Type: ").Append(contentType.Length > 0 ? contentType : "application/x-www-form-urlencoded").Append("\r\n");
				request.Append("Content-Length: ").Append(body.Length).Append("\r\n");
			}
			HeaderBuilder added = new HeaderBuilder();
			AppendSoapAction(added);
			request.Append(added.o());
			if (otherHeaders.Length > 0) request.Append(otherHeaders.TrimEnd('\r', '\n')).Append("\r\n");
			request.Append("\r\n");
			try {
				byte[] head = Encoding.GetEncoding(28591).GetBytes(request.ToString());
				stream.Write(head, 0, head.Length);
				if (body != null) {
					Fire(e => e.FireStartTransfer(0));
					stream.Write(body, 0, body.Length);
					Fire(e => e.FireTransfer(0, body.Length, 100, body));
					Fire(e => e.FireEndTransfer(0));
				}
				stream.Flush();
				return ReadResponse(method);
			} catch (IOException ex) {
				CloseConnection();
				throw new EngineException2(ex, 151, "HTTP protocol error: " + ex.Message);
			}
		}

		private byte[] RequestBody(string method) {
			// Other methods (PROPFIND, PROPPATCH ... set as HTTPMethod) carry the post data when there is some.
			if (method != "POST" && method != "PUT" && (method == "GET" || method == "HEAD" || postData == null || postData.Length == 0)) return null;
			if (attachedFile.Length > 0) return File.ReadAllBytes(attachedFile);
			if (uploadStream != null) {
				MemoryStream copy = new MemoryStream();
				uploadStream.CopyTo(copy);
				return copy.ToArray();
			}
			return postData ?? new byte[0];
		}

		private string ReadResponse(string method) {
			statusLine = ReadLine();
			string[] status = statusLine.Split(new char[] { ' ' }, 3);
			int code;
			if (status.Length < 2 || !status[0].StartsWith("HTTP/", StringComparison.Ordinal) || !int.TryParse(status[1], out code))
				throw new EngineException2(151, "HTTP protocol error: bad status line '" + statusLine + "'.");
			string description = status.Length > 2 ? status[2] : "";
			OnStatus(status[0].Substring(5), code, description);

			parsedHeaders.Clear();
			StringBuilder rawHeaders = new StringBuilder();
			long contentLength = -1;
			bool chunked = false, close = httpVersion == "1.0";
			string encoding = "", location = null;
			for (string line = ReadLine(); line.Length > 0; line = ReadLine()) {
				rawHeaders.Append(line).Append("\r\n");
				int colon = line.IndexOf(':');
				if (colon < 0) continue;
				string name = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
				parsedHeaders.Add(new TokenBuilder(name, value));
				OnHeader(name, value);
				switch (name.ToLowerInvariant()) {
				case "content-length": contentLength = long.Parse(value); break;
				case "transfer-encoding": chunked = value.ToLowerInvariant().Contains("chunked"); break;
				case "connection": close = value.ToLowerInvariant() == "close"; break;
				case "content-encoding": encoding = value.ToLowerInvariant(); break;
				case "location": location = value; break;
				case "set-cookie": SetCookie(value); break;
				}
			}
			transferredHeaders = rawHeaders.ToString();

			byte[] data;
			if (method == "HEAD" || code == 204 || code == 304 || (code >= 100 && code < 200)) data = new byte[0];
			else data = ReadBody(chunked, contentLength, ref close);
			if (close) CloseConnection();
			if (allowCompression && data.Length > 0 && (encoding == "gzip" || encoding == "deflate")) data = Inflate(data, encoding);

			if (code >= 300 && code < 400 && location != null && followRedirects != 0) {
				Uri target = new Uri(new Uri(getURL()), location);
				bool[] acceptRedirect = { followRedirects == 1 || target.Scheme == urlScheme };
				OnRedirect(target.ToString(), acceptRedirect);
				if (acceptRedirect[0]) return target.ToString();
			}

			transferBuffers[1].Total = data.Length;
			OnTransferStart(1);
			transferredData = transferredDataLimit > 0 && data.Length > transferredDataLimit ? ByteArrayHelper.substring(data, 0, (int) transferredDataLimit) : data;
			if (localFile.Length > 0) File.WriteAllBytes(localFile, data);
			if (downloadStream != null) downloadStream.Write(data, 0, data.Length);
			OnTransferData(1, data.Length, data);
			OnTransferEnd(1);

			if (code >= 300) throw new EngineException2(code, "HTTP protocol error. " + code + " " + description);
			return null;
		}

		private byte[] ReadBody(bool chunked, long contentLength, ref bool close) {
			MemoryStream body = new MemoryStream();
			if (chunked) {
				for (int size = ChunkSize(ReadLine()); size > 0; size = ChunkSize(ReadLine())) {
					body.Write(ReadBytes(size), 0, size);
					ReadLine();
				}
				while (ReadLine().Length > 0) { }
			} else if (contentLength >= 0) {
				body.Write(ReadBytes((int) contentLength), 0, (int) contentLength);
			} else {
				stream.CopyTo(body);
				close = true;
			}
			return body.ToArray();
		}

		private static int ChunkSize(string line) {
			int semicolon = line.IndexOf(';');
			return Convert.ToInt32((semicolon < 0 ? line : line.Substring(0, semicolon)).Trim(), 16);
		}

		private static byte[] Inflate(byte[] data, string encoding) {
			MemoryStream output = new MemoryStream();
			using (Stream input = encoding == "gzip" ? (Stream) new GZipStream(new MemoryStream(data), CompressionMode.Decompress) : new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
				input.CopyTo(output);
			return output.ToArray();
		}

		private void SetCookie(string header) {
			string[] parts = header.Split(';');
			int eq = parts[0].IndexOf('=');
			if (eq < 0) return;
			CookieEntry cookie = new CookieEntry(parts[0].Substring(0, eq).Trim(), parts[0].Substring(eq + 1).Trim());
			for (int i = 1; i < parts.Length; i++) {
				string part = parts[i].Trim();
				int sep = part.IndexOf('=');
				string key = (sep < 0 ? part : part.Substring(0, sep)).ToLowerInvariant(), value = sep < 0 ? "" : part.Substring(sep + 1);
				if (key == "expires") cookie.Expires = value;
				else if (key == "domain") cookie.Domain = value;
				else if (key == "path") cookie.Path = value;
				else if (key == "secure") cookie.Secure = true;
			}
			cookies.Add(cookie);
			OnSetCookie(cookie.Name, cookie.Value, cookie.Expires, cookie.Domain, cookie.Path, cookie.Secure);
		}

		/// <summary>
		/// Opens (or keeps) the connection for the current URL: directly, or through the proxy
		/// (the system's when AutoDetect finds one, else Server/Port) with a CONNECT tunnel for https.
		/// </summary>
		private void OpenConnection() {
			string proxyHost = proxy.GetServer();
			int proxyPort = proxy.GetPort();
			if (proxy.IsNtlmPreAuth()) {
				string found = AuthenticationInfo.GetProxySettings(getURL(), new ProxyRequest());
				int colon = found.LastIndexOf(':');
				if (colon > 0) {
					proxyHost = found.Substring(0, colon);
					proxyPort = int.Parse(found.Substring(colon + 1));
				}
			}
			bool useProxy = proxyHost.Length > 0;
			if (useProxy && proxyPort == 0) proxyPort = 80;
			string target = (useProxy ? "proxy:" + proxyHost + ":" + proxyPort + "/" : "") + urlScheme + "://" + urlServer + ":" + urlPort;
			if (getConnected() && connectedTo == target) return;
			CloseConnection();

			string host = useProxy ? proxyHost : urlServer;
			int port = useProxy ? proxyPort : urlPort;
			client = localHost.Length > 0 ? new TcpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(localHost), 0)) : new TcpClient();
			try {
				IAsyncResult pending = client.BeginConnect(host, port, null, null);
				if (!pending.AsyncWaitHandle.WaitOne(timeout == 0 ? -1 : timeout * 1000))
					throw new EngineException2(10060, "Timeout while connecting to " + host + ":" + port + ".");
				client.EndConnect(pending);
			} catch (SocketException ex) {
				client.Close();
				client = null;
				OnConnected(ex.ErrorCode, ex.Message);
				throw new EngineException2(ex);
			} catch (EngineException2) {
				client.Close();
				client = null;
				throw;
			}
			stream = client.GetStream();
			stream.ReadTimeout = stream.WriteTimeout = timeout == 0 ? -1 : timeout * 1000;
			connectedTo = target;
			OnConnected(0, "OK");
			OnConnectionStatus("Remote host connected", 0, "OK", "");

			int sslType = proxy.GetServicePort(true);
			if (urlScheme == "https") {
				if (useProxy && sslType != 1) Tunnel();
				StartTls(urlServer);
			} else if (useProxy && sslType == 1) {
				StartTls(proxyHost);
			}
		}

		private void Tunnel() {
			string request = "CONNECT " + urlServer + ":" + urlPort + " HTTP/1.1\r\nHost: " + urlServer + ":" + urlPort + "\r\n";
			if (proxy.GetAuthorization().Length > 0) request += "Proxy-Authorization: " + proxy.GetAuthorization() + "\r\n";
			byte[] data = Encoding.ASCII.GetBytes(request + "\r\n");
			stream.Write(data, 0, data.Length);
			string reply = ReadLine();
			while (ReadLine().Length > 0) { }
			string[] parts = reply.Split(' ');
			if (parts.Length < 2 || parts[1] != "200") {
				CloseConnection();
				throw new EngineException2(parts.Length > 1 && int.TryParse(parts[1], out int code) ? code : 151, "Proxy refused the tunnel: " + reply);
			}
		}

		private void StartTls(string serverName) {
			SslStream ssl = new SslStream(stream, false, (sender, certificate, chain, errors) => {
				sslServerCert = new CertificateHandle(new X509Certificate2(certificate));
				if (errors == SslPolicyErrors.None) return true;
				if (sslAcceptServerCert != null && sslAcceptServerCert.Value.Equals(certificate)) return true;
				bool[] acceptCert = { false };
				X509Certificate2 cert = sslServerCert.Value;
				Fire(e => e.FireSSLServerAuthentication(cert.RawData, cert.Subject, cert.Issuer, errors.ToString(), acceptCert));
				return acceptCert[0];
			});
			try {
				X509CertificateCollection clientCerts = sslCert == null ? null : new X509CertificateCollection(new X509Certificate[] { sslCert.Value });
				ssl.AuthenticateAsClient(serverName, clientCerts, System.Security.Authentication.SslProtocols.Tls12, false);
			} catch (Exception ex) {
				CloseConnection();
				throw new EngineException2(ex, 270, "SSL handshake failed: " + ex.Message);
			}
			stream = ssl;
		}

		private void CloseConnection() {
			if (client == null) return;
			if (stream != null) stream.Close();
			client.Close();
			client = null;
			stream = null;
			connectedTo = null;
			Fire(e => e.FireDisconnected(0, "OK"));
		}

		private string ReadLine() {
			StringBuilder line = new StringBuilder();
			while (true) {
				int b = stream.ReadByte();
				if (b < 0) {
					if (line.Length == 0) throw new EngineException2(151, "HTTP protocol error: the server closed the connection.");
					break;
				}
				if (b == '\n') break;
				if (b != '\r') line.Append((char) b);
			}
			return line.ToString();
		}

		private byte[] ReadBytes(int count) {
			byte[] data = new byte[count];
			for (int done = 0; done < count; ) {
				int read = stream.Read(data, done, count - done);
				if (read == 0) throw new EngineException2(151, "HTTP protocol error: the body ended early.");
				done += read;
			}
			return data;
		}

		private void Fire(Action<IHttpComponent> raise) {
			if (events != null) raise(events);
		}
	}
}
