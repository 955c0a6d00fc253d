/*
 * Implements an HTTP and HTTPS client on top of the TLS client base class. The public verbs (Get,
 * Post, Put, PostWebForm, PostMultipart, CustomRequest) load body streams into FDataStreams and
 * call PerformRequest with a numeric method code. PerformRequest loops over InitiateRequest, Open
 * and PerformExchange, repeating while redirects or authentication challenges set FDoReconnect.
 * PerformExchange writes the queued streams in SendBufferSize pieces, while HandleIncomingData
 * parses the response, chooses redirects or auth retries and feeds the body through
 * ProcessDataBlock into HandleReadyData. Per-attempt state lives in shared fields that
 * InitBeforeSending and the ResetConnection methods must reset before each pass.
 */
using System;
using System.IO;
using System.Globalization;
using SBStringList;
using SBStreams;
using SBHTTPSCommon;
using SBHTTPSConstants;
using SBDumper;
using SBWebSocketClient;
using SBCookieMgr;

namespace SBHTTPSClient
{

	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElHTTPSClient : SBSimpleSSL.TElCustomSimpleSSLClient
	{
		/// <summary>
		/// Verb text sent on the request line when the numeric method code is 0; CustomRequest
		/// fills it and ComposeRequest reads it.
		/// </summary>
		protected internal string FCustomRequestMethod;
		/// <summary>
		/// Raw receive buffer. HandleIncomingData appends every incoming block and the header
		/// parser reads from its start. Once a header is parsed, the bytes before FContentStart are
		/// cut off, so only body bytes remain for ProcessDataBlock.
		/// </summary>
		protected internal byte[] FBuffer;
		/// <summary>
		/// Index into HTTPVersionStrings for the request line. SetUpHeaders also derives the
		/// default keep-alive behaviour from it: close for HTTP/1.0, keep-alive otherwise.
		/// </summary>
		protected internal SBHTTPSConstants.TSBHTTPVersion FVersion;
		protected internal TElHTTPRequestParams FRequestParameters;
		protected internal SBStringList.TElStringList FRequestHeaders;
		protected internal SBStringList.TElStringList FResponseHeaders;
		protected internal SBStringList.TElStringList FRequestCookies;
		protected internal SBStringList.TElStringList FResponseCookies;
		protected internal string FHTTPProxyHost;
		protected internal int FHTTPProxyPort;
		protected internal string FHTTPProxyUsername;
		protected internal string FHTTPProxyPassword;
		/// <summary>
		/// Numeric proxy authentication mode. In this class, 1 makes SetUpHeaders send proxy Basic
		/// credentials up front on plain HTTP, 2 joins the Digest challenge checks and 3 joins the
		/// NTLM challenge checks in HandleIncomingData. GetWebTunnelSettings also passes the value
		/// on as the tunnel authentication mode.
		/// </summary>
		protected internal int FHTTPProxyAuthentication;
		protected internal SBStringList.TElStringList FHTTPProxyRequestHeaders;
		protected internal bool FUseHTTPProxy;
		/// <summary>
		/// True when the current URL scheme is https or wss; set by InitiateRequest. It decides
		/// between tunnelling through the proxy and sending absolute URLs to it, and whether proxy
		/// Basic credentials go into the request headers.
		/// </summary>
		protected internal bool FUseEncryption;
		protected internal SBHTTPSConstants.TSBHTTPVersion FServerVersion;
		/// <summary>
		/// Status code of the last parsed response. It keeps its previous value until a new header
		/// is parsed, which is why PerformRequest only returns it when FHeaderParsed is set.
		/// </summary>
		protected internal int FServerStatusCode;
		protected internal string FServerReasonPhrase;
		/// <summary>
		/// Set by the header parser once a status line and headers are complete. HandleIncomingData
		/// clears it again for interim 1xx responses other than 101 and 102, so the following final
		/// response is parsed too.
		/// </summary>
		protected internal bool FHeaderParsed;
		/// <summary>
		/// Offset in FBuffer where the body begins, as reported by the header parser;
		/// HandleIncomingData shifts the buffer left by this amount.
		/// </summary>
		protected internal int FContentStart;
		/// <summary>
		/// Response body length from the headers, or -1 while unknown. It is compared against
		/// FPassedLength, which counts raw bytes before any decoding.
		/// </summary>
		protected internal long FContentLength;
		protected internal System.DateTime FDate;
		protected internal SBHTTPSCommon.TElCustomSAMLAdapter FSAMLAdapter;
		/// <summary>
		/// Allows gzip and deflate: requests get an Accept-Encoding header and, together with
		/// RequestCompressionLevel, request bodies may be compressed and sent chunked.
		/// </summary>
		protected internal bool FUseCompression;
		/// <summary>
		/// Decoder for compressed response content. ProcessDataBlock runs it after all transfer
		/// codings are removed, and only when its Gzipped or Deflated flag is set.
		/// </summary>
		protected internal SBHTTPSCommon.TElHTTPCompressedProcessor FRespCompressedProcessor;
		/// <summary>
		/// Decoder for gzip or deflate entries of the response Transfer-Encoding list.
		/// ProcessDataBlock throws if such an entry appears while neither of its flags is set.
		/// </summary>
		protected internal SBHTTPSCommon.TElHTTPCompressedProcessor FRespTransCompressedProcessor;
		/// <summary>
		/// Encoder for request bodies. InitBeforeSending configures it from RequestCompressionLevel
		/// and RequestCompressionGZip, and PerformExchange applies it to chunked uploads.
		/// </summary>
		protected internal SBHTTPSCommon.TElHTTPCompressedProcessor FRequCompressedProcessor;
		/// <summary>
		/// Response Transfer-Encoding names, walked from last to first in ProcessDataBlock; null or
		/// empty means the body is taken as it arrives. DoDocumentEnd frees the list after each
		/// document.
		/// </summary>
		protected internal SBStringList.TElStringList FTransferEncodings;
		/// <summary>
		/// One pending-byte slot per boundary between decoding stages. Stage k reads slot k-1 and
		/// appends its output to slot k, so the array needs one more slot than FTransferEncodings
		/// has entries; the last slot collects fully decoded bytes.
		/// </summary>
		protected internal byte[][] FTransferEncodingStates;
		protected internal bool FIgnoreUnknownTransferEncodings;
		/// <summary>
		/// Set by the body-less Post and Put overloads, so that PerformExchange pulls the body from
		/// OnDynamicDataNeeded. PerformRequest clears it in its finally block, so it lasts for one
		/// call only.
		/// </summary>
		protected internal bool FReadUsingEvent;
		protected internal bool FChunked;
		/// <summary>
		/// True when the request body is sent chunked. InitiateRequest decides it on every pass,
		/// and PerformExchange reads it when encoding each buffer.
		/// </summary>
		protected internal bool FChunkedReq;
		protected internal SBHTTPSCommon.TElHTTPChunkedProcessor FReqChunkedProcessor;
		protected internal SBHTTPSCommon.TElHTTPChunkedProcessor FRespChunkedProcessor;
		/// <summary>
		/// Policy that SetUpHeaders turns into a Connection header and into FCurrentKeepAlive.
		/// SetUpHeaders overwrites it with kapPreferKeepAlive whenever NTLM, Digest or Kerberos is
		/// enabled.
		/// </summary>
		protected internal TSBHTTPKeepAlivePolicy FKeepAlivePolicy;
		/// <summary>
		/// Whether the connection should stay open after this response. PerformRequest and
		/// PrepareReconnect close the socket when it is false, and HandleExchangeError uses it to
		/// judge a dropped connection.
		/// </summary>
		protected internal bool FCurrentKeepAlive;
		/// <summary>
		/// Loop condition of PerformExchange. It is set when the body length is reached, when the
		/// decoders report the end, for bodiless statuses, or by HandleExchangeError when a closed
		/// connection ends the document.
		/// </summary>
		protected internal bool FEndOfDocument;
		protected internal bool FFatalIOError;
		/// <summary>
		/// Host and port of the previous exchange. InitiateRequest closes an active connection when
		/// the new target differs; hosts are compared case-insensitively.
		/// </summary>
		protected internal string FPrevHost;
		protected internal ushort FPrevPort;
		protected internal bool FNTLMAuth;
		protected internal bool FForceNTLMAuth;
		protected internal bool FDigestAuth;
		protected internal bool FKerberosAuth;
		/// <summary>
		/// Number of challenges answered per scheme in the current handshake. HandleIncomingData
		/// throws once the NTLM, Digest or Negotiate count passes 3, and resets all four counters
		/// when a document completes.
		/// </summary>
		protected internal int FNTLMStep;
		protected internal int FDigestStep;
		protected internal int FBasicStep;
		protected internal int FNegotiateStep;
		/// <summary>
		/// Server challenge lines, exposed as AuthorizationRequest; FPDoAuthor holds the proxy
		/// ones. AuthModifyBefore matches them against FAuthPrefs and clears them after use, except
		/// for Digest.
		/// </summary>
		protected internal SBStringList.TElStringList FDoAuthor;
		protected internal SBStringList.TElStringList FPDoAuthor;
		/// <summary>
		/// Scheme preference order. AuthModifyBefore picks the first enabled entry that matches a
		/// stored challenge; the constructor fills the list with NTLM, Digest and Negotiate.
		/// </summary>
		protected internal SBStringList.TElStringList FAuthPrefs;
		/// <summary>
		/// FInAuth marks an authentication handshake in progress and is fed into
		/// AddAuthorizationHeader. FMoreAuth records that the last generated header needs another
		/// round trip, which also keeps PerformExchange from sending the request body.
		/// </summary>
		protected internal bool FInAuth;
		protected internal bool FMoreAuth;
		/// <summary>
		/// Set while a challenge response is part of an ongoing handshake; HandleReadyData then
		/// drops its body instead of delivering it.
		/// </summary>
		protected internal bool FSkipData;
		/// <summary>
		/// When set and no explicit Authorization is given, SetUpHeaders sends
		/// RequestParameters.Password as a Bearer token.
		/// </summary>
		protected internal bool FUseOAuth2;
		/// <summary>
		/// Set when a redirect keeps the request body: 301, 302, 307 or 308 for method codes 2, 7
		/// and 0. The sent streams are then kept, and PerformExchange rewinds them with
		/// ReturnSentStreams instead of disposing of them.
		/// </summary>
		protected internal bool FIntoDataRedirection;
		/// <summary>
		/// Progress marker: csHandshake after InitBeforeSending, csRequest once connected,
		/// csResponse after the whole body has been queued. PerformExchange waits 200 ms for
		/// incoming data only in csResponse.
		/// </summary>
		protected internal TSBHTTPClientConnStage FConnStage;
		protected internal string FTargetHost;
		protected internal int FTargetPort;
		protected internal string FURL;
		protected internal string FURLBase;
		protected internal string FURLBase2;
		/// <summary>
		/// Request bytes waiting to be sent, in order: the serialized header stream that
		/// InitiateRequest inserts at index 0, then the body streams. Fully sent entries move to
		/// FSentStreams, where they wait to be disposed of or rewound for a repeat.
		/// </summary>
		protected internal SBLists.TSBObjectList FDataStreams;
		protected internal SBLists.TSBObjectList FSentStreams;
		/// <summary>
		/// Size of the read buffer PerformExchange allocates, and so the largest amount sent per
		/// write; the default is 4194304 bytes.
		/// </summary>
		protected internal int FSendBufferSize;
		/// <summary>
		/// Redirect or retry target for the next pass of PerformRequest's loop. FRelocationCount
		/// counts redirects against FMaxRedirections, where -1 means no limit.
		/// </summary>
		protected internal string FRelocationURL;
		protected internal int FRelocationCount;
		/// <summary>
		/// URL actually requested in the current pass; PrepareReconnect reuses it for
		/// authentication retries when AuthStickToLastURL is set.
		/// </summary>
		protected internal string FActualCurrURL;
		protected internal int FMaxRedirections;
		protected internal bool FAuthStickToLastURL;
		/// <summary>
		/// Raw body bytes taken from FBuffer by ProcessDataBlock; reaching FContentLength ends the
		/// document.
		/// </summary>
		protected internal long FPassedLength;
		/// <summary>
		/// True after OnDocumentBegin fired for this response, so DoDocumentEnd is only called for
		/// documents that were begun.
		/// </summary>
		protected internal bool FDocumentStarted;
		protected internal SBTypes.TNotifyEvent FOnDocumentBegin;
		protected internal SBTypes.TNotifyEvent FOnDocumentEnd;
		/// <summary>
		/// Numeric method of the request in progress, as passed by the public methods: 0 custom, 1
		/// Get, 2 Post, 3 Head, 4 Options, 5 Delete, 6 Trace, 7 Put. A 303 redirect can change it
		/// to 1.
		/// </summary>
		protected internal int FRequestMethod;
		protected internal int FRequestCompressionLevel;
		protected internal bool FRequestCompressionGZip;
		protected internal System.IO.Stream FOutputStream;
		protected internal SBUtils.TSBDataEvent FOnData;
		protected internal SBHTTPSCommon.TSBHTTPHeadersEvent FOnReceivingHeaders;
		protected internal SBHTTPSCommon.TSBHTTPHeadersEvent FOnPreparedHeaders;
		protected internal TSBHTTPRedirectionEvent FOnRedirection;
		protected internal TSBHTTPCookieEvent FOnCookie;
		protected internal SBTypes.TSBProgressEvent FOnProgress;
		protected internal SBUtils.TSBDataEvent FOnSendData;
		protected internal TSBHTTPDynamicDataNeededEvent FOnDynamicDataNeeded;
		protected internal TSBHTTPUnsupportedTransferEncoding FOnUnsupportedTransferEncoding;
		protected internal bool FDoReconnect;
		protected internal byte[] FEndOfHeaderDelimiter;
		protected internal byte[] FHeaderElemDelimiter;
		/// <summary>
		/// FToUpload is the byte total reported to OnProgress, and -1 for chunked uploads of
		/// unknown size. FDownloaded counts delivered body bytes after decoding, and FUploaded
		/// counts bytes written to the socket.
		/// </summary>
		protected internal long FToUpload;
		protected internal long FDownloaded;
		protected internal long FUploaded;
		/// <summary>
		/// Credentials for server authentication, taken from the URL user info or, when empty
		/// there, from RequestParameters.
		/// </summary>
		protected internal string FCurUsername;
		protected internal string FCurPassword;
		/// <summary>
		/// Use100Continue is the user setting. FUsing100Continue is set per request when an Expect
		/// header was actually added, and F100ContinueReceived records the interim 100 response
		/// that releases the body.
		/// </summary>
		protected internal bool FUse100Continue;
		protected internal bool FUsing100Continue;
		protected internal bool F100ContinueReceived;
		/// <summary>
		/// When set, HandleReadyData discards the bodies of 301, 302, 303, 307 and 308 responses.
		/// </summary>
		protected internal bool FSuppressRedirectionContent;
		/// <summary>
		/// Lets a fragment from the URL or from a relative Location stay in the request path
		/// instead of being dropped.
		/// </summary>
		protected internal bool FAllowHashSignInURL;
		/// <summary>
		/// Authentication sequence state passed to AddAuthorizationHeader: oSeq goes with the
		/// server credentials, pSeq with the proxy credentials. ResetAuth terminates and
		/// reinitializes both.
		/// </summary>
		protected internal SBHTTPAuth.AUTH_SEQ oSeq;
		protected internal SBHTTPAuth.AUTH_SEQ pSeq;
		protected internal bool FSSLEnabled;
		/// <summary>
		/// Set once any request bytes reach the socket in this pass. PerformRequest only retries a
		/// failed exchange on a reused connection while nothing was sent.
		/// </summary>
		protected internal bool FDataSentInRequest;
		protected internal SBCookieMgr.TElCookieManager FCookieManager;
		/// <summary>
		/// Cache of complete Authorization header lines keyed by URL, used when
		/// PersistentAuthHeader is on. AuthModifyBefore reads and fills it, and ClearAuthCache
		/// empties it.
		/// </summary>
		protected internal SBDictionary.TElDictionary FAuthHeadersMap;
		protected internal bool FPersistentAuthHeader;
		protected internal TSBHTTPBeforeWebSocketClientUsedEvent FOnBeforeWebSocketClientUsed;
		protected internal TSBHTTPWebSocketConnectionEstablishedEvent FOnWebSocketConnectionEstablished;
		/// <summary>
		/// Parsed multipart view of the output stream. FParseResponse is set for each new response
		/// and forces GetMultipartResponse to parse again.
		/// </summary>
		protected internal SBHTTPSCommon.TElHTTPMultipartReaderList FMultipartResponse;
		protected internal bool FParseResponse;

		/// <summary>
		/// Sets defaults and creates every owned list and processor. Request-side chunked and
		/// compression processors are initialized with true, response-side ones with false.
		/// </summary>
		public TElHTTPSClient(SBBaseClasses.TSBComponentBase AOwner) 
		{
			this.FUseOAuth2 = false;
			this.FHTTPProxyHost = "";
			this.FHTTPProxyPort = 3128;
			this.FHTTPProxyUsername = "";
			this.FHTTPProxyPassword = "";
			this.FHTTPProxyAuthentication = 0;
			this.FUseHTTPProxy = false;
			this.FRequestHeaders = new SBStringList.TElStringList();
			this.FResponseHeaders = new SBStringList.TElStringList();
			this.FRequestCookies = new SBStringList.TElStringList();
			this.FResponseCookies = new SBStringList.TElStringList();
			this.FDataStreams = new SBLists.TSBObjectList();
			this.FSentStreams = new SBLists.TSBObjectList();
			// Default port until InitiateRequest sets Port from the URL.
			this.Port = 80;
			this.FDate = System.DateTime.UtcNow;
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			this.FEndOfHeaderDelimiter = (byte[])SBConstants.__Global.CRLFByteArray;
			this.FHeaderElemDelimiter = (byte[])SBConstants.__Global.CRLFByteArray;
			this.FRequestParameters = new TElHTTPRequestParams();
			this.FKeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapStandardDefined;
			this.FReqChunkedProcessor = new TElHTTPChunkedProcessor();
			this.FRespChunkedProcessor = new TElHTTPChunkedProcessor();
			this.FReadUsingEvent = false;
			this.FChunked = false;
			this.FChunkedReq = false;
			this.FReqChunkedProcessor.Initialize(true);
			this.FRespChunkedProcessor.Initialize(false);
            this.FUseCompression = true;
			this.FRespCompressedProcessor = new TElHTTPCompressedProcessor();
			this.FRespCompressedProcessor.Initialize(false);
			this.FRespTransCompressedProcessor = new TElHTTPCompressedProcessor();
			this.FRespTransCompressedProcessor.Initialize(false);
			this.FRequCompressedProcessor = new TElHTTPCompressedProcessor();
			this.FRequCompressedProcessor.Initialize(true);
			// 4194304 bytes is 4 MiB per send buffer.
			this.FSendBufferSize = (int)4194304;
			this.FMaxRedirections = 10;
			// The three authentication lists must exist before ResetAuth, because ResetAuth clears
			// AuthorizationRequest and ProxyAuthRequest, which return FDoAuthor and FPDoAuthor.
			this.FAuthPrefs = new SBStringList.TElStringList();
			this.FDoAuthor = new SBStringList.TElStringList();
			this.FPDoAuthor = new SBStringList.TElStringList();
			this.FUse100Continue = false;
			ResetAuth();
			// Order matters: AuthModifyBefore takes the first enabled scheme in this list that the
			// server offers, so NTLM wins over Digest, and Digest wins over Negotiate.
			FAuthPrefs.Add("NTLM");
			FAuthPrefs.Add("Digest");
			FAuthPrefs.Add("Negotiate");
			this.FOnPreparedHeaders = null;
			this.FOnReceivingHeaders = null;
			this.FCustomRequestMethod = "";
			this.FHTTPProxyRequestHeaders = new SBStringList.TElStringList();
			this.FSuppressRedirectionContent = true;
			// The HTTP version starts from a global default, not a fixed value.
			FVersion = __Global.G_HTTPVersion;
			this.FAuthHeadersMap = new SBDictionary.TElDictionary();
			this.FPersistentAuthHeader = true;
			this.FIgnoreUnknownTransferEncodings = false;
			this.FParseResponse = false;
			this.FMultipartResponse = null;
			this.FAllowHashSignInURL = false;
			this.FKerberosAuth = false;
			FAuthStickToLastURL = true;
		}

		public TElHTTPSClient() : this(null)
		{
		}

		/// <summary>
		/// Releases everything the constructor created, plus per-request strings and buffers, and
		/// finally the base class.
		/// </summary>
		public override void Destroy()
		{
			
			object LS_TMP0;

			LS_TMP0 = FHTTPProxyRequestHeaders;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FHTTPProxyRequestHeaders = (SBStringList.TElStringList)LS_TMP0;

			LS_TMP0 = FRequestHeaders;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FRequestHeaders = (SBStringList.TElStringList)LS_TMP0;

			LS_TMP0 = FResponseHeaders;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FResponseHeaders = (SBStringList.TElStringList)LS_TMP0;

			LS_TMP0 = FRequestCookies;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FRequestCookies = (SBStringList.TElStringList)LS_TMP0;
			
			LS_TMP0 = FResponseCookies;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FResponseCookies = (SBStringList.TElStringList)LS_TMP0;
			
			LS_TMP0 = FDoAuthor;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FDoAuthor = (SBStringList.TElStringList)LS_TMP0;
			
			LS_TMP0 = FPDoAuthor;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FPDoAuthor = (SBStringList.TElStringList)LS_TMP0;
			
			LS_TMP0 = FAuthPrefs;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FAuthPrefs = (SBStringList.TElStringList)LS_TMP0;

			// Runs before the stream lists are freed. It forces every queued stream into
			// FSentStreams and disposes of them, closing those marked FreeOnSent, so no wrapper is
			// left behind.
			MoveStreamsToSent(true, true);
			
			LS_TMP0 = FDataStreams;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FDataStreams = (SBLists.TSBObjectList)LS_TMP0;
			
			LS_TMP0 = FSentStreams;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FSentStreams = (SBLists.TSBObjectList)LS_TMP0;
			
			LS_TMP0 = FRequestParameters;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FRequestParameters = (TElHTTPRequestParams)LS_TMP0;
			
			LS_TMP0 = FReqChunkedProcessor;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FReqChunkedProcessor = (TElHTTPChunkedProcessor)LS_TMP0;
			
			LS_TMP0 = FRespChunkedProcessor;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FRespChunkedProcessor = (TElHTTPChunkedProcessor)LS_TMP0;
			
			LS_TMP0 = FRespCompressedProcessor;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FRespCompressedProcessor = (TElHTTPCompressedProcessor)LS_TMP0;
			
			LS_TMP0 = FRespTransCompressedProcessor;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FRespTransCompressedProcessor = (TElHTTPCompressedProcessor)LS_TMP0;
			
			LS_TMP0 = FRequCompressedProcessor;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FRequCompressedProcessor = (TElHTTPCompressedProcessor)LS_TMP0;
			
			LS_TMP0 = FMultipartResponse;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FMultipartResponse = (TElHTTPMultipartReaderList)LS_TMP0;
			
			// FTransferEncodings is only created for responses that carry Transfer-Encoding and is
			// freed by DoDocumentEnd, so it may already be null here.
			if (FTransferEncodings != null)
			{
				LS_TMP0 = FTransferEncodings;
				SBUtils.__Global.FreeAndNil(ref LS_TMP0);
				FTransferEncodings = (SBStringList.TElStringList)LS_TMP0;
			}
			
			SBHTTPAuth.__Global.AuthTerm(ref oSeq);
			SBHTTPAuth.__Global.AuthTerm(ref pSeq);

			FCustomRequestMethod = "";
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			FHTTPProxyHost = "";
			FHTTPProxyUsername = "";
			FHTTPProxyPassword = "";
			FServerReasonPhrase = "";
			FPrevHost = "";
			FTargetHost = "";
			FURL = "";
			FURLBase = "";
			FURLBase2 = "";
			FRelocationURL = "";
			FOutputStream = null;
			SBUtils.__Global.ReleaseArray(ref FEndOfHeaderDelimiter);
			SBUtils.__Global.ReleaseArray(ref FHeaderElemDelimiter);

			LS_TMP0 = FAuthHeadersMap;
			SBUtils.__Global.FreeAndNil(ref LS_TMP0);
			FAuthHeadersMap = (SBDictionary.TElDictionary)LS_TMP0;
			
			base.Destroy();		
		}

        /// <summary>
        /// Runs one logical request, including redirects and authentication rounds, and returns the
        /// final status code. Each pass picks a URL, builds the request, opens the connection if
        /// needed and runs PerformExchange. The loop repeats while HandleIncomingData,
        /// PrepareReconnect or the SAML adapter leave FDoReconnect set. It never returns -1:
        /// without a parsed header it throws.
        /// </summary>
        protected internal int PerformRequest(int Method, string URL)
        {
            bool setCertificate = false;

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformRequest", "Method: " + SBStrUtils.__Global.IntToStr(Method));
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformRequest", "URL: " + URL);
                }
            // The license check throws a license error unless one of two package flags is
            // included.
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(11) && !SBUtils.__Global.SwSPackageIncluded(12))
            {
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            FDocumentStarted = false;
            // Starts from a fully reset per-request state, including a zero redirect count, so
            // MaxRedirections applies to this call alone.
            ResetConnectionComplete();
            
            // With PersistentAuthHeader on, a URL that already has a cached header keeps the
            // authentication state from earlier calls; any other URL starts a fresh handshake.
            if (FPersistentAuthHeader && !FAuthHeadersMap.ContainsKey(URL))
                ResetAuth();
            string TargetURL;
            int ExchangeResult = 0;
            int Res = -1;
            bool ReconnectOnAuth = false;
            FRequestMethod = Method;
			bool ConnectionClosed = false;
            try
            {
                try
                {
                    do
                    {
                        // Res is reset on each pass, so only the last pass's status survives.
                        Res = -1;
                        // A redirect or authentication retry leaves FRelocationURL set; otherwise
                        // the caller's URL is used with surrounding whitespace trimmed.
                        if (!SBStrUtils.__Global.StringIsEmpty(FRelocationURL))
                            TargetURL = FRelocationURL;
                        else
                            TargetURL = SBStrUtils.__Global.StringTrim(URL);

                        FActualCurrURL = TargetURL;

                        // An idle, still-open connection that already has bytes waiting to be read
                        // is closed quietly instead of being reused for the new request.
                        if (Active && FSocket.CanReceive(0))
                            CloseWithoutReport();

                        // InitiateRequest builds headers and the request stream, then
                        // InitBeforeSending clears response state. TargetURL was copied before
                        // InitBeforeSending empties FRelocationURL, so the target survives.
                        InitiateRequest(FRequestMethod, TargetURL);
                        InitBeforeSending();
                        // Records whether this pass reuses a connection that was already open;
                        // that decides below whether a failed exchange gets a retry.
                        setCertificate = Active; 

                        // Cleared before every pass, so only events during this exchange can
                        // request another pass.
                        FDoReconnect = false;
                        if (!Active)
                        {
                            try
                            {
                                // Connection failures are logged, the socket is closed and the
                                // error is rethrown as a shutdown error carrying the original
                                // code. Certificate validation failures get their own message.
                                Open();
                            }
                            catch (SBSimpleSSL.EElSSLClientConnectionLostError E)
                            {
                                if (SBDumper.__Global.Dumper() != null)
                                    if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                                        SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformRequest", E);
                                Close(true);
                                ConnectionClosed = true;
                                throw new EElHTTPSConnectionShutdownError(100353, "Connection failed due to error %d", E.ErrorCode);
                            }
                            catch (SBSimpleSSL.EElSimpleSSLClientError E)
                            {
                                if (SBDumper.__Global.Dumper() != null)
                                    if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                                        SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformRequest", E);
                                Close(true);
                                ConnectionClosed = true;
                                string ErrorMessage;
                                if (SBSSLCommon.__Global.IsCertificateValidationError(E.ErrorCode))
                                    ErrorMessage = "TLS certificate validation failed: error %d; the connection will be terminated";
                                else
                                    ErrorMessage = "Connection failed due to error %d";
                                throw new EElHTTPSConnectionShutdownError(100353, ErrorMessage, E.ErrorCode);
                            }
                        }

                        FConnStage = TSBHTTPClientConnStage.csRequest;

                        // Recorded after a successful open, so the next InitiateRequest can detect
                        // a change of target and drop the connection.
                        FPrevHost = FTargetHost;
                        FPrevPort = (ushort)FTargetPort;
                        ExchangeResult = PerformExchange();
                        // A failed exchange on a connection that was already open, with nothing
                        // sent yet, resets the state once for a retry. In a do-while, continue
                        // jumps to the while test, so a further pass happens only if FDoReconnect
                        // is set at that point; otherwise the loop ends with Res still -1.
                        if (ExchangeResult != 0)
                        {
                            if (setCertificate && !ReconnectOnAuth && !FDataSentInRequest)
                            {
                                ReconnectOnAuth = true;
                                ResetConnectionPartial();
                                continue;
                            }                           
                            break;
                        }

                        if (FHeaderParsed)
                            Res = FServerStatusCode;

                        // Connections without keep-alive are closed. Otherwise a pending reconnect
                        // keeps the redirect state (count and target) through a partial reset, and
                        // a finished request gets a complete reset.
                        if (!FCurrentKeepAlive && Active)
                            Close(false);
                        else
                            if (FDoReconnect)
                                ResetConnectionPartial();
                            else
                                ResetConnectionComplete();
                        // The SAML adapter sees the finished exchange. Through ApplySAMLParams it
                        // may change FDoReconnect, FRelocationURL, the method and the body
                        // parameters before the while test.
                        if (FSAMLAdapter != null)
                        {
                            SBHTTPSCommon.TElHTTPSClientParams SAMLParams = new SBHTTPSCommon.TElHTTPSClientParams();
                            try
                            {
                                CreateSAMLParams(SAMLParams);
                                FSAMLAdapter.HandlePerformExchange(SAMLParams);
                                ApplySAMLParams(SAMLParams);
                            }
                            finally
                            {
                                object LS_TMP7;
                                
                                LS_TMP7 = SAMLParams;
                                SBUtils.__Global.FreeAndNil(ref LS_TMP7);
                                SAMLParams = (SBHTTPSCommon.TElHTTPSClientParams)LS_TMP7;
                            }
                        }

                    } while (FDoReconnect);
                    // No parsed header means there is no status to return: an exchange error code
                    // becomes a connection-lost error, anything else a shutdown error.
                    if (Res == -1)
                    {
                        if (ExchangeResult != 0)
                            throw new SBSimpleSSL.EElSSLClientConnectionLostError(100363, "Connection lost due to error %d", ExchangeResult);
                        else
                            throw new EElHTTPSConnectionShutdownError(100363, "Connection lost due to error %d", 100354);
                    }
                }
                finally
                {
                    // Runs on success and failure alike. It frees the remaining request stream
                    // wrappers and ends event-driven body reading, so the next call starts without
                    // a leftover body source.
                    FreeDataStreams();

                    FReadUsingEvent = false;
                    TargetURL = "";
                }
            }
            catch (Exception)
            {
				// Any failure closes the connection unless the open handler already did, then
				// propagates.
				if (!ConnectionClosed)
                    Close(true);
                throw;
            }
            return Res;

        }

        
        protected internal void DataRequestSent()
        {
        }
        
        /// <summary>
        /// Resets response parsing, counters and codecs for a new pass; PerformRequest calls it
        /// right after InitiateRequest.
        /// </summary>
        protected internal void InitBeforeSending()
        {
            FHeaderParsed = false;
			FDownloaded = 0;

			FUploaded = 0;

			FContentStart = 0;

			// -1 means no Content-Length is known yet.
			FContentLength = -1;

			SBUtils.__Global.SetLength(ref FBuffer, 0);
			FResponseHeaders.Clear();
			FResponseCookies.Clear();
			FPassedLength = 0;
			FFatalIOError = false;
			FChunked = false;
			FReqChunkedProcessor.Initialize(true);
			FRespChunkedProcessor.Initialize(false);
			FRespCompressedProcessor.Reset();
			FRespTransCompressedProcessor.Reset();


			FRequCompressedProcessor.Reset();
			// Request compression is only configured when compression is allowed and a positive
			// level is set; RequestCompressionGZip chooses gzip, otherwise deflate is used.
			if (this.UseCompression && (this.RequestCompressionLevel > 0))
			{
				FRequCompressedProcessor.Initialize(true);
				
				if (FRequestCompressionGZip)
					FRequCompressedProcessor.Gzipped = true;
				else
					FRequCompressedProcessor.Deflated = true;
				FRequCompressedProcessor.CompressionLevel = this.RequestCompressionLevel;
			}

			FEndOfDocument = false;
			FPassedLength = 0;
			// Cleared because PerformRequest has already copied the target into TargetURL; a new
			// value can only come from this pass's response.
			FRelocationURL = "";
			F100ContinueReceived = false;
			// Marks the multipart cache as outdated for the coming response.
			FParseResponse = true;
			FConnStage = TSBHTTPClientConnStage.csHandshake;
        }
        
        protected internal void FreeAfterReceiving()
        {
        }
        
        /// <summary>
        /// Sizes FTransferEncodingStates to Count and empties each slot. ProcessDataBlock writes
        /// slot FTransferEncodings.Count, so Count has to exceed the number of encodings by one.
        /// </summary>
        protected internal void InitTransferEncodingStates(int Count)
        {
            SBUtils.__Global.SetLength(ref FTransferEncodingStates, Count);
			int StatesCount = (FTransferEncodingStates != null) ? FTransferEncodingStates.Length : 0;
			for (int I = 0; I <= StatesCount - 1; I++)
                FTransferEncodingStates[I] = SBUtils.__Global.EmptyArray();
        }
        
        /// <summary>
        /// Puts the request line at the top of RequestHeaders and, when cookies exist, the Cookie
        /// header right below it. InitiateRequest calls it after the authentication headers were
        /// added, so these two lines still come first.
        /// </summary>
        protected internal void ComposeRequest(int Method, string Path)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ComposeRequest", "Method: " + SBStrUtils.__Global.IntToStr(Method));
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ComposeRequest", "Path: " + Path);
                }
            string AuthHeader;
            string Header;
            string MethodStr, Version;
            int Format;
            // Method code 0 takes the custom verb; any other code indexes HTTPCommandStrings at
            // Method - 1, so code 1 reads entry 0.
            if (Method != 0)
                MethodStr =  SBHTTPSConstants.__Global.HTTPCommandStrings[Method - 1];
            else
                MethodStr =  FCustomRequestMethod;
            Version = SBHTTPSConstants.__Global.HTTPVersionStrings[(int)FVersion]; 
            // The request line is the verb, a space, the path, a space and the version string.
            Header = MethodStr + " " + __Global.SafePath(Path) + " " + Version;
            RequestHeaders.Insert(0, Header);
            SBUtils.__Global.ReleaseString(ref Header);
            SBUtils.__Global.ReleaseString(ref MethodStr);
            // An empty cookie result adds no Cookie line.
            AuthHeader = BuildCookieHeader(Path, out Format);
            if ((AuthHeader != null) && (AuthHeader.Length > 0))
            {
                RequestHeaders.Insert(1, AuthHeader);
                SBUtils.__Global.ReleaseString(ref AuthHeader);
            }

        }

        /// <summary>
        /// Frees every TElDataStream wrapper still queued and empties the list; nothing is moved to
        /// FSentStreams.
        /// </summary>
        protected internal void FreeDataStreams()
        {
            if (FDataStreams != null)
				if (FDataStreams.Count > 0)
				{
					for (int i = 0; i <= FDataStreams.Count - 1; i++)
					{
						if (FDataStreams[i] is TElDataStream)
						{
							object LS_TMP3;

							LS_TMP3 = (FDataStreams[i] as SBStreams.TElDataStream);
							SBUtils.__Global.FreeAndNil(ref LS_TMP3);
						}
					}
					FDataStreams.Clear();
      			}
      
        }

        /// <summary>
        /// Moves streams from FDataStreams to FSentStreams in order: all of them when ForceToSent
        /// is set, otherwise only those read to the end. With DisposeSent it then closes the
        /// FreeOnSent streams, frees every wrapper in FSentStreams and clears that list.
        /// </summary>
        protected internal void MoveStreamsToSent(bool ForceToSent, bool DisposeSent)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "MoveStreamsToSent", "ForceToSent: " + SBUtils.__Global.SBBoolToStr(ForceToSent));
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "MoveStreamsToSent", "DisposeSent: " + SBUtils.__Global.SBBoolToStr(DisposeSent));
                }
            int index = 0;
            // index only advances when an entry stays, because RemoveAt shifts later entries down.
            // Example: [A done, B half read, C done] with ForceToSent false leaves [B] queued and
            // moves [A, C].
            while (index < FDataStreams.Count)
            {
                TElDataStream S = (FDataStreams[index] as TElDataStream);
                if ((ForceToSent) || (S.Stream.Position == SBStreams.__Global.StreamSize(S.Stream)))
                {
                    FDataStreams.RemoveAt(index);
                    FSentStreams.Add(S);
                }
                else
                    index++;
            }
            if (DisposeSent)
            {
                
				for (int i = 0; i <= FSentStreams.Count - 1; i++)
				{
					TElDataStream S = (FSentStreams[i] as SBStreams.TElDataStream);
					// Only streams marked FreeOnSent are closed. A caller's stream passed with
					// CloseStream false stays open; Stream is set to null and only the wrapper is
					// freed.
					if (S.FreeOnSent)
						S.Stream.Close();
					
					object LS_TMP12;

					S.Stream = null;
					LS_TMP12 = S;
					SBUtils.__Global.FreeAndNil(ref LS_TMP12);
					S = (TElDataStream)LS_TMP12;
					FSentStreams[i] = null;
				}
				FSentStreams.Clear();

            }
        }
        
        /// <summary>
        /// Rebuilds RequestHeaders from scratch out of RequestParameters and the client settings.
        /// Anything added to RequestHeaders earlier is lost, so extra lines belong in
        /// RequestParameters.CustomHeaders, which are merged last.
        /// </summary>
        protected internal void SetUpHeaders()
        {
            RequestHeaders.Clear();
            if (!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.Accept))
            {
                SetRequestHeader("Accept", FRequestParameters.Accept);
            }
            if (!SBStrUtils.__Global.StringIsEmpty(this.RequestParameters.AcceptCharset))
                SetRequestHeader("Accept-Charset", this.RequestParameters.AcceptCharset);
            if (!SBStrUtils.__Global.StringIsEmpty(this.RequestParameters.AcceptLanguage))
                SetRequestHeader("Accept-Language", this.RequestParameters.AcceptLanguage);
            // Content-Type is only sent for method codes 2 (Post), 7 (Put) and 0 (custom).
            if (!SBStrUtils.__Global.StringIsEmpty(this.RequestParameters.ContentType) &&
                ((this.FRequestMethod == 2) || (this.FRequestMethod == 0x07) || (this.FRequestMethod == 0x00)))
                SetRequestHeader("Content-Type", this.RequestParameters.ContentType);
            // An explicit ContentLength other than -1 becomes the header here; for -1,
            // InitiateRequest may compute the length from the streams later.
            if (this.RequestParameters.ContentLength != -1)
                SetRequestHeader("Content-Length", SBStrUtils.__Global.IntToStr(this.RequestParameters.ContentLength));
            if ((this.RequestParameters.ContentRangeStart >= 0) && (this.RequestParameters.ContentRangeEnd > 0))
            {
                string LS_Content_Range;
                LS_Content_Range = "bytes " + SBStrUtils.__Global.IntToStr(this.RequestParameters.ContentRangeStart) + "-" + SBStrUtils.__Global.IntToStr(this.RequestParameters.ContentRangeEnd) + "/";
                if (this.RequestParameters.ContentRangeFullSize == -1)
                    LS_Content_Range = LS_Content_Range + "*";
                else
                    LS_Content_Range = LS_Content_Range + SBStrUtils.__Global.IntToStr(this.RequestParameters.ContentRangeFullSize);
                SetRequestHeader("Content-Range", LS_Content_Range);
                LS_Content_Range = "";
            }
            // A default DateTime (0 ticks) means no Date header is sent.
            if (!System.DateTime.Equals(this.RequestParameters.Date, new System.DateTime(0)))
                SetRequestHeader("Date", TElHTTPUtils.DateTimeToHTTPTime(this.RequestParameters.Date));
            // Without an explicit Host, the port is appended only when it differs from the default
            // for the connection. Enabled means TLS and is set by InitiateRequest. Example: TLS
            // with port 8443 gives "host:8443", TLS with port 443 just "host".
            if (!SBStrUtils.__Global.StringIsEmpty(this.RequestParameters.Host))
                SetRequestHeader("Host", this.RequestParameters.Host);
            else if ((Enabled && (FTargetPort != 443)) || (!Enabled && (FTargetPort != 80)))
                SetRequestHeader("Host", FTargetHost + ":" + SBStrUtils.__Global.IntToStr(FTargetPort));
            else
                SetRequestHeader("Host", FTargetHost);
            if (!SBStrUtils.__Global.StringIsEmpty(this.RequestParameters.From))
                SetRequestHeader("From", this.RequestParameters.From);

            // Precedence is an explicit Authorization value, then a Bearer token when UseOAuth2 is
            // on and a password exists, then Basic from the current credentials. Basic is held
            // back while NTLM or Digest is enabled and no Basic challenge has been counted yet
            // (FBasicStep 0), leaving the first round to AuthModifyBefore.
            string LS_Authorization = FRequestParameters.Authorization;
            if ((LS_Authorization != null) && (LS_Authorization.Length != 0))
                SetRequestHeader("Authorization", this.RequestParameters.Authorization);
            else if (FUseOAuth2 && !SBStrUtils.__Global.StringIsEmpty(this.RequestParameters.Password))
                SetRequestHeader("Authorization", "Bearer " + this.RequestParameters.Password);
            else
            {
                string LS_FCurUsername = FCurUsername;
                string LS_FCurPassword = FCurPassword;

                if ((((LS_FCurUsername != null) && (LS_FCurUsername.Length != 0)) || ((LS_FCurPassword != null) && (LS_FCurPassword.Length != 0)))
                && !((FNTLMAuth || FDigestAuth) && (FBasicStep == 0)))
                    SetRequestHeader("Authorization", "Basic " + EncodeUsername(FCurUsername, FCurPassword));
            }
            // Proxy Basic credentials are sent up front only for HTTPProxyAuthentication 1 with a
            // non-empty user name, and only on plain HTTP requests that the proxy itself reads.
            if (!SBStrUtils.__Global.StringIsEmpty(FHTTPProxyUsername) && UseHTTPProxy && !FUseEncryption && (FHTTPProxyAuthentication == 1))
                SetRequestHeader("Proxy-Authorization", "Basic " + EncodeUsername(FHTTPProxyUsername, FHTTPProxyPassword));

            if (!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.Referer))
            {
                SetRequestHeader("Referer", FRequestParameters.Referer);
            }
            // Without a configured user agent, the value from HTTPGetUserAgent is sent.
            if (!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.UserAgent))
            {
                SetRequestHeader("User-Agent", FRequestParameters.UserAgent);
            }
            else
            {
                SetRequestHeader("User-Agent", __Global.HTTPGetUserAgent());
            }
            if (UseCompression)
            {
                SetRequestHeader("Accept-Encoding", "gzip, deflate");
            }
            // These schemes need several requests on one connection, so the policy is switched to
            // keep-alive. The change is stored in KeepAlivePolicy and stays for later requests.
            if (FNTLMAuth || FDigestAuth || FKerberosAuth)
            {
                KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
            }
            // An explicit Connection value is sent as it is, and FCurrentKeepAlive keeps whatever
            // value it had. The close or keep-alive decision after the response therefore does not
            // follow that header.
            if (!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.Connection))
            {
                SetRequestHeader("Connection", FRequestParameters.Connection);
            }
            else
            {
                switch (FKeepAlivePolicy)
                {
                    // kapStandardDefined asks to close under HTTP/1.0 and asks for keep-alive
                    // otherwise; FCurrentKeepAlive follows the header sent.
                    case TSBHTTPKeepAlivePolicy.kapStandardDefined:
                        if (FVersion == SBHTTPSConstants.TSBHTTPVersion.hvHTTP10)
                        {
                            SetRequestHeader("Connection", "Close");
                            FCurrentKeepAlive = false;
                        }
                        else
                        {
                            SetRequestHeader("Connection", "keep-alive");
                            FCurrentKeepAlive = true;
                        }
                        break;
                    case TSBHTTPKeepAlivePolicy.kapPreferKeepAlive:
                        SetRequestHeader("Connection", "keep-alive");
                        FCurrentKeepAlive = true;
                        break;
                    case TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled:
                        SetRequestHeader("Connection", "Close");
                        FCurrentKeepAlive = false;
                        break;
                    // kapRelyOnServer sends no Connection header and relies on the version default:
                    // keep-alive for HTTP/1.1, close for HTTP/1.0.
                    case TSBHTTPKeepAlivePolicy.kapRelyOnServer:
                        if (FVersion == SBHTTPSConstants.TSBHTTPVersion.hvHTTP10)
                            FCurrentKeepAlive = false;
                        else
                            FCurrentKeepAlive = true;
                        break;
                }
            }
            if (!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.IfMatch))
            {
                SetRequestHeader("If-Match", FRequestParameters.IfMatch);
            }
            if (!SBStrUtils.__Global.StringIsEmpty(FRequestParameters.IfNoneMatch))
            {
                SetRequestHeader("If-None-Match", FRequestParameters.IfNoneMatch);
            }
            if (FRequestParameters.CustomHeaders.Count > 0)
            {
                TElHTTPUtils.MergeHeaders(FRequestParameters.CustomHeaders, FRequestHeaders);
            }
        }


        /// <summary>
        /// Decodes one block of body bytes and hands the result to HandleReadyData. Transfer
        /// codings are undone first, the last listed first, and each stage keeps its undecoded
        /// remainder in FTransferEncodingStates for the next call; content compression is undone
        /// afterwards. Buffer is emptied once its bytes are taken, so the caller can count consumed
        /// bytes from the change in its length. NoMoreData reports that the decoders saw the end of
        /// the body.
        /// </summary>
        protected internal void ProcessDataBlock(ref byte[] Buffer, ref bool NoMoreData)
        {
            byte[] FMemoryBlock, LS_Buffer;
            int size, Processed = 0;
            bool Complete;
            bool Success;
            int i;
            SBHTTPSCommon.TElHTTPEncodingProcessor LS_Processor = null;

            FMemoryBlock = null;
            size = 0;

            // if nothing to process, just exit
            if (((Buffer != null) ? Buffer.Length : 0) == 0)
                return;

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ProcessDataBlock", "Buffer:");
                    SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ProcessDataBlock", Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
            }

            bool HasTEs = FTransferEncodings != null && FTransferEncodings.Count > 0;

            // LastGZipped means the response's compressed content encoding was set up in
            // FRespCompressedProcessor; it is decoded after all transfer codings.
            bool LastGZipped = (FRespCompressedProcessor.Gzipped || FRespCompressedProcessor.Deflated);
            bool LocalNoMoreData = false;
            if (HasTEs)
            {

                // New bytes are appended to slot 0, so a chunk or compressed block split across
                // two reads is decoded once it is complete.
                FTransferEncodingStates[0] = SBBufferUtils.__Global.SBConcatArrays(FTransferEncodingStates[0], Buffer);
                int j = 1;
                // i runs from the last listed coding down to the first while j counts stages from
                // 1. Example: codings [gzip, chunked] first decode chunked from slot 0 into slot
                // 1, then gzip from slot 1 into slot 2, and slot 2 holds the result.
                for (i = FTransferEncodings.Count - 1; i >= 0; i--)
                {
                    FMemoryBlock = FTransferEncodingStates[j - 1];
                    size = (FMemoryBlock != null) ? FMemoryBlock.Length : 0;
                    if (SBStrUtils.__Global.StringEquals(FTransferEncodings[i], "CHUNKED"))
                        LS_Buffer = FRespChunkedProcessor.DecodeData(FMemoryBlock, 0, size, ref Processed, ref LocalNoMoreData);
                    else if (SBStrUtils.__Global.StringEquals(FTransferEncodings[i], "GZIP") || SBStrUtils.__Global.StringEquals(FTransferEncodings[i], "DEFLATED"))
                    {
                        
                        // A gzip or deflate transfer coding needs FRespTransCompressedProcessor to
                        // have been set up for it; otherwise decoding stops with an error.
                        if (FRespTransCompressedProcessor.Gzipped || FRespTransCompressedProcessor.Deflated)
                            LS_Buffer = FRespTransCompressedProcessor.DecodeData(FMemoryBlock, 0, size, ref Processed, ref LocalNoMoreData);
                        else
                            throw new EElHTTPSClientError(100362, "Error while decoding response Transfer-Encoding");
                    }
                    else
                    {
                        // Unknown codings go to OnUnsupportedTransferEncoding, which may supply a
                        // decoder. Without one they pass through unchanged when
                        // IgnoreUnknownTransferEncodings is set, and are rejected otherwise.
                        Success = false;

                        RaiseUnsupportedTransferEncoding(FTransferEncodings[i], ref LS_Processor, ref Success);
                        if (Success && LS_Processor != null)
                            LS_Buffer = LS_Processor.DecodeData(FMemoryBlock, 0, size, ref Processed, ref LocalNoMoreData);
                        else
                            if (FIgnoreUnknownTransferEncodings)
                            {
                                LS_Buffer = SBStrUtils.__Global.SBCopy(FMemoryBlock);
                                Processed = (FMemoryBlock != null) ? FMemoryBlock.Length : 0;
                            }
                            else
                                throw new EElHTTPSClientError(100361, "Unknown encoding in Transfer-Encoding header");
                    }
                    // Unconsumed input is moved to the front of the slot and kept for the next
                    // block. Example: 100 bytes with 80 processed leave the last 20 in the slot.
                    if (Processed < size)
                    {
                        SBBufferUtils.__Global.SBMove(FMemoryBlock, Processed, FMemoryBlock, 0, size - Processed);
                        SBUtils.__Global.SetLength(ref FMemoryBlock, size - Processed);
                    }
                    else
                        SBUtils.__Global.SetLength(ref FMemoryBlock, 0);
                    FTransferEncodingStates[j - 1] = FMemoryBlock;
                    FTransferEncodingStates[j] = SBBufferUtils.__Global.SBConcatArrays(FTransferEncodingStates[j], LS_Buffer);
                    j++;
                    // The caller's Buffer is emptied after the first stage because its bytes are
                    // now held in slot 0.
                    if (i == FTransferEncodings.Count - 1)
                        SBUtils.__Global.SetLength(ref Buffer, 0);
                }
            }
            if (HasTEs)
            {
                // The last slot holds the output of the final stage. It is taken and replaced by
                // an empty array, so each decoded byte is delivered once.
                int StatesCount = (FTransferEncodingStates != null) ? FTransferEncodingStates.Length : 0;
                LS_Buffer = FTransferEncodingStates[StatesCount - 1];
                FTransferEncodingStates[StatesCount - 1] = SBUtils.__Global.EmptyArray();
            }
            else
                LS_Buffer = Buffer;

            // Nothing decoded yet: the decoder end state is reported and the method returns
            // without calling HandleReadyData.
            if (((LS_Buffer != null) ? LS_Buffer.Length : 0) == 0)
            {
                NoMoreData = LocalNoMoreData;
                
                if (SBDumper.__Global.Dumper() != null)
                    if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ProcessDataBlock", "NoMoreData: " + SBUtils.__Global.SBBoolToStr(NoMoreData));
                return ;
            }
            // Without content compression the content counts as complete; with it, the
            // decompressor decides.
            Complete = !LastGZipped;

            if (LastGZipped)
            {
                FMemoryBlock = LS_Buffer;
                size = (FMemoryBlock != null) ? FMemoryBlock.Length : 0;
                LS_Buffer = FRespCompressedProcessor.DecodeData(FMemoryBlock, 0, size, ref Processed, ref Complete);
                // Without transfer codings, LS_Buffer started as the caller's Buffer.
                // Decompression consumed it, so Buffer is emptied.
                if (!HasTEs)
                    SBUtils.__Global.SetLength(ref Buffer, 0);
            }

            if (((LS_Buffer != null) ? LS_Buffer.Length : 0) > 0)
                HandleReadyData(LS_Buffer);
            if (!LastGZipped && !HasTEs)
                SBUtils.__Global.SetLength(ref Buffer, 0);

            // The body is finished only when the transfer decoding reached its end and the
            // decompressor finished too. LocalNoMoreData holds what the last decoder that ran
            // reported.
            NoMoreData = LocalNoMoreData && Complete;
            
            SBUtils.__Global.ReleaseArray(ref FMemoryBlock);
            SBUtils.__Global.ReleaseArray(ref LS_Buffer);
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "ProcessDataBlock", "NoMoreData: " + SBUtils.__Global.SBBoolToStr(NoMoreData));
            
        }

        /// <summary>
        /// Builds the Basic credential token, the Base64 form of "user:password". Example: "a" and
        /// "b" give "YTpi".
        /// </summary>
        protected internal string EncodeUsername(string AUsername, string APassword)
        {
            string Result = SBEncoding.__Global.Base64EncodeString(AUsername + ":" + APassword, false);

            return Result;
        }
        
        /// <summary>
        /// Returns Value unchanged when every character is within the printable ASCII range
        /// 32..126. Otherwise it returns a MIME encoded word "=?charset?b?base64?=" of the value,
        /// encoded in Charset, or in UTF-8 when Charset is empty. Example: "é" with no charset
        /// gives "=?utf-8?b?w6k=?=". A null Value comes back as null.
        /// </summary>
        protected internal string EncodeFieldValue(string Value, string Charset)
        {
			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFieldValue", "Value: " + Value);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFieldValue", "Charset: " + Charset);
                }

			// The flag becomes true at the first character outside 32..126 and selects the encoded
			// form.
			bool clean = false;
			int ValueLength = (Value != null) ? Value.Length : 0;
            for (int i = 0; i <= ValueLength - 1; i++)
            {
                if ((Value[i] < 32) || (Value[i] > 126))
                {
                    clean = true;
                    break;
                }
            }

            string Res;
            if (!clean)
                Res = Value;
		    else
		    {
                
                byte[] dataStr;
                string CP;
                if ((Charset == null) || (Charset.Length == 0))
                {
                    dataStr = SBStrUtils.__Global.StrToUTF8(Value);
                    CP = "utf-8";
                }
                else
                {
                    dataStr = SBStrUtils.__Global.EncodeString(Value, Charset);
                    CP = Charset;

                }

                
                Res = "=?" + CP + "?b?" + SBEncoding.__Global.Base64EncodeArray(dataStr, false) + "?=";
                SBUtils.__Global.ReleaseArray(ref dataStr);
            }

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFieldValue", "Result: " + Res);
            return Res;
        }
        
        /// <summary>
        /// Adds the Authorization and Proxy-Authorization lines for the current pass to Headers. It
        /// reuses a cached header when allowed. Otherwise it takes out any existing lines, picks a
        /// scheme from FAuthPrefs against the stored challenges and asks AddAuthorizationHeader for
        /// a header. Removed lines are restored where no other scheme applies. URI is the request
        /// path stored in the server authentication state.
        /// </summary>
        protected internal void AuthModifyBefore(SBStringList.TElStringList Headers, string URI)
        {

			int i, j, Auth_Signature, pth_begin, Proxy_Auth_Signature;
            string Auth_info = null;
            string Data = null;
            string cData = null;
            string AuthHeader, ProxyAuthHeader;
            bool MoreAuth;
            
            // Nothing is done until the authentication library is initialized; InitiateRequest
            // calls InitAuthLib just before this method.
            if (!SBHTTPAuth.__Global.secInit) return ;

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AuthModifyBefore", "URI: " + URI);
                    if (Headers != null)
                    {
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AuthModifyBefore", "Input Headers:");
                        
						for (i = 0; i <= Headers.Count - 1; i++)
							SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AuthModifyBefore", MaskAuthorizationHeader(Headers[i]));
                    }
                }

			// A cached complete header for FURL is sent as it is, and all challenge handling is
			// skipped.
			if (FPersistentAuthHeader)
			{
				object CachedHeader;
				CachedHeader = FAuthHeadersMap.GetItem(FURL);
				if (CachedHeader != null)
				{
					Auth_info = CachedHeader as string;
					if (SBDumper.__Global.Dumper() != null)
						if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
							SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AuthModifyBefore", "Added header: " + MaskAuthorizationHeader(Auth_info));
					
					Headers.Add(Auth_info);
					return ;
				}
			}
            
			SBHTTPAuth.__Global.ValidateSecPacks(FAuthPrefs);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AuthModifyBefore", "AuthPrefs:");
                    
					for (i = 0; i <= FAuthPrefs.Count - 1; i++)
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AuthModifyBefore", FAuthPrefs[i]);
                }
      
			AuthHeader = "";
			ProxyAuthHeader = "";

			i = 0;
            // Existing Authorization and Proxy-Authorization lines are taken out by a
            // case-insensitive match on "name: " with one space; if several exist, only the last
            // one is remembered. They go back below when no other scheme replaces them.
            while (i < Headers.Count)
            {
                if ((Headers[i].Length >= "authorization: ".Length) && (Headers[i].Substring(0, "authorization: ".Length).ToLower(CultureInfo.InvariantCulture) == "authorization: ".ToLower(CultureInfo.InvariantCulture)))
                {
                    AuthHeader = Headers[i];
                    Headers.RemoveAt(i);
                }
                else if ((Headers[i].Length >= "proxy-authorization: ".Length) && (Headers[i].Substring(0, "proxy-authorization: ".Length).ToLower(CultureInfo.InvariantCulture) == "proxy-authorization: ".ToLower(CultureInfo.InvariantCulture)))
                {
                    ProxyAuthHeader = Headers[i];
                    Headers.RemoveAt(i);
                }
                else i++;
            }
            Auth_Signature = -1;

            // Server scheme choice skips disabled schemes. ForceNTLMAuth picks NTLM before any
            // challenge has arrived; otherwise the first preference that starts a challenge line
            // wins, and Data keeps the text after the first space. Example: challenge "Digest
            // realm=\"r\", nonce=\"n\"" selects Digest with Data "realm=\"r\", nonce=\"n\"".
            for (i = 0; i <= FAuthPrefs.Count - 1; i++)
            {
                if ((FAuthPrefs[i].ToLower(CultureInfo.InvariantCulture) == "ntlm" && !FNTLMAuth)
                    || (FAuthPrefs[i].ToLower(CultureInfo.InvariantCulture) == "digest" && !FDigestAuth)
                    || (FAuthPrefs[i].ToLower(CultureInfo.InvariantCulture) == "negotiate" && !FKerberosAuth))
                    continue;
                if (FForceNTLMAuth && (AuthorizationRequest.Count == 0) && (FAuthPrefs[i].ToLower(CultureInfo.InvariantCulture) == "ntlm"))
                {
                    Auth_Signature = i;
                    break;
                }
                for (j = 0; j <= AuthorizationRequest.Count - 1; j++)
                    if ((FAuthPrefs[i].Length <= AuthorizationRequest[j].Trim().Length) &&
                        (AuthorizationRequest[j].Trim().Substring(0, FAuthPrefs[i].Length).ToLower(CultureInfo.InvariantCulture) == FAuthPrefs[i].ToLower(CultureInfo.InvariantCulture)))
                    {
                        Auth_Signature = i;
                        
                        Data = AuthorizationRequest[j].Trim();

                        pth_begin = Data.IndexOf(' ');
                        if (pth_begin >= 0)
                            Data = Data.Substring(pth_begin + 1, Data.Length - pth_begin - 1);
                        else
                            Data = "";
                        break;
                    }
                if (Auth_Signature >= 0)
                    break;
            }
            Proxy_Auth_Signature = -1;

            // Proxy scheme choice uses the same prefix match against the proxy challenges, but
            // does not check which schemes are enabled.
            for (i = 0; i <= FAuthPrefs.Count - 1; i++)
            {
                for (j = 0; j <= ProxyAuthRequest.Count - 1; j++)
                    if ((FAuthPrefs[i].Length <= ProxyAuthRequest[j].Trim().Length)
                        && (ProxyAuthRequest[j].Trim().Substring(0, FAuthPrefs[i].Length).ToLower(CultureInfo.InvariantCulture) == FAuthPrefs[i].ToLower(CultureInfo.InvariantCulture)))
                    {
                        Proxy_Auth_Signature = i;
                        cData = SBStrUtils.__Global.StringTrim(ProxyAuthRequest[j]);
                        
                        pth_begin = SBStrUtils.__Global.StringIndexOf(cData, ' ');

                        if (pth_begin >= 0)
                            cData = SBStrUtils.__Global.StringSubstring(cData, pth_begin + 1);
                        else
                            cData = "";
                        break;
                    }
                if (Proxy_Auth_Signature >= 0)
                    break;
            }
            if (Auth_Signature >= 0)
            {
                // For schemes other than Basic, MoreAuth enters as the previous FInAuth and comes
                // back true when another round trip is needed. Only a finished header is cached
                // for FURL.
                if (SBStrUtils.__Global.StringToLower(FAuthPrefs[Auth_Signature]) != "basic")
                {
					MoreAuth = FInAuth;

					if (!(FInAuth))
						FInAuth = true;
                    this.oSeq.RequestURI = URI;
                    this.oSeq.RequestMethod = FRequestMethod;
                    this.oSeq.cRequest = FCustomRequestMethod;
                    if (SBHTTPAuth.__Global.AddAuthorizationHeader(ref Auth_info, FAuthPrefs[Auth_Signature], Data, FCurUsername, FCurPassword, FAddress, ref MoreAuth, false, ref this.oSeq))
                        Headers.Add(Auth_info);
                    FMoreAuth = MoreAuth;
                    if (FPersistentAuthHeader && !MoreAuth)
		                FAuthHeadersMap.Add(FURL, (object)Auth_info);
                }
                else
                {
                    // A Basic challenge is answered by the Basic line that SetUpHeaders built,
                    // restored here, and the handshake flag is cleared.
                    if ((AuthHeader != null) && (AuthHeader.Length > 0))
                        Headers.Add(AuthHeader);
                    FInAuth = false;
                }
            }
            else
                if (!SBStrUtils.__Global.StringIsEmpty(AuthHeader))
                {
                    if (Headers.Count > 2)
                        Headers.Insert(2, AuthHeader);
                    else
                        Headers.Add(AuthHeader);
				}
            if (Proxy_Auth_Signature >= 0)
            {
                if (SBStrUtils.__Global.StringToLower(FAuthPrefs[Proxy_Auth_Signature]) != "basic")
                {
					MoreAuth = FInAuth;

					if (!(FInAuth)) FInAuth = true;
                    this.pSeq.RequestURI = FURL;
                    this.pSeq.RequestMethod = FRequestMethod;
                    this.pSeq.cRequest = FCustomRequestMethod;
                    // The proxy header uses the proxy credentials, the proxy host and the full
                    // FURL as URI, with the proxy flag set to true.
                    if (SBHTTPAuth.__Global.AddAuthorizationHeader(ref Auth_info, FAuthPrefs[Proxy_Auth_Signature], cData, FHTTPProxyUsername, FHTTPProxyPassword, FHTTPProxyHost, ref MoreAuth, true, ref this.pSeq))
                        Headers.Add(Auth_info);
                    FMoreAuth = MoreAuth;
                }
                else
                {
                    if ((ProxyAuthHeader != null) && (ProxyAuthHeader.Length > 0))
                        Headers.Add(ProxyAuthHeader);
                    FInAuth = false;
                }
            }
            else
                if (!SBStrUtils.__Global.StringIsEmpty(ProxyAuthHeader))
                    Headers.Add(ProxyAuthHeader);
            // Challenges are consumed after use, except Digest ones, which stay stored for the
            // next call.
            if ((Auth_Signature >= 0) && (SBStrUtils.__Global.StringToLower(FAuthPrefs[Auth_Signature]) !=
                                SBStrUtils.__Global.StringToLower("Digest")))
				AuthorizationRequest.Clear();

            if ((Proxy_Auth_Signature >= 0) && (SBStrUtils.__Global.StringToLower(FAuthPrefs[Proxy_Auth_Signature]) !=
                                SBStrUtils.__Global.StringToLower("Digest")))
                ProxyAuthRequest.Clear();

            AuthHeader = "";
            ProxyAuthHeader = "";
            Auth_info = "";
            Data = "";
            cData = "";
			
			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    if (Headers != null)
                    {
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AuthModifyBefore", "Output Headers:");
                        
						for (i = 0; i <= Headers.Count - 1; i++)
							SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AuthModifyBefore", MaskAuthorizationHeader(Headers[i]));
                    }
        
		}

		/// <summary>
		/// Hides credentials in dumps: for Authorization and Proxy-Authorization lines, everything
		/// after the colon becomes " ***". Other lines, null, and lines without a colon are
		/// returned unchanged. Example: "Authorization: Basic YTpi" becomes "Authorization: ***".
		/// </summary>
		private static string MaskAuthorizationHeader(string Header)
		{
			if (Header == null)
				return Header;
			int ColonPos = Header.IndexOf(':');
			if (ColonPos < 0)
				return Header;
			string Name = Header.Substring(0, ColonPos).Trim();
			if (string.Equals(Name, "Authorization", StringComparison.OrdinalIgnoreCase) || string.Equals(Name, "Proxy-Authorization", StringComparison.OrdinalIgnoreCase))
				return Header.Substring(0, ColonPos + 1) + " ***";
			return Header;
		}
  
        /// <summary>
        /// Receives bytes from the connection; PerformExchange also calls it with an empty array to
        /// re-check the end of the response. It buffers data until the header is parsed, then
        /// reacts to the status: interim responses, redirects, bodiless statuses and authentication
        /// challenges. It strips the header, passes body bytes to ProcessDataBlock and decides when
        /// the document ends. At the end it either schedules an authentication retry through
        /// PrepareReconnect or finishes the document and releases the request streams.
        /// </summary>
        protected internal override void HandleIncomingData(Object Sender, byte[] Buffer)
        {
            int LocalLen;
            bool NoMoreData;
            bool AllowRedirection;
            bool HasBody;
            string NewURL;
            int BufferLen = (Buffer != null) ? Buffer.Length : 0;

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", "Buffer:");
                    SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", Buffer, 0, BufferLen);
            }

			// Records the time of this activity in FLastOpTick.
			FLastOpTick = SBDateUtils.__Global.GetTickCount();
            if (BufferLen > 0)
            {
                FBuffer = SBBufferUtils.__Global.SBConcatArrays(FBuffer, Buffer);

				if (SBDumper.__Global.Dumper() != null)
                    if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    {
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", "FHeaderParsed: " + SBUtils.__Global.SBBoolToStr(FHeaderParsed));
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", "FServerStatusCode: " + SBStrUtils.__Global.IntToStr(FServerStatusCode));
                    }
                // Header parsing repeats while no header is parsed or the last one was an interim
                // 1xx, so a final response that follows 100 Continue is picked up.
                if ((!FHeaderParsed) || (FServerStatusCode < 200))
                {
                    ParseHeader(FBuffer);
                    if (FHeaderParsed)
                    {
                        // Interim statuses other than 101 and 102 reset FHeaderParsed. Their
                        // header bytes are still cut from FBuffer below, so the next parse starts
                        // at the following response.
                        if ((FServerStatusCode < 200) &&
						    (FServerStatusCode != 101) &&
						    (FServerStatusCode != 102))
                            FHeaderParsed = false;
						else
						if ((FServerStatusCode == 301) || 
                            (FServerStatusCode == 302) ||
                            (FServerStatusCode == 303) ||
                            (FServerStatusCode == 307) ||
                            (FServerStatusCode == 308))
						{ 
						    // relocation info
							if (SBDumper.__Global.Dumper() != null)
                                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                                {
                                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", "FRelocationCount: " + SBStrUtils.__Global.IntToStr(FRelocationCount));
                                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", "FRequestMethod: " + SBStrUtils.__Global.IntToStr(FRequestMethod));
						    }

							// A relative Location value is made absolute against the current URL
							// bases.
							NewURL = ResolveRedirectURL(TElHTTPUtils.GetHeaderByName(this.FResponseHeaders, "Location"));
                            
							// -1 means unlimited. By default only 303 responses and method codes 1
							// and 3 (Get, Head) follow redirects; the SAML adapter and
							// OnRedirection may change both the target and the decision. Example:
							// with MaxRedirections 10 and 10 redirects already followed, the
							// eleventh is refused.
							if ((FMaxRedirections == -1) || (FRelocationCount < FMaxRedirections))
                            {
                                AllowRedirection = (FServerStatusCode == 303) || (FRequestMethod == 1)
								            || (FRequestMethod == 3);

						        RaiseRedirection(FURL, ref NewURL, ref AllowRedirection);
							}
							else
                                AllowRedirection = false;

						    if (AllowRedirection)
						    {
							    // The 303 status should always be changed to GET
							    if ((FServerStatusCode == 303) &&
								    (FRequestMethod != 1) &&
								    (FRequestMethod != 3))
								    FRequestMethod = (int)0x01;

							    // maintain POST with 301, 302, 307 and 308
							    if ((FServerStatusCode != 303) &&
								    (FRequestMethod == (int)0x02 ||
								    FRequestMethod == (int)0x07 ||
								    FRequestMethod == (int)0x00))
							    {
								    // Other redirects keep the method. For body methods 2, 7 and
								    // 0, all streams are forced into FSentStreams without being
								    // disposed of, so ReturnSentStreams can rewind and resend
								    // them. Example: a Post answered with 307 resends the same
								    // body to the new URL.
								    FIntoDataRedirection = true;
								    MoveStreamsToSent(true, false);
							    }

							    // The next pass of PerformRequest's loop goes to NewURL and counts
							    // against MaxRedirections.
							    FDoReconnect = true;
							    FRelocationURL = NewURL;
							    FRelocationCount++;
						    }
						}
						// 304, 204 and 205 carry no body, so the document ends at once and nothing
						// is delivered.
						if (FServerStatusCode == 304 || 
                            FServerStatusCode == 204 || 
                            FServerStatusCode == 205 )
                        {
						    FSkipData = true;
						    FEndOfDocument = true;
                        }
                        if (FServerStatusCode == 100)
						    F100ContinueReceived = true;
					    // While a handshake still needs rounds (NTLM below 2 steps, Digest and
					    // Basic below 1, Negotiate below 2), the body of a matching 401 or 407
					    // challenge is skipped.
					    if ((FNTLMAuth || (FHTTPProxyAuthentication == 3))
                            && (((FServerStatusCode == 401) && HasHeaderPrefix(FResponseHeaders, "www-authenticate: ntlm"))
                            || ((FServerStatusCode == 407) && HasHeaderPrefix(FResponseHeaders, "proxy-authenticate: ntlm")))
                            && (FNTLMStep < 2))
						    FSkipData = true;
					    if ((FDigestAuth || (FHTTPProxyAuthentication == 2))
                            && (((FServerStatusCode == 401) && HasHeaderPrefix(FResponseHeaders, "www-authenticate: digest"))
                            || ((FServerStatusCode == 407) && HasHeaderPrefix(FResponseHeaders, "proxy-authenticate: digest")))
                            && (FDigestStep < 1))
						    FSkipData = true;
					    if ((FNTLMAuth || FDigestAuth || (FHTTPProxyAuthentication == 2) || (FHTTPProxyAuthentication == 3))
                            && (((FServerStatusCode == 401) && HasHeaderPrefix(FResponseHeaders, "www-authenticate: basic"))
                            || ((FServerStatusCode == 407) && HasHeaderPrefix(FResponseHeaders, "proxy-authenticate: basic")))
                            && (FBasicStep < 1))
						    FSkipData = true;
					    if (FKerberosAuth
                            && (FServerStatusCode == 401)
                            && HasHeaderPrefix(FResponseHeaders, "www-authenticate: negotiate")
						    && (FNegotiateStep < 2))
						    FSkipData = true;

				        // Responses to method codes 3, 7 and 4, and statuses 204 and 205, count as
				        // having no body for OnDocumentBegin.
				        HasBody = (FRequestMethod != (int)0x03 
								    && FRequestMethod != (int)0x07 
								    && FRequestMethod != (int)0x04
                                    && FServerStatusCode != 204
                                    && FServerStatusCode != 205);

					    // OnDocumentBegin fires only for final statuses with a body that is not
					    // being skipped.
					    if (!FSkipData && (FServerStatusCode >= 200) && HasBody)
					    {
					        FDocumentStarted = true;
						    RaiseDocumentBegin();
					    }
                        // Shifts the bytes after the header to the start of FBuffer and shortens
                        // it by FContentStart.
                        LocalLen = (FBuffer != null) ? FBuffer.Length : 0;
                        SBBufferUtils.__Global.SBMove(FBuffer, FContentStart, FBuffer, 0, LocalLen - FContentStart);
                        LocalLen = (FBuffer != null) ? FBuffer.Length : 0;
                        SBUtils.__Global.SetLength(ref FBuffer, LocalLen - FContentStart);
                    }
                }
            }
            if (FHeaderParsed)
            {
                NoMoreData = false;
				LocalLen = (FBuffer != null) ? FBuffer.Length : 0;

				if (LocalLen > 0)
                {
					ProcessDataBlock(ref this.FBuffer, ref NoMoreData);

                    // Raw consumption is the drop in FBuffer's length, including bytes a decoder
                    // still holds for its next call. Example: 1000 buffered bytes taken with
                    // transfer codings add 1000 even if part of a chunk is still pending.
                    FPassedLength += LocalLen - ((FBuffer != null) ? FBuffer.Length : 0);
                }
                // Head and Options responses end as soon as the header is in, and so do Delete
                // responses without a Content-Length, whose length is then reported as 0.
                if ((FRequestMethod == (int)0x03) ||
				    (FRequestMethod == (int)0x04) ||
				    ((FRequestMethod == (int)0x05) && (FContentLength == -1)))
                {
                    if (FContentLength == -1)
                        FContentLength = 0;
                    NoMoreData = true;
			    }

			    // End detection is held back only while a challenge body is skipped with request
			    // streams still queued and no further authentication round pending.
			    if (!FSkipData || FMoreAuth || (FDataStreams.Count == 0))
			    {
				    // The document ends when the decoders report the end or the raw byte count
				    // reaches Content-Length. Without a Content-Length, only the decoder signal or
				    // a closed connection can end it.
				    if (NoMoreData || ((FContentLength != -1) && (FPassedLength >= FContentLength)))
					    FEndOfDocument = true;
			    }
            }

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleIncomingData", "FEndOfDocument: " + SBUtils.__Global.SBBoolToStr(FEndOfDocument));

			if (FEndOfDocument)
            {
                FSkipData = false;
                // Brings FInAuth in line with the last authentication result before the challenge
                // checks.
                UpdateAuthState();
                // A completed NTLM challenge response schedules a retry, and the fourth challenge
                // in one handshake throws. Returning here skips the stream disposal below, which
                // keeps the body streams that PrepareReconnect rewound.
                if ((FNTLMAuth || (FHTTPProxyAuthentication == 3)) &&
					(((FServerStatusCode == 401) && HasHeaderPrefix(FResponseHeaders, "www-authenticate: ntlm"))
					|| ((FServerStatusCode == 407) && HasHeaderPrefix(FResponseHeaders, "proxy-authenticate: ntlm"))))
                {
					FNTLMStep++;
					if (FNTLMStep > 3)
						throw new EElHTTPSClientError(100358, "Cannot get valid NTLM response from server.");
					PrepareReconnect();
					return ;
				}
				if ((FDigestAuth || (FHTTPProxyAuthentication == 2)) &&
					(((FServerStatusCode == 401) && HasHeaderPrefix(FResponseHeaders, "www-authenticate: digest"))
					|| ((FServerStatusCode == 407) && HasHeaderPrefix(FResponseHeaders, "proxy-authenticate: digest"))))
				{
					FDigestStep++;
					if (FDigestStep > 3)
						throw new EElHTTPSClientError(100358, "Cannot get valid Digest response from server.");
					PrepareReconnect();
					return ;
				}
				if ((FNTLMAuth || FDigestAuth || (FHTTPProxyAuthentication == 2) || (FHTTPProxyAuthentication == 3)) &&
					(((FServerStatusCode == 401) && HasHeaderPrefix(FResponseHeaders, "www-authenticate: basic"))
					|| ((FServerStatusCode == 407) && HasHeaderPrefix(FResponseHeaders, "proxy-authenticate: basic"))))
				{
					// Under these modes a Basic challenge gets a single retry; a second one falls
					// through, and the 401 or 407 is returned to the caller.
					FBasicStep++;
					if (FBasicStep <= 1)
					{
						PrepareReconnect();
						return ;
					}
				}
				if (FKerberosAuth &&
					(FServerStatusCode == 401) &&
					HasHeaderPrefix(FResponseHeaders, "www-authenticate: negotiate"))
				{
					FNegotiateStep++;
					if (FNegotiateStep > 3)
						throw new EElHTTPSClientError(100358, "Cannot get valid Negotiate response from server.");
					PrepareReconnect();
					return ;
				}
			}
				
			// The document is finished or failed: streams are disposed of unless a body-keeping
			// redirect still needs them, the handshake counters are reset, and OnDocumentEnd fires
			// if the document was begun.
			if (FEndOfDocument || FFatalIOError)
            {
				if (!FIntoDataRedirection)
	                MoveStreamsToSent(true, true);

				FNTLMStep = 0;
				FDigestStep = 0;
				FBasicStep = 0;
				FNegotiateStep = 0;

				if (FDocumentStarted)
				    DoDocumentEnd();
                FDocumentStarted = false;
				FEndOfDocument = true;
            }
        }
        
        /// <summary>
        /// Pumps one request and response until FEndOfDocument. Each iteration may fetch dynamic
        /// body data, fills Buffer from the queued streams and sends it, chunked and compressed
        /// when required. It may wait for 100 Continue, then reads whatever the socket has so
        /// HandleIncomingData can advance. Returns 0 on a normal end, or an error code from a
        /// failed send or a lost connection; other exceptions close the connection and propagate.
        /// </summary>
        protected internal int PerformExchange()
        {
            int Result = 0;

			ExchangeState State = default(ExchangeState);
			State.HttpClient = this;
			byte[] Buffer =  null;
			byte[] SendBuffer;
			int SendLength;
            int rz;
            int Delta;
            int WaitTime;
            bool Cancel = false;
            int ToRead = 0;
            long ServerSent = 0;
            int WaitedFor100Continue = 0;
            bool SendFailed = false;
            bool DataSent = false;
            bool ReadingDone = false;
            SBStreams.TElDataStream StreamRec;
            System.IO.MemoryStream DynamicStream;
            System.DateTime S;

            SendBuffer = SBUtils.__Global.EmptyArray();
            SBUtils.__Global.SetLength(ref Buffer, SendBufferSize);
            FLastOpTick = SBDateUtils.__Global.GetTickCount();
            try
            {
                rz = 0;
				// A progress handler can cancel before anything is sent.
				DoProgress(FToUpload, 0, ref Cancel);
				if (Cancel)
                {
                    CancelRequest();
				    return Result;
                }
                while (!FEndOfDocument)
                {
                    // A false result from DoMessageLoop ends the exchange with error code 73729.
                    if (DoMessageLoop(true))
                    {
                        if (FEndOfDocument) break;

						// After a 101 response the exchange stops reading, so the open connection
						// can be handed over, as StartWS does.
						if (FHeaderParsed && (FServerStatusCode == 101))
							break;
                        // Dynamic body data is requested only after the queued streams, the header
                        // stream included, were sent, and until the handler returns 0 bytes. Each
                        // piece is wrapped in a MemoryStream that is freed once sent; a 0-byte
                        // read still queues an empty stream, so the final chunk can go out.
                        if (FReadUsingEvent && DataSent && !ReadingDone)
                        {
                            RaiseDynamicDataNeeded(ref State, Buffer, (Buffer != null) ? Buffer.Length : 0, ref ToRead);
                            ReadingDone = (ToRead == 0);
                            DynamicStream = new System.IO.MemoryStream();
							if (ToRead > 0)
                            {
                                DynamicStream.Write(Buffer, 0, ToRead);
                                DynamicStream.Position = 0;
                            }
                            FDataStreams.Add(new SBStreams.TElDataStream(DynamicStream, true));
                        }

                        try
                        {
							// During a multi-round handshake (FMoreAuth), sending stops once a
							// stream is complete, so only the request header goes out. After a
							// send failure nothing more is sent.
							if ((FDataStreams.Count > 0) && !SendFailed && (!FMoreAuth || !DataSent))
							{
							    StreamRec = FDataStreams[0] as TElDataStream;

                                // Plain bodies read no more than the stream has left. Chunked
                                // bodies may come from streams of unknown size, so they read up to
                                // the free buffer space.
                                if (!FChunkedReq)
                                    ToRead = (int)SBUtils.__Global.Min((long)(SendBufferSize - rz), SBStreams.__Global.StreamSize(StreamRec.Stream) - StreamRec.Stream.Position);
                                else
									ToRead = SendBufferSize - rz;

								Delta = StreamRec.Stream.Read(Buffer, rz, ToRead);
								rz += Delta;

								// A stream read to its end moves to FSentStreams. ServerSent
								// counts completed streams, and the first one completed is the
								// header stream.
								if (SBStreams.__Global.StreamSize(StreamRec.Stream) == SBStreams.__Global.StreamPosition(StreamRec.Stream))
								{
								    MoveStreamsToSent(false, false);
									DataSent = true;
									ServerSent++;
								}

								// Keeps filling the buffer from the next stream instead of sending
								// a small write. It does not do so during a handshake, with 100
								// Continue (the header must go out alone), or when the final chunk
								// is due.
								if ((FDataStreams.Count > 0) && !FMoreAuth && (rz < SendBufferSize) && !FUsing100Continue &&
								    !(FChunkedReq && ReadingDone))
                                    continue;

                                try
                                {
                                    SendBuffer = Buffer;
                                    SendLength = rz;

                                    // Compression and chunk encoding start only after more than
                                    // one stream has been completed. The final chunk is marked
                                    // when nothing is queued and dynamic reading is done.
                                    if (FChunkedReq && (ServerSent > 1))
                                    {
                                        if (UseCompression && (FRequCompressedProcessor.Deflated || FRequCompressedProcessor.Gzipped) && (SendLength > 0))
                                        {
											SendBuffer = FRequCompressedProcessor.EncodeData(SendBuffer, 0, SendLength);
											SendLength = (SendBuffer != null) ? SendBuffer.Length : 0;
                                        }

										if ((FDataStreams.Count == 0) && ReadingDone)
                                            SendBuffer = FReqChunkedProcessor.EncodeLastData(SendBuffer, 0, SendLength);
                                        else
                                            SendBuffer = FReqChunkedProcessor.EncodeData(SendBuffer, 0, SendLength);

										SendLength = (SendBuffer != null) ? SendBuffer.Length : 0;
                                    }

                                    if (SendLength > 0)
                                    {
                                        // OnSendData receives a copy of the bytes before they are
                                        // written.
                                        RaiseSendData(ref State, SendBuffer, 0, SendLength);
			                            SendData(SendBuffer, 0, SendLength);

										// Encoders return new arrays, which are released here;
										// Buffer itself is reused for the next read.
										if (SendBuffer != Buffer)
										    SBUtils.__Global.ReleaseArray(ref SendBuffer);
										FDataSentInRequest = true;
			                            FUploaded += SendLength;
                                        DoProgress(this.FToUpload, this.FUploaded, ref Cancel);
				                        if (Cancel)
					                        CancelRequest();
			                        }

			                        // rz is cleared after every write attempt, failed ones
			                        // included.
			                        rz = 0;
                                }
                                catch(SBBaseClasses.ESecureBlackboxError E)
                                {
                                    if (SBDumper.__Global.Dumper() != null)
										if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
											SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformExchange", E);

		                            // Errors of the library's base error class mark the send as
		                            // failed and keep their code. The failure turns into an
		                            // exception later, when no response data can be read.
		                            Result = E.ErrorCode;
                                    SendFailed = true;
                                }
                                catch(Exception err)
                                {
                                    if (SBBaseClasses.__Global.DefaultExceptionHandler(err, InternalObjectID))
                                        throw ;
                                    SendFailed = true;
                                }
                                // Waits for the interim 100 response, reading in 200 ms steps,
                                // until it arrives or SocketTimeout milliseconds have passed; 0
                                // waits without limit. After a timeout the body is sent anyway.
                                if (FUsing100Continue)
                                {
		                            //Wait for response 100
		                            while (!F100ContinueReceived && ((WaitedFor100Continue < SocketTimeout) || (SocketTimeout == 0)))
                                    {
                                        S = System.DateTime.UtcNow;
                                        if (!DoMessageLoop(true))
                                            throw new SBSimpleSSL.EElSSLClientConnectionLostError(73729, "");

                                        if (FSocket.CanReceive(200))
                                            FClient.DataAvailable();
                                        else
                                            if (SendFailed)
                                                throw new SBSimpleSSL.EElSSLClientConnectionLostError(Result, "");

                                        // Elapsed time is rounded after adding 0.5. Example: a
                                        // 200.3 ms step counts as 201.
                                        WaitedFor100Continue += (int)System.Math.Round((System.DateTime.UtcNow - S).TotalMilliseconds + 0.5);
                                    }
                                }

                           		// With everything queued sent, the exchange enters the response
                           		// stage. A header that arrived early is re-examined with an empty
                           		// block to see whether the response is already complete.
                           		if ((FDataStreams.Count == 0) && (!FReadUsingEvent || ReadingDone))
			                    {
		                            DataRequestSent();
									FConnStage = TSBHTTPClientConnStage.csResponse;
                                    if (FHeaderParsed)
                                        HandleIncomingData(FClient, SBUtils.__Global.EmptyArray());
                                }
                            }
                            // Waits up to 200 ms for data while receiving, but does not block
                            // while still sending.
                            WaitTime = (FConnStage == TSBHTTPClientConnStage.csResponse) ? 200 : 0;

							if (FSocket.CanReceive(WaitTime))
								FClient.DataAvailable();
							else
								if (SendFailed)
									throw new SBSimpleSSL.EElSSLClientConnectionLostError(Result, "");
                        }
                        catch(SBSocketClient.EElSocketClientConnectionLostError E)
                        {
                            // HandleExchangeError judges a lost connection and may treat it as the
                            // normal end of a response delimited by closing.
                            HandleExchangeError(ref State, E, E.ErrorCode, ref Result);
                            break;
                        }
                        catch (SBSimpleSSL.EElSSLClientConnectionLostError E)
                        {
                            HandleExchangeError(ref State, E, E.ErrorCode, ref Result);
                            break;
                        }
                        catch (Exception)
                        {
                            // Any other error disposes of the request streams, closes the
                            // connection and is rethrown.
                            MoveStreamsToSent(true, true);
                            FreeAfterReceiving();
                            Close(true);
                            throw;
                        }
                    }
                    else
                    {
                        Result = 73729;
                        return Result;
                    }
                }
                // A body-keeping redirect rewinds the sent streams for the next pass.
                if (FIntoDataRedirection)
                    ReturnSentStreams();
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buffer);
            }
            return Result;
        }

        /// <summary>
        /// Resets per-response decoding and counters before another pass of the same logical
        /// request. The redirect count and target stay, so a redirect chain can continue.
        /// </summary>
        protected internal void ResetConnectionPartial()
        {
            FChunked = false;
			FChunkedReq = false;
			FReqChunkedProcessor.Initialize(true);
			FRespChunkedProcessor.Initialize(false);
			SBUtils.__Global.SetLength(ref FBuffer, 0);

            FRespCompressedProcessor.Reset();
			FRespTransCompressedProcessor.Reset();
			FRequCompressedProcessor.Reset();

			FDataSentInRequest = false;
			FHeaderParsed = false;
			FContentStart = 0;
			FPassedLength = 0;
			FEndOfDocument = false;


			FDownloaded = 0;


			FUploaded = 0;



			FMoreAuth = false;
			FIntoDataRedirection = false;
			FDate = System.DateTime.UtcNow;
		}

        /// <summary>
        /// Also forgets the redirect state and the 100 Continue flags; used at the start of a
        /// request and after a finished one.
        /// </summary>
        protected internal void ResetConnectionComplete()
        {
            ResetConnectionPartial();
			FRelocationCount = 0;
			FRelocationURL = "";
			F100ContinueReceived = false;
			FUsing100Continue = false;
        }
        
        /// <summary>
        /// For body methods 2, 7 and 0, rebuilds FDataStreams for a resend. Streams not yet sent
        /// are appended after the sent ones. The first entry, the previous pass's header stream, is
        /// closed if marked and dropped, since InitiateRequest inserts a fresh header. Every other
        /// stream is rewound to its Start and queued again in order.
        /// </summary>
        protected internal void ReturnSentStreams()
        {
            int i;
            TElDataStream StreamRec;

            if ((FRequestMethod == (int)0x02) ||
								        (FRequestMethod == (int)0x07) ||
								        (FRequestMethod == (int)0x00))
			{
				for (i = 0; i <= FDataStreams.Count - 1; i++)
					FSentStreams.Add(FDataStreams[i]);

			    FDataStreams.Clear();

				// FSentStreams[0] is read without a count check, so at least one stream has to be
				// there.
				StreamRec = FSentStreams[0] as SBStreams.TElDataStream;
				if (StreamRec.FreeOnSent)
					StreamRec.Stream.Close();

			    FSentStreams.RemoveAt(0);

			    for (i = 0; i <= FSentStreams.Count - 1; i++)
			    {
                    StreamRec = FSentStreams[i] as SBStreams.TElDataStream;
                    StreamRec.Stream.Position = StreamRec.Start;
                    FDataStreams.Add(StreamRec);
                }

			    FSentStreams.Clear();
			}
        }
        
        /// <summary>
        /// Prepares one pass. It parses the URL, sets credentials, TLS and the target, and builds
        /// the headers including authentication and body framing. It serializes them into a stream
        /// at the head of FDataStreams and points Address and Port at the server or the proxy.
        /// </summary>
        protected internal virtual void InitiateRequest(int Method, String URL)
        {

				string AProtocol = null;
				string AHost = null;
				string APath = null;
				string AFragment = null;
				string AQuery = null;
				ushort APort = 0;
				byte[] dataStr;
				System.IO.MemoryStream requestStream;

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "InitiateRequest", "Method: " + SBStrUtils.__Global.IntToStr(Method));
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "InitiateRequest", "URL: " + URL);
                }
			if (FSAMLAdapter != null)
                FSAMLAdapter.Reset();

			bool LocalHTTPSSession, LocalIsHTTP;

			string DefaultProto;
            
			// A URL without a scheme defaults to https when SSLEnabled is set, and to http
			// otherwise.
			if (SSLEnabled)
				DefaultProto = "https";
			else
				DefaultProto = "http";

            SBStrUtils.__Global.ParseURL(URL, false, ref AProtocol, ref FCurUsername, ref FCurPassword, ref AHost, 
				ref APort, ref APath, ref AFragment, ref AQuery, DefaultProto);
			// wss and ws count as https and http, so WebSocket URLs take the same path.
			LocalHTTPSSession = SBStrUtils.__Global.StringEquals(AProtocol, "https", true) || SBStrUtils.__Global.StringEquals(AProtocol, "wss", true);

			LocalIsHTTP = SBStrUtils.__Global.StringEquals(AProtocol, "http", true) || SBStrUtils.__Global.StringEquals(AProtocol, "ws", true) || LocalHTTPSSession;

			// Other schemes are only accepted through an HTTP proxy.
			if (!LocalIsHTTP && !UseHTTPProxy)
				throw new EElHTTPSClientError(100355, "Unsupported protocol name ({0}) specified in URL", AProtocol);

            FCurUsername = SBEncoding.__Global.URLDecode(FCurUsername, false);
            FCurPassword = SBEncoding.__Global.URLDecode(FCurPassword, false);
            if (SBStrUtils.__Global.StringIsEmpty(FCurUsername))
				FCurUsername = FRequestParameters.Username;
            if (SBStrUtils.__Global.StringIsEmpty(FCurPassword))
				FCurPassword = FRequestParameters.Password;

			FUseEncryption = LocalHTTPSSession;

			// Enabled (TLS on the connection) follows the scheme. When ParseURL leaves the scheme
			// empty, or the scheme is not HTTP, SSLEnabled decides instead.
			if (LocalHTTPSSession && UseHTTPProxy)
				Enabled = FUseEncryption;
			else
				if (LocalIsHTTP)
				{
					if (SBStrUtils.__Global.StringIsEmpty(AProtocol))
						Enabled = FSSLEnabled;
					else
						Enabled = FUseEncryption;
				}
				else
					Enabled = FSSLEnabled;

			// Missing ports default to 443 for https and wss, 80 for http, ws or an empty scheme,
			// and 21 for ftp; other schemes keep 0.
			if (APort == 0)
				if (LocalHTTPSSession)
					APort = 443;
				else
					if (!LocalIsHTTP && !SBStrUtils.__Global.StringIsEmpty(AProtocol))
					{
						if (SBStrUtils.__Global.StringEquals(AProtocol, "ftp", true))
							APort = 21;
					}
					else
						APort = 80;
			// An empty path becomes "/".
			if (SBStrUtils.__Global.StringIsEmpty(APath))
				APath = new String('/', 1);


			// IPv6 literal hosts are put in brackets for use in Host and the URL bases.
			if (SBPunycode.__Global.IsIPv6Address(AHost))
				FTargetHost = "[" + AHost + "]";
			else
				FTargetHost = AHost;
			FTargetPort = APort;
			FURL = URL;
			if (APort != 0)
				FURLBase = AProtocol + "://" + FTargetHost + ":" + APort.ToString();
			else
				FURLBase = AProtocol + "://" + FTargetHost;
			if (APath == new String('/', 1))
				FURLBase2 = FURLBase + APath;
			else
				FURLBase2 = FURLBase + GetPathDirectory(APath);
			bool LS_tmp10;
			// The fragment is kept only with AllowHashSignInURL; the query is appended as ParseURL
			// returned it.
			if (FAllowHashSignInURL)
            {
                string LS_FragmentStr = AFragment;
                LS_tmp10 = ((LS_FragmentStr == null) ? 0 : LS_FragmentStr.Length) > 0;
            }
            else
				LS_tmp10 = false;
			if (LS_tmp10)
				APath = APath + "#" + AFragment;

			APath = APath + AQuery;
			// Header order is built in steps: base headers first, then authentication, then body
			// framing, and finally the request line and cookies.
			SetUpHeaders();
			SBHTTPAuth.__Global.InitAuthLib();
			AuthModifyBefore(FRequestHeaders, APath);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "InitiateRequest", "RequestMethod: " + SBStrUtils.__Global.IntToStr(FRequestMethod));
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "InitiateRequest", "MoreAuth: " + SBUtils.__Global.SBBoolToStr(FMoreAuth));
                }


            // Body framing is only decided for body methods with queued streams or a dynamic
            // source. Chunked encoding is used for dynamic data without a length, for non-seekable
            // streams, and always with request compression; FToUpload is then -1. Otherwise
            // Content-Length is the sum of stream sizes from their Start offsets, or the given
            // length.
            FChunkedReq = false;
            if (((FRequestMethod == (int)0x02) ||
                (FRequestMethod == (int)0x07) ||
				(FRequestMethod == (int)0x00)) && 
				(FDataStreams.Count > 0 || FReadUsingEvent))
            {
                if (!FMoreAuth)
                {
			        FChunkedReq = (FReadUsingEvent && FRequestParameters.ContentLength == -1) || HasNonSeekableStreams();
			        if (UseCompression && (FRequCompressedProcessor.Deflated || FRequCompressedProcessor.Gzipped))
			        {
				        FChunkedReq = true;
				        FToUpload = -1;
				        if (FRequCompressedProcessor.Deflated)
					        SetRequestHeader("Transfer-Encoding", "chunked,deflate");
				        else
					        SetRequestHeader("Transfer-Encoding", "chunked,gzip");
			        }
			        else if (FChunkedReq)
			        {
				        FToUpload = -1;
				        SetRequestHeader("Transfer-Encoding", "chunked");
			        }
			        else
				        if (FRequestParameters.ContentLength == -1)
				        {
					        FToUpload = 0;
					        for (int i = 0; i <= FDataStreams.Count - 1; i++)
					        {
						        long Len = SBStreams.__Global.StreamSize((FDataStreams[i] as SBStreams.TElDataStream).Stream) - (FDataStreams[i] as SBStreams.TElDataStream).Start;
						        FToUpload += Len;
					        }
					        SetRequestHeader("Content-Length", FToUpload.ToString());
				        }
				        else
				        {
					        // SetUpHeaders has already sent a given length as a header; it is set
					        // again only for dynamic sources.
					        FToUpload = FRequestParameters.ContentLength;
					        if (FReadUsingEvent)
						        SetRequestHeader("Content-Length", FRequestParameters.ContentLength.ToString());
				        }
				    // Expect: 100-continue is only added when a body follows; PerformExchange then
				    // waits for the interim response before sending the body.
				    if (FUse100Continue)
				    {
					    SetRequestHeader("Expect", "100-continue");
					    FUsing100Continue = true;
				    }
                }
			    else
			    {
				    // During a multi-round handshake the request announces an empty body, and the
				    // body streams stay queued for the final round.
				    FToUpload = 0;
				    SetRequestHeader("Content-Length", FToUpload.ToString());
			    }
            }
			// Plain HTTP through a proxy connects to the proxy and puts the full URL on the
			// request line. HTTPS through a proxy is tunnelled through GetWebTunnelSettings
			// instead.
			if ((FUseHTTPProxy) &&
				(!FUseEncryption) &&
				(!UseWebTunneling))
            {
				AHost = FHTTPProxyHost;
				APort = (ushort)FHTTPProxyPort;
				APath = URL;
			}
			ComposeRequest(Method, APath);
			// OnPreparedHeaders can still edit the complete header list before it is serialized.
			RaisePreparedHeaders(FRequestHeaders);
            dataStr = SBUtils.__Global.EmptyArray();
			int i2;
            // Each header line is written as UTF-8 followed by CRLF, and a final CRLF closes the
            // header block.
            for (i2 = 0; i2 <= RequestHeaders.Count - 1; i2++)
			{
			    byte[] sData = SBStrUtils.__Global.StrToUTF8(RequestHeaders[i2]);
				dataStr = SBBufferUtils.__Global.SBConcatArrays(dataStr, sData, (byte[])SBConstants.__Global.CRLFByteArray);
			}
			dataStr = SBBufferUtils.__Global.SBConcatArrays(dataStr, (byte[])SBConstants.__Global.CRLFByteArray);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    string MaskedRequest = "";
                    for (i2 = 0; i2 <= RequestHeaders.Count - 1; i2++)
                        MaskedRequest = MaskedRequest + MaskAuthorizationHeader(RequestHeaders[i2]) + "\r\n";
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "InitiateRequest", "Request: " + MaskedRequest + "\r\n");
                }

			FRequestMethod = Method;
            
			requestStream = new MemoryStream();
			requestStream.Write(dataStr, 0, (dataStr != null) ? dataStr.Length : 0);
			requestStream.Position = 0;
			// The header stream goes first and is freed after sending; its size counts towards
			// FToUpload unless the body is chunked.
			FDataStreams.Insert(0, new SBStreams.TElDataStream(requestStream, true));
			if (!FChunkedReq)
				FToUpload += SBStreams.__Global.StreamSize(requestStream);

			// A kept connection to another host or port is closed before switching targets.
			if (Active && (!FPrevHost.ToUpper(CultureInfo.InvariantCulture).Equals(FTargetHost.ToUpper(CultureInfo.InvariantCulture)) || (FPrevPort != FTargetPort)))
			{
				Close(false);
				FPrevHost = "";
				FPrevPort = 0;
			}

			Address = AHost;
			Port = APort;

			AProtocol = "";
			AHost = "";
			APath = "";
			AFragment = "";
			AQuery = "";
			SBUtils.__Global.ReleaseArray(ref dataStr);
		}

        /// <summary>
        /// Terminates and reinitializes both authentication sequences and clears every handshake
        /// counter, flag and stored challenge. The constructor calls it, and so does PerformRequest
        /// for URLs without a cached header.
        /// </summary>
        protected internal void ResetAuth()
        {
            SBHTTPAuth.__Global.AuthTerm(ref this.oSeq);
            SBHTTPAuth.__Global.AuthTerm(ref this.pSeq);
            SBHTTPAuth.__Global.ClearAuthSeq(ref this.oSeq);
            SBHTTPAuth.__Global.ClearAuthSeq(ref this.pSeq);
			SBHTTPAuth.__Global.AuthInit(ref this.oSeq);
			SBHTTPAuth.__Global.AuthInit(ref this.pSeq);
			FInAuth = false;
            FNTLMStep = 0;
			FDigestStep = 0;
			FBasicStep = 0;
			FNegotiateStep = 0;
            FMoreAuth = false;
            FSkipData = false;
            AuthorizationRequest.Clear();
            ProxyAuthRequest.Clear();
        }

        protected internal SBStringList.TElStringList AuthorizationRequest
        {
			get { return FDoAuthor; }
        }

        protected internal SBStringList.TElStringList ProxyAuthRequest
        {
			get { return FPDoAuthor; }
        }

		/// <summary>
		/// Supplies tunnel parameters to the base class. For HTTPS through an HTTP proxy, without
		/// explicit web tunneling, it returns true with the proxy host, port, mode, credentials and
		/// extra headers; otherwise the base class decides. The dump shows the password only as one
		/// '*' per character.
		/// </summary>
		protected internal override bool GetWebTunnelSettings(out string Address, out int Port, out int Auth, out string UserId, out string Password, SBStringList.TElStringList Headers)
		{
            bool Result;
            if ((FUseHTTPProxy) && (FUseEncryption) && !UseWebTunneling)
			{
				Result = true;
				Address = HTTPProxyHost;
				Port = HTTPProxyPort;
				Auth = HTTPProxyAuthentication;
				UserId = HTTPProxyUsername;
				Password = HTTPProxyPassword;
				if (Headers != null)
					Headers.Assign(HTTPProxyRequestHeaders);
			}
			else
			    Result = base.GetWebTunnelSettings(out Address, out Port, out Auth, out UserId, out Password, Headers);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings", "Address: " + Address);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings", "Port: " + SBStrUtils.__Global.IntToStr(Port));
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings", "Auth: " + SBStrUtils.__Global.IntToStr(Auth));
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings", "UserId: " + UserId);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings", "Password: " + new String((char)42, (Password != null) ? Password.Length : 0));
                    if (Headers != null)
                    {
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings", "Headers:");
                        
						for (int i = 0; i <= Headers.Count - 1; i++)
							SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "GetWebTunnelSettings", Headers[i]);
                    }
                }
            return Result;
		}
        
        protected internal void SetCookieManager(SBCookieMgr.TElCookieManager AManager)
        {
            if (AManager != FCookieManager)
                FCookieManager = AManager;
        }
		/// <summary>
		/// Values of 0 or below are ignored.
		/// </summary>
		protected internal void SetSendBufferSize(int Value)
        {
			if (FSendBufferSize != Value && Value > 0)
				FSendBufferSize = Value;
        }
        /// <summary>
        /// Only 1..65535 is accepted; other values leave the port unchanged.
        /// </summary>
        protected internal void SetHTTPProxyPort(int Value)
        {
            if (!(!(this.FHTTPProxyPort != Value) || !(Value > 0)) && Value < 65536)
                this.FHTTPProxyPort = Value;
        }

        /// <summary>
        /// Values from -1 up are accepted. -1 means unlimited, and 0 refuses every redirect because
        /// FRelocationCount &lt; 0 never holds.
        /// </summary>
        protected internal void SetMaxRedirections(int Value)
        {
            if (!(!(this.FMaxRedirections != Value) || !(Value >= -0x01)))
                this.FMaxRedirections = Value;
        }

        /// <summary>
        /// Copies the values into the existing object rather than keeping the reference.
        /// </summary>
        protected internal void SetRequestParameters(TElHTTPRequestParams Value)
        {
            this.RequestParameters.Assign(Value);
        }
        
        /// <summary>
        /// A new output stream invalidates the parsed multipart view, which is freed.
        /// </summary>
        protected internal virtual void SetOutputStream(System.IO.Stream Stream)
        {
			
			object LS_TMP6;

			FOutputStream = Stream;
            LS_TMP6 = FMultipartResponse;
			SBUtils.__Global.FreeAndNil(ref LS_TMP6);
			FMultipartResponse = (TElHTTPMultipartReaderList)LS_TMP6;
        }
        /// <summary>
        /// Fires OnDocumentEnd, whose exceptions go to DefaultExceptionHandler to decide on
        /// rethrowing. It frees the Transfer-Encoding list, so the next response starts without
        /// one, and lets the SAML adapter act on the finished document.
        /// </summary>
        protected internal void DoDocumentEnd()
        {
			object LS_TMP7;
			if (FOnDocumentEnd != null)
            {
                try
                {
                    FOnDocumentEnd(this);
                }
                catch(Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        throw ;
                }
            }
            if (FTransferEncodings != null)
			{
                LS_TMP7 = FTransferEncodings;
				SBUtils.__Global.FreeAndNil(ref LS_TMP7);
				FTransferEncodings = (SBStringList.TElStringList)LS_TMP7;
			}
            if (FSAMLAdapter != null)
            {
				SBHTTPSCommon.TElHTTPSClientParams SAMLParams;
				SAMLParams = new SBHTTPSCommon.TElHTTPSClientParams();
                try
                {
                    CreateSAMLParams(SAMLParams);
                    FSAMLAdapter.HandleDocumentEnd(SAMLParams);
                    ApplySAMLParams(SAMLParams);
                }
                finally
                {
                    LS_TMP7 = SAMLParams;
					SBUtils.__Global.FreeAndNil(ref LS_TMP7);
					SAMLParams = (SBHTTPSCommon.TElHTTPSClientParams)LS_TMP7;
                }
            }
        }
        /// <summary>
        /// Cancel starts false on every call, so only the handler can request cancellation.
        /// </summary>
        protected internal void DoProgress(long Total, long Current, ref bool Cancel)
        {
            Cancel = false;
            if (FOnProgress != null)
                FOnProgress(this, Total, Current, ref Cancel);
        }

        /// <summary>
        /// Copies the client state the SAML adapter works on; the stream lists are shared, not
        /// copied.
        /// </summary>
        protected internal void CreateSAMLParams(SBHTTPSCommon.TElHTTPSClientParams Params)
        {
            Params.DoReconnect = FDoReconnect;
            Params.IntoDataRedirection = FIntoDataRedirection;
            Params.RelocationURL = FRelocationURL;
            Params.RequestMethod = FRequestMethod;
            Params.ContentLength = FRequestParameters.ContentLength;
            Params.ContentType = FRequestParameters.ContentType;
            Params.SentStreams = FSentStreams;
            Params.DataStreams = FDataStreams;
            Params.ServerStatusCode = FServerStatusCode;
            Params.URL = FURL;
        }

        /// <summary>
        /// Only the reconnect flag, the redirect state, the method and the body length and type are
        /// taken back.
        /// </summary>
        protected internal void ApplySAMLParams(SBHTTPSCommon.TElHTTPSClientParams Params)
        {
            FDoReconnect = Params.DoReconnect;
            FIntoDataRedirection = Params.IntoDataRedirection;
            FRelocationURL = Params.RelocationURL;
            FRequestMethod = Params.RequestMethod;
            FRequestParameters.ContentLength = Params.ContentLength;
            FRequestParameters.ContentType = Params.ContentType;
        }
        /// <summary>
        /// True when Content-Type starts with "multipart/", compared in lower case; a missing
        /// Content-Type gives false.
        /// </summary>
        protected internal bool GetIsResponseMultipart()
        {
			string LS_Content;
			bool Result = false;
            LS_Content = GetHeaderByName(ResponseHeaders, "Content-Type");
            if (SBStrUtils.__Global.StringIsEmpty(LS_Content))
                return Result;
            LS_Content = SBStrUtils.__Global.StringToLower(LS_Content);
            Result = SBStrUtils.__Global.StringStartsWith(LS_Content, "multipart/");
            SBUtils.__Global.ReleaseString(ref LS_Content) ;
            return Result;
        }
        
        /// <summary>
        /// Parses the output stream on first access after each response and caches the result;
        /// later calls return the cache until FParseResponse is set again. Parsing starts at
        /// position 0, and the previous position is restored. Needs an OutputStream. On a parse
        /// error the partial result is freed, the flag stays set and the error propagates.
        /// </summary>
        protected internal SBHTTPSCommon.TElHTTPMultipartReaderList GetMultipartResponse()
        {

			SBHTTPSCommon.TElHTTPMultipartReaderList Result;
			if (!FParseResponse)
			{
				Result = FMultipartResponse;
				return Result;
			}

			object LS_TMP2;

			if (FMultipartResponse != null)
			{
				LS_TMP2 = FMultipartResponse;
				SBUtils.__Global.FreeAndNil(ref LS_TMP2);
				FMultipartResponse = (SBHTTPSCommon.TElHTTPMultipartReaderList)LS_TMP2;
			}
			this.FMultipartResponse = new SBHTTPSCommon.TElHTTPMultipartReaderList();
            try
            {
				long CurPosn;
				CurPosn = FOutputStream.Position;
				FOutputStream.Position = 0;
				string ContentType;
				ContentType = GetHeaderByName(ResponseHeaders, "Content-Type");
				FMultipartResponse.ParseStream(ContentType, FOutputStream);
				SBUtils.__Global.ReleaseString(ref ContentType);
				FParseResponse = false;
				OutputStream.Position = CurPosn;
				Result = FMultipartResponse;

            }
            catch(Exception)
            {
                LS_TMP2 = FMultipartResponse;
				SBUtils.__Global.FreeAndNil(ref LS_TMP2);
				FMultipartResponse = (SBHTTPSCommon.TElHTTPMultipartReaderList)LS_TMP2;
                throw;
            }
            return Result;

        }
        
        /// <summary>
        /// Performs a WebSocket opening handshake on a separate client that copies this client's
        /// connection, proxy, TLS and authentication settings and its events. It sends a GET with
        /// Upgrade, Sec-WebSocket-Version 13 and a fresh key. Only a 101 whose Upgrade and
        /// Connection headers name websocket and upgrade, and whose Sec-WebSocket-Accept matches
        /// the key, succeeds and hands the connection to WSClient. Returns 101 on success, -1 on a
        /// header mismatch, or the status otherwise.
        /// </summary>
        public int StartWS(string URL, out TElWebSocketClient WSClient, out SBSocket.TElSocket Socket)
        {
            WSClient = null;
            Socket = null;
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "StartWS", "URL: " + URL);
            TElHTTPSClient HTTPClient;
            string WSKey, Upgrade, Connection, SubProt;
            int Result = -1;
            HTTPClient = new TElHTTPSClient();

            try
            {
                HTTPClient.CertStorage = this.CertStorage;
			    HTTPClient.ClientCertStorage = this.ClientCertStorage;
			    HTTPClient.CookieManager = this.CookieManager;
			    HTTPClient.DNS.Assign(this.DNS);
			    HTTPClient.OnDNSKeyNeeded += this.FOnDNSKeyNeeded;
			    HTTPClient.OnDNSKeyValidate += this.FOnDNSKeyValidate;
			    HTTPClient.OnDNSResolve += this.FOnDNSResolve;
			    HTTPClient.AutoValidateCertificates = this.AutoValidateCertificates;
			    HTTPClient.HTTPProxyAuthentication = this.HTTPProxyAuthentication;
			    HTTPClient.HTTPProxyHost = this.HTTPProxyHost;
			    HTTPClient.HTTPProxyPassword = this.HTTPProxyPassword;
			    HTTPClient.HTTPProxyPort = this.HTTPProxyPort;
			    HTTPClient.HTTPProxyUsername = this.HTTPProxyUsername;
                HTTPClient.HTTPProxyRequestHeaders.Assign(this.HTTPProxyRequestHeaders);
			    HTTPClient.UseHTTPProxy = this.UseHTTPProxy;
			    // The upgrade request is always sent as HTTP/1.1.
			    HTTPClient.HTTPVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
			    HTTPClient.LocalAddress = this.LocalAddress;
			    HTTPClient.LocalPort = this.LocalPort;
			    HTTPClient.MaxRedirections = this.MaxRedirections;
			    HTTPClient.RenegotiationAttackPreventionMode = this.RenegotiationAttackPreventionMode;
			    HTTPClient.RequestParameters.Assign(this.RequestParameters);
			    HTTPClient.RequestParameters.UserAgent = this.RequestParameters.UserAgent;
			    HTTPClient.SocketBinding.Assign(this.SocketBinding);
			    HTTPClient.SocketTimeout = this.SocketTimeout;
			    HTTPClient.SocksAuthentication = this.SocksAuthentication;
			    HTTPClient.SocksPassword = this.SocksPassword;
			    HTTPClient.SocksPort = this.SocksPort;
			    HTTPClient.SocksServer = this.SocksServer;
			    HTTPClient.SocksUseIPv6 = this.SocksUseIPv6;
			    HTTPClient.SocksUserCode = this.SocksUserCode;
			    HTTPClient.SocksVersion = this.SocksVersion;
			    HTTPClient.UseSocks = this.UseSocks;
			    HTTPClient.SSLEnabled = this.SSLEnabled;
			    HTTPClient.SuppressRedirectionContent = this.SuppressRedirectionContent;
			    HTTPClient.UseDigestAuth = this.UseDigestAuth;
			    HTTPClient.UseIPv6 = this.UseIPv6;
			    HTTPClient.UseNTLMAuth = this.UseNTLMAuth;
			    HTTPClient.Versions = this.Versions;
			    HTTPClient.WebTunnelAddress = this.WebTunnelAddress;
			    HTTPClient.WebTunnelAuthentication = this.WebTunnelAuthentication;
			    HTTPClient.WebTunnelPassword = this.WebTunnelPassword;
			    HTTPClient.WebTunnelPort = this.WebTunnelPort;
			    HTTPClient.WebTunnelRequestHeaders.Assign(this.WebTunnelRequestHeaders);
			    HTTPClient.WebTunnelUserId = this.WebTunnelUserId;
			    HTTPClient.UseWebTunneling = this.UseWebTunneling;
			    HTTPClient.OnCertificateChoose += this.FOnCertificateChoose;
			    HTTPClient.OnCertificateNeededEx += this.FOnCertificateNeededEx;
			    HTTPClient.OnCertificateStatus += this.FOnCertificateStatus;
			    HTTPClient.OnCertificateValidate += this.FOnCertificateValidate;
			    HTTPClient.OnBeforeWebSocketClientUsed += FOnBeforeWebSocketClientUsed;
			    HTTPClient.OnWebSocketConnectionEstablished += FOnWebSocketConnectionEstablished;
			    HTTPClient.OnCertValidatorPrepared += FOnCertValidatorPrepared;
			    HTTPClient.OnCertValidatorFinished += FOnCertValidatorFinished;
			    HTTPClient.OnPreparedHeaders += FOnPreparedHeaders;
			    HTTPClient.OnReceivingHeaders += FOnReceivingHeaders;
			    WSClient = new SBWebSocketClient.TElWebSocketClient();
			    WSClient.ParentObject = HTTPClient;
                // The handler may configure the WebSocket client before its protocol and extension
                // strings are read below.
                RaiseBeforeWebSocketClientUsed(WSClient, HTTPClient);
			    WSKey = TElWebSocketClient.MetaClass.Instance.CreateWebSocketKey();
			    HTTPClient.RequestParameters.Connection = "Upgrade";
			    HTTPClient.RequestParameters.CustomHeaders.Add("Upgrade: websocket");
                
			    HTTPClient.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Version: 13");
			    HTTPClient.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Key: " + WSKey);
			    SubProt = WSClient.ProtocolStr;
			    if ((SubProt != null) && (SubProt.Length > 0))
				    HTTPClient.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Protocol: " + SubProt);
			    SubProt = WSClient.ExtensionsStr;
			    if ((SubProt != null) && (SubProt.Length > 0))
				    HTTPClient.RequestParameters.CustomHeaders.Add("Sec-WebSocket-Extensions: " + SubProt);
			    // PerformExchange stops reading after a 101, which leaves the connection open for
			    // the handover.
			    Result = HTTPClient.Get(URL);
			    if (Result == 0x65)
			    {
				    Upgrade = TElHTTPUtils.GetHeaderByName(HTTPClient.ResponseHeaders, "Upgrade");
				    Connection = TElHTTPUtils.GetHeaderByName(HTTPClient.ResponseHeaders, "Connection");
				    if ((Upgrade.ToUpper(CultureInfo.InvariantCulture).IndexOf("WEBSOCKET") < 0) || (Connection.ToUpper(CultureInfo.InvariantCulture).IndexOf("UPGRADE") < 0) ||
				        !SBStrUtils.__Global.StringEquals(TElHTTPUtils.GetHeaderByName(HTTPClient.ResponseHeaders, "Sec-WebSocket-Accept"), TElWebSocketClient.MetaClass.Instance.CreateWebSocketAccept(WSKey)))
				    {
					    Result = -1;
				    }
				    else
				    { 
					    WSClient.PeerSubProtocolStr = TElHTTPUtils.GetHeaderByName(HTTPClient.ResponseHeaders, "Sec-WebSocket-Protocol");
					    WSClient.PeerExtensionsStr = TElHTTPUtils.GetHeaderByName(HTTPClient.ResponseHeaders, "Sec-WebSocket-Extensions");
					    // The HTTP client stops consuming input, so all later bytes reach
					    // WSClient.
					    HTTPClient.RemoveInputDataHandler();
					    WSClient.SetControl(HTTPClient.Client);
                        RaiseWebSocketConnectionEstablished(WSClient);
					    Socket = HTTPClient.InternalSocket;
				    }
			    }
            }
            finally
            {
			    // On any result other than 101, the helper client is closed and WSClient is freed
			    // and returned as null.
			    if (Result != 0x65)
			    {
				    HTTPClient.Close(true);
				    object LS_TMP10;
				    LS_TMP10 = WSClient;
				    SBUtils.__Global.FreeAndNil(ref LS_TMP10);
				    WSClient = (SBWebSocketClient.TElWebSocketClient)LS_TMP10;
			    }
            }
            return Result;
        }


        /// <summary>
        /// Custom verb with method code 0 and no body.
        /// </summary>
        public int CustomRequest(string URL, string Method)
        {
            FDataStreams.Clear();
            RequestParameters.ContentLength = -1;
            FCustomRequestMethod = Method;
            return PerformRequest(0, URL);
        }

        /// <summary>
        /// Content-Length comes from the stream size; CloseStream decides whether the stream is
        /// closed after sending.
        /// </summary>
        public int CustomRequest(string URL, string Method, System.IO.Stream Content, bool CloseStream = false)
        {
            FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(Content, CloseStream));
            RequestParameters.ContentLength = SBStreams.__Global.StreamSize(Content);
            FCustomRequestMethod = Method;
            return PerformRequest(0, URL);
        }

        /// <summary>
        /// The string body is sent as UTF-8 with its byte count as Content-Length.
        /// </summary>
        public int CustomRequest(string URL, string Method, string Content)
        {
			byte[] ContentBytes = SBStrUtils.__Global.StrToUTF8(Content);
			FDataStreams.Clear();
			FDataStreams.Add(new TElDataStream(ContentBytes));
			RequestParameters.ContentLength = ((ContentBytes != null) ? ContentBytes.Length : 0);

			FCustomRequestMethod = Method;
            return PerformRequest(0, URL);
        }

        public int CustomRequest(string URL, string Method, byte[] Content)
        {
            FDataStreams.Clear();
			FDataStreams.Add(new TElDataStream(Content));
			RequestParameters.ContentLength = ((Content != null) ? Content.Length : 0);
			FCustomRequestMethod = Method;
            return PerformRequest(0, URL);
        }

        /// <summary>
        /// The queue is cleared and ContentLength set to -1, so no body or length from an earlier
        /// call leaks into this request.
        /// </summary>
        public int Get(string URL)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Get", "URL: " + URL);
            FDataStreams.Clear();
            RequestParameters.ContentLength = -1;
			int LocalTempInt;
			LocalTempInt = PerformRequest(1, URL);

            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Get", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        public int Head(string URL)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Head", "URL: " + URL);
            FDataStreams.Clear();
			RequestParameters.ContentLength = -1;
			int LocalTempInt;
			LocalTempInt = PerformRequest(3, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Head", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        public int Options(string URL)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Options", "URL: " + URL);
            FDataStreams.Clear();
			RequestParameters.ContentLength = -1;
			int LocalTempInt;
			LocalTempInt = PerformRequest(4, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Options", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        public int Delete(string URL)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Delete", "URL: " + URL);
            FDataStreams.Clear();
			RequestParameters.ContentLength = -1;
			int LocalTempInt;
			LocalTempInt = PerformRequest(5, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Delete", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        public int Trace(string URL)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Trace", "URL: " + URL);
            FDataStreams.Clear();
			RequestParameters.ContentLength = -1;
			int LocalTempInt;
			LocalTempInt = PerformRequest(6, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Trace", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        /// <summary>
        /// With no content, the body is pulled from OnDynamicDataNeeded and, since the length is
        /// -1, sent chunked.
        /// </summary>
        public int Post(string URL)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "URL: " + URL);
            FReadUsingEvent = true;
            FDataStreams.Clear();
			RequestParameters.ContentLength = -1;
			int LocalTempInt;
			LocalTempInt = PerformRequest(2, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        /// <summary>
        /// The text is copied as UTF-8 into a MemoryStream that is freed after sending.
        /// ContentLength -1 lets InitiateRequest compute Content-Length from the stream.
        /// </summary>
        public int Post(string URL, string Content)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "URL: " + URL);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "Content: " + Content);
                }
            System.IO.MemoryStream streamContent = new MemoryStream();
			byte[] str = SBStrUtils.__Global.StrToUTF8(Content);
			streamContent.Write(str, 0, (str != null) ? str.Length : 0);
			SBUtils.__Global.ReleaseArray(ref str);
			streamContent.Position = 0;
			FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(streamContent, true));
            RequestParameters.ContentLength = -1;
			int LocalTempInt;
			LocalTempInt = PerformRequest(2, URL);

            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        /// <summary>
        /// The bytes are copied into a MemoryStream, so the caller's array is not read during
        /// sending.
        /// </summary>
        public int Post(string URL, byte[] Content)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "URL: " + URL);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "Content:");
                    SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", Content, 0, (Content != null) ? Content.Length : 0);
                }
            System.IO.MemoryStream streamContent = new MemoryStream();
			streamContent.Write(Content, 0, (Content != null) ? Content.Length : 0);
			streamContent.Position = 0;
            FDataStreams.Clear();
			FDataStreams.Add(new TElDataStream(streamContent, true));
            RequestParameters.ContentLength = -1;
			int LocalTempInt;
			LocalTempInt = PerformRequest(2, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        

        /// <summary>
        ///  <para>The method makes a POST request to the specified URL with the Data in the request body.</para>
        /// </summary>
		/// <remarks>
		/// <para>The method makes a POST request to the specified URL with the Data in the request body.</para>
		/// </remarks>
        /// <param name="URL">
        ///   <para>The URL to post the data to.</para>
        /// </param>
        /// <param name="Content">
        ///   <para>A <see cref="System.IO.Stream" /> object that contains the data to post.</para>
        /// </param>
        /// <param name="CloseStream">
        ///   <para>Pass <see langword="true" /> to direct the component to close the Content stream when the request is completed; pass <see langword="false" /> to leave the stream open. </para>
        /// </param>
        /// <returns>
        /// <para>The method returns the server status code.</para>
        /// </returns>
        public int Post(string URL, System.IO.Stream Content, bool CloseStream = false)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "URL: " + URL);
                    if (Content != null)
                    {
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "Content:");
                        SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", Content);
                    }
                    else
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "Content: empty");
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "CloseStream: " + SBUtils.__Global.SBBoolToStr(CloseStream));
                }
            // With ContentLength -1, a seekable stream's size minus its Start offset becomes
            // Content-Length, and a non-seekable stream is sent chunked.
            FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(Content, CloseStream));
            RequestParameters.ContentLength = -1;
			int LocalTempInt;
			LocalTempInt = PerformRequest(2, URL);

            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Post", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

            return LocalTempInt;
        }

        /// <summary>
        ///  <para>This method sends the WebForm fields and the associated File data to the specified URL.</para>
        /// </summary>
		/// <remarks>
		/// <para>This method is identical to the overload that takes a Charset parameter, except that the Charset parameter has a default value of an empty string.</para>
		/// </remarks>
        /// <param name="URL">
        ///   <para>A URL to which the fields and data should be posted.</para>
        /// </param>
        /// <param name="Fields">
        ///   <para>Additional web form fields that need to be posted along with the file.</para>
        /// </param>
        /// <param name="FileField">
        ///   <para>The name of the form field for the file to be posted.</para>
        /// </param>
        /// <param name="FileName">
        ///   <para>The name of the file, including the path, which is being posted.</para>
        /// </param>
        /// <param name="FileStream">
        ///   <para>A file stream from which the file will be posted.</para>
        /// </param>
        /// <param name="ContentType">
        ///   <para>The MIME content type of the file. If the parameter is left empty, the value of "application/octet-stream" will be used. </para>
        /// </param>
        /// <param name="CloseStream">
        ///   <para>If this parameter is set to <b>true</b>, the <i>FileStream</i> will be closed when the post operation is complete. </para>
        /// </param>
        /// <returns>
        /// <para>The method returns the server status code.</para>
        /// </returns>
        /// <seealso cref="SBHTTPSClient.TElHTTPSClient.PostMultipart" />
        public int PostWebForm(string URL, SBStringList.TElStringList Fields, string FileField = "", string FileName = "", System.IO.Stream FileStream = null, string ContentType = "", bool CloseStream = false)
        {
			// Same as the full overload with an empty Charset, so encoded field names use UTF-8.
			int LocalTempInt;

			LocalTempInt = PostWebForm(URL, Fields, FileField, FileName, FileStream, ContentType, CloseStream, "");
			return LocalTempInt;
        }

        /// <summary>
        ///  <para>This method sends the WebForm fields and the associated File data to the specified URL.</para>
        /// </summary>
        /// <param name="URL">
        ///   <para>A URL to which the fields and data should be posted.</para>
        /// </param>
        /// <param name="Fields">
        ///   <para>Additional web form fields that need to be posted along with the file.</para>
        /// </param>
        /// <param name="FileField">
        ///   <para>The name of the form field for the file to be posted.</para>
        /// </param>
        /// <param name="FileName">
        ///   <para>The name of the file, including the path, which is being posted.</para>
        /// </param>
        /// <param name="FileStream">
        ///   <para>A file stream from which the file will be posted.</para>
        /// </param>
        /// <param name="ContentType">
        ///   <para>The MIME content type of the file. If the parameter is left empty, the value of "application/octet-stream" will be used. </para>
        /// </param>
        /// <param name="CloseStream">
        ///   <para>If this parameter is set to <b>true</b>, the <i>FileStream</i> will be closed when the post operation is complete. </para>
        /// </param>
        /// <param name="Charset">
        ///   <para>The encoding of the field values and file names. Pass an empty string to use the default encoding (utf-8).</para>
        /// </param>
        /// <returns>
        /// <para>The method returns the server status code.</para>
        /// </returns>
        /// <seealso cref="SBHTTPSClient.TElHTTPSClient.PostMultipart" />
        public int PostWebForm(string URL, SBStringList.TElStringList Fields, string FileField,
		    string FileName, System.IO.Stream FileStream, string ContentType, bool CloseStream, string Charset)
        {

		    System.IO.MemoryStream PartStream;
			string BoundaryStr = null;
			string PartName = null;
			string PartValue = null;
			string PartHeader = null;
			byte[] LS_Buffer;
			byte[] PrevBuffer, PartBytes;
			int i;
            string s = null;
		    
			bool ValueExists = false;
            
			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "URL: " + URL);
                    if (Fields != null)
                    {
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "Fields:");
                        
						for (i = 0; i <= Fields.Count - 1; i++)
							SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", Fields[i]);
                    }
                    else
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "Fields: empty");
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "FileField: " + FileField);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "FileName: " + FileName);
                    if (FileStream != null)
                    {
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "FileStream:");
                        SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", FileStream);
                    }
                    else
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "Content: empty");
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "ContentType: " + ContentType);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "Charset: " + Charset);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "CloseStream: " + SBUtils.__Global.SBBoolToStr(CloseStream));
                }
            FDataStreams.Clear();
            RequestParameters.ContentLength = -1;
            // With a file, the body is multipart/form-data queued as separate streams: all fields
            // in one part stream, the file part header, the file stream itself and the closing
            // boundary. Without a file, the fields are URL-encoded into one form body.
            if (FileStream != null)
            {
                if (SBStrUtils.__Global.StringIsEmpty(ContentType))
                    ContentType = "application/octet-stream";
				BoundaryStr = "-----------------------------114782935826962";
				// The Content-Type boundary drops the first two dashes of BoundaryStr, because
				// each delimiter line in the body is "--" followed by the boundary.
				RequestParameters.ContentType = "multipart/form-data; boundary=" + SBStrUtils.__Global.StringSubstring(BoundaryStr, (int)2, BoundaryStr.Length - 2);

				LS_Buffer = SBUtils.__Global.EmptyArray();

				if ((Fields != null) && (Fields.Count > 0))
					for (i = 0; i <= Fields.Count - 1; i++)
					{
					    // Fields are "name=value" strings, and a field without a value gets an
					    // empty one. Field names and values go into the parts unencoded, while the
					    // file field and file name pass through EncodeFieldValue.
					    SplitFormParam(Fields[i], ref PartName, ref PartValue, ref ValueExists);
					    if (!ValueExists)
						    PartValue = "";
					    PartHeader = EncodeFormPart(PartName, PartValue, BoundaryStr);
					    PrevBuffer = LS_Buffer;
					    PartBytes = SBStrUtils.__Global.StrToUTF8(PartHeader);

					    LS_Buffer = SBBufferUtils.__Global.SBConcatArrays(PrevBuffer, PartBytes);
					    SBUtils.__Global.ReleaseArray(ref PrevBuffer);
					    SBUtils.__Global.ReleaseArray(ref PartBytes);
					}
				PartStream = new System.IO.MemoryStream();
				PartStream.Write(LS_Buffer, 0, (LS_Buffer != null) ? LS_Buffer.Length : 0);
				SBUtils.__Global.ReleaseArray(ref LS_Buffer);
				PartStream.Position = 0;
				FDataStreams.Add(new SBStreams.TElDataStream(PartStream, true));
                PartStream = new System.IO.MemoryStream();
				LS_Buffer = SBUtils.__Global.BytesOfString(BoundaryStr + "\r\n" +
					 "Content-Disposition: form-data; name=\"" + EncodeFieldValue(FileField, Charset) +
					 "\"; filename=\"" + EncodeFieldValue(FileName, Charset) + "\"" + "\r\n" +
					 "Content-Type: " + ContentType + "\r\n\r\n");

				PartStream.Write(LS_Buffer, 0, (LS_Buffer != null) ? LS_Buffer.Length : 0);
				PartStream.Position = 0;
				FDataStreams.Add(new SBStreams.TElDataStream(PartStream, true));
				FDataStreams.Add(new SBStreams.TElDataStream(FileStream, CloseStream));

				// The leading CRLF ends the file content before the closing delimiter, which
				// carries the trailing "--".
				LS_Buffer = SBUtils.__Global.BytesOfString("\r\n" + BoundaryStr + "--" + "\r\n");

				PartStream = new System.IO.MemoryStream();
				PartStream.Write(LS_Buffer,  0, (LS_Buffer != null) ? LS_Buffer.Length : 0);
				SBUtils.__Global.ReleaseArray(ref LS_Buffer);
				PartStream.Position = 0;
				FDataStreams.Add(new SBStreams.TElDataStream(PartStream, true));
            }
            else
            {
                if (SBStrUtils.__Global.StringIsEmpty(ContentType))
            	    RequestParameters.ContentType = "application/x-www-form-urlencoded";
                else
                    RequestParameters.ContentType = ContentType;
                if (Fields != null)
                {
                    LS_Buffer = SBUtils.__Global.EmptyArray();
                    for (i = 0; i <= Fields.Count - 1; i++)
                    {
						// Example: ["a=1", "b", "c="] encodes to "a=1&b&c=". A field without a
						// value has its last character inspected, so empty field strings cannot be
						// used here.
						SplitFormParam(Fields[i], ref PartName, ref PartValue, ref ValueExists);
						if (ValueExists)
							s = SBEncoding.__Global.URLEncode(PartName, Charset) + "=" + SBEncoding.__Global.URLEncode(PartValue, Charset);
						else
							if (PartName[PartName.Length - 1] == '=')
							{
								string LS_tmp32;

								LS_tmp32 = SBStrUtils.__Global.StringSubstring(PartName, (int)0, PartName.Length - 1);
								s = (SBEncoding.__Global.URLEncode(LS_tmp32, Charset) + "=");
								SBUtils.__Global.ReleaseString(ref LS_tmp32);
							}
							else
								s = SBEncoding.__Global.URLEncode(PartName, Charset);
						PrevBuffer = LS_Buffer;
						if (i == 0)
							PartBytes = SBUtils.__Global.BytesOfString(s);
						else
							PartBytes = SBUtils.__Global.BytesOfString("&" + s);

						LS_Buffer = SBBufferUtils.__Global.SBConcatArrays(PrevBuffer, PartBytes);
						SBUtils.__Global.ReleaseArray(ref PrevBuffer);
						SBUtils.__Global.ReleaseArray(ref PartBytes);
                    }
	                PartStream = new System.IO.MemoryStream();
					PartStream.Write(LS_Buffer, (int)0, (LS_Buffer != null) ? LS_Buffer.Length : 0);
					SBUtils.__Global.ReleaseArray(ref LS_Buffer);
					PartStream.Position = 0;
					FDataStreams.Add(new SBStreams.TElDataStream(PartStream, true));
                }
            }
			int PostWebForm;
            PostWebForm = PerformRequest(2, URL);

            SBUtils.__Global.ReleaseString(ref BoundaryStr);
            SBUtils.__Global.ReleaseString(ref PartName);
            SBUtils.__Global.ReleaseString(ref PartValue);
            SBUtils.__Global.ReleaseString(ref PartHeader);
            SBUtils.__Global.ReleaseString(ref s);
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostWebForm", "Result: " + SBStrUtils.__Global.IntToStr(PostWebForm));

			return PostWebForm;
		}

        /// <summary>
        ///  <para>This method performs a POST request and provides requested data as an array of MIME components.</para>
        /// </summary>
		/// <remarks>
		/// <para>The method composes the request data in a multipart format according to the data provided. Each multipart entry is built with the values of the <see cref="SBHTTPSCommon.TElHTTPMultipartWriterList" />.</para>
		/// </remarks>
        /// <param name="URL">
        ///   <para>The URL the request to be sent to.</para>
        /// </param>
        /// <param name="MultipartMode">
        ///   <para>The mode of composing the request.</para>
        /// </param>
        /// <param name="PartsList">
        ///   <para>The list of components to be composed into the request.</para>
        /// </param>
        /// <returns>
        /// <para>The method returns the server status code.</para>
        /// </returns>
        public int PostMultipart(string URL, TSBHTTPMultipartMode MultipartMode, TElHTTPMultipartWriterList PartsList)
        {
			// Same as the full overload without related parameters and with an empty Charset.
			int LocalTempInt;

			LocalTempInt = PostMultipart(URL, MultipartMode, "", "", "", PartsList);
			return LocalTempInt;
        }

        /// <summary>
        ///  <para>This method performs a POST request and provides requested data as an array of MIME components.</para>
        /// </summary>
		/// <remarks>
		/// <para>The method composes the request data in a multipart format according to the data provided. Each multipart entry is built with the values of the <see cref="SBHTTPSCommon.TElHTTPMultipartWriterList" />.</para>
		/// <para>This method is identical to the overload that takes a Charset parameter, except that the Charset parameter has a default value of an empty string.</para>
		/// </remarks>
        /// <param name="URL">
        ///   <para>The URL the request to be sent to.</para>
        /// </param>
        /// <param name="MultipartMode">
        ///   <para>The mode of composing the request.</para>
        /// </param>
        /// <param name="RelatedStart">
        ///   <para>The start of a related file in a hmpRelated mode.</para>
        /// </param>
        /// <param name="RelatedStartInfo">
        ///   <para>The additional info for the start of a related part.</para>
        /// </param>
        /// <param name="RelatedType">
        ///   <para>The MIME content type for the start of the related part.</para>
        /// </param>
        /// <param name="PartsList">
        ///   <para>The list of components to be composed into the request.</para>
        /// </param>
        /// <returns>
        /// <para>The method returns the server status code.</para>
        /// </returns>
        public int PostMultipart(string URL, TSBHTTPMultipartMode MultipartMode, string RelatedStart,
            string RelatedStartInfo, string RelatedType, TElHTTPMultipartWriterList PartsList)
        {
			int LocalTempInt;
			LocalTempInt = PostMultipart(URL, MultipartMode, RelatedStart, RelatedStartInfo, RelatedType, PartsList, "");
	   	    return LocalTempInt;
        }

        /// <summary>
        ///  <para>This method performs a POST request and provides requested data as an array of MIME components.</para>
        /// </summary>
		/// <remarks>
		/// <para>The method composes the request data in a multipart format according to the data provided. Each multipart entry is built with the values of the <see cref="SBHTTPSCommon.TElHTTPMultipartWriterList" />.</para>
		/// </remarks>
        /// <param name="URL">
        ///   <para>The URL the request to be sent to.</para>
        /// </param>
        /// <param name="MultipartMode">
        ///   <para>The mode of composing the request.</para>
        /// </param>
        /// <param name="RelatedStart">
        ///   <para>The start of a related file in a hmpRelated mode.</para>
        /// </param>
        /// <param name="RelatedStartInfo">
        ///   <para>The additional info for the start of a related part.</para>
        /// </param>
        /// <param name="RelatedType">
        ///   <para>The MIME content type for the start of the related part.</para>
        /// </param>
        /// <param name="PartsList">
        ///   <para>The list of components to be composed into the request.</para>
        /// </param>
        /// <param name="Charset">
        ///   <para>The encoding of the field names and file names. Pass an empty string to use the default encoding (utf-8).</para>
        /// </param>
        /// <returns>
        /// <para>The method returns the server status code.</para>
        /// </returns>
        public int PostMultipart(string URL, TSBHTTPMultipartMode MultipartMode, string RelatedStart,
			string RelatedStartInfo, string RelatedType, TElHTTPMultipartWriterList PartsList, string Charset)
        {
		
		    TElHTTPMultipartWriterPart Part;
			string BoundaryStr, PartHeader;
			byte[] LS_Buffer;
			int i;
			int PostMultipart;

			MultipartState State = default(MultipartState);
			State.MultipartMode = MultipartMode;
			State.HttpClient = this;
			State.Charset = Charset;
			PartHeader = null;
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart", "URL: " + URL);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart", "MultipartMode: " + SBStrUtils.__Global.IntToStr((int)State.MultipartMode));
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart", "RelatedStart: " + RelatedStart);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart", "RelatedStartInfo: " + RelatedStartInfo);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart", "RelatedType: " + RelatedType);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart", "Charset: " + State.Charset);
                }
            FDataStreams.Clear();
            RequestParameters.ContentLength = -1;
            // An empty or missing parts list is rejected after the queue was cleared.
            if ((PartsList == null) || (PartsList.Count == 0))
				throw new SBHTTPSCommon.EElHTTPSError("Invalid PartsList parameter");

            BoundaryStr = "-----------------------------114781935816962";

            // hmpRelated builds multipart/related with start and optional start-info and type
            // parameters, and hmpFormData uses multipart/form-data; other modes leave Content-Type
            // as it was.
            switch (State.MultipartMode)
            {
                case TSBHTTPMultipartMode.hmpRelated:
                {
		            PartHeader = "multipart/related; boundary=" + SBStrUtils.__Global.StringSubstring(BoundaryStr, 2, BoundaryStr.Length - 2) +
            		    "; start=\"" + RelatedStart + "\"";
            	    if ((RelatedStartInfo != null) && (RelatedStartInfo.Length > 0))
            		    PartHeader = PartHeader + "; start-info=\"" + RelatedStartInfo + "\"";
            	    if ((RelatedType != null) && (RelatedType.Length > 0))
            		    PartHeader = PartHeader + "; type=\"" + RelatedType + "\"";
            	    RequestParameters.ContentType = PartHeader;
                    break;
                }
                case TSBHTTPMultipartMode.hmpFormData:
            	    RequestParameters.ContentType = "multipart/form-data; boundary=" + SBStrUtils.__Global.StringSubstring(BoundaryStr, 2, BoundaryStr.Length - 2);
                    break;
            }
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart", "PartsList:");
            for (i = 0; i <= PartsList.Count - 1; i++)
            {
            	Part = PartsList[i];
                if (SBDumper.__Global.Dumper() != null)
                    if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart", BuildPartHeaders(ref State, Part));
            	// Each part starts with the delimiter line, its headers and a blank line. Parts
            	// after the first get a leading CRLF that ends the previous part's content.
            	PartHeader = BoundaryStr + "\r\n" +
            		BuildPartHeaders(ref State, Part) +
            		"\r\n";
            	if (i > 0)
            		PartHeader = "\r\n" + PartHeader;

				// Stream parts queue their header bytes and the stream separately; other parts
				// send FieldValue inline as UTF-8 after the header.
				if (Part.Stream != null)
                {
					LS_Buffer = SBStrUtils.__Global.StrToUTF8(PartHeader);
				    FDataStreams.Add(new SBStreams.TElDataStream(LS_Buffer));
				    FDataStreams.Add(new SBStreams.TElDataStream(Part.Stream, Part.CloseStream));
                }
                else
                {
					LS_Buffer = SBStrUtils.__Global.StrToUTF8(PartHeader + Part.FieldValue);
				    FDataStreams.Add(new SBStreams.TElDataStream(LS_Buffer));
                }
            }

			LS_Buffer = SBUtils.__Global.BytesOfString("\r\n" + BoundaryStr + "--" + "\r\n");

            FDataStreams.Add(new SBStreams.TElDataStream(LS_Buffer));
            SBUtils.__Global.ReleaseArray(ref LS_Buffer);
            SBUtils.__Global.ReleaseString(ref BoundaryStr);
            SBUtils.__Global.ReleaseString(ref PartHeader);

			PostMultipart = PerformRequest(2, URL);
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PostMultipart", "Result: " + SBStrUtils.__Global.IntToStr(PostMultipart));

			return PostMultipart;
        }

        /// <summary>
        /// Same as Put(URL, -1): the body comes from OnDynamicDataNeeded and is sent chunked.
        /// </summary>
        public int Put(string URL)
        {
			int LocalTempInt;

			LocalTempInt = Put(URL, -1L);
			return LocalTempInt;
        }

        /// <summary>
        /// The body comes from OnDynamicDataNeeded. A length other than -1 is sent as
        /// Content-Length with no chunking, while -1 makes the body chunked.
        /// </summary>
        public int Put(string URL, long ContentLength)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "URL: " + URL);
            FReadUsingEvent = true;
            FDataStreams.Clear();
            RequestParameters.ContentLength = ContentLength;
			int LocalTempInt;
			LocalTempInt = PerformRequest(7, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        public int Put(string URL, string Content)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "URL: " + URL);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Content: " + Content);
                }
            System.IO.MemoryStream streamContent = new MemoryStream();
			byte[] str = SBStrUtils.__Global.StrToUTF8(Content);
			streamContent.Write(str, 0, (str != null) ? str.Length : 0);
			SBUtils.__Global.ReleaseArray(ref str);
			streamContent.Position = 0;
            FDataStreams.Clear();
			RequestParameters.ContentLength = -1;
            FDataStreams.Add(new TElDataStream(streamContent, true));
			int LocalTempInt;
			LocalTempInt = PerformRequest(7, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        public int Put(string URL, byte[] Content)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "URL: " + URL);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Content:");
                    SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", Content, 0, (Content != null) ? Content.Length : 0);
                }
            System.IO.MemoryStream streamContent = new MemoryStream();
			streamContent.Write(Content, 0, (Content != null) ? Content.Length : 0);
			streamContent.Position = 0;
            FDataStreams.Clear();
			RequestParameters.ContentLength = -1;
			FDataStreams.Add(new TElDataStream(streamContent, true));
			int LocalTempInt;
			LocalTempInt = PerformRequest(7, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        /// <summary>
        /// Only Count bytes starting at StartIndex are copied and sent.
        /// </summary>
        public int Put(string URL, byte[] Content, int StartIndex, int Count)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "URL: " + URL);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Content:");
                    SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", Content,  StartIndex, Count);
                }
            System.IO.MemoryStream streamContent = new MemoryStream();
			streamContent.Write(Content, (int)StartIndex, (int)Count);
			streamContent.Position = 0;
            FDataStreams.Clear();
			RequestParameters.ContentLength = -1;
			FDataStreams.Add(new TElDataStream(streamContent, true));
			int LocalTempInt;
			LocalTempInt = PerformRequest(7, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        /// <summary>
        ///  <para>The method makes a PUT request to the specified URL with the Content in the request body.</para>
        /// </summary>
		/// <remarks>
		/// <para>The method makes a PUT request to the specified URL with the Content in the request body.</para>
		/// </remarks>
        /// <param name="URL">
        ///   <para>The URL to post the data to.</para>
        /// </param>
        /// <param name="Content">
        ///   <para>A <see cref="System.IO.Stream" /> object that contains the data to post.</para>
        /// </param>
        /// <param name="CloseStream">
        ///   <para>Pass <see langword="true" /> to direct the component to close the Content stream when the request is completed; pass <see langword="false" /> to leave the stream open. </para>
        /// </param>
        /// <returns>
        /// <para>The method returns the server status code.</para>
        /// </returns>
        public int Put(string URL, System.IO.Stream Content, bool CloseStream = false)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "URL: " + URL);
                    if (Content != null)
                    {
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Content:");
                        SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", Content);
                    }
                    else
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Content: empty");
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "CloseStream: " + SBUtils.__Global.SBBoolToStr(CloseStream));
                }
            RequestParameters.ContentLength = -1;
            FDataStreams.Clear();
            FDataStreams.Add(new TElDataStream(Content, CloseStream));
			int LocalTempInt;
			LocalTempInt = PerformRequest(7, URL);

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "Put", "Result: " + SBStrUtils.__Global.IntToStr(LocalTempInt));

			return LocalTempInt;
        }

        /// <summary>
        /// Disposes of all request streams, closes the connection and clears FDoReconnect, so
        /// PerformRequest's loop does not start another pass.
        /// </summary>
        public void CancelRequest()
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "CancelRequest", "Canceling request");
            MoveStreamsToSent(true, true);
			FreeAfterReceiving();
            Close(false);
            FDoReconnect = false;
        }

        public string GetHeaderByName(SBStringList.TElStringList Headers, string Header)
        {
			string GetHeaderByName;

			GetHeaderByName = TElHTTPUtils.GetHeaderByName(Headers, Header);
      		return GetHeaderByName;
        }

        /// <summary>
        ///  <para>The method returns headers with the specified header name.</para>
        /// </summary>
		/// <remarks>
		/// <para>This method will return multiple values of the header with specified name, if such headers are present. The header name matching is case insensitive.</para>
		/// </remarks>
        /// <param name="Headers">
        ///   <para>A collection of headers to perform the search in. The headers should in the "name: value" format.</para>
        /// </param>
        /// <param name="Header">
        ///   <para>A header name to search for.</para>
        /// </param>
        /// <param name="Res">
        ///   <para>Returns the values of the header found in the collection.</para>
        /// </param>
        /// <seealso cref="SBHTTPSClient.TElHTTPSClient.GetHeaderByName" />
        public void GetHeadersByName(SBStringList.TElStringList Headers, string Header, SBStringList.TElStringList Res)
        {
			TElHTTPUtils.GetHeadersByName(Headers, Header, Res);
        }

        /// <summary>
        ///  <para>Sets the header value.</para>
        /// </summary>
		/// <remarks>
		/// <para>This method can be used to set the value of the header. If the header does not exists in the collection, it will be created.</para>
		/// </remarks>
        /// <param name="Headers">
        ///   <para>A list of headers to perform the update in.</para>
        /// </param>
        /// <param name="Header">
        ///   <para>The name of the header to replace or create.</para>
        /// </param>
        /// <param name="Value">
        ///   <para>The value of the header.</para>
        /// </param>
        /// <seealso cref="SBHTTPSClient.TElHTTPSClient.GetHeaderByName" />
        public void SetHeaderByName(SBStringList.TElStringList Headers, string Header,
            string Value)
        {
			TElHTTPUtils.SetHeaderByName(Headers, Header, Value);
        }

        /// <summary>
        ///  <para>Sets a value to the specified request header.</para>
        /// </summary>
		/// <remarks>
		/// <para>Use this method to set the value of a specific request header; if the header does not exist in the collection, it will be created.</para>
		/// </remarks>
        /// <param name="Header">
        ///   <para>A header to operate on.</para>
        /// </param>
        /// <param name="Value">
        ///   <para>The value of the header.</para>
        /// </param>
        /// <seealso cref="SBHTTPSClient.TElHTTPSClient.GetHeaderByName" />
        public void SetRequestHeader(string Header, string Value)
        {
			SetHeaderByName(FRequestHeaders, Header, Value);
        }

        
        /// <summary>
        /// RequestHeaders is rebuilt by SetUpHeaders for each request anyway, but RequestCookies
        /// stay until cleared here.
        /// </summary>
        public void ClearRequest()
        {
            FRequestHeaders.Clear();
            FRequestCookies.Clear();
        }
        
        public void ClearResponse()
        {
            FResponseHeaders.Clear();
            FResponseCookies.Clear();
        }

		/// <summary>
		/// Forgets cached authentication headers. The next request to any URL runs a full
		/// handshake, because PerformRequest then calls ResetAuth.
		/// </summary>
		public void ClearAuthCache()
		{
			FAuthHeadersMap.Clear();
		}
        
        /// <summary>
        /// Writes the response body to DestStream and returns false when either stream is missing.
        /// A plain response copies the whole output stream. A multipart response is accepted only
        /// with exactly one non-nested part, whose content is written; anything else throws.
        /// </summary>
        public bool GetProcessedOutput(System.IO.Stream DestStream)
        {
			SBHTTPSCommon.TElHTTPMultipartReaderList Multipart;
			byte[] PartContent;
            bool Result = ((FOutputStream != null) && (DestStream != null));
            if (Result)
            {
                if (!GetIsResponseMultipart())
                    SBStreams.__Global.CopyStream(FOutputStream, DestStream, 0, SBStreams.__Global.StreamSize(FOutputStream), true);
                else
                {
                    Multipart = GetMultipartResponse();
                    if ((Multipart.Count != 1) || (Multipart.get_ValuesByIndex(0).IsMultipart))
                        throw new SBHTTPSCommon.EElHTTPSContentError("This format is not supported. Please use MultipartResponse property instead.");
                    PartContent = Multipart.get_ValuesByIndex(0).Content;
                    DestStream.Write(PartContent, 0, (PartContent != null) ? PartContent.Length : 0);
                }
            }
            return Result;
        }
        
        public SBStringList.TElStringList RequestHeaders
        {
            get { return FRequestHeaders; }
        }

        
        public SBStringList.TElStringList ResponseHeaders
        {
            get { return FResponseHeaders; }
        }
        
        public SBStringList.TElStringList RequestCookies
        {
            get { return FRequestCookies; }
        }

        public SBStringList.TElStringList ResponseCookies
        {
            get { return FResponseCookies; }
        }

        public int ServerStatusCode
        {
            get { return FServerStatusCode; }
        }

        public string ServerReasonPhrase
        {
            get { return FServerReasonPhrase; }
        }

        public long ContentLength
        {
            get { return FContentLength; }
        }

        public System.DateTime Date
        {
            get { return FDate; }
        }
        
        /// <summary>
        /// Receives the decoded body bytes in HandleReadyData; assigning a new stream drops the
        /// parsed multipart view.
        /// </summary>
        public System.IO.Stream OutputStream
        {
            get { return FOutputStream; }
            set { SetOutputStream(value); }
        }

        public bool IsResponseMultipart
        {
            get { return GetIsResponseMultipart(); }
        }

        /// <summary>
        /// Parsed lazily from OutputStream by GetMultipartResponse.
        /// </summary>
        public SBHTTPSCommon.TElHTTPMultipartReaderList MultipartResponse
        {
            get { return GetMultipartResponse(); }
        }

		public bool AuthStickToLastURL
		{
			get { return this.FAuthStickToLastURL; }
			set {this.FAuthStickToLastURL = value; }
		}
   
        /// <summary>
        /// Chooses https for URLs without a scheme and TLS when the scheme is empty;
        /// BuildCookieHeader also passes it to the cookie manager.
        /// </summary>
        public bool SSLEnabled
        {
            get { return FSSLEnabled; }
            set { FSSLEnabled = value; }
        }
        
        public TElHTTPRequestParams RequestParameters
        {
            get { return FRequestParameters; }
            set { SetRequestParameters(value); }
        }

        /// <summary>
        /// 0 or below disables request body compression.
        /// </summary>
        public int RequestCompressionLevel
        {
            get { return FRequestCompressionLevel; }
            set { FRequestCompressionLevel = value; }
        }

        public bool RequestCompressionGZip
        {
            get { return FRequestCompressionGZip; }
            set { FRequestCompressionGZip = value; }
        }

        /// <summary>
        /// SetUpHeaders may change this value to kapPreferKeepAlive when NTLM, Digest or Kerberos
        /// is enabled.
        /// </summary>
        public TSBHTTPKeepAlivePolicy KeepAlivePolicy
        {
            get { return FKeepAlivePolicy; }
            set { FKeepAlivePolicy = value; }
        }

        public int MaxRedirections
        {
            get { return FMaxRedirections; }
            set { SetMaxRedirections(value); }
        }

        public bool SuppressRedirectionContent
        {
            get { return this.FSuppressRedirectionContent; }
            set { this.FSuppressRedirectionContent = value; }
        }

        public SBHTTPSConstants.TSBHTTPVersion HTTPVersion
        {
            get { return this.FVersion; }
            set { this.FVersion = value; }
        }

        public bool UseNTLMAuth
        {
            get { return this.FNTLMAuth; }
            set { this.FNTLMAuth = value; }
        }

        public bool UseDigestAuth
        {
            get { return this.FDigestAuth; }
            set { this.FDigestAuth = value; }
        }

        public bool UseKerberosAuth
        {
            get { return this.FKerberosAuth; }
            set { this.FKerberosAuth = value; }
        }

        /// <summary>
        /// When on, complete authentication headers are cached per URL and sent again without a new
        /// handshake.
        /// </summary>
        public bool PersistentAuthHeader
        {
            get { return this.FPersistentAuthHeader; }
            set { this.FPersistentAuthHeader = value; }
        }

        /// <summary>
        /// Makes AuthModifyBefore start NTLM before the server sent any challenge.
        /// </summary>
        public bool ForceNTLMAuth
        {
            get { return this.FForceNTLMAuth; }
            set { this.FForceNTLMAuth = value; }
        }

        public bool UseOAuth2
        {
            get { return this.FUseOAuth2; }
            set { this.FUseOAuth2 = value; }
        }

		/// <summary>
		/// Values of 0 or below are ignored by the setter.
		/// </summary>
		public int SendBufferSize
		{
			get { return this.FSendBufferSize; }
			set { SetSendBufferSize(value); }
		}

        public bool UseCompression
        {
            get { return this.FUseCompression; }
            set { this.FUseCompression = value; }
        }

        public override bool UseIPv6
        {
            get { return GetUseIPv6(); }
            set { SetUseIPv6(value); }
        }

        public SBCookieMgr.TElCookieManager CookieManager
        {
            get { return FCookieManager; }
            set { SetCookieManager(value); }
        }

		public bool Use100Continue
		{
			get { return this.FUse100Continue; }
			set { this.FUse100Continue = value; }
		}

        public SBHTTPSCommon.TElCustomSAMLAdapter SAMLAdapter
        {
            get { return FSAMLAdapter; }
            set { FSAMLAdapter = value; }
        }

        public string HTTPProxyUsername 
		{
			get { return FHTTPProxyUsername; }
			set { FHTTPProxyUsername = value; }
		}

		public string HTTPProxyPassword 
		{
			get { return FHTTPProxyPassword; }
			set { FHTTPProxyPassword = value; }
		}

        public string HTTPProxyHost 
		{
			get { return FHTTPProxyHost; }
			set { FHTTPProxyHost = value; }
		}

        public int HTTPProxyPort 
		{
			get { return FHTTPProxyPort; }
			set { SetHTTPProxyPort(value); }
		}

        public SBStringList.TElStringList HTTPProxyRequestHeaders 
		{
			get { return FHTTPProxyRequestHeaders; }
		}

        public int HTTPProxyAuthentication 
		{
			get { return FHTTPProxyAuthentication; }
			set { FHTTPProxyAuthentication = value; }
		}

        public bool UseHTTPProxy
        {
            get { return this.FUseHTTPProxy; }
            set { this.FUseHTTPProxy = value; }
        }

        public bool IgnoreUnknownTransferEncodings
        {
            get { return this.FIgnoreUnknownTransferEncodings; }
            set { this.FIgnoreUnknownTransferEncodings = value; }
        }

        public bool AllowHashSignInURL
        {
            get { return FAllowHashSignInURL; }
            set { FAllowHashSignInURL = value; }
        }

		/// <summary>
		/// The event accessors combine and remove delegates, so several handlers can be attached
		/// and each raise calls all of them.
		/// </summary>
		public event TSBHTTPBeforeWebSocketClientUsedEvent OnBeforeWebSocketClientUsed
		{
		    add { FOnBeforeWebSocketClientUsed = (TSBHTTPBeforeWebSocketClientUsedEvent)System.Delegate.Combine(FOnBeforeWebSocketClientUsed, value); }
		    remove { FOnBeforeWebSocketClientUsed = (TSBHTTPBeforeWebSocketClientUsedEvent)System.Delegate.Remove(FOnBeforeWebSocketClientUsed, value); }
		}

		public event TSBHTTPWebSocketConnectionEstablishedEvent OnWebSocketConnectionEstablished
		{ 
			add { FOnWebSocketConnectionEstablished = (TSBHTTPWebSocketConnectionEstablishedEvent) System.Delegate.Combine(FOnWebSocketConnectionEstablished, value);}
			remove { FOnWebSocketConnectionEstablished = (TSBHTTPWebSocketConnectionEstablishedEvent) System.Delegate.Remove(FOnWebSocketConnectionEstablished, value);}
		}

        public event TSBHTTPCookieEvent OnCookie
        {
            add { FOnCookie = (TSBHTTPCookieEvent) System.Delegate.Combine(FOnCookie, value);}
            remove { FOnCookie = (TSBHTTPCookieEvent) System.Delegate.Remove(FOnCookie, value);}
        }
        public event SBUtils.TSBDataEvent OnData
        {
            add { FOnData = (SBUtils.TSBDataEvent) System.Delegate.Combine(FOnData, value);}
            remove { FOnData = (SBUtils.TSBDataEvent) System.Delegate.Remove(FOnData, value);}
        }
        public event SBTypes.TNotifyEvent OnDocumentBegin
        {
            add { FOnDocumentBegin = (SBTypes.TNotifyEvent) System.Delegate.Combine(FOnDocumentBegin, value);}
            remove { FOnDocumentBegin = (SBTypes.TNotifyEvent) System.Delegate.Remove(FOnDocumentBegin, value);}
        }
        public event SBTypes.TNotifyEvent OnDocumentEnd
        {
            add { FOnDocumentEnd = (SBTypes.TNotifyEvent) System.Delegate.Combine(FOnDocumentEnd, value);}
            remove { FOnDocumentEnd = (SBTypes.TNotifyEvent) System.Delegate.Remove(FOnDocumentEnd, value);}
        }
        public event SBHTTPSCommon.TSBHTTPHeadersEvent OnReceivingHeaders
        {
            add { FOnReceivingHeaders = (SBHTTPSCommon.TSBHTTPHeadersEvent) System.Delegate.Combine(FOnReceivingHeaders, value);}
            remove { FOnReceivingHeaders = (SBHTTPSCommon.TSBHTTPHeadersEvent) System.Delegate.Remove(FOnReceivingHeaders, value);}
        }
        public event TSBHTTPRedirectionEvent OnRedirection
        {
            add { FOnRedirection = (TSBHTTPRedirectionEvent) System.Delegate.Combine(FOnRedirection, value);}
            remove { FOnRedirection = (TSBHTTPRedirectionEvent) System.Delegate.Remove(FOnRedirection, value);}
        }
        public event SBHTTPSCommon.TSBHTTPHeadersEvent OnPreparedHeaders
        {
            add { FOnPreparedHeaders = (SBHTTPSCommon.TSBHTTPHeadersEvent) System.Delegate.Combine(FOnPreparedHeaders, value);}
            remove { FOnPreparedHeaders = (SBHTTPSCommon.TSBHTTPHeadersEvent) System.Delegate.Remove(FOnPreparedHeaders, value);}
        }
        public event SBTypes.TSBProgressEvent OnProgress
        {
            add { FOnProgress = (SBTypes.TSBProgressEvent) System.Delegate.Combine(FOnProgress, value);}
            remove { FOnProgress = (SBTypes.TSBProgressEvent) System.Delegate.Remove(FOnProgress, value);}
        }
        public event SBUtils.TSBDataEvent OnSendData
        {
            add { FOnSendData = (SBUtils.TSBDataEvent) System.Delegate.Combine(FOnSendData, value);}
            remove { FOnSendData = (SBUtils.TSBDataEvent) System.Delegate.Remove(FOnSendData, value);}
        }
        public event TSBHTTPDynamicDataNeededEvent OnDynamicDataNeeded
        {
            add { FOnDynamicDataNeeded = (TSBHTTPDynamicDataNeededEvent) System.Delegate.Combine(FOnDynamicDataNeeded, value);}
            remove { FOnDynamicDataNeeded = (TSBHTTPDynamicDataNeededEvent) System.Delegate.Remove(FOnDynamicDataNeeded, value);}
        }
        public event TSBHTTPUnsupportedTransferEncoding OnUnsupportedTransferEncoding
        {
            add { FOnUnsupportedTransferEncoding = (TSBHTTPUnsupportedTransferEncoding) System.Delegate.Combine(FOnUnsupportedTransferEncoding, value);}
            remove { FOnUnsupportedTransferEncoding = (TSBHTTPUnsupportedTransferEncoding) System.Delegate.Remove(FOnUnsupportedTransferEncoding, value);}
        }


		/// <summary>
		/// Closes with FReportClosing turned off, so the close is not reported, then turns
		/// reporting back on. Exceptions go to DefaultExceptionHandler.
		/// </summary>
		internal void CloseWithoutReport()
		{
		    FReportClosing = false;
			try
			{
				Close(false);
			}
			catch(Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw ;
			}
			FReportClosing = true;
		}

		/// <summary>
		/// Joins with "; " the cookie manager's cookies for FURLBase2, RequestParameters.Cookie
		/// when its Cookies list is not empty, and each RequestCookies entry. A Format of 2 or 3
		/// from the manager adds $Version="1". Example: manager "a=1" and request cookie "b=2" give
		/// "Cookie: a=1; b=2", and no cookies give "". SSLEnabled, not the URL scheme, is passed to
		/// the manager.
		/// </summary>
		internal string BuildCookieHeader(string Path, out int Format)
		{
		    string Result;
		    System.Text.StringBuilder CookieStrings;
		    string CookieValue;
		    int i, j;

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AGetRequestCookies", "Path: " + Path);
			Format = 0;
			CookieStrings = new System.Text.StringBuilder();
            j = 0;
			if (FCookieManager != null)
			{
                CookieValue = FCookieManager.GetCookiesForURL(FURLBase2, SSLEnabled, out Format);
				if (!SBStrUtils.__Global.StringIsEmpty(CookieValue))
				{
					j++;
                    if (j > 1)
                        CookieStrings.Append("; ");
					CookieStrings.Append(CookieValue);
				}
			}
			if (FRequestParameters.Cookies.Count > 0)
			{
				j++;
                if (j > 1)
                    CookieStrings.Append("; ");
				CookieStrings.Append(FRequestParameters.Cookie);
			}
			if (FRequestCookies.Count > 0)
				for (i = 0; i <= FRequestCookies.Count - 1; i++)
				{
				    j++;
                    if (j > 1)
                        CookieStrings.Append("; ");
					CookieStrings.Append(FRequestCookies[i]);
				}
			if (j > 0)
			{
				if ((Format > 1) && (Format < 4))
					Result = "Cookie: $Version=\"1\"; " + CookieStrings.ToString();
				else
					Result = "Cookie: " + CookieStrings.ToString();
			}
			else
				Result = "";
			CookieStrings = null;
			if (SBDumper.__Global.Dumper() != null)
            {
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AGetRequestCookies", "Format: " + SBStrUtils.__Global.IntToStr(Format));
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "AGetRequestCookies", "Result: " + Result);
                }
            }
            return Result;
        }
        
		/// <summary>
		/// Every received cookie is added to ResponseCookies before OnCookie sees it.
		/// </summary>
		internal void RaiseCookieReceived(string Cookie)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "DoCookie", "Cookie: " + Cookie);
			FResponseCookies.Add(Cookie);
            if (FOnCookie != null)
            {
                try
                {
                    FOnCookie(this, Cookie);
                }
                catch(Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        throw ;
                }
            }
        }

		internal void RaiseReceivingHeaders(SBStringList.TElStringList Headers)
        {
            if (FOnReceivingHeaders != null)
            {
                try
                {
                    FOnReceivingHeaders(this, Headers);
                }
                catch(Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        throw ;
                }
            }
        }

		/// <summary>
		/// Without a handler, Processor and Success keep the values they came in with, so the
		/// caller's false Success stands.
		/// </summary>
		internal void RaiseUnsupportedTransferEncoding(string Encoding, ref SBHTTPSCommon.TElHTTPEncodingProcessor Processor, ref bool Success)
        {

            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "DoUnsupportedTransferEncoding", "Encoding: " + Encoding);
            if (FOnUnsupportedTransferEncoding != null)
            {
                FOnUnsupportedTransferEncoding(this, Encoding, ref Processor, ref Success);
            }
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "DoUnsupportedTransferEncoding", "Success: " + SBUtils.__Global.SBBoolToStr(Success));
        }

        /// <summary>
        /// Delivers decoded body bytes to the SAML adapter, OnData and OutputStream, in that order,
        /// then reports progress against FContentLength. Skipped challenge bodies and, with
        /// SuppressRedirectionContent, redirect bodies are dropped without progress. A cancel from
        /// the progress handler aborts the request.
        /// </summary>
        internal void HandleReadyData(byte[] Buf)
        {
            bool Cancel;
    
            Cancel = false;

			if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleReadyData", "Buf:");
                    SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "HandleReadyData", Buf, 0, (Buf != null) ? Buf.Length : 0);
                }
            if (!FSkipData)
            {
                if ((this.FSuppressRedirectionContent) &&
                    ((this.FServerStatusCode == 301) || (this.FServerStatusCode == 302) ||
                (this.FServerStatusCode == 303) || (this.FServerStatusCode == 307) || (this.FServerStatusCode == 308)))
                    return ;
                if (this.FSAMLAdapter != null)
                    this.FSAMLAdapter.HandleReadyData(Buf);
                if (this.FOnData != null)
                    this.FOnData(this, Buf);
                if (this.FOutputStream != null)
                    this.FOutputStream.Write(Buf, 0, (Buf != null) ? Buf.Length : 0);
                FDownloaded += ((Buf != null) ? Buf.Length : 0);
                this.DoProgress(this.FContentLength, this.FDownloaded, ref Cancel);
                if (Cancel)
                    this.CancelRequest();
            }
        }
        
        /// <summary>
        /// FInAuth ends up equal to FMoreAuth, so it stays set only while the last generated header
        /// asked for another round.
        /// </summary>
        internal void UpdateAuthState()
        {
			if (((this.AuthorizationRequest.Count > 0) && !(SBStrUtils.__Global.StringIndexOf(this.AuthorizationRequest[0], ' ') >= 0)
            	||(this.ProxyAuthRequest.Count > 0) && !(SBStrUtils.__Global.StringIndexOf(this.ProxyAuthRequest[0], ' ') >= 0))
            	&& FInAuth)
				FInAuth = false;
			FInAuth = FMoreAuth;
        }

		internal void RaiseDocumentBegin()
		{
            if (FOnDocumentBegin != null)
            {
                try
                {
                    FOnDocumentBegin(this);
                }
                catch(Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        throw ;
                }
            }
		}

		/// <summary>
		/// The SAML adapter sees the redirect first; OnRedirection then sees its result and has the
		/// last word on the target and the decision.
		/// </summary>
		internal void RaiseRedirection(string OldURL, ref string NewURL, ref bool AllowRedirection)
        {
            if (FSAMLAdapter != null)
            {
                SBHTTPSCommon.TElHTTPSClientParams SAMLParams = new SBHTTPSCommon.TElHTTPSClientParams();
                try
                {
                    CreateSAMLParams(SAMLParams);
                    SAMLParams.NewURL = NewURL;
                    SAMLParams.AllowRedirection = AllowRedirection;
                    FSAMLAdapter.HandleRedirection(SAMLParams);
                    ApplySAMLParams(SAMLParams);
                    NewURL = SAMLParams.NewURL;
                    AllowRedirection = SAMLParams.AllowRedirection;
                }
                finally
                {
					object LS_TMP45;
                    LS_TMP45 = SAMLParams;
					SBUtils.__Global.FreeAndNil(ref LS_TMP45);
					SAMLParams = (SBHTTPSCommon.TElHTTPSClientParams)LS_TMP45;
                }
            }
            if (FOnRedirection != null)
            {
                FOnRedirection(this, OldURL, ref NewURL, ref AllowRedirection);
            }
        }
        
        internal string ResolveRedirectURL(string URL)
        {
            string Result;
            string Protocol = null;
            string LUsername = null;
            string LPassword = null;
            string LHostName = null;
            string LHostPath = null;
            string LFragment = null;
            string LQuery = null;
            ushort WPort = 0;

            SBStrUtils.__Global.ParseURL(URL, true, ref Protocol, ref LUsername, ref LPassword, ref LHostName,
                ref WPort, ref LHostPath, ref LFragment, ref LQuery);
            if ((LHostName == null) || (LHostName.Length == 0))
            {
				if (FAllowHashSignInURL && (LFragment != null) && (LFragment.Length > 0))
                {
                    if (SBStrUtils.__Global.StringIndexOf(LHostPath, '/') < 0)
                        Result = FURLBase2 + LHostPath + "#" + LFragment + LQuery;
                    else
                        Result = FURLBase + LHostPath + "#" + LFragment + LQuery;
                }
                else
                    if (SBStrUtils.__Global.StringIndexOf(LHostPath, '/') < 0)
                    Result = FURLBase2 + LHostPath + LQuery;
                else
                    Result = FURLBase + LHostPath + LQuery;
            }
            else
                Result = URL;
            Protocol = "";
            LUsername = "";
            LPassword = "";
            LHostName = "";
            LHostPath = "";
            LQuery = "";
            LFragment = "";
            return Result;
        }

		/// <summary>
		/// Rewinds the body streams, closes a connection without keep-alive and requests another
		/// pass. With no redirect target set and AuthStickToLastURL on, the retry goes to the URL
		/// of the current pass.
		/// </summary>
		internal void PrepareReconnect()
        {
            ReturnSentStreams();
            if (!FCurrentKeepAlive)
                base.DoClose(false);
            FDoReconnect = true;
            if (((FRelocationURL == null) || (FRelocationURL.Length == 0)) && (FAuthStickToLastURL))
                FRelocationURL = FActualCurrURL;
        }

        /// <summary>
        /// Case-insensitive prefix match over the header lines; shorter lines are skipped. Example:
        /// "WWW-Authenticate: NTLM abc" matches "www-authenticate: ntlm", but
        /// "WWW-Authenticate:NTLM" does not, because the space is part of the prefix.
        /// </summary>
        internal bool HasHeaderPrefix(SBStringList.TElStringList Headers, string HeaderStr)
        {
            int i;
            bool Result;
            string BigStr, TrueHeader;

            Result = false;
            BigStr = SBStrUtils.__Global.StringToUpper(HeaderStr);
            for (i = 0; i <= Headers.Count - 1; i++)
            {
				if (((BigStr != null) ? (BigStr.Length) : 0) <= ((Headers[i] != null) ? (Headers[i].Length) : 0))
            	    TrueHeader = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringSubstring(Headers[i], 0, (BigStr != null) ? (BigStr.Length) : 0));
				else
					continue;
                
				Result =  BigStr ==  TrueHeader;
                if (Result)
                    break;
            }
            BigStr = "";
            TrueHeader = "";
            return Result;
        }

        /// <summary>
        /// Read starts at 0, so without a handler PerformExchange sees 0 bytes and treats the
        /// dynamic data as finished.
        /// </summary>
        internal static void RaiseDynamicDataNeeded(ref ExchangeState State, byte[] Buffer, int ToRead, ref int Read)
        {
            Read = 0;
            if (State.HttpClient.FOnDynamicDataNeeded != null)
                State.HttpClient.FOnDynamicDataNeeded(State.HttpClient, Buffer, ToRead, ref Read);
        }

        /// <summary>
        /// Handlers receive a copy of the given range, so changing it does not alter the bytes
        /// being sent.
        /// </summary>
        internal static void RaiseSendData(ref ExchangeState State, byte[] Buffer, int StartIndex, int Size)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, State.HttpClient.InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "DoSendData", "Buffer:");
                    SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, State.HttpClient.InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "DoSendData", Buffer, StartIndex, Size);
                }
            if (State.HttpClient.FOnSendData != null)
                State.HttpClient.FOnSendData(State.HttpClient, SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Size));
        }

        /// <summary>
        /// Decides after a lost connection whether the response simply ended. In that case the
        /// document is finished (counters reset, OnDocumentEnd if begun) and Res keeps its value;
        /// otherwise Res becomes the error code. Streams are disposed of unless a body-keeping
        /// redirect needs them, and the connection is closed either way.
        /// </summary>
        internal static void HandleExchangeError(ref ExchangeState State, Exception E, int ErrCode, ref int Res)
        {
            TElHTTPSClient HttpClient = State.HttpClient;

            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, HttpClient.InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "PerformExchange", E);

            State.ReqWithBody = (HttpClient.FRequestMethod != 3) && (HttpClient.FRequestMethod != 7) && (HttpClient.FRequestMethod != 4);
            // CloseOK holds when keep-alive is off (or the code is 96277) and the length is
            // unknown or ReqWithBody is false; when a kept-alive bodiless response was parsed; or
            // when a redirect is pending. Example: a response without keep-alive and without
            // Content-Length ends cleanly when the connection drops. ReqWithBody is false for
            // method codes 3, 7 and 4.
            State.CloseOK = ((!HttpClient.FCurrentKeepAlive || (ErrCode == 96277)) &&
                            ((HttpClient.FContentLength == -1) || !State.ReqWithBody)) ||
                            (HttpClient.FCurrentKeepAlive && !State.ReqWithBody && HttpClient.FHeaderParsed) ||
                            (HttpClient.FDoReconnect && (HttpClient.FRelocationURL != ""));
            if (State.CloseOK)
            {
                HttpClient.FEndOfDocument = true;
                HttpClient.FNTLMStep = 0;
                HttpClient.FDigestStep = 0;
                HttpClient.FBasicStep = 0;
                HttpClient.FNegotiateStep = 0;
                if (HttpClient.FDocumentStarted)
                    HttpClient.DoDocumentEnd();
                HttpClient.FDocumentStarted = false;
            }
            if (!HttpClient.FIntoDataRedirection)
                HttpClient.MoveStreamsToSent(true, true);
            HttpClient.FreeAfterReceiving();
            HttpClient.Close(true);
            if (!HttpClient.FEndOfDocument)
                Res = ErrCode;
        }

        internal void RaisePreparedHeaders(SBStringList.TElStringList Headers)
        {
            if (FOnPreparedHeaders != null)
            {
                try
                {
                    FOnPreparedHeaders(this, Headers);
                }
                catch(Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        throw ;
                }
            }
        }

        /// <summary>
        /// Returns Path through its last '/', or "" when there is none. Example: "/a/b.html" gives
        /// "/a/".
        /// </summary>
        internal string GetPathDirectory(string Path)
        {
            string Result;
            int SlashPos = SBStrUtils.__Global.SBRightPos(new String('/', 1), Path);
            if (SlashPos >= 0)
                Result = SBStrUtils.__Global.StringSubstring(Path, 0, SlashPos + 1);
            else
                Result = "";
            return Result;
        }

        /// <summary>
        /// True as soon as a queued stream cannot seek, or when querying it throws and
        /// DefaultExceptionHandler does not rethrow.
        /// </summary>
        internal bool HasNonSeekableStreams()
        {
            long TotalLength = 0;
            bool Result = false;
            for (int i = 0; i <= FDataStreams.Count - 1; i++)
            {
                try
                {
                    if (!(FDataStreams[i] as SBStreams.TElDataStream).Stream.CanSeek)
                    {
                        Result = true;
                        break;
                    }
                    TotalLength += (FDataStreams[i] as SBStreams.TElDataStream).Stream.Length;
                }
                catch(Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                        throw ;
                    Result = true;
                    break;
                }
            }
            return Result;
        }

        internal void RaiseBeforeWebSocketClientUsed(SBWebSocketClient.TElWebSocketClient Client, TElHTTPSClient HTTPClient)
        {
            if (FOnBeforeWebSocketClientUsed != null)
                FOnBeforeWebSocketClientUsed(this, Client, HTTPClient);
        }

        internal void RaiseWebSocketConnectionEstablished(SBWebSocketClient.TElWebSocketClient Client)
        {
            if (FOnWebSocketConnectionEstablished != null)
                FOnWebSocketConnectionEstablished(this, Client);
        }

        /// <summary>
        /// StringSplitPV splits at the parameter separator; when it reports no value, the whole
        /// parameter becomes the name.
        /// </summary>
        internal void SplitFormParam(string Param, ref string ParamName, ref string ParamValue, ref bool ValueExists)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "SplitParam", "Param: " + Param);
            ValueExists = SBStrUtils.__Global.StringSplitPV(Param, out ParamName, out ParamValue);
            if (!ValueExists)
                ParamName = Param;
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "SplitParam", "ParamName: " + ParamName);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "SplitParam", "ParamValue: " + ParamValue);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "SplitParam", "ValueExists: " + SBUtils.__Global.SBBoolToStr(ValueExists));
                }
        }

        /// <summary>
        /// Builds one form-data part ending in CRLF. Example: name "a", value "1" and boundary
        /// "--B" give "--B", CRLF, Content-Disposition: form-data; name="a", a blank line, then "1"
        /// and CRLF.
        /// </summary>
        internal string EncodeFormPart(string Name, string Value, string Boundary)
        {
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFormData", "Name: " + Name);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFormData", "Value: " + Value);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFormData", "Boundary: " + Boundary);
                }
            string Result = string.Format("{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", Boundary, Name, Value);
            if (SBDumper.__Global.Dumper() != null)
                if (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBHTTPSClient", "TElHTTPSClient", "EncodeFormData", "Result: " + Result);
            return Result;
        }

        /// <summary>
        /// Builds the header block of one multipart part, one CRLF-terminated line per header; the
        /// caller adds the blank line. In form-data mode without an explicit disposition, one is
        /// built from the encoded field name and file name.
        /// </summary>
        internal static string BuildPartHeaders(ref MultipartState State, SBHTTPSCommon.TElHTTPMultipartWriterPart Part)
        {
            SBStringList.TElStringList PartHeaders = new SBStringList.TElStringList();
            string Disposition;
            string Result;
            int i;
            try
            {
                if (((Part.ContentDisposition == null) || (Part.ContentDisposition.Length == 0)) &&
                    (State.MultipartMode == TSBHTTPMultipartMode.hmpFormData))
                {
                    Disposition = "form-data; name=\"" + State.HttpClient.EncodeFieldValue(Part.FieldName, State.Charset) + "\"";
                    if ((Part.Filename != null) && (Part.Filename.Length > 0))
                        Disposition = Disposition + "; filename=\"" + State.HttpClient.EncodeFieldValue(Part.Filename, State.Charset) + "\"";
                    State.HttpClient.SetHeaderByName(PartHeaders, "Content-Disposition", Disposition);
                    SBUtils.__Global.ReleaseString(ref Disposition);
                }
                if ((Part.ContentType != null) && (Part.ContentType.Length > 0))
                    State.HttpClient.SetHeaderByName(PartHeaders, "Content-Type", Part.ContentType);
                if ((Part.ContentID != null) && (Part.ContentID.Length > 0))
                    State.HttpClient.SetHeaderByName(PartHeaders, "Content-ID", Part.ContentID);
                if ((Part.ContentTransferEncoding != null) && (Part.ContentTransferEncoding.Length > 0))
                    State.HttpClient.SetHeaderByName(PartHeaders, "Content-Transfer-Encoding", Part.ContentTransferEncoding);
                if ((Part.ContentDescription != null) && (Part.ContentDescription.Length > 0))
                    State.HttpClient.SetHeaderByName(PartHeaders, "Content-Description", Part.ContentDescription);
                // An explicit ContentDisposition is set through SetHeaderByName, which replaces or
                // creates the header by name; custom headers are merged after it.
                if ((Part.ContentDisposition != null) && (Part.ContentDisposition.Length > 0))
                    State.HttpClient.SetHeaderByName(PartHeaders, "Content-Disposition", Part.ContentDisposition);
                if (Part.CustomHeaders.Count > 0)
                    TElHTTPUtils.MergeHeaders(Part.CustomHeaders, PartHeaders);
                Result = "";
                for (i = 0; i <= PartHeaders.Count - 1; i++)
                    Result = Result + PartHeaders[i] + "\r\n";
            }
            finally
            {
                object LS_TMP;
                LS_TMP = PartHeaders;
                SBUtils.__Global.FreeAndNil(ref LS_TMP);
                PartHeaders = (SBStringList.TElStringList)LS_TMP;
            }
            return Result;
        }

        /// <summary>
        /// Carries the client into the static helpers of PerformExchange; HandleExchangeError fills
        /// ReqWithBody and CloseOK.
        /// </summary>
        internal struct ExchangeState
        {
            public TElHTTPSClient HttpClient;
            public bool ReqWithBody;
            public bool CloseOK;
        }

        /// <summary>
        /// Carries the multipart mode, client and charset into BuildPartHeaders.
        /// </summary>
        internal struct MultipartState
        {
            public SBHTTPSCommon.TSBHTTPMultipartMode MultipartMode;
            public TElHTTPSClient HttpClient;
            public string Charset;
        }
	}
}
