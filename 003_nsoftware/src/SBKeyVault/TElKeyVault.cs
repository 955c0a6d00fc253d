/*
 * Drives Azure Key Vault over an attached HTTPS client and exposes certificate, key and secret
 * collections bound to one vault URL. Open builds the vault URL from the environment and vault
 * name. It then sends an unauthenticated request and reads the sign-in authority and resource from
 * the 401 challenge. Next it obtains a client-credentials OAuth2 token, and finally it creates the
 * child collections. Every Perform method shares one pattern: it checks the transport and session,
 * loads the cached or refreshed token into the shared client, and sends the request into a memory
 * stream. The response goes to TElKeyVaultUtils.ProcessServerResponse, and the client's
 * per-request state is reset afterwards.
 */
using System;
using System.IO;
using System.Net;

using SBBaseClasses;
using SBUtils;
using SBX509;
using SBHTTPSCommon;
using SBHTTPSConstants;
using SBHTTPSClient;
using SBJSON;
using SBOAuth2;
using static SBStrUtils.__Global;
using static SBDateUtils.__Global;

namespace SBKeyVault
{
	public class TElKeyVault : TSBComponentBase {
		/// <summary>
		/// An empty token means no session; IsSessionEstablished tests only this field.
		/// </summary>
		protected internal string FAccessToken;
		/// <summary>
		/// Stored 60 seconds earlier than the server's expiry; an empty value means the token is
		/// never treated as expired.
		/// </summary>
		protected internal DateTime FAccessTokenExpires;
		protected internal string FAuthUrl;
		protected internal bool FAutoOpen;
		protected internal string FBaseUrl;
		protected internal TElKeyVaultCertificates FCertificates;
		protected internal string FClientID;
		protected internal string FClientSecret;
		protected internal TSBKeyVaultEnvironment FEnvironment;
		protected internal TElHTTPSClient FHttpClient;
		protected internal TElKeyVaultKeys FKeys;
		protected internal string FResource;
		protected internal TElKeyVaultSecrets FSecrets;
		protected internal bool FUseCertificates;
		protected internal bool FUseKeys;
		protected internal bool FUseSecrets;
		protected internal string FVaultName;
		protected internal string FTransportSettings;

		/// <summary>
		/// Boxes the typed reference so the library's object-based FreeAndNil can release it, then
		/// writes the result back into the caller's variable.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}

		protected internal TElKeyVaultResponse PerformDelete(string Url, bool JsonExpected, bool AllowEmptyResponse)
		{
			// Transport is checked before the session because opening a session itself sends
			// requests through the client.
			CheckTransport();
			CheckSessionEstablished();

			Stream Output = new MemoryStream();
			try
			{
				SetupHttpClient(GetAccessToken(), EmptyString, Output);

				FHttpClient.Delete(Url);
				// Only status 200 is accepted for a delete.
				return TElKeyVaultUtils.ProcessServerResponse(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase,
				FHttpClient.ResponseHeaders, ref Output, 200, false, JsonExpected, AllowEmptyResponse);
			}
			finally {
				CleanupHttpClient();
FreeAndNil(ref Output);
			}
		}

		protected internal TElKeyVaultResponse PerformGet(string Url, int ExpectedStatus, bool NeedResponseHeader, bool JsonExpected, bool AllowEmptyResponse)
		{
			CheckTransport();
			// FAuthUrl is empty only before discovery, when DiscoverAuthParameters must send this
			// GET without any session; later GETs require one.
			if (!StringIsEmpty(FAuthUrl))
				CheckSessionEstablished();

			Stream Output = new MemoryStream();
			try
			{
				// With no session, GetAccessToken returns the empty token, so SetupHttpClient
				// leaves OAuth2 off and the request goes out unauthenticated.
				SetupHttpClient(GetAccessToken(), EmptyString, Output);

				FHttpClient.Get(Url);
				return TElKeyVaultUtils.ProcessServerResponse(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase,
				FHttpClient.ResponseHeaders, ref Output, ExpectedStatus, NeedResponseHeader, JsonExpected, AllowEmptyResponse);
			}
			finally {
				CleanupHttpClient();
FreeAndNil(ref Output);
			}
		}

		protected internal TElKeyVaultResponse PerformPatch(string Url, TElJsonObject Data, int ExpectedStatus, bool AllowEmptyResponse)
		{
			CheckTransport();
			CheckSessionEstablished();

			Stream Input = new MemoryStream();Stream Output = new MemoryStream();
			try
			{
				Data.Write(Input);
				// The serialized JSON leaves the stream position at its end; rewinding lets the
				// client send the body from the first byte.
				SBStreams.__Global.StreamRewind(Input);

				SetupHttpClient(GetAccessToken(), "application/json", Output);

				FHttpClient.CustomRequest(Url, "PATCH", Input, false);
				return TElKeyVaultUtils.ProcessServerResponse(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase,
				FHttpClient.ResponseHeaders, ref Output, ExpectedStatus, false, true, false);
			}
			finally {
				CleanupHttpClient();
FreeAndNil(ref Output);
FreeAndNil(ref Input);
			}
		}

		protected internal TElKeyVaultResponse PerformPost(string Url, string ContentType, byte[] Data, int ExpectedStatus, bool NeedResponseHeader, bool JsonExpected, bool AllowEmptyResponse)
		{
			CheckTransport();
			// The form-encoded POST is the token request made by RefreshAccessToken, which runs
			// while no session exists; requiring one here would make Open fail or recurse.
			if (!StringEqualsIgnoreCase(ContentType, "application/x-www-form-urlencoded"))
				CheckSessionEstablished();

			Stream Output = new MemoryStream();
			try
			{
				SetupHttpClient(GetAccessToken(), ContentType, Output);

				FHttpClient.Post(Url, Data);
				return TElKeyVaultUtils.ProcessServerResponse(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase,
				FHttpClient.ResponseHeaders, ref Output, ExpectedStatus, NeedResponseHeader, JsonExpected, AllowEmptyResponse);
			}
			finally {
				CleanupHttpClient();
FreeAndNil(ref Output);
			}
		}

		protected internal TElKeyVaultResponse PerformPost(string Url, TElJsonObject Data, int ExpectedStatus, bool NeedResponseHeader, bool JsonExpected, bool AllowEmptyResponse)
		{
			byte[] Bytes = null;
			// The body is serialized to bytes and posted as JSON, and the byte array is released
			// after the request returns.
			Data.Write(ref Bytes, 0);
			TElKeyVaultResponse Result = PerformPost(Url, "application/json", Bytes, ExpectedStatus, NeedResponseHeader,
			JsonExpected, AllowEmptyResponse);
			SBUtils.__Global.ReleaseArray(ref Bytes);
			return Result;
		}

		protected internal TElKeyVaultResponse PerformPut(string Url, TElJsonObject Data, int ExpectedStatus, bool AllowEmptyResponse)
		{
			CheckTransport();
			CheckSessionEstablished();

			Stream Input = new MemoryStream();Stream Output = new MemoryStream();
			try
			{
				Data.Write(Input);
				SBStreams.__Global.StreamRewind(Input);

				SetupHttpClient(GetAccessToken(), "application/json", Output);

				FHttpClient.Put(Url, Input, false);
				return TElKeyVaultUtils.ProcessServerResponse(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase,
				FHttpClient.ResponseHeaders, ref Output, ExpectedStatus, false, true, false);
			}
			finally {
				CleanupHttpClient();
FreeAndNil(ref Output);
FreeAndNil(ref Input);
			}
		}

		protected internal void CheckTransport()
		{
			if (FHttpClient == null)
				throw new EElKeyVaultError(28673, "No transport component attached");
		}

		/// <summary>
		/// Clears the token, headers, content type and output stream from the shared client, so a
		/// later request or another user of the client does not reuse them. It does nothing when no
		/// client is attached.
		/// </summary>
		protected internal void CleanupHttpClient()
		{
			if (FHttpClient == null)
				return;

			FHttpClient.OutputStream = null;
			FHttpClient.RequestParameters.CustomHeaders.Clear();
			FHttpClient.RequestParameters.ContentType = EmptyString;
			FHttpClient.RequestParameters.Password = EmptyString;
			FHttpClient.UseOAuth2 = false;
		}

		protected internal void SetHttpClient(TElHTTPSClient Value)
		{
			// Reassigning the same client is a no-op, so its settings are not applied twice.
			if (FHttpClient==Value)
				return;

			if (FHttpClient!=null) {
				// The previous client is reset before it is detached, so it keeps no token or
				// stream from this component.
				CleanupHttpClient();
				FHttpClient = null;
			}

			FHttpClient = Value;

			if (FHttpClient!=null) {
				// A newly attached client gets keep-alive, up to 3 redirects and HTTP/1.1, and
				// then the current transport settings.
				FHttpClient.KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
				FHttpClient.MaxRedirections = 3;
				FHttpClient.HTTPVersion = TSBHTTPVersion.hvHTTP11;
				UpdateTransportSecurity();
			}
		}

		protected internal void SetupHttpClient(string Token, string ContentType, Stream OutputStream)
		{
			FHttpClient.RequestParameters.Password = Token;
			// OAuth2 is switched on only when a token exists, which lets the discovery and token
			// requests go out without authorization.
			FHttpClient.UseOAuth2 = !StringIsEmpty(Token);
			FHttpClient.RequestParameters.CustomHeaders.Clear();
			FHttpClient.RequestParameters.ContentType = ContentType;
			FHttpClient.OutputStream = OutputStream;
		}

		protected internal void SetTransportSettings(string Value)
		{
			FTransportSettings = Value;

			UpdateTransportSecurity();
		}

		protected internal void UpdateTransportSecurity()
		{
			if (FHttpClient == null)
				return;

			// Only these two exact setting strings change the client. Each removes the
			// DoCertValidate handler and enables automatic certificate validation; any other value
			// leaves the client as it is.
			if (StringEquals(FTransportSettings, "SSLMode=TLSTrustAll"))
			{
				FHttpClient.OnCertificateValidate -= DoCertValidate;
				FHttpClient.AutoValidateCertificates = true;
			}
			else if (StringEquals(FTransportSettings, "SSLMode=TLSTrustSystem"))
			{
				FHttpClient.OnCertificateValidate -= DoCertValidate;
				FHttpClient.AutoValidateCertificates = true;
			}
		}

		protected internal void DoCertValidate(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			Validity = TSBCertificateValidity.cvOk;
		}

		protected internal void CheckCredentials()
		{
			if (StringIsEmpty(FClientID))
				throw new EElKeyVaultError(28673, "ClientID is required");
			if (StringIsEmpty(FClientSecret))
				throw new EElKeyVaultError(28673, "ClientSecret is required");
			if (StringIsEmpty(FVaultName))
				throw new EElKeyVaultError(28673, "VaultName is required");
		}

		protected internal void CheckSessionEstablished()
		{
			if (IsSessionEstablished())
				return;

			// With AutoOpen set, the first request that needs a session opens one instead of
			// throwing.
			if (!FAutoOpen)
				throw new EElKeyVaultError(28673, "Azure Key Vault is not connected");

			Open();
		}

		protected internal void CheckSessionNotEstablished()
		{
			if (IsSessionEstablished())
				throw new EElKeyVaultError(28673, "Azure Key Vault already connected");
		}

		protected internal void ClearAccessToken()
		{
			SetAccessToken(EmptyString, EmptyDateTime());
		}

		protected internal void ClearUrls()
		{
			SBUtils.__Global.ReleaseString(ref FAuthUrl);
			SBUtils.__Global.ReleaseString(ref FResource);
			SBUtils.__Global.ReleaseString(ref FBaseUrl);
		}

		/// <summary>
		/// Builds a client-credentials request for the vault's resource. For example, an FAuthUrl
		/// of A gives the token URL "A/oauth2/token".
		/// </summary>
		protected internal TElOAuth2Client CreateOAuth2Client()
		{
			TElOAuth2Client Result = new TElOAuth2Client();
			Result.ClientID = FClientID;
			Result.ClientSecret = FClientSecret;
			Result.GrantType = TSBOAuth2GrantType.oauthClientCredentials;

			Result.SetCustomParam("resource", FResource);

			Result.TokenURL = String.Format("{0}/oauth2/token", FAuthUrl);
			Result.UseURLParams = true;

			return Result;
		}

		protected internal string GetAccessToken()
		{
			// A token expiring at time T is returned until T minus 60 seconds; after that it is
			// cleared and fetched again. The refresh does not recurse: its POST skips the session
			// check, and the cleared expiry makes GetAccessToken return the now-empty token.
			if (IsEmptyDateTime(FAccessTokenExpires) || DateTimeBefore(DateTimeUtcNow(),FAccessTokenExpires))
			{
				return FAccessToken;
			}

			ClearAccessToken();
			RefreshAccessToken();

			return FAccessToken;
		}

		protected internal bool IsSessionEstablished()
		{
			return !StringIsEmpty(FAccessToken);
		}

		protected internal void PrepareUrls()
		{
			string UrlTemplate;

			switch (FEnvironment)
			{
				case TSBKeyVaultEnvironment.vaultCloud:
					UrlTemplate = "{0}.vault.azure.net";
					break;
				case TSBKeyVaultEnvironment.vaultChina:
					UrlTemplate = "{0}.vault.azure.cn";
					break;
				case TSBKeyVaultEnvironment.vaultUsGovernment:
					UrlTemplate = "{0}.vault.usgovcloudapi.net";
					break;
				case TSBKeyVaultEnvironment.vaultGermany:
					UrlTemplate = "{0}.vault.microsoftazure.de";
					break;
				default:
					throw new EElKeyVaultError(28673, "Unsupported environment specified");
			}

			FBaseUrl = "https://" + String.Format(UrlTemplate, StringToLower(FVaultName));
		}

		protected internal void RefreshAccessToken()
		{
			TElOAuth2Client OAuth2Client = CreateOAuth2Client();
			try
			{
				// Start produces the token request; its URL, headers and body are sent as a form
				// POST that needs the response header.
				TElOAuth2Request OAuth2Request = OAuth2Client.Start();
				try
				{
					string ContentType = TElKeyVaultUtils.GetContentType(OAuth2Request.Header);
					TElKeyVaultResponse Response = PerformPost(OAuth2Request.URL, ContentType, OAuth2Request.Body,
					0, true, false, true);
					byte[] ResponseBody = null;
					try
					{
						ResponseBody = SBStreams.__Global.StreamReadAll(Response.Body as Stream);

						// The first request is freed before Process returns the next one, because
						// both share the same variable.
						FreeAndNil(ref OAuth2Request);
						OAuth2Request = OAuth2Client.Process(Response.Header, ResponseBody);

						// An incomplete exchange throws 28675, and the previous token stays
						// cleared.
						if (!OAuth2Client.Complete)
						{
							FreeAndNil(ref OAuth2Request);
							throw new EElKeyVaultError(28675, "Authorization failed due to an unknown error");
						}
					}
					finally {
						SBUtils.__Global.ReleaseString(ref ContentType);
						SBUtils.__Global.ReleaseArray(ref ResponseBody);
FreeAndNil(ref Response);
					}
				}
				finally {
FreeAndNil(ref OAuth2Request);
				}

				// The token is stored only after the exchange completes successfully.
				SetAccessToken(OAuth2Client.AccessToken, OAuth2Client.ExpiresAt);
			}
			finally {
FreeAndNil(ref OAuth2Client);
			}
		}

		protected internal void SetAccessToken(string Value, DateTime Expires)
		{
			SBUtils.__Global.ReleaseString(ref FAccessToken);
			FAccessToken = Value;
			if ((IsEmptyDateTime(Expires)))
				FAccessTokenExpires = EmptyDateTime();
			else
				FAccessTokenExpires = DateTimeAddSeconds(Expires, -60);
		}

        protected internal TElKeyVaultCertificates GetCertificates()
        {
            // When no collection exists yet, this either opens the session through AutoOpen or
            // throws; the same applies to Keys and Secrets.
            if (FCertificates == null)
                CheckSessionEstablished();
            return FCertificates;
        }

        protected internal TElKeyVaultKeys GetKeys()
        {
            if (FKeys == null)
                CheckSessionEstablished();
            return FKeys;
        }

        protected internal TElKeyVaultSecrets GetSecrets()
        {
            if (FSecrets == null)
                CheckSessionEstablished();
            return FSecrets;
        }

        public TElKeyVault() : base()
		{
			FAccessToken = EmptyString;
			FAccessTokenExpires = EmptyDateTime();
			FAutoOpen = false;
			FClientID = EmptyString;
			FClientSecret = EmptyString;
			FEnvironment = TSBKeyVaultEnvironment.vaultCloud;
			FHttpClient = null;
			FResource = EmptyString;
			FUseCertificates = false;
			FUseKeys = false;
			FUseSecrets = false;
			FVaultName = EmptyString;
		}

		public override void Destroy()
		{
			// Close runs while the client is still attached so it can reset it; setting HTTPClient
			// to null goes through SetHttpClient, which resets the client once more and detaches
			// it.
			Close();
			HTTPClient = null;
			SBUtils.__Global.ReleaseString(ref FAuthUrl);
			SBUtils.__Global.ReleaseString(ref FClientID);
			SBUtils.__Global.ReleaseString(ref FClientSecret);
			SBUtils.__Global.ReleaseString(ref FResource);
			SBUtils.__Global.ReleaseString(ref FVaultName);
			base.Destroy();
		}

		public void Close()
		{
			// Nothing is done when no session is open and nothing is left from an earlier Open;
			// the child collections and URLs are only created by Open.
			if (StringIsEmpty(FAccessToken) && FCertificates == null && FKeys == null && FSecrets == null
				&& StringIsEmpty(FAuthUrl) && StringIsEmpty(FBaseUrl))
				return;

			// Collections are freed before the token and URLs are cleared; after this,
			// IsSessionEstablished is false and Open can run again.
			CleanupHttpClient();
			FreeAndNil(ref FSecrets);
			FreeAndNil(ref FKeys);
			FreeAndNil(ref FCertificates);
			ClearAccessToken();
			ClearUrls();
		}

		public void Open()
		{
			// An open session must be closed explicitly; Close then removes anything left over
			// from a failed earlier Open.
			CheckSessionNotEstablished();
			Close();
			CheckCredentials();

			// The order matters. Discovery needs FBaseUrl, the token request needs FAuthUrl and
			// FResource from discovery, and the collections need the token and base URL.
			PrepareUrls();
			DiscoverAuthParameters();

			RefreshAccessToken();

			FCertificates = new TElKeyVaultCertificates(this, FBaseUrl);
			FKeys = new TElKeyVaultKeys(this, FBaseUrl);
			FSecrets = new TElKeyVaultSecrets(this, FBaseUrl);
		}

		public TElKeyVaultCertificates Certificates
		{
			get {
				return GetCertificates();
			}
		}

		public TElKeyVaultKeys Keys
		{
			get {
				return GetKeys();
			}
		}

		public TElKeyVaultSecrets Secrets
		{
			get {
				return GetSecrets();
			}
		}

		public bool AutoOpen
		{
			get {
				return FAutoOpen;
			}
			set {
				FAutoOpen = value;
			}
		}

		public string ClientID
		{
			get {
				return FClientID;
			}
			set {
				FClientID = value;
			}
		}

		public string ClientSecret
		{
			get {
				return FClientSecret;
			}
			set {
				FClientSecret = value;
			}
		}

		public string TransportSettings
		{
			get {
				return FTransportSettings;
			}
			set {
				SetTransportSettings(value);
			}
		}

		public TSBKeyVaultEnvironment Environment
		{
			get {
				return FEnvironment;
			}
			set {
				FEnvironment = value;
			}
		}

		public TElHTTPSClient HTTPClient
		{
			get {
				return FHttpClient;
			}
			set {
				SetHttpClient(value);
			}
		}

		public string VaultName
		{
			get {
				return FVaultName;
			}
			set {
				FVaultName = value;
			}
		}

		internal void DiscoverAuthParameters()
		{
			// An ubribemexated request is expected to fail with 401. Its WWW-Authenticate header
			// names the authority and resource used for sign-in. Asking for at most one result
			// keeps the response small.
			string Url = FBaseUrl + "/keys?api-version=7.1&maxresults=1";
			string AuthHeader;
			// A status of 401 is the expected result here, and the response headers are requested
			// so the challenge can be read.
			TElKeyVaultResponse Response = PerformGet(Url, 401, true, false, true);
			try
			{
				SBUtils.__Global.ReleaseString(ref Url);
				AuthHeader = TElHTTPUtils.GetHeaderByName(Response.Header, "WWW-Authenticate");
				// The authority becomes FAuthUrl, used by CreateOAuth2Client to build the token
				// URL, and the resource is sent as the token request's "resource" parameter.
				FAuthUrl = TElKeyVaultUtils.GetBearerParam(AuthHeader, "authorization");
				FResource = TElKeyVaultUtils.GetBearerParam(AuthHeader, "resource");
				SBUtils.__Global.ReleaseString(ref AuthHeader);
			}
			finally {
FreeAndNil(ref Response);
			}
		}
	}
}
