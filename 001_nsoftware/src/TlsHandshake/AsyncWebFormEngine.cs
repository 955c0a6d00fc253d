using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous WebForm component calls, written from its calls. The shipped engine stands on
	// HttpConnection, whose field block and request flow are absent, so this drives the built
	// CertificateTools.FormRequest (the sync WebForm's engine; each call below is the one the sync component makes for the same
	// property or method) and relays its events to the component's IHttpBaseEvents.
	internal class AsyncWebFormEngine : AsyncHttpEngineBase<CertificateTools.FormRequest, IHttpBaseEvents>, CertificateTools.IHttpRequestEventListener {
		internal AsyncWebFormEngine(object owner, object context) : base(owner, context, (listener, syncRoot) => new CertificateTools.FormRequest(listener, syncRoot)) { }

		// An exception of an event handler ends the running call, as in the sync engine.
		public void SetEventError(MailException error) { PassEventError(error); }

		public int GetEncodingMode() { return eng.GetEncodingType(); }
		public void SetEncodingMode(int value) { Run(() => eng.SetEncodingType(value)); }
		public Asn1Support.ObjectList GetFormVars() { return eng.GetFormVariables(); }

		public async Task AddFormVarAsync(string name, string value) { Run(() => eng.AddFormVariable(name, value)); }
		public override async Task<string> ConfigAsync(string text) { return Run(() => eng.Config(text)); }
		public async Task UseMultipartAsync() { Run(() => eng.Send()); }
		public async Task SetBoundaryAsync(string url) { Run(() => eng.SendToUrl(url)); }

		public void FireConnected(int statusCode, string description) { Relay(component?.FireConnected(statusCode, description, Token)); }
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { Relay(component?.FireConnectionStatus(connectionEvent, statusCode, description, Token)); }
		public void FireDisconnected(int statusCode, string description) { Relay(component?.FireDisconnected(statusCode, description, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireRedirect(string location, bool[] accept) { Relay(component?.FireRedirect(location, accept, Token)); }
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) { Relay(component?.FireSetCookie(name, value, expires, domain, path, secure, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireStatus(string HTTPVersion, int statusCode, string description) { Relay(component?.FireStatus(HTTPVersion, statusCode, description, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, text, Token)); }
	}
}
