using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous RSS component calls, written from its calls. The shipped RssFeed stands on
	// HttpConnection, whose field block and request flow are absent, so this drives the built
	// CertificateTools.RssFeed (the same job over HttpClient2; the HTTP properties make the calls the other
	// HttpClient2 components make for them) and relays its events to the component's IOpmlEvents.
	internal class AsyncRssEngine : AsyncHttpEngineBase<CertificateTools.RssFeed, IOpmlEvents>, CertificateTools.IOpmlEvents {
		internal AsyncRssEngine(object owner, object context) : base(owner, context, (listener, syncRoot) => new CertificateTools.RssFeed(listener, syncRoot)) { }

		// An exception of an event handler ends the running call, as in the other HttpClient2 components.
		public void SetEventError(MailException error) { PassEventError(error); }

		public CertificateTools.RssChannel GetChannel() { return eng.GetChannel(); }
		public void SetChannel(CertificateTools.RssChannel value) { Run(() => eng.SetChannel(value)); }
		public Asn1Support.ObjectList GetItems() { return eng.GetItems(); }
		public Asn1Support.ObjectList GetNamespaces() { return eng.GetNamespaces(); }
		public string GetContentText() { return Run(() => eng.ToXmlString()); }
		public void SetContent(string value) { Run(() => eng.LoadFromString(value)); }
		public int GetRssVersion() { return eng.GetVersion(); }
		public void SetRssVersion(int value) { Run(() => eng.SetVersion(value)); }

		public async Task AddItemAsync(string title, string description, string link) { Run(() => eng.AddItemFields(title, link, description)); }
		public async Task AddPropertyAsync(string prefix, string namespaceURI) { Run(() => eng.AddNamespace(prefix, namespaceURI)); }
		public override async Task<string> ConfigAsync(string text) { return Run(() => eng.Config(text)); }
		public async Task LoadFeedAsync(string url) { Run(() => eng.LoadAndValidate(url)); }
		public async Task<string> GetPropertyAsync(string name) { return Run(() => eng.ReadProperty(name)); }
		public async Task LoadFileBytesAsync(string url) { Run(() => eng.LoadFromText(url)); }
		public async Task<string> ConvertTextAsync(string attrName) { return Run(() => eng.ReadContextValue(attrName)); }
		public async Task DeleteAsync(string url) { Run(() => eng.Put(url)); }
		public async Task LoadFileAsync(string fileName) { Run(() => eng.LoadFile(fileName)); }
		public async Task ImportTranscodedAsync(string opmlFile) { Run(() => eng.WriteContextValue(opmlFile)); }
		public async Task SetPropertyAsync(string name, string value) { Run(() => eng.WriteProperty(name, value)); }
		public async Task SaveFileAsync(string fileName) { Run(() => eng.SaveFile(fileName)); }

		public void FireConnected(int statusCode, string description) { Relay(component?.FireConnected(statusCode, description, Token)); }
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireDisconnected(int statusCode, string description) { Relay(component?.FireDisconnected(statusCode, description, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireOPMLHeader(string field, string value) { Relay(component?.FireOPMLHeader(field, value, Token)); }
		public void FireOPMLOutline(int level, string text, string typeName, string title, string URL, string XMLURL, string HTMLURL, string created, string description, string otherAttrs) { Relay(component?.FireOPMLOutline(level, text, typeName, title, URL, XMLURL, HTMLURL, created, description, otherAttrs, Token)); }
		public void FireRedirect(string location, bool[] accept) { Relay(component?.FireRedirect(location, accept, Token)); }
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { Relay(component?.FireSetCookie(name, value, expires, domain, path, secure, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireStatus(string HTTPVersion, int statusCode, string description) { Relay(component?.FireStatus(HTTPVersion, statusCode, description, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, text, Token)); }
	}
}
