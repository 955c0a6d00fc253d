/*
 * Listens on a local address for a browser's OAuth 2 redirect, over plain TCP through TElSocket or
 * over TLS through TElSimpleSSLServer, and collects the HTTP request header lines it receives. The
 * caller activates it and then polls Receive. Plain-socket data is read on the caller's thread,
 * while TLS data arrives on a server thread through ServerDataHandler, so both paths share one
 * byte buffer whose head and tail are guarded by FBufferLock. ParseBuffer splits CR LF terminated
 * lines into RequestHeader until it meets the empty line. With CatchAnchor on, the first request
 * gets a script page that reloads the URL with its fragment turned into a query, and only the
 * second request completes, firing OnComplete before ResponsePage is sent.
 */
using System;
using System.Linq;

using SBSSLCommon;
using SBUtils;
using SBOAuth2;
using SBTypes;
using SBCustomCertStorage;
using SBConstants;
using SBSSLConstants;
using SBSocket;
using SBStrUtils;
using SBStringList;
using SBBaseClasses;
using SBBufferUtils;
using SBSSLServer;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBBufferUtils.__Global;

namespace SBSimpleOAuth2
{
	/// <summary>Receives a redirect with an authorization request result.</summary>
	internal class TElSimpleOAuth2RedirectReceiver : TSBDisposableBase
	{
		/// <summary>
		/// Holds received bytes in the range [FBufferHead, FBufferTail); Activate allocates it to
		/// FBufferSize bytes and Deactivate releases it.
		/// </summary>
		byte[] FBuffer = EmptyArray();
		int FBufferHead = 0;
		/// <summary>
		/// Default capacity of 51200 bytes. It is read only when Activate allocates the buffer, so
		/// a change takes effect at the next activation.
		/// </summary>
		int FBufferSize = 51200;
		int FBufferTail = 0;
		bool FCatchAnchor = false;
		/// <summary>
		/// Set once the anchor catcher page has gone out, so the next complete request is treated
		/// as the real redirect.
		/// </summary>
		bool FCatcherSent = false;
		/// <summary>
		/// Identifier of the first TLS connection that delivered data; -1 until then, after which
		/// data from any other connection is ignored.
		/// </summary>
		int FConnectionId = -1;
		/// <summary>
		/// Latched by Receive on completion, so later calls return true without reading again.
		/// </summary>
		bool FDone = false;
		TElStringList FRequestHeader = new TElStringList();
		TElStringList FResponsePage = new TElStringList();
		TElSimpleSSLServer FServer = null;
		/// <summary>
		/// Guards the buffer, head and tail, which the TLS server thread and the caller's thread
		/// both update.
		/// </summary>
		readonly object FBufferLock = new object();
		TElMemoryCertStorage FServerCerts = null;
		bool[] FServerCiphersuites = null;
		int[] FServerCiphersuitePriorities = null;
		TSBSSLPredefinedConfiguration FServerConfiguration = TSBSSLPredefinedConfiguration.spcDefault;
		/// <summary>
		/// Zero keeps the versions chosen by the predefined configuration.
		/// </summary>
		short FServerVersions = 0;
		TElSocket FSocket = null;
		/// <summary>
		/// Milliseconds; used for each socket receive and send and handed to the TLS server.
		/// </summary>
		int FSocketTimeout = 60000;
		/// <summary>
		/// Last fatal TLS error code; a nonzero value makes the next Receive in TLS mode throw.
		/// </summary>
		int FSSLErrorCode = 0;
		bool FUseIPv6 = false;
		TNotifyEvent FOnComplete;

		/// <summary>
		/// Copies the priority and enabled flag for indexes 0 to 241 onto the server, so both
		/// arrays must hold at least 242 entries.
		/// </summary>
		internal void ApplyCiphersuites()
		{
			for (int I = 0; I <= 241; I++)
			{
				FServer.set_CipherSuitePriorities((short)I, FServerCiphersuitePriorities[I]);
				FServer[(short)I] = FServerCiphersuites[I];
			}
		}

		/// <summary>
		/// Requires a non-empty certificate storage with at least one certificate whose private key
		/// is present; otherwise throws error 2571.
		/// </summary>
		internal void CheckServerCertificate()
		{
			if (FServerCerts == null || FServerCerts.Count == 0)
				throw new EElOAuth2RedirectReceiverError(2571,
					"A server certificate is required to handle HTTPS redirects");

			for (int I = 0; I <= FServerCerts.Count - 1; I++)
				if (FServerCerts[ I].PrivateKeyExists)
					return;

			throw new EElOAuth2RedirectReceiverError(2571, "At least one server certificate MUST contain a private key");
		}

		/// <summary>
		/// Checks certificates before building anything, wires the data and error handlers, applies
		/// the configuration and then the optional version and cipher overrides, and starts
		/// listening by setting Active last.
		/// </summary>
		internal void CreateServer(string LocalAddress, ushort LocalPort)
		{
			CheckServerCertificate();

			FServer = new TElSimpleSSLServer();
			try
			{
				FServer.OnData += new TSBDataEvent(ServerDataHandler);
				FServer.OnSSLError += new TSBErrorEvent(ServerErrorHandler);
				FServer.CertStorage = FServerCerts;
				FServer.Configure(FServerConfiguration);
				if (FServerVersions != 0)
					FServer.Versions = FServerVersions;
				// Cipher settings are applied only when an enable array is supplied, and the
				// priorities array is then read as well.
				if ((FServerCiphersuites?.Length ?? 0) != 0)
					ApplyCiphersuites();
				FServer.Host = LocalAddress;
				FServer.Port = LocalPort;
				FServer.SocketTimeout = FSocketTimeout;
				FServer.UseIPv6 = FUseIPv6;
				FServer.UseTLS = true;
				FServer.Active = true;
			}
			catch (Exception)
			{
				// Frees the partly configured server, writes the cleared reference back into
				// FServer and rethrows.
				object Obj = FServer;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FServer = (TElSimpleSSLServer)Obj;
				throw;
			}
		}

		/// <summary>
		/// Binds and listens without accepting; the single connection is accepted later by
		/// ReceiveFromSocket. A bind or listen failure throws error 2572 carrying the socket result
		/// code.
		/// </summary>
		internal void CreateSocket(string LocalAddress, ushort LocalPort)
		{
			FSocket = new TElSocket();
			try
			{
				FSocket.ListenBinding.LocalIntfAddress = LocalAddress;
				FSocket.ListenBinding.Port = LocalPort;
				FSocket.UseIPv6 = FUseIPv6;

				int socketResult = FSocket.Bind();
				if (socketResult != 0)
					throw new EElOAuth2RedirectReceiverError(2572,
						"Redirect receiver cannot bind to {0}:{1}. Error: {2}", FSocket.ListenBinding.LocalIntfAddress, FSocket.ListenBinding.Port, socketResult);
				socketResult = FSocket.Listen();
				if (socketResult != 0)
					throw new EElOAuth2RedirectReceiverError(2572,
						"Redirect receiver cannot listen on {0}:{1}. Error: {2}", FSocket.ListenBinding.LocalIntfAddress, FSocket.ListenBinding.Port, socketResult);
			}
			catch (Exception)
			{
				// On failure the socket is closed and freed before rethrowing, so FSocket is not
				// left half open.
				FSocket.Close(true);
				object Obj = FSocket;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FSocket = (TElSocket)Obj;
				throw;
			}
		}

		internal void DoComplete()
		{
			if (FOnComplete != null)
				FOnComplete(this);
		}

		/// <summary>
		/// The catcher page turned the browser's '#' into '?' so the fragment reached this
		/// listener; this puts the fragment form back into the request line, and only the first
		/// header line is touched.
		/// </summary>
		internal void FixAnchor()
		{
			FRequestHeader[0] = StringReplace(FRequestHeader[0], "?", "#");
		}

		/// <summary>
		/// Scans from head for a CR LF pair; stopping at tail - 2 keeps I + 1 inside the filled
		/// part. Example: head 0 and tail 5 holding "GET\r\n" give a last start of 3, and 3 is
		/// returned. Returns -1 when fewer than two unread bytes remain.
		/// </summary>
		internal int IndexOfCRLF()
		{
			int result = -1;
			int LastCRLFIndex = FBufferTail - 2;
			if (FBufferHead > LastCRLFIndex)
				return result;

			for (int I = FBufferHead; I <= LastCRLFIndex; I++)
				if ((FBuffer[ I] == 13) && (FBuffer[ I + 1] == 10))
				{
					result = I;
					break;
				}

			return result;
		}

		/// <summary>
		/// Moves each complete line, without its CR LF, into RequestHeader and advances head past
		/// it. Returns true once the empty line ending the header is consumed, and false when no
		/// further full line is buffered; a partial line stays for the next call. Any request body
		/// is not read.
		/// </summary>
		internal bool ParseBuffer()
		{
			bool result = false;
			while (true)
			{
				int CRLFIndex = IndexOfCRLF();
				if (CRLFIndex < 0)
					return result;
				// A CR LF right at head is an empty line.
				if (CRLFIndex == FBufferHead)
				{ // Empty line - end of headers
					FBufferHead += 2;
					result = true;
					return result;
				}

				byte[] LineData = SBCopy(FBuffer, FBufferHead, CRLFIndex - FBufferHead);
				FRequestHeader.Add(StringOfBytes(LineData));
				ReleaseArray(ref LineData);
				// Skips the line's bytes plus the two terminator bytes.
				FBufferHead += (CRLFIndex - FBufferHead + 2);
			}
		}

		/// <summary>
		/// Accepts the pending connection while the socket is still listening, returning at once
		/// when none is waiting, then drains whatever is readable now without blocking between
		/// polls. Once connected, no further connection is accepted.
		/// </summary>
		internal void ReceiveFromSocket()
		{
			byte[] Tmp = null;
			int Buff = 0;
			int R = 0;
			if (FSocket.State == TSBSocketState.lisListening)
			{
				if (!FSocket.CanAccept(0))
					return;
				R = FSocket.Accept(0);
				if (R != 0)
					throw new EElOAuth2RedirectReceiverError(2572, R,
						"Failed to accept an incoming connection due to socket error {0}", R);
			}
			else if (FSocket.State != TSBSocketState.lisConnectedConnected)
				return;
			while (FSocket.CanReceive(0))
			{
				// Rewinds first, so the free space after tail is as large as possible before
				// reading.
				RewindBufferIfNeeded(false);
				Buff = 0;
				// With an empty buffer the receive writes straight into FBuffer; otherwise it
				// reads into a temporary array sized to the free space and copies the bytes in at
				// tail.
				if (FBufferTail == 0)
					R = FSocket.Receive(ref FBuffer, FBuffer?.Length ?? 0, FSocketTimeout, ref Buff);
				else
				{
					SetLength(ref Tmp, (FBuffer?.Length ?? 0) - FBufferTail);
					R = FSocket.Receive(ref Tmp, Tmp?.Length ?? 0, FSocketTimeout, ref Buff);
					if ((R == 0) && (Buff != 0))
						SBMove(Tmp, 0, FBuffer, FBufferTail, Buff);
					ReleaseArray(ref Tmp);
				}
				if (R != 0)
					throw new EElOAuth2RedirectReceiverError(2572, R,
						"Failed to receive data from the browser due to socket error {0}", R);
				if (Buff == 0)
					break; // a zero-byte read: the browser closed its side (or the buffer is full)
				FBufferTail += Buff;
			}
		}

		/// <summary>
		/// Wipes the whole buffer and empties it under the lock, ready for the next request.
		/// </summary>
		internal void ResetBuffer()
		{
			lock (FBufferLock)
			{
				int ASize = FBuffer?.Length ?? 0;
				if (ASize != 0)
					ZeroBytes(FBuffer, 0, ASize);
				FBufferHead = 0;
				FBufferTail = 0;
			}
		}

		/// <summary>
		/// Slides the unread bytes [head, tail) to the start and zeroes the rest, when forced or
		/// when the free space after tail is at most a fifth of the buffer. Example: with 51200
		/// bytes the rewind happens once tail reaches 40960, and head 40000, tail 41000 become head
		/// 0, tail 1000.
		/// </summary>
		internal void RewindBufferIfNeeded(bool Force)
		{
			int ASize = FBuffer?.Length ?? 0;
			if (Force || ((ASize - FBufferTail) <= ASize / 5))
			{
				SBMove(FBuffer, FBufferHead, FBuffer, 0, FBufferTail - FBufferHead);
				FBufferTail -= FBufferHead;
				FBufferHead = 0;
				ZeroBytes(FBuffer, FBufferTail, ASize - FBufferTail);
			}
		}

		/// <summary>
		/// Replies on the plain socket when there is one, otherwise through the TLS server on the
		/// connection captured by ServerDataHandler.
		/// </summary>
		internal void Send(byte[] Data)
		{
			if (FSocket != null)
				SendToSocket(Data);
			else
				FServer.SendData(FConnectionId, Data);
		}

		/// <summary>
		/// Sends a page whose script reloads the current URL after half a second with '#' replaced
		/// by '?', so a fragment returned by the authorization server reaches this listener as a
		/// query string.
		/// </summary>
		internal void SendCatcher()
		{
			const string ASCIIZ_UNICODE_ANCHOR_CATCHER_HTML =
				"<html>" +
					"<head><link rel=\"icon\" href=\"data:,\"></head>" +
					"<body>" +
						"<script>" +
				   			"function sendAnchor() " +
				   			"{ " +
				    			"var newurl = document.URL.replace(\"#\", \"?\"); " +
				    			"setTimeout(() => { window.location.href = newurl; }, 500); " +
				   			"} " +
				   			"window.onload = sendAnchor;" +
						"</script>" +
					"</body>" +
				"</html>";
			// keep-alive leaves the connection open, since both modes only ever read from the
			// first connection.
			const string ASCII_HTML_RESPONSE_HEADER_FORMAT = "HTTP/1.1 200 OK\r\nConnection: keep-alive\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: {0}\r\n\r\n{1}";

			// The page is pure ASCII, so its character count equals the UTF-8 byte count used as
			// Content-Length.
			string S = string.Format(ASCII_HTML_RESPONSE_HEADER_FORMAT, (object)(ASCIIZ_UNICODE_ANCHOR_CATCHER_HTML.Length), (object)ASCIIZ_UNICODE_ANCHOR_CATCHER_HTML);

			byte[] Response = StrToUTF8(S);
			ReleaseString(ref S);
			Send(Response);
			ReleaseArray(ref Response);
			FCatcherSent = true;
		}

		/// <summary>
		/// Sends ResponsePage as a complete HTTP 200 response and asks the browser to close the
		/// connection.
		/// </summary>
		internal void SendResponse()
		{
			const string ASCII_HTML_RESPONSE_HEADER_FORMAT = "HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: {0}\r\n\r\n{1}";
			string S = FResponsePage.Text;
			// Content-Length is the UTF-8 byte count rather than the character count, so non-ASCII
			// pages stay correctly framed; a null Text counts as zero bytes.
			S = string.Format(ASCII_HTML_RESPONSE_HEADER_FORMAT, System.Text.Encoding.UTF8.GetByteCount(S ?? string.Empty), S);
			byte[] Resp = StrToUTF8(S);
			ReleaseString(ref S);

			Send(Resp);

			ReleaseArray(ref Resp);
		}

		/// <summary>
		/// Loops until every byte is sent, since one call may send fewer; the offset is length
		/// minus remaining. Example: for 100 bytes with 60 sent first, the next call starts at
		/// offset 60 with 40 left. Any nonzero result throws error 2572.
		/// </summary>
		internal void SendToSocket(byte[] Data)
		{
			int I = 0;
			int R;
			int TO_SEND = Data?.Length ?? 0;
			while (TO_SEND != 0)
			{
				I = 0;
				R = FSocket.Send(Data, (Data?.Length ?? 0) - TO_SEND, TO_SEND, FSocketTimeout, ref I);
				if (R != 0)
					throw new EElOAuth2RedirectReceiverError(2572, R,
						"Failed to send data to the browser due to socket error {0}", R);
				TO_SEND -= I;
			}
		}

		internal void SetBufferSize(int Value)
		{
			FBufferSize = Value;
		}

		/// <summary>
		/// A null value clears the page; otherwise the lines are taken over through Assign.
		/// </summary>
		internal void SetResponsePage(TElStringList Value)
		{
			if (Value == null)
				FResponsePage.Clear();
			else
				FResponsePage.Assign(Value);
		}

		/// <summary>
		/// Runs on the TLS server's thread. It ignores senders that are not server threads, binds
		/// to the first connection id it sees and appends each chunk at tail under the lock.
		/// </summary>
		internal void ServerDataHandler(object Sender, byte[] Buffer)
		{
			if (!(Sender is TElSimpleSSLServerThread))
				return;
			int AID = (int)(Sender as TElSimpleSSLServerThread).ConnectionId;
			lock (FBufferLock)
			{
				if (FConnectionId < 0)
					FConnectionId = AID;
				else if (FConnectionId != AID)
					return;

				int ASize = Buffer?.Length ?? 0;
				// Forces a rewind only when the chunk does not fit after tail; if it still does
				// not fit, the unread data plus the chunk exceed the buffer and error 174087 is
				// thrown.
				RewindBufferIfNeeded((FBuffer?.Length ?? 0) - FBufferTail < ASize);
				if ((FBuffer?.Length ?? 0) - FBufferTail < ASize)
					throw new EElOAuth2RedirectReceiverError(174087,
						"Too long HTTP header line received. Maximum allowed length is {0} bytes", FBuffer?.Length ?? 0);

				SBMove(Buffer, 0, FBuffer, FBufferTail, ASize);
				FBufferTail += ASize;
			}
		}

		/// <summary>
		/// Records only fatal errors; Receive reports them on its next call in TLS mode.
		/// </summary>
		internal void ServerErrorHandler(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			if (Fatal)
				FSSLErrorCode = ErrorCode;
		}

		/// <summary>See <see cref = "TSBDisposableBase.Destroy()"/>.</summary>
		public override void Destroy()
		{
			// Stops the listeners and releases the buffer before the header and page lists are
			// freed.
			Deactivate();
			object Obj = FRequestHeader;
			FreeAndNil(ref Obj);
			FRequestHeader = (TElStringList)Obj;
			Obj = FResponsePage;
			FreeAndNil(ref Obj);
			FResponsePage = (TElStringList)Obj;
			// Drops the references to the certificates and cipher arrays without freeing them.
			FServerCerts = null;
			FServerCiphersuites = null;
			FServerCiphersuitePriorities = null;

			base.Destroy();
		}

		/// <summary>Activates the receiver with a URL.</summary>
		/// <param name = "URL">The URL to use for activation.</param>
		public void Activate(string URL)
		{
			string AScheme = EmptyString;
			string AUserName = EmptyString;
			string APassword = EmptyString;
			string AHost = EmptyString;
			ushort APort = (ushort)0;
			string APath = EmptyString;
			string AQuery = EmptyString;
			string AFragment = EmptyString;
			// Only scheme, host and port are used; the user, password, path, query and fragment
			// are parsed and discarded.
			ParseURL(URL, false, ref AScheme, ref AUserName, ref APassword, ref AHost, ref APort, ref APath, ref AQuery, ref AFragment);
			bool ASecure = StringEqualsIgnoreCase(AScheme, "https");
			// A URL without a port gets 443 for https and 80 for any other scheme.
			if (APort == 0)
			{
				if (ASecure)
					APort = 443;
				else
					APort = 80;
			}

			Activate(AHost, APort, ASecure);

			ReleaseString(ref AScheme);
			ReleaseString(ref AUserName);
			ReleaseString(ref APassword);
			ReleaseString(ref AHost);
			ReleaseString(ref APath);
			ReleaseString(ref AQuery);
			ReleaseString(ref AFragment);
		}

		/// <summary>Activates the receiver.</summary>
		/// <param name = "LocalAddress">The local IP address to listen on.</param>
		/// <param name = "LocalPort">The local port number to listen on.</param>
		/// <param name = "Secure">Defines whether the listener uses HTTPS.</param>
		public void Activate(string LocalAddress, ushort LocalPort, bool Secure)
		{
			// Each activation allocates the buffer at the current BufferSize and empties it.
			SetLength(ref FBuffer, FBufferSize);
			FBufferHead = 0;
			FBufferTail = 0;
			try
			{
				if (Secure)
					CreateServer(LocalAddress, LocalPort);
				else
					CreateSocket(LocalAddress, LocalPort);
			}
			catch (Exception)
			{
				// Releases the buffer again when the listener cannot start.
				ReleaseArray(ref FBuffer);
				throw;
			}
		}

		/// <summary>Deactivates the receiver.</summary>
		public void Deactivate()
		{
			object Obj;
			// Either listener may exist; each live one is stopped and freed and the buffer
			// released, so Receive throws 2573 afterwards unless it had already completed.
			if (IsAlive(FServer))
			{
				FServer.Active = false;
				Obj = FServer;
				FreeAndNil(ref Obj);
				FServer = (TElSimpleSSLServer)Obj;
			}

			if (IsAlive(FSocket))
			{
				FSocket.Close(true);
				Obj = FSocket;
				FreeAndNil(ref Obj);
				FSocket = (TElSocket)Obj;
			}

			ReleaseArray(ref FBuffer);
			FBufferHead = 0;
			FBufferTail = 0;
		}

		/// <summary>Receives a request.</summary>
		public bool Receive()
		{
			// Non-blocking poll: returns false until a full request header has been parsed, then
			// true on that call and every later one.
			bool result = FDone;
			if (result)
				return result;
			if ((FSocket == null) && (FServer == null))
				throw new EElOAuth2RedirectReceiverError(2573, "Redirect received is not active");
			// Plain mode reads here on the caller's thread; TLS mode only checks for a recorded
			// fatal error, since its data arrives through ServerDataHandler.
			if (FSocket != null)
				ReceiveFromSocket();
			else if (FSSLErrorCode != 0)
				throw new EElOAuth2RedirectReceiverError(2574, FSSLErrorCode,
					"Secure session failed due to SSL/TLS error {0}", FSSLErrorCode);

			bool AParsed;
			lock (FBufferLock)
				AParsed = ParseBuffer();
			if (!AParsed)
				return result;

			// First request under CatchAnchor: reply with the catcher page, discard that request
			// and keep waiting for the reload.
			if (FCatchAnchor && !FCatcherSent)
			{
				SendCatcher();
				ResetBuffer();
				FRequestHeader.Clear();
				return result;
			}

			// Set before OnComplete, so a Receive call made from inside the handler returns true.
			FDone = true;
			if (FCatchAnchor)
				FixAnchor();

			// OnComplete runs before the response goes out, so handlers can read RequestHeader and
			// still change ResponsePage.
			DoComplete();
			SendResponse();
			ResetBuffer();
			result = true;
			return result;
		}

		/// <summary>The working buffer size.</summary>
		/// <remarks>
		/// <para>The receiver uses this buffer to temporarily hold incoming data, such as a part of an HTTP request.</para>
		/// </remarks>
		public int BufferSize
		{
			get
			{
				return FBufferSize;
			}
			set
			{
				SetBufferSize(value);
			}
		}

		/// <summary>Defines whether to detect and correct anchored redirect URI.</summary>
		/// <remarks>
		/// <para>The receiver will try to detect whether the target application has been registered to receive anchored redirect URI, and will re-activate
		/// itself when the query string has been received.</para>
		/// </remarks>
		public bool CatchAnchor
		{
			get
			{
				return FCatchAnchor;
			}
			set
			{
				FCatchAnchor = value;
			}
		}

		/// <summary>
		/// Header lines of the received request, first line first and without CR LF; cleared when
		/// the catcher page is sent.
		/// </summary>
		public TElStringList RequestHeader
		{
			get
			{
				return FRequestHeader;
			}
		}

		/// <summary>The user's response page to return to the browser.</summary>
		/// <remarks>
		/// <para>This page will be sent back to the user's browser after the authorization result has been received.</para>
		/// </remarks>
		public TElStringList ResponsePage
		{
			get
			{
				return FResponsePage;
			}
			set
			{
				SetResponsePage(value);
			}
		}

		/// <summary>A collection of certificates used to provide TLS services.</summary>
		/// <remarks>
		/// <para>TLS provides encrypted service to handle confidential credentials which have been sent through the browser.</para>
		/// </remarks>
		public TElMemoryCertStorage ServerCerts
		{
			get
			{
				return FServerCerts;
			}
			set
			{
				// Replacing the storage after Activate does not change the one already handed to a
				// running server.
				FServerCerts = value;
			}
		}

		/// <summary>Enables or disables enumerated cipher suites.</summary>
		public bool[] ServerCipherSuites
		{
			get
			{
				return FServerCiphersuites;
			}
			set
			{
				// Applied at activation only when non-empty, and ServerCipherSuitePriorities must
				// then be set too.
				FServerCiphersuites = value;
			}
		}

		/// <summary>Contains preferences for the cipher suites.</summary>
		public int[] ServerCipherSuitePriorities
		{
			get
			{
				return FServerCiphersuitePriorities;
			}
			set
			{
				FServerCiphersuitePriorities = value;
			}
		}

		/// <summary>Selects a predefined TLS configuration.</summary>
		public TSBSSLPredefinedConfiguration ServerConfiguration
		{
			get
			{
				return FServerConfiguration;
			}
			set
			{
				FServerConfiguration = value;
			}
		}

		/// <summary>Enables or disables enumerated TLS versions.</summary>
		public short ServerVersions
		{
			get
			{
				return FServerVersions;
			}
			set
			{
				FServerVersions = value;
			}
		}

		/// <summary>The timeout for socket operations, in milliseconds.</summary>
		public int SocketTimeout
		{
			get
			{
				return FSocketTimeout;
			}
			set
			{
				FSocketTimeout = value;
			}
		}

		/// <summary>Switches between IPv6 and legacy IPv4 mode.</summary>
		public bool UseIPv6
		{
			get
			{
				return FUseIPv6;
			}
			set
			{
				FUseIPv6 = value;
			}
		}

		/// <summary>Fires when the authorization request result has been received.</summary>
		public event TNotifyEvent OnComplete
		{
			add
			{
				// Handlers are combined into one delegate that DoComplete invokes in the order
				// they were added.
				FOnComplete = Delegate.Combine(FOnComplete, value) as TNotifyEvent;
			}
			remove
			{
				FOnComplete = Delegate.Remove(FOnComplete, value) as TNotifyEvent;
			}
		}
	}
}
