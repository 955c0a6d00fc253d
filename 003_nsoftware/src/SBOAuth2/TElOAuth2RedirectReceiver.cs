/*
 * Runs a local HTTP listener that captures one OAuth 2.0 redirect and extracts the authorization
 * result from its query string. Activate binds and listens on an address and port. The caller then
 * polls Receive until it returns true. Receive accepts a single connection and splits the incoming
 * bytes into request lines inside FBuffer, tracked by FBufferHead and FBufferTail, and stores them
 * in FHeader. On the blank line that ends the header it sets FDone, raises OnComplete, sends
 * ResponsePage and closes the socket. The result getters parse the first request line lazily, and
 * only once FDone is set.
 */
namespace SBOAuth2 {
	using System;
	using SBBaseClasses;
	using SBStringList;
	using SBSocket;
	using SBStrUtils;
	using SBUtils;
	using SBTypes;


	public class TElOAuth2RedirectReceiver : TSBComponentBase {

		private const int EOAUTH2_SERVER_RESPONSE_FORMAT = 174082;

		private const int EOAUTH2_REDIRECTRECEIVER_INCOMPLETE_RESPONSE_HEADER = 174087;

		private const int EOAUTH2_REDIRECTRECEIVER_SOCKET_OPERATION_ERROR = 174088;

		private const int DEFAULT_RECEIVE_BUFFER_SIZE = 10240;

		private const int DEFAULT_SOCKET_TIMEOUT = 60000;

		private const int SOCKET_STATE_CONNECTED = 4;

		private const int SOCKET_STATE_LISTENING = 5;

		private const int WSE_SUCCESS = 0;

		protected internal string FAccessToken;

		protected internal string FAuthorizationCode;

		protected internal byte[] FBuffer;

		/// <summary>
		/// Offset in FBuffer of the first byte not yet consumed as a header line.
		/// </summary>
		protected internal int FBufferHead;

		/// <summary>
		/// Number of bytes FBuffer gets in Activate; it also caps the length of one header line.
		/// </summary>
		protected internal int FBufferSize;

		/// <summary>
		/// Offset just past the last received byte in FBuffer; bytes between head and tail are
		/// pending.
		/// </summary>
		protected internal int FBufferTail;

		protected internal bool FDone;

		protected internal int FExpiresIn;

		protected internal TElStringList FHeader;

		protected internal string FIdToken;

		protected internal TElStringList FResponsePage;

		protected internal string FScope;

		protected internal TElSocket FSocket;

		protected internal int FSocketTimeout;

		protected internal string FState;

		protected internal string FTokenType;

		protected internal bool FUseIPv6;

		protected internal TNotifyEvent FOnComplete;

		protected internal virtual void DoComplete() {
			if (FOnComplete != null)
				FOnComplete(this);
		}

		/// <summary>
		/// Returns empty until a request has completed. ParseResponse runs whenever the token is
		/// still empty, so a response without access_token is parsed again on each call.
		/// </summary>
		protected internal string GetAccessToken() {
			if (!FDone)
				return SBStrUtils.__Global.EmptyString;

			if (SBStrUtils.__Global.StringIsEmpty(FAccessToken))
				this.ParseResponse();

			return FAccessToken;
		}

		protected internal bool GetActive() {
			bool result = FSocket != null && (FSocket.State == SOCKET_STATE_LISTENING || FSocket.State == SOCKET_STATE_CONNECTED);
			return result;
		}

		/// <summary>
		/// Extracts only the code parameter from the first request line and caches it in
		/// FAuthorizationCode. It does not touch the other result fields.
		/// </summary>
		protected internal string GetAuthorizationCode() {
			string result = "";
			string query = "";
			if (!FDone)
				result = SBStrUtils.__Global.EmptyString;
			else {
				if (SBStrUtils.__Global.StringIsEmpty(FAuthorizationCode) && (FHeader != null)) {
					if (FHeader.Count == 0)
						throw new EElOAuth2RedirectReceiverError("Incomplete HTTP header received");

					
					string l = FHeader[0];
					if (SBStrUtils.__Global.StringStartsWith(l, "GET ", true))
						l = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(l, 4, SBStrUtils.__Global.StringLastIndexOf(l, ' ') - 4 - 0));

					// A relative request target gets a host prefix so the URL helper receives an
					// absolute URL; the host value only serves parsing.
					if (SBStrUtils.__Global.StringStartsWith(l, new string('/', 1)))
						l = "http://127.0.0.1" + l;

					query = SBOAuth2.__Global.GetQueryFromURL(l);

					if (SBStrUtils.__Global.StringIsEmpty(query))
						throw new EElOAuth2Error(EOAUTH2_SERVER_RESPONSE_FORMAT, "Invalid OAuth response format: {0}", "No authorization result data");

					// Drops the first character of the query before parameters are looked up.
					query = SBStrUtils.__Global.StringRemove(query, 0, 1);

					// A non-empty error parameter turns the redirect into a server error exception
					// carrying error, description, URI and state, each URL-decoded.
					if (!SBStrUtils.__Global.StringIsEmpty(SBOAuth2.__Global.GetQueryParam(query, "error")))
						throw new EElOAuth2ServerError(
							SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "error"), false),
							SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "error_description"), true),
							SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "error_uri"), false),
							SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "state"), false));

					FAuthorizationCode = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "code"), false);
				}
				result = FAuthorizationCode;
			}
			return result;
		}

		/// <summary>
		/// Before completion this returns 0. Otherwise it parses only while the access token is
		/// empty, so the value comes from the last ParseResponse.
		/// </summary>
		protected internal int GetExpiresIn() {
			if (!FDone)
				return 0;

			if (SBStrUtils.__Global.StringIsEmpty(FAccessToken))
				this.ParseResponse();

			return FExpiresIn;
		}

		protected internal string GetIdToken() {
			if (!FDone)
				return SBStrUtils.__Global.EmptyString;

			if (SBStrUtils.__Global.StringIsEmpty(FIdToken))
				this.ParseResponse();

			return FIdToken;
		}

		protected internal string GetScope() {
			if (!FDone)
				return SBStrUtils.__Global.EmptyString;

			// The empty access token serves as the "not parsed yet" marker here, as it does for
			// ExpiresIn and State.
			if (SBStrUtils.__Global.StringIsEmpty(FAccessToken))
				this.ParseResponse();

			return FScope;
		}

		protected internal string GetState() {
			if (!FDone)
				return SBStrUtils.__Global.EmptyString;

			if (SBStrUtils.__Global.StringIsEmpty(FAccessToken))
				this.ParseResponse();

			return FState;
		}

		protected internal string GetTokenType() {
			if (!FDone)
				return SBStrUtils.__Global.EmptyString;

			if (SBStrUtils.__Global.StringIsEmpty(FTokenType))
				this.ParseResponse();

			return FTokenType;
		}

		/// <summary>
		/// Parses the first request line the same way as GetAuthorizationCode, then fills every
		/// result field from the query parameters.
		/// </summary>
		protected internal void ParseResponse() {
			if (FHeader == null || (FHeader.Count == 0))
				throw new EElOAuth2RedirectReceiverError("Incomplete HTTP header received");

			
			string l = FHeader[0];
			if (SBStrUtils.__Global.StringStartsWith(l, "GET ", true))
				l = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(l, 4, SBStrUtils.__Global.StringLastIndexOf(l, ' ') - 4 - 0));

			if (SBStrUtils.__Global.StringStartsWith(l, new string('/', 1)))
				l = "http://localhost" + l;

			string query = SBOAuth2.__Global.GetQueryFromURL(l);

			if (SBStrUtils.__Global.StringIsEmpty(query))
				throw new EElOAuth2Error(EOAUTH2_SERVER_RESPONSE_FORMAT, "Invalid OAuth response format: {0}", "No authorization result data");

			query = SBStrUtils.__Global.StringRemove(query, 0, 1);

			if (!SBStrUtils.__Global.StringIsEmpty(SBOAuth2.__Global.GetQueryParam(query, "error")))
				throw new EElOAuth2ServerError(
					SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "error"), false),
					SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "error_description"), true),
					SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "error_uri"), false),
					SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "state"), false));

			FAccessToken = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "access_token"), false);
			FAuthorizationCode = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "code"), false);
			FIdToken = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "id_token"), false);
			FScope = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "scope"), false);
			FState = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "state"), false);
			FTokenType = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "token_type"), false);
			// A missing or non-numeric expires_in becomes 0 through StrToIntDef; "expires_in=3600"
			// yields 3600.
			query = SBEncoding.__Global.URLDecode(SBOAuth2.__Global.GetQueryParam(query, "expires_in"), false);
			FExpiresIn = SBStrUtils.__Global.StrToIntDef(query, 0);
		}

		/// <summary>
		/// Writes a 200 reply with Connection: close and ResponsePage as the body, then closes the
		/// connected socket. Receive calls it after raising OnComplete.
		/// </summary>
		protected internal void SendResponse() {
			
			string s = FResponsePage.Text;
			byte[] p = SBUtils.__Global.BytesOfString(
				string.Format("HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: {0}\r\n\r\n{1}", (s == null ? 0 : s.Length), s));
			SBUtils.__Global.ReleaseString(ref s);

			
			// m counts bytes still unsent, and each Send starts at offset Length(p) - m. For 500
			// bytes where the first Send reports 300, the next call starts at 300 with 200
			// remaining.
			int l = SBUtils.__Global.Length(p), m = l;
			while (m != 0) {
				int n = 0;
				int rc = FSocket.Send(p, SBUtils.__Global.Length(p) - m, m, SocketTimeout, ref n);

				if (rc != WSE_SUCCESS)
					throw new EElOAuth2RedirectReceiverError(EOAUTH2_REDIRECTRECEIVER_SOCKET_OPERATION_ERROR, rc,
						"Redirect receiver cannot sent the response page. Error: {0]", rc);

				m -= n;
			}

			
			FSocket.Close(false);
			SBUtils.__Global.ReleaseArray(ref p);
		}

		/// <summary>
		/// Negative values are ignored and the previous timeout is kept.
		/// </summary>
		protected internal void SetSocketTimeout(int Value) {
			if (FSocketTimeout != Value && (Value >= 0))
				FSocketTimeout = Value;
		}

		/// <summary>
		/// Copies the lines through Assign, so the component keeps its own list and later changes
		/// to Value do not affect it.
		/// </summary>
		protected internal void SetResponsePage(TElStringList Value) {
			FResponsePage.Assign(Value);
		}

		/// <summary>
		/// FBuffer stays empty here; Activate allocates it at BufferSize bytes.
		/// </summary>
		public TElOAuth2RedirectReceiver() : base() {
			FAuthorizationCode = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			FBufferHead = 0;
			FBufferSize = DEFAULT_RECEIVE_BUFFER_SIZE;
			FBufferTail = 0;
			FDone = false;
			FHeader = null;
			FResponsePage = new TElStringList();
			FSocket = null;
			FSocketTimeout = DEFAULT_SOCKET_TIMEOUT;
			FUseIPv6 = false;
		}

		/// <summary>
		/// Stops listening first, then frees the header and clears results, and only then frees the
		/// response page.
		/// </summary>
		public override void Destroy() {
			this.Deactivate();
			this.Reset();
			object page = FResponsePage;
			SBUtils.__Global.FreeAndNil(ref page);
			FResponsePage = (TElStringList)page;

			base.Destroy();
		}

		public void Activate(string URL) {
			
			string procol = SBStrUtils.__Global.EmptyString;
			string login = SBStrUtils.__Global.EmptyString;
			string password = SBStrUtils.__Global.EmptyString;
			string host = SBStrUtils.__Global.EmptyString;
			string path = SBStrUtils.__Global.EmptyString;
			string query = SBStrUtils.__Global.EmptyString;
			string fragment = SBStrUtils.__Global.EmptyString;
			ushort port = 0;

			SBStrUtils.__Global.ParseURL(URL, false, ref procol, ref login, ref password, ref host, ref port, ref path, ref query, ref fragment);

			if (port == 0)
				port = 80;

			this.Activate(host, port);

			SBUtils.__Global.ReleaseString(ref procol);
			SBUtils.__Global.ReleaseString(ref login);
			SBUtils.__Global.ReleaseString(ref password);
			SBUtils.__Global.ReleaseString(ref host);
			SBUtils.__Global.ReleaseString(ref path);
			SBUtils.__Global.ReleaseString(ref query);
			SBUtils.__Global.ReleaseString(ref fragment);
		}

		public void Activate(string LocalAddress, ushort LocalPort) {
			
			if (this.Active)
				this.Deactivate();

			// Reset clears results from any earlier redirect and sets Done to false, so Receive
			// waits for a new request.
			this.Reset();

			FSocket = new TElSocket();

			try {
				FSocket.ListenBinding.LocalIntfAddress = LocalAddress;
				FSocket.ListenBinding.Port = LocalPort;
				FSocket.UseIPv6 = FUseIPv6;

				int rc = FSocket.Bind();

				if (rc != WSE_SUCCESS)
					throw new EElOAuth2RedirectReceiverError(EOAUTH2_REDIRECTRECEIVER_SOCKET_OPERATION_ERROR, "Redirect receiver cannot bind to {0}:{1}. Error: {2}",
						FSocket.ListenBinding.LocalIntfAddress, FSocket.ListenBinding.Port, rc);

				rc = FSocket.Listen();

				if (rc != WSE_SUCCESS)
					throw new EElOAuth2RedirectReceiverError(EOAUTH2_REDIRECTRECEIVER_SOCKET_OPERATION_ERROR, "Redirect receiver cannot listen on {0}:{1}. Error: {2}",
						FSocket.ListenBinding.LocalIntfAddress, FSocket.ListenBinding.Port, rc);
			} catch (Exception) {
				// On a bind or listen failure the socket is closed and freed before the exception
				// propagates, which leaves FSocket null and Active false.
				FSocket.Close(true);
				object socket = FSocket;
				SBUtils.__Global.FreeAndNil(ref socket);
				FSocket = (TElSocket)socket;
				throw;
			}

			
			// Reset has freed FHeader just above, so a fresh list is normally created here before
			// any line is received.
			if (FHeader == null)
				FHeader = new TElStringList();
			else
				FHeader.Clear();

			SBUtils.__Global.SetLength(ref FBuffer, FBufferSize);
		}

		/// <summary>
		/// Frees the socket and the receive buffer but keeps FHeader and the parsed results, so the
		/// properties stay readable after completion.
		/// </summary>
		public void Deactivate() {
			if (SBUtils.__Global.IsAlive(FSocket)) {
				FSocket.Close(true);
				object socket = FSocket;
				SBUtils.__Global.FreeAndNil(ref socket);
				FSocket = (TElSocket)socket;
			}

			SBUtils.__Global.ReleaseArray(ref FBuffer);
			FBufferHead = 0;
			FBufferTail = 0;
		}

		/// <summary>
		/// Non-blocking poll: CanAccept and CanReceive use a zero wait, and the method returns
		/// false when nothing is pending. After completion it returns true at once, even though the
		/// socket has already been released.
		/// </summary>
		public bool Receive() {
			
			bool done = FDone;
			if (done)
				return done;

			
			if (!this.Active)
				throw new EElOAuth2RedirectReceiverError("Redirect receiver is not active; call an Activate() method first");

			
			// While listening, at most one pending connection is accepted per call. Any state
			// other than listening or connected just reports not done.
			if (FSocket.State == SOCKET_STATE_LISTENING) {
				if (!FSocket.CanAccept(0))
					return done;

				int rc = FSocket.Accept(0);

				if (rc != WSE_SUCCESS)
					throw new EElOAuth2RedirectReceiverError(EOAUTH2_REDIRECTRECEIVER_SOCKET_OPERATION_ERROR, rc,
						"Redirect receiver cannot accept incoming connection. Error: {0]", rc);
			} else
			if (FSocket.State != SOCKET_STATE_CONNECTED)
				return done;

			
			while (FSocket.CanReceive(0)) {
				
				byte[] b = null;
				int n = 0;
				// Each read is limited to the free space after FBufferTail.
				SBUtils.__Global.SetLength(ref b, SBUtils.__Global.Length(FBuffer) - FBufferTail);
				int rc = FSocket.Receive(ref b, SBUtils.__Global.Length(b), this.SocketTimeout, ref n);

				if ((rc == WSE_SUCCESS) && (n != 0))
					SBBufferUtils.__Global.SBMove(b, 0, FBuffer, FBufferTail, n);

				SBUtils.__Global.ReleaseArray(ref b);

				if (rc != WSE_SUCCESS)
					throw new EElOAuth2RedirectReceiverError(EOAUTH2_REDIRECTRECEIVER_SOCKET_OPERATION_ERROR, rc,
						"Redirect receiver cannot receive data. Error: {0}", rc);

				// A successful read of zero bytes means the peer closed before the blank line that
				// ends the header.
				if (n == 0)
					throw new EElOAuth2RedirectReceiverError(EOAUTH2_REDIRECTRECEIVER_INCOMPLETE_RESPONSE_HEADER, "Incomplete HTTP header received");

				FBufferTail += n;
				n = SBUtils.__Global.Length(FBuffer);

				for (; ; ) {
					
					// Searches for the next CRLF starting at FBufferHead; l is its absolute offset
					// in FBuffer.
					int l = SBStrUtils.__Global.SBPos(SBUtils.__Global.BytesOfString("\r\n"), FBuffer, FBufferHead);

					if (l < 0) {
						// With no CRLF, a buffer that is full from offset 0 holds a single line
						// longer than BufferSize, which can never complete.
						if ((FBufferHead == 0) && (FBufferTail >= SBUtils.__Global.Length(FBuffer)))
							throw new EElOAuth2RedirectReceiverError(EOAUTH2_REDIRECTRECEIVER_INCOMPLETE_RESPONSE_HEADER,
								"Too long HTTP header line received. Maximum allowed length is {0} bytes", SBUtils.__Global.Length(FBuffer));

						// Compacts when the head is past three quarters of the buffer or the tail
						// has reached its end. With 10240 bytes the threshold is 7680, so a head
						// of 8000 moves the pending bytes to offset 0 and zeroes the rest.
						if ((FBufferHead > (n >> 2) * 3) || (FBufferTail >= n)) {
							
							SBBufferUtils.__Global.SBMove(FBuffer, FBufferHead, FBuffer, 0, FBufferTail - FBufferHead);
							FBufferTail -= FBufferHead;
							FBufferHead = 0;
							SBBufferUtils.__Global.ZeroBytes(FBuffer, FBufferTail, n - FBufferTail);
							break;
						}

						break;
					} else {
						
						// A CRLF right at the head is the empty line ending the HTTP header. FDone
						// is set before DoComplete, so handlers can already read the result
						// properties.
						if (l == FBufferHead) {
							FDone = true;
							this.DoComplete();

							this.SendResponse();
							this.Deactivate();
							done = true;

							return done;
						}

						
						// Stores the line without its CRLF and moves the head past it; a head of 0
						// and a CRLF at 25 give a new head of 27.
						FHeader.Add(SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(FBuffer, FBufferHead, l - FBufferHead)));
						FBufferHead += l - FBufferHead + 2;
					}
				}
			}

			return done;
		}

		/// <summary>
		/// After Reset, FHeader is null and the result getters return empty values until another
		/// request completes.
		/// </summary>
		public void Reset() {
			
			SBUtils.__Global.ReleaseString(ref FAccessToken);
			SBUtils.__Global.ReleaseString(ref FAuthorizationCode);
			FExpiresIn = 0;
			SBUtils.__Global.ReleaseString(ref FIdToken);
			SBUtils.__Global.ReleaseString(ref FScope);
			SBUtils.__Global.ReleaseString(ref FState);
			SBUtils.__Global.ReleaseString(ref FTokenType);
			object header = FHeader;
			SBUtils.__Global.FreeAndNil(ref header);
			FHeader = (TElStringList)header;
			FDone = false;
		}

		public string AccessToken { get {
			
			return this.GetAccessToken();
		} }

		public bool Active { get {
			
			return this.GetActive();
		} }

		public string AuthorizationCode { get {
			
			return this.GetAuthorizationCode();
		} }

		public bool Done { get {
			return FDone;
		} }

		public int ExpiresIn { get {
			return this.GetExpiresIn();
		} }

		/// <summary>
		/// Same list as ReceivedHeaders; null before the first Activate and after Reset.
		/// </summary>
		public TElStringList Header {
			get {
				// @return: HTTP header.
				return FHeader;
			}
		}

		public string IdToken { get {
			
			return this.GetIdToken();
		} }

		public TElStringList ReceivedHeaders {
			get {
				// @return: A list of HTTP header lines received so far.
				return FHeader;
			}
		}

		public string Scope { get {
			// @return: Contains the resource access scope approved for the client by the resource owner. In some cases
			// it may not match the scope requested by the client.
			return this.GetScope();
		} }

		public string State { get {
			// @return: Contains the opaque value passed within the authorization URL, optinally used by both parties for storing
			// any arbitrary data.
			return this.GetState();
		} }

		public string TokenType { get {
			// @return: Contains the type of the returned access token - typically Bearer.
			return this.GetTokenType();
		} }

		/// <summary>
		/// A changed size takes effect at the next Activate, where the buffer is allocated. The
		/// value is not range-checked.
		/// </summary>
		public int BufferSize {
			get {
				// @return: Contains the size of the internal authorization result receive buffer.
				return FBufferSize;
			}
			set {
				// @param Value: Contains the size of the internal authorization result receive buffer.
				FBufferSize = value;
			}
		}

		public TElStringList ResponsePage {
			get {
				// @return: Use this for altering the HTML response page returned to web browser after the completion code is received.
				return FResponsePage;
			}
			set {
				// @param Value: Use this for altering the HTML response page returned to web browser after the completion code is received.
				this.SetResponsePage(value);
			}
		}

		public bool UseIPv6 {
			get {
				// @return: Gets or sets a value indicating whether to use the IPv6 networking protocol for the
				// communication.
				return FUseIPv6;
			}
			set {
				// @param Value: Gets or sets a value indicating whether to use the IPv6 networking protocol for the
				// communication.
				FUseIPv6 = value;
			}
		}

		/// <summary>
		/// Used as the per-call timeout for both Send and Receive on the connected socket.
		/// </summary>
		public int SocketTimeout {
			get {
				// @return: Contains the socket I/O timeout.
				return FSocketTimeout;
			}
			set {
				// @param Value: Contains the socket I/O timeout.
				this.SetSocketTimeout(value);
			}
		}

		/// <summary>
		/// Raised from Receive once per completed request, before the response page is sent and the
		/// socket is released.
		/// </summary>
		public event TNotifyEvent OnComplete {
			add {
				FOnComplete += value;
			}
			remove {
				FOnComplete -= value;
			}
		}
	}
}
