/*
 * Runs an OAuth 2.0 or OpenID Connect authorization through an internal TElOAuth2Client and a
 * caller-supplied HTTPS client, and keeps the resulting tokens on the component. For browser-based
 * grant types, StartAuthorization first tries the stored refresh token with a POST; if that does
 * not yield tokens, it returns an authorization URL. CompleteAuthorization then feeds the redirect
 * back into the same internal client, which is held in FOAuthClient, so it must follow
 * StartAuthorization. Authorize chooses between two paths: a complex flow that opens a browser
 * through an event and polls a local redirect receiver, and a simple flow that posts straight to
 * the token endpoint. HTTP responses are collected in a component-owned memory stream that
 * CheckHttpClient attaches and that is freed when a session ends.
 */
using System;
using System.IO;
using SBASN1;
using SBSSLConstants;
using SBSSLCommon;
using SBTypes;
using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBCustomCertStorage;
using SBMath;
using SBRandom;
using SBStringList;
using SBRC2;
using SBRDN;
using SBDES;
using SBHTTPSClient;
using SBAES;
using SBPEM;
using SBHashFunction;
using SBStreams;
using SBCMS;
using SBMessages;
using SBPublicKeyCrypto;
using SBWinCertStorage;
using SBSHA2;
using SBXMLCore;
using SBASN1Tree;
using SBX509;
using SBCRL;
using SBEncoding;
using SBOAuth2;
using SBSocket;
using SBSSLServer;
using SBPKCS7Utils;
using SBPGPKeys;
using SBCAdES;
namespace SBSimpleOAuth2 {
/// <summary>
/// Raised with the authorization URL that the handler is expected to open; DoLaunchBrowser throws
/// if no handler is attached.
/// </summary>
public delegate void TSBSimpleOAuth2LaunchBrowserEvent(object Sender, String URL);
/// <summary>
/// Raised on each polling pass while waiting for the redirect, with the time still left before
/// Timeout is reached; setting Stop to true ends the wait and makes the flow return false.
/// </summary>
public delegate void TSBSimpleOAuth2WaitEvent(object Sender, uint TimeLeft, ref bool Stop);
/// <summary>
/// Component that holds the OAuth configuration, the tokens obtained and the TLS settings for the
/// local redirect listener. It coordinates the internal OAuth client, the shared HTTPS client and
/// the redirect receiver.
/// </summary>
[PopulateAsyncMethods(true)]
public class TElSimpleOAuth2Client 
	: SBBaseClasses.TSBComponentBase {
	/// <summary>
	/// Last access token obtained or assigned; the public AccessToken getter may replace it by
	/// reauthorizing first.
	/// </summary>
	protected internal string FAccessToken;
	protected internal string FAuthURL;
	protected internal bool FAutoRefresh;
	protected internal string FCacheControl;
	protected internal string FClientID;
	protected internal string FClientSecret;
	protected internal TElStringList FCustomParams;
	/// <summary>
	/// Expiry time of the access token; an empty date counts as "no known expiry" and never
	/// triggers expiry handling.
	/// </summary>
	protected internal DateTime FExpiresAt;
	protected internal int FExpiresIn;
	/// <summary>
	/// Page lines served by the redirect receiver until completion is reported; empty or
	/// whitespace-only means the built-in failure page is used.
	/// </summary>
	protected internal TElStringList FFailureResponse;
	protected internal TSBOAuth2GrantType FGrantType;
	protected internal string FGrantTypeString;
	/// <summary>
	/// HTTPS client supplied by the caller; it is referenced but never freed by this component.
	/// </summary>
	protected internal TElHTTPSClient FHttpClient;
	/// <summary>
	/// Memory stream owned by this component and attached as the HTTPS client's output;
	/// CheckHttpClient creates it lazily, and it is freed when a session closes, after a refresh,
	/// or after the simple flow.
	/// </summary>
	protected internal Stream FHttpOutput;
	protected internal string FIdToken;
	protected internal string FListenURL;
	/// <summary>
	/// Internal OAuth client that lives from StartAuthorization until CompleteAuthorization or a
	/// successful refresh; null means no authorization is in progress.
	/// </summary>
	protected internal TElOAuth2Client FOAuthClient;
	/// <summary>
	/// Option flags passed to the internal client; the flag with value 4 also decides whether
	/// hybrid grants need the HTTPS client. Defaults to 3.
	/// </summary>
	protected internal int FOptions;
	protected internal string FPassword;
	protected internal TSBOAuth2PKCEMode FPKCEMode;
	protected internal string FRedirectURL;
	/// <summary>
	/// When non-empty, StartAuthorization tries a refresh before falling back to the browser flow;
	/// it is kept across CancelAuthorization.
	/// </summary>
	protected internal string FRefreshToken;
	protected internal TElMemoryCertStorage FServerCerts;
	/// <summary>
	/// Enabled flags for the listener's cipher suites, one slot per index 0..241 (242 entries),
	/// seeded from a temporary SSL server's defaults.
	/// </summary>
	protected internal bool[] FServerCiphersuites;
	/// <summary>
	/// Priorities matching FServerCiphersuites index by index, also 242 entries.
	/// </summary>
	protected internal int[] FServerCiphersuitePriorities;
	protected internal TSBSSLPredefinedConfiguration FServerConfiguration;
	/// <summary>
	/// Zero means "not configured"; GetServerVersions then fills it from a fresh SSL server's
	/// default.
	/// </summary>
	protected internal short FServerVersions;
	protected internal string FScope;
	protected internal string FState;
	/// <summary>
	/// Page lines served once the redirect receiver reports completion; empty means the built-in
	/// success page is used.
	/// </summary>
	protected internal TElStringList FSuccessResponse;
	/// <summary>
	/// Wait limit for the redirect, compared against tick differences; only positive values are
	/// accepted, and the default is 120000.
	/// </summary>
	protected internal int FTimeout;
	protected internal string FTokenType;
	protected internal string FTokenURL;
	protected internal string FUsername;
	/// <summary>
	/// Backing delegate for OnLaunchBrowser; may combine several handlers.
	/// </summary>
	protected internal TSBSimpleOAuth2LaunchBrowserEvent FOnLaunchBrowser;
	/// <summary>
	/// Backing delegate for OnWait; null means the poll loop runs until timeout or a redirect
	/// arrives.
	/// </summary>
	protected internal TSBSimpleOAuth2WaitEvent FOnWait;
	/// <summary>
	/// Boxes the typed reference into an object so the library's object-typed FreeAndNil can free
	/// it, then writes the result (null after freeing) back into the caller's typed variable or
	/// field.
	/// </summary>
	private static void FreeAndNil<T>(ref T Obj) where T : class {
		object O = Obj;
		SBUtils.__Global.FreeAndNil(ref O);
		Obj = (T)O;
	}
	/// <summary>
	/// Drops the current token state and any in-progress internal client. The refresh token, scope
	/// and configuration are left intact, so a later StartAuthorization can still try to refresh.
	/// </summary>
	protected internal void CancelAuthorization(){
		FAccessToken = "";
		FExpiresAt = SBDateUtils.__Global.EmptyDateTime();
		FExpiresIn = 0;
		FIdToken = "";
		FTokenType = "";
		FreeAndNil(ref FOAuthClient);
		if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CancelAuthorization", "Canceled previous authorization");
		}
	}
	/// <summary>
	/// Makes sure a usable HTTPS client exists when the grant type needs one, otherwise throws
	/// 0x0A01. It attaches the owned memory stream only if the client has no output stream yet; a
	/// client that already has one is left unchanged.
	/// </summary>
	protected internal void CheckHttpClient(){
		if (!IsHttpClientRequired()) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CheckHttpClient", "HTTP client is not needed");
			}
			return;
		}
		if (FHttpClient == null) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CheckHttpClient", "HTTP client is not available");
			}
			throw new EElSimpleOAuth2ClientError(0x0A01, "Property TElSimpleOAuth2Client.HTTPClient does not point to a transport component");
		}
		if (FHttpClient.OutputStream == null) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CheckHttpClient", "Configuring HTTP client");
			}
			// The stream is reused if it already exists, so repeated calls do not allocate a new
			// buffer.
			if (FHttpOutput == null) {
				FHttpOutput = new MemoryStream();
			}
			FHttpClient.OutputStream = FHttpOutput;
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CheckHttpClient", "HTTP client configured");
			}
		}
	}
	/// <summary>
	/// Closes any open connection on the HTTPS client and detaches the output stream. The owned
	/// stream is freed only when it is the one attached, so a stream set on the client by someone
	/// else is not freed here. Nothing happens for grant types that need no HTTP client.
	/// </summary>
	protected internal void CloseSession(){
		if (!IsHttpClientRequired()) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CloseSession", "HTTPClient not needed");
			}
			return;
		}
		if (FHttpClient != null) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CloseSession", "Closing the previous session if any");
			}
			FHttpClient.Close(false);
			// The check must run before OutputStream is cleared; after that it could no longer
			// tell whether the attached stream was the owned one.
			if (FHttpClient.OutputStream == FHttpOutput) {
				FreeAndNil(ref FHttpOutput);
			}
			FHttpClient.OutputStream = null;
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CloseSession", "Previous session closed");
			}
		}
	}
	/// <summary>
	/// Builds a fresh internal OAuth client from the current configuration; the caller owns and
	/// frees the result. URL parameters are always turned off and custom parameters are applied
	/// last. When tracing is on, secrets and the password are logged only as their lengths, for
	/// example "Password: [8]".
	/// </summary>
	protected internal virtual TElOAuth2Client CreateOAuthClient(){
		TElOAuth2Client R = new TElOAuth2Client();
		R.AuthURL = FAuthURL;
		R.CacheControl = FCacheControl;
		R.ClientID = FClientID;
		R.ClientSecret = FClientSecret;
		R.GrantType = FGrantType;
		R.GrantTypeString = FGrantTypeString;
		R.Options = FOptions;
		R.Password = FPassword;
		R.PKCEMode = FPKCEMode;
		R.RedirectURL = FRedirectURL;
		R.Scope = FScope;
		R.State = FState;
		R.TokenURL = FTokenURL;
		R.UserName = FUsername;
		R.UseURLParams = false;
		R.ApplyCustomParams(FCustomParams);
		if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "AuthURL: " + R.AuthURL);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "CacheControl: " + R.CacheControl);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "ClientID: " + R.ClientID);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "ClientSecret: [" + SBStrUtils.__Global.IntToStr((R.ClientSecret) == null ? 0 : (R.ClientSecret).Length) + "]");
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "GrantType: " + __Global.GrantTypeToStr(R.GrantType));
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "GrantTypeString: " + R.GrantTypeString);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "Options: " + __Global.OptionsToStr(R.Options));
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "Password: [" + SBStrUtils.__Global.IntToStr((R.Password) == null ? 0 : (R.Password).Length) + "]");
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "PKCEMode: " + __Global.PkceModeToStr(R.PKCEMode));
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "RedirectURL: " + R.RedirectURL);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "Scope: " + R.Scope);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "State: " + R.State);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "TokenURL: " + R.TokenURL);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "Username: " + R.UserName);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "UseURLParams: " + SBUtils.__Global.SBBoolToYesNo(R.UseURLParams));
			// Only the count of custom parameters is logged, not their values.
			if (FCustomParams != null && FCustomParams.Count > 0) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CreateOAuthClient", "CustomParams: [" + SBStrUtils.__Global.IntToStr(FCustomParams.Count) + "]");
			}
		}
		return R;
	}
	/// <summary>
	/// Builds the local listener that catches the browser redirect, copying TLS settings from this
	/// component. It returns object, so PerformComplexFlow casts it back to the receiver type.
	/// </summary>
	protected internal virtual object CreateRedirectReceiver(){
		TElSimpleOAuth2RedirectReceiver R = new TElSimpleOAuth2RedirectReceiver();
		R.OnComplete += HandleRedirectComplete;
		// The failure page is installed first, so any request that does not end in completion is
		// answered with it; HandleRedirectComplete swaps in the success page.
		if (SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(FFailureResponse.Text))) {
			R.ResponsePage.Text = @"<html><head><title>Authorization failed</title></head><body><center><h1 style=""color:red"">Authorization failed</h1>Please close the tab or window</center></body></html>";
		}
		 else {
			R.ResponsePage = FFailureResponse;
		}
		// Anchor catching is enabled only for implicit and hybrid grants, whose results arrive
		// after '#' in the redirect URL and so never reach the server in the request line.
		R.CatchAnchor = IsImplicitOrHybrid();
		R.ServerCerts = FServerCerts;
		R.ServerCipherSuites = FServerCiphersuites;
		R.ServerCipherSuitePriorities = FServerCiphersuitePriorities;
		R.ServerConfiguration = FServerConfiguration;
		R.ServerVersions = FServerVersions;
		// Without an HTTPS client the receiver keeps its own socket timeout and IPv6 defaults.
		if (FHttpClient != null) {
			R.SocketTimeout = FHttpClient.SocketTimeout;
			R.UseIPv6 = FHttpClient.UsingIPv6;
		}
		return R;
	}
	/// <summary>
	/// Hands the authorization URL to the OnLaunchBrowser handler and throws 0x0A05 if none is
	/// attached. Any exception the handler raises is logged and rethrown unchanged, so it ends the
	/// complex flow (whose finally frees the receiver).
	/// </summary>
	protected internal virtual void DoLaunchBrowser(String URL){
		if (FOnLaunchBrowser == null) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "DoLaunchBrowser", "No OnLaunchBrowser event handler");
			}
			throw new EElSimpleOAuth2ClientError(0x0A05, "No TElSimpleOAuth2Client.OnLaunchBrowser event handler available");
		}
		try {
			FOnLaunchBrowser(this, URL);
		}
		catch (Exception E) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "DoLaunchBrowser", "Exception in OnLaunchBrowser event handler:");
				SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "DoLaunchBrowser", E);
			}
			throw;
		}
	}
	/// <summary>
	/// With no handler, Stop keeps the caller's value (false in the poll loop), so only a redirect
	/// or the timeout ends the wait.
	/// </summary>
	protected internal virtual void DoWait(uint TimeLeft, ref bool Stop){
		if (FOnWait != null) {
			FOnWait(this, TimeLeft, ref Stop);
		}
	}
	/// <summary>
	/// Backs the AccessToken getter. With AutoRefresh on and a configuration that CanRefresh
	/// accepts, a missing or expired token triggers Authorize, and a false result throws 0x0A07. If
	/// CanRefresh fails, the stored token is returned without any expiry check. With AutoRefresh
	/// off, nothing is renewed; a token whose expiry is set and already past throws 0x0A08.
	/// </summary>
	protected internal String GetAccessToken(){
		String R;
		if (FAutoRefresh) {
			if (!CanRefresh()) {
				R = FAccessToken;
				return R;
			}
			// Authorize runs only when the token is empty, or when an expiry is set and now is
			// after it. For example, with ExpiresAt at 10:00 UTC and now at 10:05, a new
			// authorization starts and the fresh token is returned.
			if ((SBStrUtils.__Global.StringIsEmpty(FAccessToken) ||
				!SBDateUtils.__Global.IsEmptyDateTime(FExpiresAt) && SBDateUtils.__Global.DateTimeAfter(SBDateUtils.__Global.DateTimeUtcNow(), FExpiresAt)) &&
				!Authorize()) {
				throw new EElSimpleOAuth2ClientError(0x0A07, "The user has cancelled the authorization process");
			}
		}
		 else if (!(SBDateUtils.__Global.IsEmptyDateTime(FExpiresAt) || SBDateUtils.__Global.DateTimeCompare(FExpiresAt, SBDateUtils.__Global.DateTimeUtcNow()) >= 0)) {
			// Reached only when ExpiresAt is set and lies before now; an empty ExpiresAt never
			// takes this branch.
			throw new EElSimpleOAuth2ClientError(0x0A08, "Current access token has expired at {0} (UTC)", SBDateUtils.__Global.DateTimeToString(FExpiresAt));
		}
		R = FAccessToken;
		return R;
	}
	/// <summary>
	/// Lazily resolves the listener's TLS versions: the first read while the value is 0 copies the
	/// default from a temporary SSL server, which is freed at once; later reads return the cached
	/// value.
	/// </summary>
	protected internal short GetServerVersions(){
		if (FServerVersions == 0) {
			TElSSLServer TempServer = new TElSSLServer();
			try {
				FServerVersions = TempServer.Versions;
			}
			finally {
				FreeAndNil(ref TempServer);
			}
		}
		return FServerVersions;
	}
	/// <summary>
	/// Completion callback from the redirect receiver; it replaces the failure page with the
	/// configured or built-in success page before the browser is answered.
	/// </summary>
	protected internal virtual void HandleRedirectComplete(object Sender){
		TElSimpleOAuth2RedirectReceiver vReceiver = Sender as TElSimpleOAuth2RedirectReceiver;
		if (SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(FSuccessResponse.Text))) {
			vReceiver.ResponsePage.Text = @"<html><head><title>Authorization succeeded</title></head><body><center><h1 style=""color:green"">Authorization succeeded</h1>Please close the tab or window</center></body></html>";
		}
		 else {
			vReceiver.ResponsePage = FSuccessResponse;
		}
	}
	/// <summary>
	/// Fills both cipher tables with 242 entries each, read index by index from a temporary simple
	/// SSL server, and frees that server afterwards. Any custom values already set are overwritten.
	/// It runs in the constructor and again lazily from the accessors whenever a table is empty.
	/// </summary>
	protected internal void InitializeCiphersuites(){
		SBSSLServer.TElSimpleSSLServer TempServer = new SBSSLServer.TElSimpleSSLServer();
		try {
			SBUtils.__Global.SetLength(ref FServerCiphersuites, 242);
			SBUtils.__Global.SetLength(ref FServerCiphersuitePriorities, 242);
			for (int i = 0; i <= 241; i++) {
				FServerCiphersuites[i] = TempServer[(short)(i)];
				FServerCiphersuitePriorities[i] = TempServer.get_CipherSuitePriorities((short)(i));
			}
		}
		finally {
			FreeAndNil(ref TempServer);
		}
	}
	/// <summary>
	/// Decides whether the current grant needs the HTTPS client. Implicit never does. Hybrid token
	/// and hybrid all need it only when option flag 4 is set: with Options 3, 3 &amp; 4 is 0 and
	/// the result is false; with Options 7 it is true. Every other grant, including hybrid ID
	/// token, returns true.
	/// </summary>
	protected internal bool IsHttpClientRequired(){
		bool R = false;
		if (FGrantType == TSBOAuth2GrantType.oauthImplicit) {
			return R;
		}
		if ((FGrantType == TSBOAuth2GrantType.oidcHybridToken ||
			FGrantType == TSBOAuth2GrantType.oidcHybridAll) &&
			(FOptions & 4) == 0) {
			return R;
		}
		R = true;
		return R;
	}
	/// <summary>
	/// True for the four grant types whose redirect carries results after '#'; it drives the
	/// receiver's CatchAnchor setting.
	/// </summary>
	protected internal bool IsImplicitOrHybrid(){
		bool R = ((((FGrantType == TSBOAuth2GrantType.oauthImplicit) || (FGrantType == TSBOAuth2GrantType.oidcHybridToken))
				|| (FGrantType == TSBOAuth2GrantType.oidcHybridIdToken))
				|| (FGrantType == TSBOAuth2GrantType.oidcHybridAll));
		return R;
	}
	/// <summary>
	/// Browser-based flow. It returns true at once if StartAuthorization managed to refresh (an
	/// empty URL). Otherwise it starts a local receiver on ListenURL, or on RedirectURL when
	/// ListenURL is empty, opens the browser, and polls until a request arrives, the OnWait handler
	/// stops it (false) or the timeout passes (exception 0x0A06). The receiver is freed in the
	/// finally on every exit.
	/// </summary>
	protected internal bool PerformComplexFlow(){
		if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Starting complex flow");
		}
		string AuthURL = StartAuthorization();
		if (SBStrUtils.__Global.StringIsEmpty(AuthURL)) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Access token successfully refreshed");
			}
			return true;
		}
		CheckHttpClient();
		TElSimpleOAuth2RedirectReceiver RedirectReceiver = (TElSimpleOAuth2RedirectReceiver)CreateRedirectReceiver();
		if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Redirect receiver created");
		}
		try {
			if (!SBStrUtils.__Global.StringIsEmpty(FListenURL)) {
				if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Activating redirect receiver at " + FListenURL);
				}
				RedirectReceiver.Activate(FListenURL);
			}
			 else {
				if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Activating redirect receiver at " + FRedirectURL);
				}
				RedirectReceiver.Activate(FRedirectURL);
			}
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Redirect receiver activated");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Launching browser to " + AuthURL);
			}
			DoLaunchBrowser(AuthURL);
			uint TimeBegin = (uint)SBDateUtils.__Global.GetTickCount();
			bool Stop = false;
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Waiting for response from redirect receiver");
			}
			for (; ; ) {
				// Receive returning true means the listener handled a request; the loop otherwise
				// keeps polling and consulting OnWait.
				if (RedirectReceiver.Receive()) {
					// A handled request with no header lines carries no redirect data, so the flow
					// reports failure instead of completing.
					if (RedirectReceiver.RequestHeader.Count == 0) {
						if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "No response received (empty headers in redirect receiver)");
						}
						return false;
					}
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Received response: " + RedirectReceiver.RequestHeader.Text);
					}
					// The first header line is the request line, for example "GET /?code=abc
					// HTTP/1.1", which CompleteAuthorization accepts as is because it starts with
					// "GET ".
					CompleteAuthorization(RedirectReceiver.RequestHeader[0]);
					return true;
				}
				uint Elapsed = SBDateUtils.__Global.TickDiff(TimeBegin, (uint)SBDateUtils.__Global.GetTickCount());
				// Clamps at zero, so the unsigned subtraction never wraps. For example, with
				// Timeout 120000 and 30000 elapsed, TimeLeft is 90000; once 120000 or more has
				// elapsed, it is 0.
				uint TimeLeft = Elapsed >= (uint)FTimeout ? 0u : (uint)FTimeout - Elapsed;
				// OnWait is raised even on the final pass, so the handler sees TimeLeft 0 once
				// before the timeout exception, and can still stop the flow with a false result
				// instead.
				DoWait(TimeLeft, ref Stop);
				if (Stop) {
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlWarning, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Redirect receiver stopped from OnWait event handler");
					}
					return false;
				}
				if (TimeLeft <= 0) {
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlWarning, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformComplexFlow", "Timeout occured while waiting for response");
					}
					throw new EElSimpleOAuth2ClientError(0x0A06, "Timeout exceeded while waiting for an authorization code");
				}
			}
		}
		finally {
			FreeAndNil(ref RedirectReceiver);
		}
	}
	/// <summary>
	/// Direct flow for password and client-credential grants: one POST built by a new internal
	/// client, with the response processed at once. It stores the access token, expiry, scope and
	/// token type, but not a refresh token or ID token. A non-null result from Process means
	/// failure and throws 0x0A04.
	/// </summary>
	protected internal void PerformSimpleFlow(){
		if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Starting simple flow");
		}
		// Resetting the session first gives a freshly attached owned stream from CheckHttpClient,
		// which the response is read from.
		CloseSession();
		CheckHttpClient();
		FHttpClient.UseOAuth2 = false;
		TElOAuth2Client aInternalOAuthClient = CreateOAuthClient();
		try {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "OAuth2Client created");
			}
			TElOAuth2Request Request = aInternalOAuthClient.Start();
			byte[] aResponseBody = null;
			try {
				if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "OAuth2Request created");
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Request.URL: " + Request.URL);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Request.Header: " + Request.Header.Text);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Request.Body: [" + SBStrUtils.__Global.IntToStr((Request.Body) == null ? 0 : (Request.Body).Length) + " bytes]");
				}
				// Request headers are placed on the shared HTTPS client and cleared in the
				// finally, so they do not carry over into later requests made through the same
				// client.
				FHttpClient.RequestParameters.CustomHeaders.Assign(Request.Header);
				SBStreams.__Global.StreamClear(FHttpOutput);
				try {
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Performing POST request");
					}
					try {
						// Post failures are logged with the full request headers and rethrown; the
						// outer finally blocks still free the stream, request and internal client.
						FHttpClient.Post(Request.URL, Request.Body);
					}
					catch (Exception E) {
						if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Full request headers: " + FHttpClient.RequestHeaders.Text);
							SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", E);
						}
						throw;
					}
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Full request headers: " + FHttpClient.RequestHeaders.Text);
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Server returned: " + SBStrUtils.__Global.IntToStr(FHttpClient.ServerStatusCode));
					}
				}
				finally {
					FHttpClient.RequestParameters.CustomHeaders.Clear();
				}
				// The buffer is sized to the bytes written into the owned stream; for an empty
				// response the length stays 0, reading is skipped and Process gets an empty array.
				SBUtils.__Global.SetLength(ref aResponseBody, (int)SBStreams.__Global.StreamSize(FHttpOutput));
				if ((aResponseBody) != null && ((aResponseBody).Length) > 0) {
					SBStreams.__Global.StreamRewind(FHttpOutput);
					SBStreams.__Global.StreamRead(FHttpOutput, aResponseBody, 0, (aResponseBody) == null ? 0 : (aResponseBody).Length);
					SBStreams.__Global.StreamClear(FHttpOutput);
				}
				// Detached before the finally frees the owned stream, so the HTTPS client is not
				// left pointing at a freed stream.
				FHttpClient.OutputStream = null;
				if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "OAuth2Response received");
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Response.Header: " + FHttpClient.ResponseHeaders.Text);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Response.Body: [" + SBStrUtils.__Global.IntToStr((aResponseBody) == null ? 0 : (aResponseBody).Length) + " bytes]");
				}
				FreeAndNil(ref Request);
				// Process returns null when the response completed the exchange; any returned
				// request means the server's answer did not.
				Request = aInternalOAuthClient.Process(FHttpClient.ResponseHeaders, aResponseBody);
				if (Request != null) {
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Authorization failed");
					}
					throw new EElSimpleOAuth2ClientError(0x0A04, "Authorization failed");
				}
				FAccessToken = aInternalOAuthClient.AccessToken;
				FExpiresAt = aInternalOAuthClient.ExpiresAt;
				FExpiresIn = aInternalOAuthClient.ExpiresIn;
				FScope = aInternalOAuthClient.Scope;
				FTokenType = aInternalOAuthClient.TokenType;
				if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Authorization succeeded");
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Access token: [" + SBStrUtils.__Global.IntToStr((FAccessToken) == null ? 0 : (FAccessToken).Length) + "]");
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Expires at: " + SBDateUtils.__Global.DateTimeToString(FExpiresAt));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Expires in: " + SBStrUtils.__Global.IntToStr(FExpiresIn));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Scope: " + FScope);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "PerformSimpleFlow", "Token type: " + FTokenType);
				}
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref aResponseBody);
				FreeAndNil(ref FHttpOutput);
				FreeAndNil(ref Request);
			}
		}
		finally {
			FreeAndNil(ref aInternalOAuthClient);
		}
	}
	/// <summary>
	/// Before a different client is assigned, the owned stream is detached from the old client
	/// (only if it is still attached there) and freed; the new client gets a fresh stream on the
	/// next CheckHttpClient.
	/// </summary>
	protected internal void SetHttpClient(TElHTTPSClient Value){
		if (FHttpClient != null && FHttpOutput != null) {
			if (FHttpClient.OutputStream == FHttpOutput) {
				FHttpClient.OutputStream = null;
			}
			FreeAndNil(ref FHttpOutput);
		}
		FHttpClient = Value;
	}
	protected internal void SetServerCerts(TElMemoryCertStorage Value){
		FServerCerts = Value;
	}
	/// <summary>
	/// Zero or negative values are ignored and the previous timeout stays in effect.
	/// </summary>
	protected internal void SetTimeout(int Value){
		if (Value > 0) {
			FTimeout = Value;
		}
	}
	/// <summary>
	/// Null empties the list, which makes the receiver fall back to the built-in failure page;
	/// otherwise the contents are taken through Assign and the list object stays the same.
	/// </summary>
	protected internal void SetFailureResponse(TElStringList Value){
		if (Value == null) {
			FFailureResponse.Clear();
		}
		 else {
			FFailureResponse.Assign(Value);
		}
	}
	/// <summary>
	/// Same rules as SetFailureResponse, applied to the success page shown after completion.
	/// </summary>
	protected internal void SetSuccessResponse(TElStringList Value){
		if (Value == null) {
			FSuccessResponse.Clear();
		}
		 else {
			FSuccessResponse.Assign(Value);
		}
	}
	/// <summary>
	/// Returns an empty string when no custom parameters exist; otherwise it looks the name up in
	/// the name/value list.
	/// </summary>
	public string GetCustomParam(String Name){
		String R;
		if (FCustomParams == null) {
			R = "";
		}
		 else {
			R = FCustomParams.Value(Name);
		}
		return R;
	}
	/// <summary>
	/// An empty name throws. An empty value is a no-op while no list exists, and the list is
	/// created only when first needed. If the list ends up empty after SetValue, it is freed, so
	/// null always means "no custom parameters".
	/// </summary>
	public void SetCustomParam(String Name, String Value){
		if (SBStrUtils.__Global.StringIsEmpty(Name)) {
			throw new EElOAuth2Error(0x02A806, "Name of custom parameter must not be empty");
		}
		if (FCustomParams == null) {
			if (SBStrUtils.__Global.StringIsEmpty(Value)) {
				return;
			}
			FCustomParams = new TElStringList();
		}
		FCustomParams.SetValue(Name, Value);
		if (FCustomParams.Count == 0) {
			FreeAndNil(ref FCustomParams);
		}
	}
	/// <summary>
	/// Index must be 0..241, matching the 242 table slots; an empty table is filled from the
	/// defaults before reading.
	/// </summary>
	public bool GetServerCipherSuite(short Index){
		if (Index < 0 || Index > 241) {
			throw new EElSimpleOAuth2ClientError(0x0A0A, "Invalid cipher suite index [{0}]", (Int32)(Index));
		}
		if (((FServerCiphersuites) == null ? 0 : (FServerCiphersuites).Length) == 0) {
			InitializeCiphersuites();
		}
		bool R = FServerCiphersuites[Index];
		return R;
	}
	/// <summary>
	/// Same range and lazy filling as GetServerCipherSuite, applied to the priority table.
	/// </summary>
	public int GetServerCipherSuitePriority(short Index){
		if (Index < 0 || Index > 241) {
			throw new EElSimpleOAuth2ClientError(0x0A0A, "Invalid cipher suite index [{0}]", (Int32)(Index));
		}
		if (((FServerCiphersuitePriorities) == null ? 0 : (FServerCiphersuitePriorities).Length) == 0) {
			InitializeCiphersuites();
		}
		int R = FServerCiphersuitePriorities[Index];
		return R;
	}
	/// <summary>
	/// Filling an empty table first ensures that setting one entry does not leave the other 241
	/// unset.
	/// </summary>
	public void SetServerCipherSuite(short Index, bool Value){
		if (Index < 0 || Index > 241) {
			throw new EElSimpleOAuth2ClientError(0x0A0A, "Invalid cipher suite index [{0}]", (Int32)(Index));
		}
		if (((FServerCiphersuites) == null ? 0 : (FServerCiphersuites).Length) == 0) {
			InitializeCiphersuites();
		}
		FServerCiphersuites[Index] = Value;
	}
	/// <summary>
	/// Same range check and lazy filling before the priority is stored.
	/// </summary>
	public void SetServerCipherSuitePriority(short Index, int Value){
		if (Index < 0 || Index > 241) {
			throw new EElSimpleOAuth2ClientError(0x0A0A, "Invalid cipher suite index [{0}]", (Int32)(Index));
		}
		if (((FServerCiphersuitePriorities) == null ? 0 : (FServerCiphersuitePriorities).Length) == 0) {
			InitializeCiphersuites();
		}
		FServerCiphersuitePriorities[Index] = Value;
	}
	/// <summary>
	/// Sets defaults: authorization code grant, Options 3, Timeout 120000, no PKCE, and
	/// ServerVersions 0 so the SSL default is read on first use. Both response lists are created
	/// here and are never replaced by null afterwards, since their setters only clear or assign.
	/// The cipher tables are filled immediately.
	/// </summary>
	public TElSimpleOAuth2Client()
		: base() {
		FAccessToken = "";
		FAuthURL = "";
		FAutoRefresh = false;
		FCacheControl = "";
		FClientID = "";
		FClientSecret = "";
		FExpiresAt = SBDateUtils.__Global.EmptyDateTime();
		FExpiresIn = 0;
		FGrantType = TSBOAuth2GrantType.oauthAuthorizationCode;
		FGrantTypeString = "";
		FHttpClient = null;
		FIdToken = "";
		FListenURL = "";
		FOAuthClient = null;
		FOptions = 3;
		FPassword = "";
		FPKCEMode = TSBOAuth2PKCEMode.pkceNone;
		FRedirectURL = "";
		FRefreshToken = "";
		FScope = "";
		FServerCerts = null;
		FServerConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault;
		FServerVersions = 0;
		FState = "";
		FTimeout = 120000;
		FTokenType = "";
		FTokenURL = "";
		FUsername = "";
		FFailureResponse = new TElStringList();
		FSuccessResponse = new TElStringList();
		InitializeCiphersuites();
	}
	/// <summary>
	/// Tear-down order: CancelAuthorization frees any internal client, then CloseSession closes the
	/// connection and frees the owned stream, and only then are lists, tables and strings released.
	/// The HTTPS client and server certificate storage are referenced, not owned, and are not freed
	/// here.
	/// </summary>
	public override void Destroy(){
		CancelAuthorization();
		CloseSession();
		FreeAndNil(ref FCustomParams);
		FreeAndNil(ref FFailureResponse);
		FreeAndNil(ref FSuccessResponse);
		SBUtils.__Global.ReleaseArray(ref FServerCiphersuites);
		SBUtils.__Global.ReleaseArray(ref FServerCiphersuitePriorities);
		SBUtils.__Global.ReleaseString(ref FAccessToken);
		SBUtils.__Global.ReleaseString(ref FAuthURL);
		SBUtils.__Global.ReleaseString(ref FCacheControl);
		SBUtils.__Global.ReleaseString(ref FClientID);
		SBUtils.__Global.ReleaseString(ref FClientSecret);
		SBUtils.__Global.ReleaseString(ref FRedirectURL);
		SBUtils.__Global.ReleaseString(ref FRefreshToken);
		SBUtils.__Global.ReleaseString(ref FScope);
		SBUtils.__Global.ReleaseString(ref FState);
		SBUtils.__Global.ReleaseString(ref FTokenType);
		SBUtils.__Global.ReleaseString(ref FTokenURL);
		base.Destroy();
	}
	/// <summary>
	/// Begins an authorization and returns either an empty string, meaning the stored refresh token
	/// produced fresh tokens, or the URL the user must open. Password and client-credential grants
	/// throw 0x0A09. When a URL is returned, the internal client stays in FOAuthClient for
	/// CompleteAuthorization.
	/// </summary>
	public string StartAuthorization(){
		if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Starting new authorization");
		}
		string R = "";
		// Clearing the old tokens and session first means a failed attempt never leaves stale
		// tokens behind.
		CancelAuthorization();
		CloseSession();
		if (FGrantType == TSBOAuth2GrantType.oauthResourceOwnerPassword ||
			FGrantType == TSBOAuth2GrantType.oauthClientCredentials) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Not applicable for grant type = " + __Global.GrantTypeToStr(FGrantType));
			}
			throw new EElSimpleOAuth2ClientError(0x0A09, "Invalid or inappropriate grant type");
		}
		CheckHttpClient();
		if (FHttpClient != null) {
			FHttpClient.UseOAuth2 = false;
		}
		FOAuthClient = CreateOAuthClient();
		if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Created OAuth2Client");
		}
		// The refresh is tried only when a refresh token is stored; if Process does not complete
		// it, control falls through to the browser URL and no error is raised.
		if (!SBStrUtils.__Global.StringIsEmpty(FRefreshToken)) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Trying to use the refresh token: [" + SBStrUtils.__Global.IntToStr((FRefreshToken) == null ? 0 : (FRefreshToken).Length) + "]");
			}
			FOAuthClient.RefreshToken = FRefreshToken;
			TElOAuth2Request Request = FOAuthClient.Refresh();
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "OAuth2Request created");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Request.URL: " + Request.URL);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Request.Header: " + Request.Header.Text);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Request.Body: [" + SBStrUtils.__Global.IntToStr((Request.Body) == null ? 0 : (Request.Body).Length) + " bytes]");
			}
			try {
				FHttpClient.RequestParameters.CustomHeaders.Assign(Request.Header);
				SBStreams.__Global.StreamClear(FHttpOutput);
				byte[] aResponseBody = null;
				try {
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Performing POST request");
					}
					try {
						FHttpClient.Post(Request.URL, Request.Body);
					}
					catch (Exception E) {
						if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Full request headers: " + FHttpClient.RequestHeaders.Text);
							SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", E);
						}
						throw;
					}
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Full request headers: " + FHttpClient.RequestHeaders.Text);
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Server returned: " + SBStrUtils.__Global.IntToStr(FHttpClient.ServerStatusCode));
					}
				}
				finally {
					FHttpClient.RequestParameters.CustomHeaders.Clear();
				}
				SBUtils.__Global.SetLength(ref aResponseBody, (int)SBStreams.__Global.StreamSize(FHttpOutput));
				if ((aResponseBody) != null && ((aResponseBody).Length) > 0) {
					SBStreams.__Global.StreamRewind(FHttpOutput);
					SBStreams.__Global.StreamRead(FHttpOutput, aResponseBody, 0, (aResponseBody) == null ? 0 : (aResponseBody).Length);
					SBStreams.__Global.StreamClear(FHttpOutput);
				}
				if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "OAuth2Response received");
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Response.Header: " + FHttpClient.ResponseHeaders.Text);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Response.Body: [" + SBStrUtils.__Global.IntToStr((aResponseBody) == null ? 0 : (aResponseBody).Length) + " bytes]");
				}
				FreeAndNil(ref Request);
				Request = FOAuthClient.Process(FHttpClient.ResponseHeaders, aResponseBody);
				if (Request == null) {
					FAccessToken = FOAuthClient.AccessToken;
					FExpiresAt = FOAuthClient.ExpiresAt;
					FExpiresIn = FOAuthClient.ExpiresIn;
					FIdToken = FOAuthClient.IDToken;
					FTokenType = FOAuthClient.TokenType;
					// The previous refresh token is kept when the server does not send a new one.
					if (!SBStrUtils.__Global.StringIsEmpty(FOAuthClient.RefreshToken)) {
						FRefreshToken = FOAuthClient.RefreshToken;
					}
					// After a successful refresh, the session state is torn down: headers cleared,
					// output detached, and the internal client and stream freed. A later
					// CompleteAuthorization therefore throws 0x0A02.
					FHttpClient.RequestParameters.CustomHeaders.Clear();
					FHttpClient.OutputStream = null;
					FreeAndNil(ref FOAuthClient);
					FreeAndNil(ref FHttpOutput);
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Refreshing succeeded");
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Access token: [" + SBStrUtils.__Global.IntToStr((FAccessToken) == null ? 0 : (FAccessToken).Length) + "]");
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Expires at: " + SBDateUtils.__Global.DateTimeToString(FExpiresAt));
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Expires in: " + SBStrUtils.__Global.IntToStr(FExpiresIn));
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "IDToken: [" + SBStrUtils.__Global.IntToStr((FIdToken) == null ? 0 : (FIdToken).Length) + "]");
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Token type: " + FTokenType);
					}
					return R;
				}
			}
			finally {
				FreeAndNil(ref Request);
			}
		}
		// Only the URL of the starting request is used; the request object itself is freed right
		// away.
		TElOAuth2Request Request2 = FOAuthClient.Start();
		try {
			R = Request2.URL;
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "StartAuthorization", "Refreshing failed -> launching browser to " + R);
			}
		}
		finally {
			FreeAndNil(ref Request2);
		}
		return R;
	}
	/// <summary>
	/// Finishes an authorization started by StartAuthorization, using the redirect data. Five input
	/// forms are turned into a GET request line: "GET /cb?code=abc HTTP/1.1" is kept as is;
	/// "/cb?code=abc" becomes "GET /cb?code=abc HTTP/1.1"; "?code=abc" and "#access_token=x" get
	/// "GET /" prefixed; anything else is treated as a bare code, URL-encoded into "GET /?code=...
	/// HTTP/1.1".
	/// </summary>
	public void CompleteAuthorization(string RedirectedData){
		if (FOAuthClient == null) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Authorization not started");
			}
			throw new EElSimpleOAuth2ClientError(0x0A02, "Authorization not started; call StartAuthorization() method first");
		}
		if (SBStrUtils.__Global.StringIsEmpty(RedirectedData)) {
			if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "No redirected data provided");
			}
			throw new EElSimpleOAuth2ClientError(0x0A03, "Redirected data could not be empty");
		}
		byte[] aResponseBody = null;
		// The placeholder is freed before Process supplies the real result; the outer finally
		// frees whatever aRequest holds at exit.
		TElOAuth2Request aRequest = new TElOAuth2Request();
		if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "OAuth2Request created");
		}
		try {
			TElStringList RedirectHeader = new TElStringList();
			try {
				if (SBStrUtils.__Global.StringStartsWith(RedirectedData, "GET ")) {
					RedirectHeader.Add(RedirectedData);
				}
				else if (SBStrUtils.__Global.StringStartsWith(RedirectedData, "/")) {
					RedirectHeader.Add("GET " + RedirectedData + " HTTP/1.1");
				}
				else if (SBStrUtils.__Global.StringStartsWith(RedirectedData, "?") || SBStrUtils.__Global.StringStartsWith(RedirectedData, "#")) {
					RedirectHeader.Add("GET /" + RedirectedData + " HTTP/1.1");
				}
				else {
					RedirectHeader.Add("GET /?code=" + SBEncoding.__Global.URLEncode(RedirectedData) + " HTTP/1.1");
				}
				if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "OAuth2Request created");
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Request.Header: " + RedirectHeader.Text);
				}
				FreeAndNil(ref aRequest);
				// Process returns null when the redirect alone completed the flow, such as tokens
				// delivered after '#'; otherwise it returns the token request that must be posted.
				aRequest = FOAuthClient.Process(RedirectHeader, SBUtils.__Global.EmptyArray());
			}
			finally {
				FreeAndNil(ref RedirectHeader);
			}
			if (aRequest != null) {
				FHttpClient.RequestParameters.CustomHeaders.Assign(aRequest.Header);
				SBStreams.__Global.StreamClear(FHttpOutput);
				try {
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Authorization not completed; performing POST request");
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Request.URL: " + aRequest.URL);
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Request.Header: " + aRequest.Header.Text);
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Request.Body: [" + SBStrUtils.__Global.IntToStr((aRequest.Body) == null ? 0 : (aRequest.Body).Length) + " bytes]");
					}
					try {
						FHttpClient.Post(aRequest.URL, aRequest.Body);
					}
					catch (Exception E) {
						if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Full request headers: " + FHttpClient.RequestHeaders.Text);
							SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", E);
						}
						throw;
					}
					if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Full request headers: " + FHttpClient.RequestHeaders.Text);
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Server returned: " + SBStrUtils.__Global.IntToStr(FHttpClient.ServerStatusCode));
					}
				}
				finally {
					FHttpClient.RequestParameters.CustomHeaders.Clear();
				}
				SBUtils.__Global.SetLength(ref aResponseBody, (int)SBStreams.__Global.StreamSize(FHttpOutput));
				if ((aResponseBody) != null && ((aResponseBody).Length) > 0) {
					// Rewinds to the start so the whole response is read into the buffer.
					FHttpOutput.Position = 0;
					SBStreams.__Global.StreamRead(FHttpOutput, aResponseBody, 0, (aResponseBody) == null ? 0 : (aResponseBody).Length);
					SBStreams.__Global.StreamClear(FHttpOutput);
				}
				if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "OAuth2Response received");
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Response.Header: " + FHttpClient.ResponseHeaders.Text);
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Response.Body: [" + SBStrUtils.__Global.IntToStr((aResponseBody) == null ? 0 : (aResponseBody).Length) + " bytes]");
				}
				FreeAndNil(ref aRequest);
				aRequest = FOAuthClient.Process(FHttpClient.ResponseHeaders, aResponseBody);
				// A second non-null request means the token endpoint's answer did not complete the
				// flow.
				if (aRequest != null) {
					throw new EElSimpleOAuth2ClientError(0x0A04, "Authorization failed");
				}
				SBUtils.__Global.ReleaseArray(ref aResponseBody);
			}
		}
		finally {
			FreeAndNil(ref aRequest);
		}
		// Token fields are copied only when non-empty, so a response without an ID token or
		// refresh token does not wipe earlier values. Expiry values are always copied.
		if (!SBStrUtils.__Global.StringIsEmpty(FOAuthClient.AccessToken)) {
			FAccessToken = FOAuthClient.AccessToken;
		}
		if (!SBStrUtils.__Global.StringIsEmpty(FOAuthClient.IDToken)) {
			FIdToken = FOAuthClient.IDToken;
		}
		FExpiresAt = FOAuthClient.ExpiresAt;
		FExpiresIn = FOAuthClient.ExpiresIn;
		if (!SBStrUtils.__Global.StringIsEmpty(FOAuthClient.TokenType)) {
			FTokenType = FOAuthClient.TokenType;
		}
		if (!SBStrUtils.__Global.StringIsEmpty(FOAuthClient.RefreshToken)) {
			FRefreshToken = FOAuthClient.RefreshToken;
		}
		// Freeing the internal client ends the authorization, so calling this method again without
		// a new StartAuthorization throws 0x0A02.
		FreeAndNil(ref FOAuthClient);
		if ((SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Authorization succeeded");
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Access token: [" + SBStrUtils.__Global.IntToStr((FAccessToken) == null ? 0 : (FAccessToken).Length) + "]");
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Expires at: " + SBDateUtils.__Global.DateTimeToString(FExpiresAt));
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Expires in: " + SBStrUtils.__Global.IntToStr(FExpiresIn));
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "IDToken: [" + SBStrUtils.__Global.IntToStr((FIdToken) == null ? 0 : (FIdToken).Length) + "]");
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Token type: " + FTokenType);
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "HTTPClient", "SBSimpleOAuth2", "TElSimpleOAuth2Client", "CompleteAuthorization", "Refresh token: [" + SBStrUtils.__Global.IntToStr((FRefreshToken) == null ? 0 : (FRefreshToken).Length) + "]");
		}
		CloseSession();
	}
	/// <summary>
	/// Dispatches by grant type. Browser-based grants return the result of the complex flow;
	/// password and client-credential grants return true or throw. Any other grant type throws
	/// 0x0A09.
	/// </summary>
	public bool Authorize(){
		bool R;
		switch (FGrantType) {
		case TSBOAuth2GrantType.oauthAuthorizationCode:
		case TSBOAuth2GrantType.oauthImplicit:
		case TSBOAuth2GrantType.oidcHybridToken:
		case TSBOAuth2GrantType.oidcHybridIdToken:
		case TSBOAuth2GrantType.oidcHybridAll:
			R = PerformComplexFlow();
			break;
		case TSBOAuth2GrantType.oauthResourceOwnerPassword:
		case TSBOAuth2GrantType.oauthClientCredentials:
			PerformSimpleFlow();
			R = true;
			break;
		default:
			throw new EElSimpleOAuth2ClientError(0x0A09, "Invalid or inappropriate grant type");
		}
		return R;
	}
	/// <summary>
	/// Reports whether the configuration has enough to authorize again without the caller:
	/// authorization URL, client ID and redirect URL for code and implicit grants, token URL and
	/// client ID (plus username for password grants) for the direct grants. Hybrid grants fall to
	/// the default case and get false, so AutoRefresh never reauthorizes them.
	/// </summary>
	public bool CanRefresh(){
		bool R;
		switch (FGrantType) {
		case TSBOAuth2GrantType.oauthAuthorizationCode:
		case TSBOAuth2GrantType.oauthImplicit:
			R = !SBStrUtils.__Global.StringIsEmpty(FAuthURL) && !SBStrUtils.__Global.StringIsEmpty(FClientID) && !SBStrUtils.__Global.StringIsEmpty(FRedirectURL);
			break;
		case TSBOAuth2GrantType.oauthResourceOwnerPassword:
			R = !SBStrUtils.__Global.StringIsEmpty(FTokenURL) && !SBStrUtils.__Global.StringIsEmpty(FClientID) && !SBStrUtils.__Global.StringIsEmpty(FUsername);
			break;
		case TSBOAuth2GrantType.oauthClientCredentials:
			R = !SBStrUtils.__Global.StringIsEmpty(FTokenURL) && !SBStrUtils.__Global.StringIsEmpty(FClientID);
			break;
		default:
			R = false;
			break;
		}
		return R;
	}
	/// <summary>
	/// Empties the list but keeps the object, so GetCustomParam looks names up in the empty list
	/// instead of taking the null branch.
	/// </summary>
	public void ClearCustomParams(){
		if (FCustomParams != null) {
			FCustomParams.Clear();
		}
	}
	/// <summary>
	/// Reading may start a full authorization through GetAccessToken; writing stores the value as
	/// is, without touching ExpiresAt.
	/// </summary>
	public String AccessToken { 
		get {
			return GetAccessToken();
		}
		set {
			FAccessToken = value;
		}
	}
	/// <summary>
	/// Setting an empty date turns off the expiry checks done in GetAccessToken.
	/// </summary>
	public DateTime ExpiresAt { 
		get {
			return FExpiresAt;
		}
		set {
			FExpiresAt = value;
		}
	}
	public int ExpiresIn { 
		get {
			return FExpiresIn;
		}
	}
	public String IDToken { 
		get {
			return FIdToken;
		}
	}
	/// <summary>
	/// Enabled flag for the listener cipher suite at index 0..241, with range checks and lazy
	/// filling through the get/set helpers.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("ServerCipherSuites")]
	public bool this[short Index] { 
		get {
			return GetServerCipherSuite((short)(Index));
		}
		set {
			SetServerCipherSuite((short)(Index), (bool)(value));
		}
	}
	/// <summary>
	/// Priority accessor pair for cipher suite index 0..241, exposed as methods because the table
	/// has no indexer of its own.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public int get_ServerCipherSuitePriorities(short Index){
		return GetServerCipherSuitePriority((short)(Index));
	}
	[System.Runtime.CompilerServices.SpecialName]
	public void set_ServerCipherSuitePriorities(short Index, int value){
		SetServerCipherSuitePriority((short)(Index), (int)(value));
	}
	public String TokenType { 
		get {
			return FTokenType;
		}
	}
	public String AuthURL { 
		get {
			return FAuthURL;
		}
		set {
			FAuthURL = value;
		}
	}
	public bool AutoRefresh { 
		get {
			return FAutoRefresh;
		}
		set {
			FAutoRefresh = value;
		}
	}
	public String CacheControl { 
		get {
			return FCacheControl;
		}
		set {
			FCacheControl = value;
		}
	}
	public String ClientID { 
		get {
			return FClientID;
		}
		set {
			FClientID = value;
		}
	}
	public String ClientSecret { 
		get {
			return FClientSecret;
		}
		set {
			FClientSecret = value;
		}
	}
	public TElStringList FailureResponse { 
		get {
			return FFailureResponse;
		}
		set {
			SetFailureResponse(value);
		}
	}
	public TSBOAuth2GrantType GrantType { 
		get {
			return FGrantType;
		}
		set {
			FGrantType = value;
		}
	}
	public String GrantTypeString { 
		get {
			return FGrantTypeString;
		}
		set {
			FGrantTypeString = value;
		}
	}
	/// <summary>
	/// Assigning a client first detaches and frees the owned stream from the previous client.
	/// </summary>
	public TElHTTPSClient HTTPClient { 
		get {
			return FHttpClient;
		}
		set {
			SetHttpClient(value);
		}
	}
	/// <summary>
	/// When non-empty, the redirect receiver listens at this address instead of RedirectURL.
	/// </summary>
	public String ListenURL { 
		get {
			return FListenURL;
		}
		set {
			FListenURL = value;
		}
	}
	/// <summary>
	/// Also read by IsHttpClientRequired, where flag 4 makes hybrid token and hybrid all grants use
	/// the HTTPS client.
	/// </summary>
	public int Options { 
		get {
			return FOptions;
		}
		set {
			FOptions = value;
		}
	}
	public String Password { 
		get {
			return FPassword;
		}
		set {
			FPassword = value;
		}
	}
	public TSBOAuth2PKCEMode PKCEMode { 
		get {
			return FPKCEMode;
		}
		set {
			FPKCEMode = value;
		}
	}
	public String RedirectURL { 
		get {
			return FRedirectURL;
		}
		set {
			FRedirectURL = value;
		}
	}
	/// <summary>
	/// A non-empty value makes StartAuthorization try a refresh before returning a browser URL.
	/// </summary>
	public String RefreshToken { 
		get {
			return FRefreshToken;
		}
		set {
			FRefreshToken = value;
		}
	}
	public String Scope { 
		get {
			return FScope;
		}
		set {
			FScope = value;
		}
	}
	public TElMemoryCertStorage ServerCerts { 
		get {
			return FServerCerts;
		}
		set {
			SetServerCerts(value);
		}
	}
	public TSBSSLPredefinedConfiguration ServerConfiguration { 
		get {
			return FServerConfiguration;
		}
		set {
			FServerConfiguration = value;
		}
	}
	/// <summary>
	/// Reading returns the SSL server default while no value has been set, that is while it is 0.
	/// </summary>
	public short ServerVersions { 
		get {
			return GetServerVersions();
		}
		set {
			FServerVersions = value;
		}
	}
	public String State { 
		get {
			return FState;
		}
		set {
			FState = value;
		}
	}
	public TElStringList SuccessResponse { 
		get {
			return FSuccessResponse;
		}
		set {
			SetSuccessResponse(value);
		}
	}
	/// <summary>
	/// Non-positive assignments are ignored by SetTimeout.
	/// </summary>
	public int Timeout { 
		get {
			return FTimeout;
		}
		set {
			SetTimeout(value);
		}
	}
	public String TokenURL { 
		get {
			return FTokenURL;
		}
		set {
			FTokenURL = value;
		}
	}
	public String Username { 
		get {
			return FUsername;
		}
		set {
			FUsername = value;
		}
	}
	/// <summary>
	/// Handlers are combined, so with several attached, each one is invoked with the same URL.
	/// </summary>
	public event TSBSimpleOAuth2LaunchBrowserEvent OnLaunchBrowser {
		add {
			FOnLaunchBrowser = (TSBSimpleOAuth2LaunchBrowserEvent)Delegate.Combine(FOnLaunchBrowser, value);
		}
		remove {
			FOnLaunchBrowser = (TSBSimpleOAuth2LaunchBrowserEvent)Delegate.Remove(FOnLaunchBrowser, value);
		}
	}
	/// <summary>
	/// Every attached handler receives the same Stop reference; the value left after the last one
	/// decides whether waiting stops.
	/// </summary>
	public event TSBSimpleOAuth2WaitEvent OnWait {
		add {
			FOnWait = (TSBSimpleOAuth2WaitEvent)Delegate.Combine(FOnWait, value);
		}
		remove {
			FOnWait = (TSBSimpleOAuth2WaitEvent)Delegate.Remove(FOnWait, value);
		}
	}
}
}
