using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous JSON component calls, written from its calls. They are the sync JSON
	// component's (XPath/XText/XChildren, InsertProperty, PutName, SetValue, Remove …), which the
	// shipped DnsJsonResponse does not have, so this drives the built CertificateTools.JsonEngine and
	// relays its document events to the component's IJsonEventHost.
	internal class AsyncJsonEngine : LicenseChecker, CertificateTools.IXmlContentHandler {
		private readonly IJsonEventHost component;
		private readonly CertificateTools.JsonEngine json;

		internal AsyncJsonEngine(object owner, object context) : base(owner) {
			component = owner as IJsonEventHost;
			json = new CertificateTools.JsonEngine(this, context);
		}

		public new string GetCharset() { return json.GetCharset(); }
		public bool GetBuildDOM() { return json.GetBuildDOM(); }
		public void SetBuildDOM(bool value) { json.SetBuildDOM(value); }
		public string GetInputData() { return json.GetInputData(); }
		public void SetInputData(string value) { json.SetInputData(value); }
		public string GetInputFile() { return json.GetInputFile(); }
		public void SetInputFile(string value) { json.SetInputFile(value); }
		public string GetOutputData() { return json.GetOutputData(); }
		public void SetOutputData(string value) { json.SetOutputData(value); }
		public string GetOutputFile() { return json.GetOutputFile(); }
		public void SetOutputFile(string value) { json.SetOutputFile(value); }
		public bool GetOverwrite() { return json.GetOverwrite(); }
		public void SetOverwrite(bool value) { json.SetOverwrite(value); }
		public bool GetValidate() { return json.GetValidate(); }
		public void SetValidate(bool value) { json.SetValidate(value); }
		public string GetXErrorPath() { return json.GetXErrorPath(); }
		public void SetXErrorPath(string value) { json.SetXErrorPath(value); }
		public string GetXPath() { return Run(() => json.GetXPath()); }
		public void SetXPath(string value) { Run(() => json.SetXPath(value)); }
		public string GetXElement() { return Run(() => json.GetXElement()); }
		public void SetXElement(string value) { Run(() => json.SetXElement(value)); }
		public int GetXElementType() { return Run(() => json.GetXElementType()); }
		public string GetXText() { return Run(() => json.GetXText()); }
		public void SetXText(string value) { Run(() => json.SetXText(value)); }
		public string GetXParent() { return Run(() => json.GetXParent()); }
		public string GetXSubTree() { return Run(() => json.GetXSubTree()); }
		public Asn1Support.ObjectList GetXChildren() { return Run(() => json.GetXChildren()); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public new void ReportError(MailException error) { json.SetEventError(new CertificateTools.NativeException(error, error.GetErrorCode(), error.Message)); }

		public async Task ParseAsync() { Run(() => json.Parse()); }
		public async Task ResetAsync() { json.Reset(); }
		public async Task FlushAsync() { Run(() => json.Flush()); }
		public async Task SaveAsync() { Run(() => json.Save()); }
		public async Task<bool> HasXPathAsync(string path) { return json.HasXPath(path); }
		public async Task<bool> TryXPathAsync(string path) { return json.TryXPath(path); }
		public async Task InsertPropertyAsync(string name, string value, int valueType, int position) { Run(() => json.InsertProperty(name, value, valueType, position)); }
		public async Task InsertValueAsync(string value, int valueType, int position) { Run(() => json.InsertValue(value, valueType, position)); }
		public async Task RemoveAsync() { Run(() => json.Remove()); }
		public async Task SetNameAsync(string name) { Run(() => json.SetName(name)); }
		public async Task SetValueAsync(string value, int valueType) { Run(() => json.SetValue(value, valueType)); }
		public async Task StartObjectAsync() { Run(() => json.StartObject()); }
		public async Task EndObjectAsync() { Run(() => json.EndObject()); }
		public async Task StartArrayAsync() { Run(() => json.StartArray()); }
		public async Task EndArrayAsync() { Run(() => json.EndArray()); }
		public async Task PutNameAsync(string name) { Run(() => json.PutName(name)); }
		public async Task PutPropertyAsync(string name, string value, int valueType) { Run(() => json.PutProperty(name, value, valueType)); }
		public async Task PutValueAsync(string value, int valueType) { Run(() => json.PutValue(value, valueType)); }
		public async Task PutRawAsync(string text) { Run(() => json.PutRaw(text)); }
		public async Task SetInputStreamAsync(Common.StreamAdapter stream) {
			json.SetInputStream(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream)));
		}
		public async Task SetOutputStreamAsync(Common.StreamAdapter stream) {
			json.SetOutputStream(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream)));
		}
		protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry) { return Run(() => json.Config(entry.IsFlag() ? entry.GetKey() : entry.GetKey() + "=" + entry.GetRawValue())); }
		public override void Dispose(bool disposing) { json.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireCharacters(string text) { Relay(component?.FireCharacters(text, Token)); }
		public void FireEndElement(string element) { Relay(component?.FireEndElement(element, Token)); }
		public void FireIgnorableWhitespace(string text) { Relay(component?.FireIgnorableWhitespace(text, Token)); }
		public void FireStartElement(string element) { Relay(component?.FireStartElement(element, Token)); }
		public void FireJSON(string text) { Relay(component?.FireJSON(text, Token)); }
		public void FireStartDocument() { Relay(component?.FireStartDocument(Token)); }
		public void FireEndDocument() { Relay(component?.FireEndDocument(Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
