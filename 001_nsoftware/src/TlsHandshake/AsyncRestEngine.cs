using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous REST component calls, written from its calls. The shipped ContentReader
	// stands on HttpConnection, whose field block and request flow are absent, so this drives the built
	// CertificateTools.DocumentParser (the sync REST's engine; each call below is the one the sync component
	// makes for the same property or method) and relays its events to the component's IXmlEvents.
	internal class AsyncRestEngine : LicenseChecker, CertificateTools.IXmlEvents {
		private readonly IXmlEvents component;
		private readonly CertificateTools.DocumentParser rest;

		internal AsyncRestEngine(object owner, object context) : base(owner) {
			component = owner as IXmlEvents;
			rest = new CertificateTools.DocumentParser(this, context);
		}

		public new void SetProductName(string value) { rest.SetProductName(value); }
		public new void SetBuildNumber(string value) { rest.SetBuildNumber(value); }
		public new string GetCharset() { return rest.GetCharset(); }
		public new object GetSyncRoot() { return rest.GetSyncRoot(); }
		public new void SetSyncRoot(object value) { rest.SetSyncRoot(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public void SetLastErrorAndCode(MailException error) { rest.SetEventError(new CertificateTools.NativeException(error, error.GetErrorCode(), error.Message)); }

		public string GetContentEncoding() { return rest.GetAccept(); }
		public void SetContentEncoding(string value) { Run(() => rest.SetAccept(value)); }
		public string GetAuthorizationHeader() { return rest.GetAuthorization(); }
		public void SetAuthorization(string value) { Run(() => rest.SetAuthorization(value)); }
		public int GetAuthScheme() { return rest.GetAuthScheme(); }
		public void SetAuthScheme(int value) { Run(() => rest.SetAuthScheme(value)); }
		public bool IsEmpty() { return rest.HasChildren(); }
		public void SetOptionFlag(bool value) { Run(() => rest.SetNamespaceAware(value)); }
		public bool IsHttp2Available() { return rest.IsOpen(); }
		public string GetUserAgent2() { return rest.GetContentType(); }
		public void SetUserAgent(string value) { Run(() => rest.SetContentType(value)); }
		public Asn1Support.ObjectList GetCookies() { return rest.GetCookies(); }
		public CertificateTools.FirewallSettings GetFirewall() { return rest.GetFirewall(); }
		public void SetFirewall(CertificateTools.FirewallSettings value) { Run(() => rest.SetFirewall(value)); }
		public int GetRedirectMode() { return rest.GetFollowRedirects(); }
		public void SetRedirectMode(int value) { Run(() => rest.SetFollowRedirects(value)); }
		public string GetRequestMethod() { return rest.GetFrom(); }
		public void SetRequestMethod(string value) { Run(() => rest.SetFrom(value)); }
		public string GetVerb() { return rest.GetRequestMethod(); }
		public void SetVerb(string value) { Run(() => rest.SetRequestMethod(value)); }
		public bool IsAuthNone() { return rest.IsIdle(); }
		public string GetAcceptLanguage() { return rest.GetIfModifiedSince(); }
		public void SetAcceptLanguage(string value) { Run(() => rest.SetIfModifiedSince(value)); }
		public string GetLocalFile() { return rest.GetLocalFile(); }
		public void SetLocalFile(string value) { Run(() => rest.SetLocalFile(value)); }
		public string GetLocalHost() { return rest.GetLocalHost(); }
		public void SetLocalHost(string value) { Run(() => rest.SetLocalHost(value)); }
		public Asn1Support.ObjectList GetNodes() { return rest.GetNodes(); }
		public string GetCookieValue() { return rest.GetOtherHeaders(); }
		public void SetCookieValue(string value) { Run(() => rest.SetOtherHeaders(value)); }
		// The component's ParsedHeaders wraps each item as a Header over a Directive.
		public System.Collections.ArrayList GetHeaders() {
			System.Collections.ArrayList headers = new System.Collections.ArrayList();
			foreach (CertificateTools.Header2 h in rest.GetRequestHeaders()) headers.Add(new Directive(h.GetHeaderName(), h.GetHeaderValue()));
			return headers;
		}
		public string GetPassword() { return rest.GetPassword(); }
		public void SetPassword(string value) { Run(() => rest.SetPassword(value)); }
		public byte[] GetBody() { return rest.GetPostData(); }
		public void SetBody(byte[] value) { Run(() => rest.SetPostData(value)); }
		public CertificateTools.ProxyConfiguration GetProxyState() { return rest.GetProxySettings(); }
		public void SetProxyState(CertificateTools.ProxyConfiguration value) { Run(() => rest.SetProxySettings(value)); }
		public string GetReferrer() { return rest.GetReferer(); }
		public void SetReferrer(string value) { Run(() => rest.SetReferer(value)); }
		public CertificateTools.Certificate2 GetSSLAcceptServerCert() { return rest.GetSSLAcceptServerCert(); }
		public void SetSSLAcceptServerCert(CertificateTools.Certificate2 value) { Run(() => rest.SetSSLAcceptServerCert(value)); }
		public CertificateTools.Certificate2 GetSSLCert() { return rest.GetSSLCert(); }
		public void SetSSLCert(CertificateTools.Certificate2 value) { Run(() => rest.SetSSLCert(value)); }
		public int GetSSLProvider() { return rest.GetSSLProvider(); }
		public void SetSSLProvider(int value) { Run(() => rest.SetSSLProvider(value)); }
		public CertificateTools.Certificate2 GetSSLServerCert() { return rest.GetSSLServerCert(); }
		public string GetStatusLine() { return rest.GetStatusLine(); }
		public int GetTimeout() { return rest.GetTimeout(); }
		public void SetTimeout(int value) { Run(() => rest.SetTimeout(value)); }
		public byte[] GetRequestBody() { return rest.GetResponseBody(); }
		public long GetRangeOffset() { return rest.GetTransferredDataLimit(); }
		public void SetRangeOffset(long value) { Run(() => rest.SetTransferredDataLimit(value)); }
		public string GetRawData() { return rest.GetTransferredHeaders(); }
		public string GetCurrentUrl() { return rest.GetUrl(); }
		public void NavigateTo(string value) { Run(() => rest.SetUrl(value)); }
		public string GetUsername() { return rest.GetUsername(); }
		public void SetUsername(string value) { Run(() => rest.SetUsername(value)); }
		public bool IsComplete() { return rest.IsAtEnd(); }
		public void SetComplete(bool value) { Run(() => rest.SetValidation(value)); }
		public Asn1Support.ObjectList GetAttributeNodes() { return Run(() => rest.GetChildNodes()); }
		public Asn1Support.ObjectList GetElements() { return Run(() => rest.GetAttributes()); }
		public string GetLocalName() { return Run(() => rest.GetText()); }
		public string GetPendingText() { return rest.GetFilter(); }
		public void SetPendingText(string value) { Run(() => rest.SetFilter(value)); }
		public string GetRawText() { return Run(() => rest.GetCurrentTag()); }
		public string GetValue() { return Run(() => rest.GetName()); }
		public string GetFileName() { return Run(() => rest.GetLocalName()); }
		public void WriteContent(string value) { Run(() => rest.SetValue(value)); }
		public string GetPrefix() { return Run(() => rest.GetNamespace()); }
		public string GetTail() { return Run(() => rest.GetSystemId()); }
		public string GetError() { return Run(() => rest.GetErrorText()); }

		public override async Task<string> ConfigAsync(string text) { return Run(() => rest.Config(text)); }
		public async Task SetCookieAsync(string name, string value) { Run(() => rest.AddCookie(name, value)); }
		public async Task<string> ReadTextAsync(string name) { return Run(() => rest.GetXmlValue(name)); }
		public async Task SendRequestAsync(string url) { Run(() => rest.Delete(url)); }
		public async Task DoEventsAsync() { Run(() => rest.DoEvents()); }
		public async Task FetchAsync(string url) { Run(() => rest.Get(url)); }
		public async Task<bool> IsValidAsync(string path) { return Run(() => rest.HasElement(path)); }
		public async Task CloseAsync2() { Run(() => rest.CancelRequest()); }
		public async Task HeadAsync(string url) { Run(() => rest.Patch(url)); }
		public async Task PutAsync(string url) { Run(() => rest.Post(url)); }
		public async Task DeleteAsync(string url) { Run(() => rest.Put(url)); }
		public async Task OptionsAsync(string url) { Run(() => rest.Query(url)); }
		public async Task InterruptAsync() { Run(() => rest.Reset()); }
		public async Task<bool> HasEntryAsync(string path) { return Run(() => rest.HasAttribute(path)); }
		public override void Dispose(bool disposing) { rest.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireConnected(int statusCode, string description) { Relay(component?.FireConnected(statusCode, description, Token)); }
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireDisconnected(int statusCode, string description) { Relay(component?.FireDisconnected(statusCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireRedirect(string location, bool[] accept) { Relay(component?.FireRedirect(location, accept, Token)); }
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { Relay(component?.FireSetCookie(name, value, expires, domain, path, secure, Token)); }
		public void FireStatus(string HTTPVersion, int statusCode, string description) { Relay(component?.FireStatus(HTTPVersion, statusCode, description, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireCharacters(string text) { Relay(component?.FireCharacters(text, Token)); }
		public void FireComment(string text) { Relay(component?.FireComment(text, Token)); }
		public void FireEndElement(string nameSpace, string element, string QName, bool isEmpty) { Relay(component?.FireEndElement(nameSpace, element, QName, isEmpty, Token)); }
		public void FireEndPrefixMapping(string prefix) { Relay(component?.FireEndPrefixMapping(prefix, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireEvalEntity(string entity, string[] value) { Relay(component?.FireEvalEntity(entity, value, Token)); }
		public void FireIgnorableWhitespace(string text) { Relay(component?.FireIgnorableWhitespace(text, Token)); }
		public void FireMeta(string text) { Relay(component?.FireMeta(text, Token)); }
		public void FirePI(string text) { Relay(component?.FirePI(text, Token)); }
		public void FireSpecialSection(string sectionId, string text) { Relay(component?.FireSpecialSection(sectionId, text, Token)); }
		public void FireStartElement(string nameSpace, string element, string QName, bool isEmpty) { Relay(component?.FireStartElement(nameSpace, element, QName, isEmpty, Token)); }
		public void FireStartPrefixMapping(string prefix, string URI) { Relay(component?.FireStartPrefixMapping(prefix, URI, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, text, Token)); }
		public void FireSSLStatus(string message) { Relay(component?.FireSSLStatus(message, Token)); }
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component?.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
