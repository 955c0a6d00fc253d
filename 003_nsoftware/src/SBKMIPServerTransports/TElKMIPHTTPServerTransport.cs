/*
 * Serves KMIP over HTTPS by putting a TElSimpleHTTPSServer in place of the TLS transport's server
 * and routing that server's callbacks through this class. The constructor creates the server,
 * keeps a typed reference to it and hooks DoAuthAttempt, DoPreparedHeaders and DoRequest to its
 * events. DoRequest takes POST and PUT bodies and passes them to the inherited request-received
 * handler along with a fresh TKMIPResponseData. It then waits until that response is marked
 * completed and writes its stream back as the HTTP body. The HTTP settings and header accessors
 * keep no state of their own and read or write the wrapped server directly, so they depend on the
 * constructor having run.
 */
using System;




using SBBaseClasses;

using SBConstants;

using SBDumper;

using SBKMIPCommon;



using SBKMIPUtils;

using SBSSLServer;

using SBStreams;

using SBStrUtils;

using SBUtils;

using SBStringList;

using SBCustomCertStorage;

using SBHTTPSCommon;

using SBHTTPSServer;

namespace SBKMIPServerTransports
{
	/// <summary>
	/// KMIP server transport that carries KMIP messages inside HTTP request and response bodies on
	/// top of the TLS transport.
	/// </summary>
	public class TElKMIPHTTPServerTransport : TElKMIPTLSServerTransport
	{
		/// <summary>
		/// Typed reference to the same object that CreateServer returns and the constructor stores
		/// in FServer; every HTTP-specific member below goes through it.
		/// </summary>
		protected internal SBHTTPSServer.TElSimpleHTTPSServer FHTTPSServer;
		
		/// <summary>
		/// Backing delegate for the OnAuthAttempt event; the add and remove accessors combine
		/// handlers into it, and DoAuthAttempt invokes it.
		/// </summary>
		protected internal SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent FOnAuthAttempt;
		
		/// <summary>
		/// Backing delegate for the OnPreparedHeaders event, invoked by DoPreparedHeaders.
		/// </summary>
		protected internal SBHTTPSServer.TSBSimpleHTTPSServerPreparedHeadersEvent FOnPreparedHeaders;
		
		/// <summary>
		/// Creates the HTTPS server and records it in FHTTPSServer as a side effect, so
		/// FHTTPSServer is set before the constructor subscribes to its events.
		/// </summary>
		protected internal override SBSSLServer.TElSimpleSSLServer CreateServer()
		{
			SBSSLServer.TElSimpleSSLServer Result = new SBHTTPSServer.TElSimpleHTTPSServer();
			FHTTPSServer = Result as SBHTTPSServer.TElSimpleHTTPSServer;
			return Result;
		}
		
		/// <summary>
		/// Forwards the server's authentication check to the user handler; with no handler
		/// attached, Allow keeps the value the server passed in.
		/// </summary>
		protected internal void DoAuthAttempt(object Sender, long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, ref bool Allow)
		{
			if (FOnAuthAttempt != null)
				FOnAuthAttempt(Sender, ConnectionId, HTTPMethod, URI, AuthMethod, Username, Password, ref  Allow);
		}
		
		/// <summary>
		/// Gives the user handler the header list about to be sent, so the handler can change it.
		/// </summary>
		protected internal void DoPreparedHeaders(object Sender, long ConnectionId, SBStringList.TElStringList Headers)
		{
			if (FOnPreparedHeaders != null)
				FOnPreparedHeaders(Sender, ConnectionId, Headers);
		}
		
		/// <summary>
		/// Handles one HTTP request on the given connection and builds the reply through
		/// FHTTPSServer, keyed by ConnectionId.
		/// </summary>
		protected internal void DoRequest(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Request, SBHTTPSServer.TElHTTPServerResponseParams Response, ref bool Handled)
		{
			// Marked handled for every method, including rejected ones, so the server sends the
			// response built here.
			Handled = true;
			// Only POST and PUT are treated as carrying a KMIP payload; any other method gets
			// status 400 with an empty body.
			if (Request.Method == TSBHTTPMethod.hmPost || Request.Method == TSBHTTPMethod.hmPut)
			{
				// One response object per request; the finally block frees it whether processing
				// succeeds or throws.
				TKMIPResponseData ResponseData = new TKMIPResponseData();
				try
				{
					// Status 200 is set up front and is replaced by 204 if anything below throws.
					FHTTPSServer.SetResponseStatus(ConnectionId, 200);
					if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServerTransports", "TKMIPHTTPServerTransportThread", "ProcessRequest", "Calling DoRequestReceived");
					// The request body is fetched from the server for this connection and passed
					// on with its content type; the handler fills ResponseData, possibly later
					// than this call returns.
					DoRequestReceived(ConnectionId, Request.ContentType, FHTTPSServer.GetRequestBytes(ConnectionId), ResponseData);
					// Polls every millisecond until the handler marks the response Completed; if
					// no handler is attached, the loop is skipped and the stream is sent as it
					// stands.
					while ((FOnRequestReceived != null) && !(ResponseData.Completed))
					{
						System.Threading.Thread.Sleep(1);
					}
					// Reads the whole response stream into one byte array and hands it to the
					// server together with the content type the handler chose.
					FHTTPSServer.SetResponseBytes(ConnectionId, SBStreams.__Global.StreamReadAll(ResponseData.ResponseStream), ResponseData.ContentType);
				}
				catch (System.Exception E)
				{
					// Any exception from the handler, the wait or the stream read is logged,
					// reported through DoKmipError and answered with status 204, the exception
					// message as reason phrase and zero content length.
					if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPServer", "SBKMIPServerTransports", "TKMIPHTTPServerTransportThread", "ProcessRequest", "Error message: " + E.Message);
					DoKmipError(ConnectionId, E.Message);
					FHTTPSServer.SetResponseStatus(ConnectionId, 204);
					Response.ReasonPhrase = E.Message;
					Response.ContentLength = 0;
				}
				finally
				{
					// FreeAndNil takes a ref object, so the typed variable goes through an object
					// temporary and is then assigned back.
					object TempObj = ResponseData;
					SBUtils.__Global.FreeAndNil(ref  TempObj);
					ResponseData = (TKMIPResponseData) TempObj;
				}
			}
			else
			{
				FHTTPSServer.SetResponseStatus(ConnectionId, 400);
				Response.ReasonPhrase = "Invalid request method";
				Response.ContentLength = 0;
			}
		}
		
		/// <summary>
		/// The Get/Set pairs from here down read and write the wrapped HTTPS server's setting of
		/// the same name; the transport stores no copy of its own.
		/// </summary>
		protected internal bool GetAllowKeepAlive()
		{
			bool Result = FHTTPSServer.AllowKeepAlive;
			return Result;
		}
		
		protected internal void SetAllowKeepAlive(bool Value)
		{
			FHTTPSServer.AllowKeepAlive = Value;
		}
		
		protected internal string GetAuthRealm()
		{
			string Result = FHTTPSServer.AuthRealm;
			return Result;
		}
		
		protected internal void SetAuthRealm(string Value)
		{
			FHTTPSServer.AuthRealm = Value;
		}
		
		protected internal bool GetAuthBasic()
		{
			bool Result = FHTTPSServer.AuthBasic;
			return Result;
		}
		
		protected internal void SetAuthBasic(bool Value)
		{
			FHTTPSServer.AuthBasic = Value;
		}
		
		protected internal bool GetAuthDigest()
		{
			bool Result = FHTTPSServer.AuthDigest;
			return Result;
		}
		
		protected internal void SetAuthDigest(bool Value)
		{
			FHTTPSServer.AuthDigest = Value;
		}
		
		protected internal int GetAuthDigestExpire()
		{
			int Result = FHTTPSServer.AuthDigestExpire;
			return Result;
		}
		
		protected internal void SetAuthDigestExpire(int Value)
		{
			FHTTPSServer.AuthDigestExpire = Value;
		}
		
		protected internal bool GetCloseConnectionOnUnauthorizedData()
		{
			bool Result = FHTTPSServer.CloseConnectionOnUnauthorizedData;
			return Result;
		}
		
		protected internal void SetCloseConnectionOnUnauthorizedData(bool Value)
		{
			FHTTPSServer.CloseConnectionOnUnauthorizedData = Value;
		}
		
		protected internal bool GetSendForbiddenAuto()
		{
			bool Result = FHTTPSServer.SendForbiddenAuto;
			return Result;
		}
		
		protected internal void SetSendForbiddenAuto(bool Value)
		{
			FHTTPSServer.SendForbiddenAuto = Value;
		}
		
		protected internal bool GetAllowWebSockets()
		{
			bool Result = FHTTPSServer.AllowWebSockets;
			return Result;
		}
		
		protected internal void SetAllowWebSockets(bool Value)
		{
			FHTTPSServer.AllowWebSockets = Value;
		}
		
		protected internal bool GetAllowCustomRequests()
		{
			bool Result = FHTTPSServer.AllowCustomRequests;
			return Result;
		}
		
		protected internal void SetAllowCustomRequests(bool Value)
		{
			FHTTPSServer.AllowCustomRequests = Value;
		}
		
		protected internal bool GetAllowOptionsResponseWithoutAuth()
		{
			bool Result = FHTTPSServer.AllowOptionsResponseWithoutAuth;
			return Result;
		}
		
		protected internal void SetAllowOptionsResponseWithoutAuth(bool Value)
		{
			FHTTPSServer.AllowOptionsResponseWithoutAuth = Value;
		}
		
		protected internal bool GetUseChunkedTransfer()
		{
			bool Result = FHTTPSServer.UseChunkedTransfer;
			return Result;
		}
		
		protected internal void SetUseChunkedTransfer(bool Value)
		{
			FHTTPSServer.UseChunkedTransfer = Value;
		}
		
		protected internal bool GetUseCompression()
		{
			bool Result = FHTTPSServer.UseCompression;
			return Result;
		}
		
		protected internal void SetUseCompression(bool Value)
		{
			FHTTPSServer.UseCompression = Value;
		}
		
		protected internal int GetCompressionLevel()
		{
			int Result = FHTTPSServer.CompressionLevel;
			return Result;
		}
		
		protected internal void SetCompressionLevel(int Value)
		{
			FHTTPSServer.CompressionLevel = Value;
		}
		
		/// <summary>
		/// FServer has to be assigned through CreateServer before the event subscriptions, because
		/// CreateServer is what sets FHTTPSServer.
		/// </summary>
		public TElKMIPHTTPServerTransport() : base()
		{
			FServer = CreateServer();
			FHTTPSServer.OnAuthAttempt += DoAuthAttempt;
			FHTTPSServer.OnPreparedHeaders += DoPreparedHeaders;
			FHTTPSServer.OnRequest += DoRequest;
			
		}
		
		/// <summary>
		/// Frees the server created in the constructor and clears FServer.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FServer;
			SBUtils.__Global.FreeAndNil(ref  TempObj);
			FServer = (SBSSLServer.TElSimpleSSLServer) TempObj;
		}
		
		/// <summary>
		/// Header and generic-request calls below pass straight through to the HTTPS server for the
		/// given connection id.
		/// </summary>
		public string GetRequestHeader(long ConnectionId, string Header)
		{
			string Result = FHTTPSServer.GetRequestHeader(ConnectionId, Header);
			return Result;
		}
		
		public string GetResponseHeader(long ConnectionId, string Header)
		{
			string Result = FHTTPSServer.GetResponseHeader(ConnectionId, Header);
			return Result;
		}
		
		public bool SetResponseHeader(long ConnectionId, string Header, string Value)
		{
			bool Result = FHTTPSServer.SetResponseHeader(ConnectionId, Header, Value);
			return Result;
		}
		
		public byte[] ProcessGenericRequest(long ConnectionId, byte[] RequestData)
		{
			byte[] Result = FHTTPSServer.ProcessGenericRequest(ConnectionId, RequestData);
			return Result;
		}
		
		
		/// <summary>
		/// The public properties below only call the matching Get/Set methods above.
		/// </summary>
		public bool AllowKeepAlive
		{
			get
			 {
				return GetAllowKeepAlive();
			}
			set
			 {
				SetAllowKeepAlive(value);
			}
		}
		
		
		public string AuthRealm
		{
			get
			 {
				return GetAuthRealm();
			}
			set
			 {
				SetAuthRealm(value);
			}
		}
		
		
		public bool AuthBasic
		{
			get
			 {
				return GetAuthBasic();
			}
			set
			 {
				SetAuthBasic(value);
			}
		}
		
		
		public bool AuthDigest
		{
			get
			 {
				return GetAuthDigest();
			}
			set
			 {
				SetAuthDigest(value);
			}
		}
		
		
		public int AuthDigestExpire
		{
			get
			 {
				return GetAuthDigestExpire();
			}
			set
			 {
				SetAuthDigestExpire(value);
			}
		}
		
		
		public bool CloseConnectionOnUnauthorizedData
		{
			get
			 {
				return GetCloseConnectionOnUnauthorizedData();
			}
			set
			 {
				SetCloseConnectionOnUnauthorizedData(value);
			}
		}
		
		
		public bool SendForbiddenAuto
		{
			get
			 {
				return GetSendForbiddenAuto();
			}
			set
			 {
				SetSendForbiddenAuto(value);
			}
		}
		
		
		public bool AllowWebSockets
		{
			get
			 {
				return GetAllowWebSockets();
			}
			set
			 {
				SetAllowWebSockets(value);
			}
		}
		
		
		public bool AllowCustomRequests
		{
			get
			 {
				return GetAllowCustomRequests();
			}
			set
			 {
				SetAllowCustomRequests(value);
			}
		}
		
		
		public bool AllowOptionsResponseWithoutAuth
		{
			get
			 {
				return GetAllowOptionsResponseWithoutAuth();
			}
			set
			 {
				SetAllowOptionsResponseWithoutAuth(value);
			}
		}
		
		
		public bool UseChunkedTransfer
		{
			get
			 {
				return GetUseChunkedTransfer();
			}
			set
			 {
				SetUseChunkedTransfer(value);
			}
		}
		
		
		public bool UseCompression
		{
			get
			 {
				return GetUseCompression();
			}
			set
			 {
				SetUseCompression(value);
			}
		}
		
		
		public int CompressionLevel
		{
			get
			 {
				return GetCompressionLevel();
			}
			set
			 {
				SetCompressionLevel(value);
			}
		}
		
		
		/// <summary>
		/// Custom accessors store handlers in FOnAuthAttempt, so they run when the wrapped server
		/// raises its own auth event through DoAuthAttempt.
		/// </summary>
		public event SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent OnAuthAttempt
		{
			add
			 {
				FOnAuthAttempt = (TSBSimpleHTTPSServerAuthAttemptEvent) System.Delegate.Combine(FOnAuthAttempt, value);
			}
			remove
			 {
				FOnAuthAttempt = (TSBSimpleHTTPSServerAuthAttemptEvent) System.Delegate.Remove(FOnAuthAttempt, value);
			}
		}
		
		
		public event SBHTTPSServer.TSBSimpleHTTPSServerPreparedHeadersEvent OnPreparedHeaders
		{
			add
			 {
				FOnPreparedHeaders = (TSBSimpleHTTPSServerPreparedHeadersEvent) System.Delegate.Combine(FOnPreparedHeaders, value);
			}
			remove
			 {
				FOnPreparedHeaders = (TSBSimpleHTTPSServerPreparedHeadersEvent) System.Delegate.Remove(FOnPreparedHeaders, value);
			}
		}
		
		/// <summary>
		/// Raises the inherited KMIP error event when a handler is attached; DoRequest calls it
		/// from its exception path.
		/// </summary>
		internal void DoKmipError(long ConnectionId, string Message)
		{
			if (FOnKMIPError != null)
				FOnKMIPError(ConnectionId, Message);
		}
		
		/// <summary>
		/// Calls the inherited request handler synchronously. The handler writes the reply into
		/// Response and sets Completed, and DoRequest waits for that flag.
		/// </summary>
		internal void DoRequestReceived(long ConnectionId, string ContentType, byte[] RequestData, TKMIPResponseData Response)
		{
			if (FOnRequestReceived != null)
				FOnRequestReceived(ConnectionId, ContentType, RequestData, Response);
		}
	}
}
