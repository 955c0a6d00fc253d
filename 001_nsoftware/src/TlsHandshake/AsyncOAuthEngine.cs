using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous OAuth component calls, written from its calls. The shipped engine stands on
	// HttpConnection, whose field block and request flow are absent, so this drives the built
	// CertificateTools.OAuthClient (the sync OAuth's engine; each call below is the one the sync component makes for the same
	// property or method) and relays its events to the component's IHttpEvents.
	internal class AsyncOAuthEngine : AsyncHttpEngineBase<CertificateTools.OAuthClient, IHttpEvents>, CertificateTools.IBrowserEventListener {
		internal AsyncOAuthEngine(object owner, object context) : base(owner, context, (listener, syncRoot) => new CertificateTools.OAuthClient(listener, syncRoot)) { }

		// An exception of an event handler ends the running call, as in the sync engine.
		public void SetHandlerError(MailException error) { PassEventError(error); }

		public string GetAuthorizationCode() { return eng.GetAccessToken(); }
		public void SetAuthorizationCode(string value) { Run(() => eng.SetAccessToken(value)); }
		public int GetPollIntervalMs() { return eng.GetExpiresIn(); }
		public string GetUserName() { return eng.GetAuthorizationCode(); }
		public void SetUserName(string value) { Run(() => eng.SetAuthorizationCode(value)); }
		public string GetScope() { return eng.GetScope(); }
		public void SetScope(string value) { Run(() => eng.SetScope(value)); }
		public string GetClientId() { return eng.GetClientId(); }
		public void SetClientId(string value) { Run(() => eng.SetClientId(value)); }
		public int GetGrantType() { return eng.GetGrantType(); }
		public void SetGrantType(int value) { Run(() => eng.SetGrantType(value)); }
		public string GetClientSecret() { return eng.GetClientSecret(); }
		public void SetClientSecret(string value) { Run(() => eng.SetClientSecret(value)); }
		public int GetAuthState2() { return eng.GetAuthFlow(); }
		public void SetAuthState(int value) { Run(() => eng.SetAuthFlow(value)); }
		public Asn1Support.ObjectList GetExtraParameters() { return eng.GetParameters(); }
		public string GetServerAuthUrl() { return eng.GetRefreshToken(); }
		public void SetServerAuthUrl(string value) { Run(() => eng.SetRefreshToken(value)); }
		public string GetServerTokenUrl() { return eng.GetRedirectUri(); }
		public void SetServerTokenUrl(string value) { Run(() => eng.SetRedirectUri(value)); }
		public string GetAuthorizationUri() { return eng.GetServerAuthUrl(); }
		public void SetAuthorizationUri(string value) { Run(() => eng.SetServerAuthUrl(value)); }
		public string GetTokenUri() { return eng.GetServerTokenUrl(); }
		public void SetTokenUri(string value) { Run(() => eng.SetServerTokenUrl(value)); }
		public CertificateTools.Certificate2 GetAcceptedServerCert() { return eng.GetAcceptedServerCert(); }
		public void SetAcceptedServerCert(CertificateTools.Certificate2 value) { Run(() => eng.SetAcceptedServerCert(value)); }
		public bool IsResponseTypeSet() { return eng.IsPkceEnabled(); }
		public void SetResponseType(bool value) { Run(() => eng.SetPkceEnabled(value)); }
		public int GetFlowState() { return eng.GetWebServerPort(); }
		public void SetFlowState(int value) { Run(() => eng.SetWebServerPort(value)); }
		public CertificateTools.Certificate2 GetServiceAccountKey() { return eng.GetCertificate(); }
		public void SetServiceAccountKey(CertificateTools.Certificate2 value) { Run(() => eng.SetCertificate(value)); }
		public bool IsFlowActive() { return eng.IsSecureWebServer(); }
		public void SetFlowActive(bool value) { Run(() => eng.SetSecureWebServer(value)); }

		public async Task SetParameterAsync(string name, string value) { Run(() => eng.SetParameter(name, value)); }
		public override async Task<string> ConfigAsync(string text) { return Run(() => eng.Configure(text)); }
		public async Task<string> GetTokenAsync() { return Run(() => eng.AcquireToken()); }
		public async Task<string> GetSecretAsync() { return Run(() => eng.BuildAuthorizationUrl()); }
		public async Task<string> GetParameterAsync(string name) { return Run(() => eng.GetParameter(name)); }
		public async Task BeginLoginAsync() { Run(() => eng.UseLocalRedirect()); }
		public async Task CompleteLoginAsync() { Run(() => eng.StopWebServer()); }

		public void FireConnected(int statusCode, string description) { Relay(component?.FireConnected(statusCode, description, Token)); }
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireDisconnected(int statusCode, string description) { Relay(component?.FireDisconnected(statusCode, description, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireLaunchBrowser(string[] URL, string[] command) { Relay(component?.FireLaunchBrowser(URL, command, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireRedirect(string location, bool[] accept) { Relay(component?.FireRedirect(location, accept, Token)); }
		public void FireReturnURL(string URLPath, string queryString, string[] responseHeaders, string[] responseBody) { Relay(component?.FireReturnURL(URLPath, queryString, responseHeaders, responseBody, Token)); }
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { Relay(component?.FireSetCookie(name, value, expires, domain, path, secure, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireStatus(string HTTPVersion, int statusCode, string description) { Relay(component?.FireStatus(HTTPVersion, statusCode, description, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, text, Token)); }
	}
}
