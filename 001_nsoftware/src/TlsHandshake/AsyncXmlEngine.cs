using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous XML component calls, written from its calls. The shipped SerializerFilter
	// stands on DocumentLoader, whose scanning state machine is absent, so this drives the built
	// CertificateTools.XmlEngine (the sync XML's engine; each call below is the one the sync component
	// makes for the same property or method) and relays its document events to EventSink2.
	internal class AsyncXmlEngine : LicenseChecker, CertificateTools.IXmlParserListener {
		private readonly EventSink2 component;
		private readonly CertificateTools.XmlEngine xml;

		internal AsyncXmlEngine(object owner, object context) : base(owner) {
			component = owner as EventSink2;
			xml = new CertificateTools.XmlEngine(this, context);
		}

		public new string GetCharset() { return xml.GetCharset(); }
		public new object GetSyncRoot() { return xml.GetSyncRoot(); }
		public new void SetSyncRoot(object value) { xml.SetSyncRoot(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public void SetEventError(MailException error) { xml.SetEventError(new CertificateTools.NativeException(error, error.GetErrorCode(), error.Message)); }

		// BuildDOM, InputData, InputFile, OutputData, OutputFile, Overwrite, Validate.
		public bool IsInputReady() { return xml.GetBuildDOM(); }
		public void SetInputReady(bool value) { xml.SetBuildDOM(value); }
		public string GetInputText() { return xml.GetInputData(); }
		public void SetInputText(string value) { xml.SetInputData(value); }
		public string GetInputFileName() { return xml.GetInputFile(); }
		public void SetInputFileName(string value) { xml.SetInputFile(value); }
		public string GetOutputContent() { return xml.GetOutputData(); }
		public void SetOutputBuffer(string value) { xml.SetOutputData(value); }
		public string GetOutputFileName() { return xml.GetOutputFile(); }
		public void SetOutputFileName(string value) { xml.SetOutputFile(value); }
		public bool GetOverwriteOutput() { return xml.GetOverwrite(); }
		public void SetOverwriteOutput(bool value) { xml.SetOverwrite(value); }
		public bool GetValidateLessThanSign() { return xml.GetValidate(); }
		public void SetValidateLessThanSign(bool value) { xml.SetValidate(value); }
		// XMLDeclaration, Namespaces, XAttributes, XChildren, XComments.
		public CertificateTools.NativeDeclaration GetDocType() { return xml.GetXMLDeclaration(); }
		public void SetDocType(CertificateTools.NativeDeclaration value) { xml.SetXMLDeclaration(value); }
		public Asn1Support.ObjectList GetFirstItem() { return Run(() => xml.GetNamespaces()); }
		public Asn1Support.ObjectList GetLastItem() { return Run(() => xml.GetXAttributes()); }
		public Asn1Support.ObjectList GetNextItem() { return Run(() => xml.GetXChildren()); }
		public Asn1Support.ObjectList CreateEmptyItem() { return Run(() => xml.GetXComments()); }
		// XElement, XNamespace, XParent, XPath, XPrefix, XSubTree, XText.
		public string GetInputValue() { return Run(() => xml.GetXElement()); }
		public void ValidateCharset(string value) { Run(() => xml.SetXElement(value)); }
		public string GetBaseUri() { return Run(() => xml.GetXNamespace()); }
		public void ValidateEncodingName(string value) { Run(() => xml.SetXNamespace(value)); }
		public string GetLocalName() { return Run(() => xml.GetXParent()); }
		public string GetNamespacePrefix() { return Run(() => xml.GetXPath()); }
		public void SetLocalName(string value) { Run(() => xml.SetXPath(value)); }
		public string GetText() { return Run(() => xml.GetXPrefix()); }
		public void ValidateEncodingValue(string value) { Run(() => xml.SetXPrefix(value)); }
		public string GetNamespaceUri() { return Run(() => xml.GetXSubTree()); }
		public string GetValue() { return Run(() => xml.GetXText()); }
		public void SetValue(string value) { Run(() => xml.SetXText(value)); }

		// Methods.
		public async Task ReadInputAsync() { Run(() => xml.Parse()); }
		public async Task ResetAsync() { Run(() => xml.Reset()); }
		public async Task InterruptAsync() { xml.Interrupt(); }
		public async Task FlushAsync() { Run(() => xml.Flush()); }
		public async Task WriteDocumentAsync() { Run(() => xml.Save()); }
		public async Task<string> LookupValueAsync(string name) { return Run(() => xml.GetAttr(name)); }
		public async Task<bool> HasAttributeAsync(string xpath) { return Run(() => xml.HasXPath(xpath)); }
		public async Task<bool> IsValidNameAsync(string xpath) { return Run(() => xml.TryXPath(xpath)); }
		public async Task WriteDocTypeAsync(string name, string namespaceUri, string value) { Run(() => xml.InsertAttr(name, namespaceUri, value)); }
		public async Task WriteDeclarationAsync(string name, string namespaceUri, string value) { Run(() => xml.SetAttr(name, namespaceUri, value)); }
		public async Task WriteCommentAsync(string name) { Run(() => xml.RemoveAttr(name)); }
		public async Task WriteProcessingInstructionAsync(string name, string namespaceUri, string value) { Run(() => xml.InsertElement(name, namespaceUri, value)); }
		public async Task DisableBufferingAsync() { Run(() => xml.RemoveChildren()); }
		public async Task EnableBufferingAsync() { Run(() => xml.RemoveElement()); }
		public async Task WriteNameAsync(string fileName) { Run(() => xml.LoadDOM(fileName)); }
		public async Task WriteLocalNameAsync(string fileName) { Run(() => xml.SaveDOM(fileName)); }
		public async Task WriteRawAsync(string schema) { Run(() => xml.LoadSchema(schema)); }
		public async Task StartElementAsync(string name, string namespaceUri) { Run(() => xml.StartElement(name, namespaceUri)); }
		public async Task EndDocumentAsync() { Run(() => xml.EndElement()); }
		public async Task WriteAttributeAsync(string name, string namespaceUri, string value) { Run(() => xml.PutAttr(name, namespaceUri, value)); }
		public async Task WriteQualifiedAttributeAsync(string name, string namespaceUri, string value) { Run(() => xml.PutElement(name, namespaceUri, value)); }
		public async Task WriteCDataAsync(string text) { Run(() => xml.PutString(text)); }
		public async Task WriteStringAsync(string text) { Run(() => xml.PutCData(text)); }
		public async Task WriteEntityRefAsync(string text) { Run(() => xml.PutRaw(text)); }
		public async Task WriteTextNodeAsync(string text) { Run(() => xml.PutComment(text)); }
		public async Task SetInputStreamAsync(Common.StreamAdapter stream) { xml.SetInputStream(ToByteStream(stream)); }
		public async Task SetOutputStreamAsync(Common.StreamAdapter stream) { xml.SetOutputStream(ToByteStream(stream)); }
		protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry) {
			return Run(() => xml.Config(entry.IsFlag() ? entry.GetKey() : entry.GetKey() + "=" + entry.GetRawValue()));
		}
		public override void Dispose(bool disposing) { xml.Dispose(); base.Dispose(disposing); }

		private static Asn1Support.ByteStream ToByteStream(Common.StreamAdapter stream) {
			return Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream));
		}
		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireCharacters(string text) { Relay(component?.FireCharacters(text, Token)); }
		public void FireComment(string text) { Relay(component?.FireComment(text, Token)); }
		public void FireEndElement(string nameSpace, string element, string QName, bool isEmpty) { Relay(component?.FireEndElement(nameSpace, element, QName, isEmpty, Token)); }
		public void FireEndPrefixMapping(string prefix) { Relay(component?.FireEndPrefixMapping(prefix, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireEvalEntity(string entity, string[] value) { Relay(component?.FireEvalEntity(entity, value, Token)); }
		public void FireIgnorableWhitespace(string text) { Relay(component?.FireIgnorableWhitespace(text, Token)); }
		public void FireMeta(string text) { Relay(component?.FireMeta(text, Token)); }
		public void FirePI(string text) { Relay(component?.FirePI(text, Token)); }
		public void FireSpecialSection(string sectionId, string text) { Relay(component?.FireSpecialSection(sectionId, text, Token)); }
		public void FireStartElement(string nameSpace, string element, string QName, bool isEmpty) { Relay(component?.FireStartElement(nameSpace, element, QName, isEmpty, Token)); }
		public void FireStartPrefixMapping(string prefix, string URI) { Relay(component?.FireStartPrefixMapping(prefix, URI, Token)); }
		public void FireXML(string text) { Relay(component?.FireXML(text, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
