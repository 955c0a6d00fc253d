using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous WebDAV component calls, written from its calls. The shipped engine stands on
	// HttpConnection, whose field block and request flow are absent, so this drives the built
	// CertificateTools.DavClient (the sync WebDAV's engine; each call below is the one the sync component makes for the same
	// property or method) and relays its events to the component's IWebDavEvents.
	internal class AsyncWebDavEngine : AsyncHttpEngineBase<CertificateTools.DavClient, IWebDavEvents>, CertificateTools.IWebDavEventListener {
		internal AsyncWebDavEngine(object owner, object context) : base(owner, context, (listener, syncRoot) => new CertificateTools.DavClient(listener, syncRoot)) { }

		// An exception of an event handler ends the running call, as in the sync engine.
		public void SetEventError(MailException error) { PassEventError(error); }

		public int GetDepth() { return eng.GetDepth(); }
		public void SetDepth(int value) { Run(() => eng.SetDepth(value)); }
		public String GetRequestBody2() { return eng.GetContentType3(); }
		public void SetRequestBody(string value) { Run(() => eng.SetContentType3(value)); }
		public string GetLockOwner() { return eng.GetLockOwner(); }
		public void SetLockOwner(String value) { Run(() => eng.SetLockOwner(value)); }
		public string GetLockScope() { return eng.GetLockScope(); }
		public void SetLockScope(string value) { Run(() => eng.SetLockScope(value)); }
		public int GetLockTimeout() { return eng.GetLockTimeoutSeconds(); }
		public void SetLockTimeout(int value) { Run(() => eng.SetLockTimeout(value)); }
		public string GetLockToken() { return eng.GetLockToken(); }
		public void SetLockToken(String value) { Run(() => eng.SetLockToken(value)); }
		public string GetLockType() { return eng.GetLockType(); }
		public void SetLockType(string value) { Run(() => eng.SetLockType(value)); }
		public Asn1Support.ObjectList GetXmlNamespaces() { return eng.GetNamespaces(); }
		public Asn1Support.ObjectList GetPropertyList() { return eng.GetProperties(); }
		public byte[] GetContent() { return eng.GetContentBytes(); }
		public void SetContent(byte[] value) { Run(() => eng.SetContentBytes(value)); }
		public Asn1Support.ObjectList GetResourceList() { return eng.GetResources(); }

		public async Task AddNamespaceAsync(String e, String o) { Run(() => eng.AddNamespacePrefix(e, o)); }
		public async Task<bool> ExistsAsync(String e) { return Run(() => eng.Exists(e)); }
		public override async Task<string> ConfigAsync(string text) { return Run(() => eng.Config(text)); }
		public async Task CopyAsync(String e, String o) { Run(() => eng.CopyResource(e, o)); }
		public async Task DeleteAsync2(String e) { Run(() => eng.DeleteResource(e)); }
		public async Task FindPropertiesAsync(String e) { Run(() => eng.PropFindAll(e)); }
		public async Task GetPropertyNamesAsync(string e) { Run(() => eng.PropFindNames(e)); }
		public async Task<string> GetPropertyValueAsync(string e) { return Run(() => eng.GetPropertyValueByName(e)); }
		public async Task GetAsync(string e) { Run(() => eng.GetFile(e)); }
		public async Task LoadResourcesAsync(String e) { Run(() => eng.PropFindSelected(e)); }
		public async Task LockAsync(String e) { Run(() => eng.Lock(e)); }
		public async Task MakeCollectionAsync(string e) { Run(() => eng.MakeCollection(e)); }
		public async Task MoveAsync(String e, String o) { Run(() => eng.MoveResource(e, o)); }
		public async Task PatchPropertiesAsync(string e) { Run(() => eng.PropPatch(e)); }
		public async Task PostAsync2(String e) { Run(() => eng.PutFile(e)); }
		public async Task PutAsync2(String e) { Run(() => eng.PostFile(e)); }
		public async Task ExecuteAsync2(String e, String o, String @as) { Run(() => eng.SendRequest(e, o, @as)); }
		public async Task OnLogAsync(Common.StreamAdapter e) { Run(() => eng.SetDownloadStream(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(e)))); }
		public async Task SetPropertyAsync(String e, String o) { Run(() => eng.SetPropertyValue(e, o)); }
		public async Task HandleRedirectAsync(Common.StreamAdapter e) { Run(() => eng.SetUploadStream(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(e)))); }
		public async Task UnlockAsync(string e) { Run(() => eng.Unlock(e)); }

		public void FireConnected(int statusCode, string description) { Relay(component?.FireConnected(statusCode, description, Token)); }
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireDirList(string resourceURI, string displayName, string contentLanguage, long contentLength, string contentType, string lastModified) { Relay(component?.FireDirList(resourceURI, displayName, contentLanguage, contentLength, contentType, lastModified, Token)); }
		public void FireDisconnected(int statusCode, string description) { Relay(component?.FireDisconnected(statusCode, description, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireRedirect(string location, bool[] accept) { Relay(component?.FireRedirect(location, accept, Token)); }
		public void FireResourceProperties(string resourceURI, string resourceProperties) { Relay(component?.FireResourceProperties(resourceURI, resourceProperties, Token)); }
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { Relay(component?.FireSetCookie(name, value, expires, domain, path, secure, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireStatus(string HTTPVersion, int statusCode, string description) { Relay(component?.FireStatus(HTTPVersion, statusCode, description, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, text, Token)); }
	}
}
