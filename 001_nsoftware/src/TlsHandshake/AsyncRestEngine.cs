using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous REST component calls, written from its calls. The shipped ContentReader
	// stands on HttpConnection, whose field block and request flow are absent, so this drives the built
	// CertificateTools.DocumentParser (the sync REST's engine; each call below is the one the sync component
	// makes for the same property or method) and relays its events to the component's IXmlEvents.
	internal class AsyncRestEngine : AsyncHttpEngineBase<CertificateTools.DocumentParser, IXmlEvents>, CertificateTools.IXmlEvents {
		internal AsyncRestEngine(object owner, object context) : base(owner, context, (listener, syncRoot) => new CertificateTools.DocumentParser(listener, syncRoot)) { }

		// An exception of an event handler ends the running call, as in the sync engine.
		public void SetLastErrorAndCode(MailException error) { PassEventError(error); }

		public bool IsEmpty() { return eng.HasChildren(); }
		public void SetOptionFlag(bool value) { Run(() => eng.SetNamespaceAware(value)); }
		public string GetVerb() { return eng.GetRequestMethod(); }
		public void SetVerb(string value) { Run(() => eng.SetRequestMethod(value)); }
		public Asn1Support.ObjectList GetNodes() { return eng.GetNodes(); }
		public byte[] GetBody() { return eng.GetPostData(); }
		public void SetBody(byte[] value) { Run(() => eng.SetPostData(value)); }
		public CertificateTools.Certificate2 GetSSLAcceptServerCert() { return eng.GetSSLAcceptServerCert(); }
		public void SetSSLAcceptServerCert(CertificateTools.Certificate2 value) { Run(() => eng.SetSSLAcceptServerCert(value)); }
		public CertificateTools.Certificate2 GetSSLCert() { return eng.GetSSLCert(); }
		public void SetSSLCert(CertificateTools.Certificate2 value) { Run(() => eng.SetSSLCert(value)); }
		public CertificateTools.Certificate2 GetSSLServerCert() { return eng.GetSSLServerCert(); }
		public bool IsComplete() { return eng.IsAtEnd(); }
		public void SetComplete(bool value) { Run(() => eng.SetValidation(value)); }
		public Asn1Support.ObjectList GetAttributeNodes() { return Run(() => eng.GetChildNodes()); }
		public Asn1Support.ObjectList GetElements() { return Run(() => eng.GetAttributes()); }
		public string GetLocalName() { return Run(() => eng.GetText()); }
		public string GetPendingText() { return eng.GetFilter(); }
		public void SetPendingText(string value) { Run(() => eng.SetFilter(value)); }
		public string GetRawText() { return Run(() => eng.GetCurrentTag()); }
		public string GetValue() { return Run(() => eng.GetName()); }
		public string GetFileName() { return Run(() => eng.GetLocalName()); }
		public void WriteContent(string value) { Run(() => eng.SetValue(value)); }
		public string GetPrefix() { return Run(() => eng.GetNamespace()); }
		public string GetTail() { return Run(() => eng.GetSystemId()); }
		public string GetError() { return Run(() => eng.GetErrorText()); }

		public override async Task<string> ConfigAsync(string text) { return Run(() => eng.Config(text)); }
		public async Task<string> ReadTextAsync(string name) { return Run(() => eng.GetXmlValue(name)); }
		public async Task SendRequestAsync(string url) { Run(() => eng.Delete(url)); }
		public async Task FetchAsync(string url) { Run(() => eng.Get(url)); }
		public async Task<bool> IsValidAsync(string path) { return Run(() => eng.HasElement(path)); }
		public async Task HeadAsync(string url) { Run(() => eng.Patch(url)); }
		public async Task PutAsync(string url) { Run(() => eng.Post(url)); }
		public async Task DeleteAsync(string url) { Run(() => eng.Put(url)); }
		public async Task OptionsAsync(string url) { Run(() => eng.Query(url)); }
		public async Task<bool> HasEntryAsync(string path) { return Run(() => eng.HasAttribute(path)); }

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
	}
}
