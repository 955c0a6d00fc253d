/*
 * Checks the HTTP credentials on the current request for the Basic, Digest and Bearer schemes, and
 * passes request body bytes to the data handler, inflating them first when the request is gzip- or
 * deflate-encoded. The credential decision is left to the Do* hooks. The check methods write the
 * resolved user name into FCurrentRequestParams and answer most failures with SendAuthRequired
 * before returning false. Debug dump lines are written only when a dumper exists and its level is
 * not ddlNone. The other partial sections expose TLS options through getter/setter methods, expose
 * web-form, session and OAuth2 settings as plain fields, and map public events onto backing
 * delegate fields.
 */
using System;

using SBHTTPSCommon;
using SBHTTPSServer;

namespace SBHTTPSServer
{
	
	public partial class TElHTTPSServer
	{
		/// <summary>
		/// UserParams is the Base64 text that follows the scheme name. It is decoded and split at
		/// ':' into user name and password, so a decoded "alice:secret" gives user "alice" and
		/// password "secret". The pair goes to DoVerifyUserAuthInfo with hamBasic. Only that hook
		/// can turn authorized from false to true.
		/// </summary>
		internal bool CheckBasicAuth(string UserParams)
		{
			TElHTTPSServer server = this;
			// The dump entry shows "<hidden>" in place of UserParams, so the encoded credentials
			// never reach the debug log.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckBasicAuth", "UserParams: <hidden>");
			}
			string decoded = SBEncoding.__Global.Base64DecodeString(UserParams);
			string userName = "";
			string password = "";
			SBStrUtils.__Global.StringSplitPV(decoded, out userName, out password, ':');
			// The user name is stored before verification, so FCurrentRequestParams.Username stays
			// set to the claimed name even when the check fails.
			FCurrentRequestParams.Username = userName;
			string authPassword;
			bool authorized = false;
			authPassword = password;
			DoVerifyUserAuthInfo(SBHTTPSCommon.TSBHTTPAuthMechanism.hamBasic, userName, authPassword, ref authorized);
			// On rejection the auth-required response goes out with empty error texts, and false
			// is still returned, so the caller must stop handling the request.
			if (!authorized)
			{
				server.SendAuthRequired(false, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
			}
			// The local password copy is passed to ReleaseString only after the hook has seen it
			// and the decision has been made.
			SBUtils.__Global.ReleaseString(ref authPassword);
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckBasicAuth", "Result: " + SBUtils.__Global.SBBoolToStr(authorized));
			}
			return authorized;
		}
		/// <summary>
		/// Parses the Digest parameters into a TElDigestAuth and accepts the request only when four
		/// things hold: the digest URI equals the request URL, the user hook authorizes, the
		/// computed hash equals the client's response, and ValidateDigestNonce accepts the nonce.
		/// The TElDigestAuth is freed in the finally block, even if Init throws.
		/// </summary>
		internal bool CheckDigestAuth(string UserParams)
		{
			TElHTTPSServer server = this;
			TElDigestAuth digestAuth;
			string hash;
			string passwordHash = null;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				// Unlike the Basic and Bearer paths, the Digest parameters are written to the dump
				// in full.
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckDigestAuth", "UserParams: " + UserParams);
			}
			digestAuth = new TElDigestAuth();
			string password;
			bool authorized;
			try
			{
				// The method is set before Init and CalcHash because the digest response covers
				// both the request method and the URI.
				digestAuth.RequestMethod = FCurrentRequestParams.FMethodStr;
				digestAuth.Init(UserParams);
				authorized = false;
				// The client's response is bound to one URI, so a header computed for a different
				// URL is rejected without calling any user hook.
				if (digestAuth.RequestURI == FCurrentRequestParams.URL)
				{
					FCurrentRequestParams.Username = digestAuth.UserName;
					// The first call asks the hook for a stored hash (flag false). If the hook
					// authorizes but leaves the hash empty, a second call with flag true asks for
					// the plain password and stores it in FPassword. CalcHash then runs with the
					// empty hash and FPassword set.
					DoGetUserDigestAuthInfo(digestAuth.UserName, false, ref passwordHash, ref authorized);
					if (authorized && passwordHash == "")
					{
						password = "";
						DoGetUserDigestAuthInfo(digestAuth.UserName, true, ref password, ref authorized);
						if (authorized)
						{
							digestAuth.FPassword = password;
						}
					}
					if (authorized)
					{
						// The locally computed hash is compared with the client's response string,
						// and the local hash is released right after the comparison.
						hash = digestAuth.CalcHash(passwordHash);
						authorized = hash == digestAuth.Response;
						SBUtils.__Global.ReleaseString(ref hash);
						if (authorized)
						{
							// The nonce is checked only after the hash matches. A rejected nonce
							// makes the result false without SendAuthRequired being called on this
							// path.
							authorized = server.ValidateDigestNonce(digestAuth.Nonce);
						}
						else
						{
							server.SendAuthRequired(false, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
						}
					}
					else
					{
						server.SendAuthRequired(false, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
					}
				}
				else
				{
					server.SendAuthRequired(false, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
				}
			}
			finally
			{
				// FreeAndNil takes its argument by ref as object, so the typed variable goes
				// through an object local and is assigned back afterwards.
				object obj = digestAuth;
				SBUtils.__Global.FreeAndNil(ref obj);
				digestAuth = (TElDigestAuth)obj;
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckDigestAuth", "Result: " + SBUtils.__Global.SBBoolToStr(authorized));
			}
			return authorized;
		}
		/// <summary>
		/// The raw token goes straight to DoValidateBearerToken. A token counts as valid only when
		/// the hook sets valid and leaves errorText empty. For example, valid=true with errorText
		/// "invalid_token" still fails, and that text and its description are sent with the
		/// auth-required response.
		/// </summary>
		internal bool CheckBearerAuth(string UserParams)
		{
			TElHTTPSServer server = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckBearerAuth", "UserParams: <hidden>");
			}
			// All four outputs start empty, so a hook that leaves them unset yields no user, no
			// scopes and no error text.
			string userName, scopes, errorText, errorDescription;
			bool valid = false;
			userName = SBStrUtils.__Global.EmptyString;
			scopes = SBStrUtils.__Global.EmptyString;
			errorText = SBStrUtils.__Global.EmptyString;
			errorDescription = SBStrUtils.__Global.EmptyString;
			DoValidateBearerToken(UserParams, ref userName, ref scopes, ref errorText, ref errorDescription, ref valid);
			valid = valid && SBStrUtils.__Global.StringIsEmpty(errorText);
			if (valid)
			{
				// User name and scopes are stored only on success, unlike the Basic path, which
				// stores the name before verification.
				FCurrentRequestParams.Username = userName;
				FCurrentRequestParams.BearerScopes = scopes;
			}
			else
			{
				server.SendAuthRequired(false, errorText, errorDescription);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				// The error text is logged even when it is empty, and both dump lines are written
				// on success and on failure.
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckBearerAuth", "Error: " + errorText);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "CheckBearerAuth", "Result: " + SBUtils.__Global.SBBoolToStr(valid));
			}
			return valid;
		}
		/// <summary>
		/// Returns how many bytes of InBuffer[Index..Index+Size) were consumed. For compressed
		/// bodies that count comes from the decoder, and DoData is called only when decoding
		/// produced bytes. For plain bodies the count is always Size.
		/// </summary>
		internal int ProcessContentEncodedData(byte[] InBuffer, int Index, int Size)
		{
			TElHTTPSServer server = this;
			byte[] data = null;
			bool decodeDone = false;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessContentEncodedData", "InBuffer:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ProcessContentEncodedData", InBuffer, Index, Size);
			}
			int processed = default;
			if (FCurrentRequestParams.FGZipped || FCurrentRequestParams.FDeflated)
			{
				// FReqCompressedProcessor keeps decoder state across calls, so chunks must arrive
				// in stream order. decodeDone is filled in but not read here.
				data = FReqCompressedProcessor.DecodeData(InBuffer, Index, Size, ref processed, ref decodeDone);
				if (data?.Length > 0)
				{
					server.DoData(data);
				}
			}
			else
			{
				// When the slice covers the whole array, the caller's array goes to DoData
				// unchanged. With a null InBuffer and Index 0, Size 0, that null is what gets
				// passed.
				if (Index == 0 && Size == (InBuffer?.Length ?? 0))
				{
					server.DoData(InBuffer);
				}
				else
				{
					// For a partial slice, such as Index 10 and Size 5 in a 20-byte buffer, a new
					// 5-byte array is filled from positions 10 to 14 and handed to DoData.
					SBUtils.__Global.SetLength(ref data, Size);
					SBBufferUtils.__Global.SBMove(InBuffer, Index, data, 0, Size);
					server.DoData(data);
				}
				processed = Size;
			}
			// data is null when the caller's array was passed through, so this call has work only
			// after a copy or a decode. Handlers that need the bytes after DoData returns should
			// copy them.
			SBUtils.__Global.ReleaseArray(ref data);
			return processed;
		}
	}
	
	public partial class TElHTTPSServer
	{
		public bool SSLClientAuthentication
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetClientAuthentication();
			}
			set
			{
				TElHTTPSServer server = this;
				server.SetClientAuthentication(value);
			}
		}
		
		public SBSSLServer.TSBAuthenticationLevel SSLAuthenticationLevel
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetAuthenticationLevel();
			}
			set
			{
				TElHTTPSServer server = this;
				server.SetAuthenticationLevel(value);
			}
		}
		
		public bool SSLForceCertificateChain
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetForceCertificateChain();
			}
			set
			{
				TElHTTPSServer server = this;
				server.SetForceCertificateChain(value);
			}
		}
		
		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetCertStorage();
			}
			set
			{
				TElHTTPSServer server = this;
				server.SetCertStorage(value);
			}
		}
		
		public SBSessionPool.TElSessionPool SSLSessionPool
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetSSLSessionPool();
			}
			set
			{
				TElHTTPSServer server = this;
				server.SetSSLSessionPool(value);
			}
		}
		
		public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetClientCertStorage();
			}
			set
			{
				TElHTTPSServer server = this;
				server.SetClientCertStorage(value);
			}
		}
		
		public short SSLVersions
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetSSLVersions();
			}
			set
			{
				TElHTTPSServer server = this;
				server.SetSSLVersions(value);
			}
		}
		
		/// <summary>
		/// There is no setter. Extensions are configured by changing the object returned here.
		/// </summary>
		public SBSSLCommon.TElServerSSLExtensions SSLExtensions
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetSSLExtensions();
			}
		}
		
		/// <summary>
		/// Read-only view of the extensions the peer sent, supplied by GetSSLPeerExtensions.
		/// </summary>
		public SBSSLCommon.TElCustomSSLExtensions SSLPeerExtensions
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetSSLPeerExtensions();
			}
		}
		
		public short SSLOptions
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetSSLOptions();
			}
			set
			{
				TElHTTPSServer server = this;
				server.SetSSLOptions(value);
			}
		}
		
		public SBSSLCommon.TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetSSLRenegotiationAttackPreventionMode();
			}
			set
			{
				TElHTTPSServer server = this;
				server.SetSSLRenegotiationAttackPreventionMode(value);
			}
		}
		
		public SBSRP.TElSRPCredentialStore SRPCredentialStore
		{
			get
			{
				TElHTTPSServer server = this;
				return server.GetSRPCredentialStore();
			}
			set
			{
				TElHTTPSServer server = this;
				server.SetSRPCredentialStore(value);
			}
		}
		
		/// <summary>
		/// Handlers are stored in FSRPDbNeeded, whose name differs from the event's.
		/// </summary>
		public event SBSSLServer.TSBServerSrpDbNeededEvent OnGetSrpDb
		{
			add
			{
				FSRPDbNeeded += value;
			}
			remove
			{
				FSRPDbNeeded -= value;
			}
		}
	}

	public partial class TElHTTPSServer
	{
		/// <summary>
		/// The web-form, session and OAuth2 properties below read and write backing fields
		/// directly. The setters do no range or null checks, so negative limits or TTLs are stored
		/// as given.
		/// </summary>
		public bool AuthWebForm
		{
			get
			{
				return FAuthWebForm;
			}
			set
			{
				FAuthWebForm = value;
			}
		}
		
		public TElHTTPCustomSessionManager SessionManager
		{
			get
			{
				return FSessionManager;
			}
			set
			{
				FSessionManager = value;
			}
		}
		
		public string LoginURL
		{
			get
			{
				return FLoginURL;
			}
			set
			{
				FLoginURL = value;
			}
		}
		
		public string LogoutURL
		{
			get
			{
				return FLogoutURL;
			}
			set
			{
				FLogoutURL = value;
			}
		}
		
		public string AuthFormTemplate
		{
			get
			{
				return FAuthFormTemplate;
			}
			set
			{
				FAuthFormTemplate = value;
			}
		}
		
		public int LoginRequestSizeLimit
		{
			get
			{
				return FLoginRequestSizeLimit;
			}
			set
			{
				FLoginRequestSizeLimit = value;
			}
		}
		
		public int SessionTTL
		{
			get
			{
				return FSessionTTL;
			}
			set
			{
				FSessionTTL = value;
			}
		}
		
		public int TokenTTL
		{
			get
			{
				return FTokenTTL;
			}
			set
			{
				FTokenTTL = value;
			}
		}
		
		public string SessionCookieName
		{
			get
			{
				return FSessionCookieName;
			}
			set
			{
				FSessionCookieName = value;
			}
		}
		
		/// <summary>
		/// Read-only. FCurrentSession can be set only by code inside the class.
		/// </summary>
		public TElHTTPSession CurrentSession
		{
			get
			{
				return FCurrentSession;
			}
		}
		
		public string AfterLogoutPage
		{
			get
			{
				return FAfterLogoutPage;
			}
			set
			{
				FAfterLogoutPage = value;
			}
		}
		
		public bool UseCSRFAttacksProtection
		{
			get
			{
				return FUseCSRFAttacksProtection;
			}
			set
			{
				FUseCSRFAttacksProtection = value;
			}
		}
		
		public string CSRFFieldName
		{
			get
			{
				return FCSRFFieldName;
			}
			set
			{
				FCSRFFieldName = value;
			}
		}
		
		public string AuthFormLoginFieldName
		{
			get
			{
				return FAuthFormLoginFieldName;
			}
			set
			{
				FAuthFormLoginFieldName = value;
			}
		}
		
		public string AuthFormPasswordFieldName
		{
			get
			{
				return FAuthFormPasswordFieldName;
			}
			set
			{
				FAuthFormPasswordFieldName = value;
			}
		}
		
		public int MaxLoginAttempts
		{
			get
			{
				return FMaxLoginAttempts;
			}
			set
			{
				FMaxLoginAttempts = value;
			}
		}
		
		public bool UseOAuth2
		{
			get
			{
				return FUseOAuth2;
			}
			set
			{
				FUseOAuth2 = value;
			}
		}
		
		public TElHTTPOAuth2CustomApplicationStorage ApplicationInfoStorage
		{
			get
			{
				return FApplicationInfoStorage;
			}
			set
			{
				FApplicationInfoStorage = value;
			}
		}
		
		public string AuthorizationURL
		{
			get
			{
				return FAuthorizationURL;
			}
			set
			{
				FAuthorizationURL = value;
			}
		}
		
		public string TokenURL
		{
			get
			{
				return FTokenURL;
			}
			set
			{
				FTokenURL = value;
			}
		}
		
		public string ConfirmPageTemplate
		{
			get
			{
				return FConfirmPageTemplate;
			}
			set
			{
				FConfirmPageTemplate = value;
			}
		}
		
		public string AuthDenyURL
		{
			get
			{
				return FAuthDenyURL;
			}
			set
			{
				FAuthDenyURL = value;
			}
		}
		
		public string AuthAllowURL
		{
			get
			{
				return FAuthAllowURL;
			}
			set
			{
				FAuthAllowURL = value;
			}
		}
		
		public string AuthorizationDeniedPage
		{
			get
			{
				return FAuthorizationDeniedPage;
			}
			set
			{
				FAuthorizationDeniedPage = value;
			}
		}
		
		public string TokenType
		{
			get
			{
				return FTokenType;
			}
			set
			{
				FTokenType = value;
			}
		}
		
		public int TokenLength
		{
			get
			{
				return FTokenLength;
			}
			set
			{
				FTokenLength = value;
			}
		}
	}

	public partial class TElHTTPSServer
	{
		/// <summary>
		/// Each event below combines or removes handlers on its backing delegate field with += and
		/// -=, so several subscribers can be attached and removing a handler that was never added
		/// changes nothing.
		/// </summary>
		public event SBUtils.TSBSendEvent OnSend
		{
			add
			{
				FOnSend += value;
			}
			remove
			{
				FOnSend -= value;
			}
		}
		
		public event SBUtils.TSBReceiveEvent OnReceive
		{
			add
			{
				FOnReceive += value;
			}
			remove
			{
				FOnReceive -= value;
			}
		}
		
		public event SBUtils.TSBDataEvent OnData
		{
			add
			{
				FOnData += value;
			}
			remove
			{
				FOnData -= value;
			}
		}

		public event SBUtils.TSBOpenConnectionEvent OnOpenConnection
		{
			add
			{
				FOnOpenConnection += value;
			}
			remove
			{
				FOnOpenConnection -= value;
			}
		}
		
		public event SBX509.TSBCertificateValidateEvent OnCertificateValidate
		{
			add
			{
				FOnCertificateValidate += value;
			}
			remove
			{
				FOnCertificateValidate -= value;
			}
		}
		
		public event SBSSLCommon.TSBCiphersNegotiatedEvent OnCiphersNegotiated
		{
			add
			{
				FOnCiphersNegotiated += value;
			}
			remove
			{
				FOnCiphersNegotiated -= value;
			}
		}

		public event SBUtils.TSBErrorEvent OnSSLError
		{
			add
			{
				FOnSSLError += value;
			}
			remove
			{
				FOnSSLError -= value;
			}
		}
		
		public event SBSSLCommon.TSBExtensionsReceivedEvent OnExtensionsReceived
		{
			add
			{
				FOnExtensionsReceived += value;
			}
			remove
			{
				FOnExtensionsReceived -= value;
			}
		}
		
		public event SBSSLCommon.TSBExtensionsPreparedEvent OnExtensionsPrepared
		{
			add
			{
				FOnExtensionsPrepared += value;
			}
			remove
			{
				FOnExtensionsPrepared -= value;
			}
		}
		
		public event SBSSLServer.TSBServerKeyNeededEvent OnKeyNeeded
		{
			add
			{
				FOnKeyNeeded += value;
			}
			remove
			{
				FOnKeyNeeded -= value;
			}
		}

		public event SBUtils.TSBCloseConnectionEvent OnCloseConnection
		{
			add
			{
				FOnCloseConnection += value;
			}
			remove
			{
				FOnCloseConnection -= value;
			}
		}
		
		public event SBSSLCommon.TSBRenegotiationStartEvent OnRenegotiationStart
		{
			add
			{
				FOnRenegotiationStart += value;
			}
			remove
			{
				FOnRenegotiationStart -= value;
			}
		}
		
		public event SBSSLServer.TSBCertificateURLsEvent OnCertificateURLs
		{
			add
			{
				FOnCertificateURLs += value;
			}
			remove
			{
				FOnCertificateURLs -= value;
			}
		}

		public event SBHTTPSCommon.TSBHTTPHeadersEvent OnPreparedHeaders
		{
			add
			{
				FOnPreparedHeaders += value;
			}
			remove
			{
				FOnPreparedHeaders -= value;
			}
		}
		
		public event TSBHTTPRequestHeadersEvent OnRequestHeadersReceived
		{
			add
			{
				FOnRequestHeadersReceived += value;
			}
			remove
			{
				FOnRequestHeadersReceived -= value;
			}
		}
		
		public event TSBHTTPAfterAuthorizationEvent OnAfterAuthorization
		{
			add
			{
				FOnAfterAuthorization += value;
			}
			remove
			{
				FOnAfterAuthorization -= value;
			}
		}

		public event TSBHTTPRequestBodyEvent OnRequestBodyReceived
		{
			add
			{
				FOnRequestBodyReceived += value;
			}
			remove
			{
				FOnRequestBodyReceived -= value;
			}
		}
		
		/// <summary>
		/// The hook behind this event is the one CheckDigestAuth calls, once for a stored hash and
		/// possibly again for the plain password.
		/// </summary>
		public event TSBGetUserDigestAuthInfoEvent OnGetUserDigestAuthInfo
		{
			add
			{
				FOnGetUserDigestAuthInfo += value;
			}
			remove
			{
				FOnGetUserDigestAuthInfo -= value;
			}
		}
		
		/// <summary>
		/// The hook behind this event is the one CheckBasicAuth calls with the decoded user name
		/// and password.
		/// </summary>
		public event TSBVerifyUserAuthInfoEvent OnVerifyUserAuthInfo
		{
			add
			{
				FOnVerifyUserAuthInfo += value;
			}
			remove
			{
				FOnVerifyUserAuthInfo -= value;
			}
		}
		
		/// <summary>
		/// The hook behind this event is the one CheckBearerAuth calls. Its error text and
		/// description end up in the auth-required response.
		/// </summary>
		public event TSBValidateBearerTokenEvent OnValidateBearerToken
		{
			add
			{
				FOnValidateBearerToken += value;
			}
			remove
			{
				FOnValidateBearerToken -= value;
			}
		}
		
		public event TSBHTTPBeforeWebSocketServerUsedEvent OnBeforeWebSocketServerUsed
		{
			add
			{
				FOnBeforeWebSocketServerUsed += value;
			}
			remove
			{
				FOnBeforeWebSocketServerUsed -= value;
			}
		}
		
		public event TSBHTTPWebSocketConnectionEstablishedEvent OnWebSocketConnectionEstablished
		{
			add
			{
				FOnWebSocketConnectionEstablished += value;
			}
			remove
			{
				FOnWebSocketConnectionEstablished -= value;
			}
		}
		
		public event TSBHTTPSessionCreateEvent OnSessionCreate
		{
			add
			{
				FOnSessionCreate += value;
			}
			remove
			{
				FOnSessionCreate -= value;
			}
		}
		
		public event TSBHTTPSessionEvent OnSessionDestroy
		{
			add
			{
				FOnSessionDestroy += value;
			}
			remove
			{
				FOnSessionDestroy -= value;
			}
		}
		
		public event TSBHTTPSessionEvent OnSessionUpdate
		{
			add
			{
				FOnSessionUpdate += value;
			}
			remove
			{
				FOnSessionUpdate -= value;
			}
		}

		public event TSBHTTPSessionEvent OnAuthorizationDenied
		{
			add
			{
				FOnAuthorizationDenied += value;
			}
			remove
			{
				FOnAuthorizationDenied -= value;
			}
		}
		
		/// <summary>
		/// The event name is used as it stands, and handlers are kept in FObribeMexationSucceed.
		/// </summary>
		public event TSBHTTPSessionEvent ObribeMexationSucceed
		{
			add
			{
				FObribeMexationSucceed += value;
			}
			remove
			{
				FObribeMexationSucceed -= value;
			}
		}
		
		/// <summary>
		/// The password grant and the client-credentials grant share one delegate type but keep
		/// separate backing fields, so a handler added to one is not called for the other.
		/// </summary>
		public event TSBOAuth2GrantTypeRequestedEvent OnOAuth2PasswordGrantTypeRequested
		{
			add
			{
				FOnOAuth2PasswordGrantTypeRequested += value;
			}
			remove
			{
				FOnOAuth2PasswordGrantTypeRequested -= value;
			}
		}
		
		public event TSBOAuth2GrantTypeRequestedEvent OnOAuth2ClientCredentialsGrantTypeRequested
		{
			add
			{
				FOnOAuth2ClientCredentialsGrantTypeRequested += value;
			}
			remove
			{
				FOnOAuth2ClientCredentialsGrantTypeRequested -= value;
			}
		}
	}
}
