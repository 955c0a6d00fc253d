using System;
using System.IO;
using System.Text;
using Asn1Support;

namespace CertificateTools {
	// Absent engine of the XML component (and of NavigatorBase's Document/Navigator), written from its
	// callers over the shipped XmlParser: parsing from InputData/InputFile/InputStream with the parser
	// events passed to the owner's IXmlParserListener, DOM navigation by XPath and DOM edits, a
	// streaming writer (StartElement/PutAttr/.../EndElement) to OutputFile/OutputStream/OutputData, and
	// Save/SaveDOM of a built DOM. LoadSchema keeps the schemas and Parse validates the input against
	// them (System.Xml.Schema) when Validate is on.
	internal class XmlEngine : XmlParser {
		private IXmlParserListener listener;
		private string productName = "";
		private string buildNumber = "";
		private string inputData = "";
		private string inputFile = "";
		private Asn1Support.ByteStream inputStream;
		private string outputData = "";
		private string outputFile = "";
		private Asn1Support.ByteStream outputStream;
		private bool overwrite;
		private bool validate = true;
		private int mode;
		private NativeDeclaration declaration = new NativeDeclaration();
		private System.Xml.Schema.XmlSchemaSet schemas;
		// The comments read inside each element of the DOM (the tree itself holds elements only).
		private System.Runtime.CompilerServices.ConditionalWeakTable<ElementNode, Asn1Support.ObjectList> comments = new System.Runtime.CompilerServices.ConditionalWeakTable<ElementNode, Asn1Support.ObjectList>();

		// Writer state: the open elements, whether the last start tag is still open for attributes,
		// and the text written but not yet flushed to the output.
		private System.Collections.Generic.List<string> openTags = new System.Collections.Generic.List<string>();
		private bool tagOpen;
		private bool written;
		private StringBuilder pending = new StringBuilder();
		private Stream outputFileStream;

		public XmlEngine(object owner, object syncRoot) : base(null, owner) {
			listener = owner as IXmlParserListener;
			if (syncRoot != null) SetSyncRoot(syncRoot);
			SetBuildDom(true);
		}

		public void SetProductName(string value) { productName = value; }
		public void SetBuildNumber(string value) { buildNumber = value; }
		public void SetEventError(NativeException e) { SetPendingException(e); }
		public void Interrupt() { RequestStop(); }
		public void SetMode(int value) { mode = value; }

		// ---- properties ----
		public bool GetBuildDOM() { return GetBuildDom(); }
		public void SetBuildDOM(bool value) { SetBuildDom(value); }
		public string GetInputData() { return inputData; }
		public void SetInputData(string value) { inputData = value ?? ""; }
		public void SetInputText(string value) { SetInputData(value); }
		public string GetInputFile() { return inputFile; }
		public void SetInputFile(string value) { inputFile = value ?? ""; }
		public void SetInputStream(Asn1Support.ByteStream value) { inputStream = value; }
		public string GetOutputData() { return outputData; }
		public void SetOutputData(string value) { outputData = value ?? ""; }
		public string GetOutputFile() { return outputFile; }
		public void SetOutputFile(string value) { outputFile = value ?? ""; }
		public void SetOutputStream(Asn1Support.ByteStream value) { outputStream = value; }
		public bool GetOverwrite() { return overwrite; }
		public void SetOverwrite(bool value) { overwrite = value; }
		public bool GetValidate() { return validate; }
		public void SetValidate(bool value) { validate = value; SetValidateNesting(value); }
		public NativeDeclaration GetXMLDeclaration() { return declaration; }
		public void SetXMLDeclaration(NativeDeclaration value) { declaration = value ?? new NativeDeclaration(); }

		// ---- DOM navigation ----
		private ElementNode Current() {
			if (GetSearchRoot() == null || GetCurrentNode() == null)
				throw new NativeException(ErrorDomNotBuilt, "DOM tree unavailable (set BuildDOM to true and reparse).");
			return GetCurrentNode();
		}
		public string GetXPath() { return GetSelectedValue(); }
		// Unlike the parser's SetXPath, a path that selects nothing is an error.
		public new void SetXPath(string xpath) { ValidateXPath(xpath); }
		public bool HasXPath(string xpath) { return HasXPathMatch(xpath); }
		public bool TryXPath(string xpath) { return SelectionExists(xpath); }
		public bool TryMoveToXPath(string xpath) { return SelectionExists(xpath); }
		// The S3 engine's names: document text to parse, select a node, write a simple element, the written text.
		public void Load(string xml) { SetInputData(xml); }
		public void MoveTo(string xpath) { SetXPath(xpath); }
		public void WriteElement(string name, string namespaceUri, string value) { PutElement(name, namespaceUri, value); }
		public string GetXml() { return GetOutputData(); }
		public string GetXElement() { return Current().GetName(); }
		public string GetElement() { return GetCurrentNode() == null ? "" : GetCurrentNode().GetName(); }
		public void SetXElement(string name) {
			ElementNode node = Current();
			int colon = name.IndexOf(':');
			node.SetNameData(colon > 0 ? name.Substring(0, colon) : "", colon > 0 ? name.Substring(colon + 1) : name, node.GetNamespaceUri());
		}
		public string GetXNamespace() { return Current().GetNamespaceUri(); }
		public void SetXNamespace(string value) { Current().SetNamespaceUri(value); }
		public string GetXPrefix() { return Current().GetPrefix(); }
		public void SetXPrefix(string value) {
			ElementNode node = Current();
			node.SetNameData(value, LocalName(node), node.GetNamespaceUri());
		}
		public string GetXText() { return Current().GetText(); }
		public string GetText() { return GetCurrentNode() == null ? "" : GetCurrentNode().GetText(); }
		public void SetXText(string value) { Current().SetText(value); }
		public string GetXParent() {
			ElementNode parent = Current().GetParent();
			return parent == null ? "" : parent.GetName();
		}
		public string GetParent() { return GetCurrentNode() == null || GetCurrentNode().GetParent() == null ? "" : GetCurrentNode().GetParent().GetName(); }
		// The whole selected element as written in the input; for an edited or built node, as serialized.
		public string GetXSubTree() {
			ElementNode node = Current();
			string raw = GetNodeStartText();
			if (raw.Length > 0) return raw;
			StringBuilder sb = new StringBuilder();
			WriteNode(sb, node);
			return sb.ToString();
		}
		public string GetSubTree() { return GetCurrentNode() == null ? "" : GetXSubTree(); }
		public Asn1Support.ObjectList GetXChildren() { return GetChildNodes(); }
		public Asn1Support.ObjectList GetChildren() { return GetChildNodes(); }
		public int GetChildCount() { return GetElementCount(); }
		public Asn1Support.ObjectList GetXAttributes() { return GetAttributeCollection(); }
		// The comments read directly inside the selected element.
		public Asn1Support.ObjectList GetXComments() {
			Asn1Support.ObjectList list;
			if (GetCurrentNode() == null || !comments.TryGetValue(GetCurrentNode(), out list)) return new Asn1Support.ObjectList();
			return list;
		}
		public string GetAttr(string name) { return GetAttribute(name); }

		// ---- DOM edits ----
		public void InsertAttr(string name, string namespaceUri, string value) { AddAttribute(name, namespaceUri, value); }
		public void SetAttr(string name, string namespaceUri, string value) {
			if (HasAttribute(name)) UpdateAttribute(name, namespaceUri, value);
			else AddAttribute(name, namespaceUri, value);
		}
		public void RemoveAttr(string name) { RemoveAttribute(name); }
		public void InsertElement(string name, string namespaceUri, string value) {
			ElementNode parent = Current();
			int colon = name.IndexOf(':');
			ElementNode element = new ElementNode(parent, namespaceUri, "", colon > 0 ? name.Substring(0, colon) : "", colon > 0 ? name.Substring(colon + 1) : name, new Asn1Support.ObjectList(), new Asn1Support.ObjectList(), 0, 0);
			element.SetText(value);
			parent.AppendChild(element);
		}
		public void RemoveChildren() { ExitCurrentNode(false); }
		public void RemoveElement() { ExitCurrentNode(true); }

		// ---- parsing ----
		public override void OnText(string text) { if (listener != null) listener.FireCharacters(text); }
		public override void OnWhitespace(string text) { if (listener != null) listener.FireIgnorableWhitespace(text); }
		public override void OnNamespaceDeclaration(string prefix, string namespaceUri) { if (listener != null) listener.FireStartPrefixMapping(prefix, namespaceUri); }
		public override void OnNamespaceEnd(string prefix) { if (listener != null) listener.FireEndPrefixMapping(prefix); }
		public override void OnEntityReference(string name, Asn1Support.TextBuffer value) {
			if (listener == null || GetDisableEntityEvent()) return;
			string[] values = new string[] { value.ToText() };
			listener.FireEvalEntity(name, values);
			value.SetLength(0);
			value.AppendString(values[0] ?? "");
		}
		public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if (listener != null) listener.FireStartElement(namespaceUri, localName, qualifiedName, isEmpty);
		}
		public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if (listener != null) listener.FireEndElement(namespaceUri, localName, qualifiedName, isEmpty);
		}
		// "<?xml ...?>" sets the document's declaration; every "<?...?>" goes to the PI event.
		public override void OnDeclaration(string text) {
			if (text.StartsWith("xml ", StringComparison.Ordinal) || text == "xml") declaration = NativeDeclaration.Parse(text);
			if (listener != null) listener.FirePI(text);
		}
		public override void OnComment(string text) {
			if (GetBuildDom() && GetCurrentNode() != null) comments.GetOrCreateValue(GetCurrentNode()).Add(new NativeComment(text));
			if (listener != null) listener.FireComment(text);
		}
		public override void OnCData(string name, string text) { if (listener != null) listener.FireSpecialSection(name, text); }
		public override void OnDoctype(string text) { if (listener != null) listener.FireMeta(text); }
		public override void OnError(int code, string message) { if (listener != null) listener.FireError(code, message); }

		// Parses InputFile, else InputStream, else InputData. Events fire as the parser reads; handler
		// errors set through SetEventError are thrown when the parse ends.
		public void Parse() {
			ResetParser();
			declaration = new NativeDeclaration();
			string text = null;
			if (inputFile.Length > 0) {
				try { ParseFile(inputFile); }
				catch (NativeException) { throw; }
				if (schemas != null && validate) ValidateSchema(File.ReadAllText(inputFile));
			} else {
				if (inputStream != null) {
					using (StreamReader reader = new StreamReader(Asn1Support.ByteStream.ToStream(inputStream), Encoding.UTF8, true)) text = reader.ReadToEnd();
				} else text = inputData;
				if (schemas != null && validate) ValidateSchema(text);
				WriteText(text);
			}
			ThrowPendingException();
			FinishDocument(GetBuildDom());
			ThrowPendingException();
			if (GetBuildDom() && GetSearchRoot() != null) ValidateXPath("/");
		}

		public void LoadSchema(string schema) {
			if (schemas == null) schemas = new System.Xml.Schema.XmlSchemaSet();
			try {
				using (StringReader sr = new StringReader(schema))
					schemas.Add(System.Xml.Schema.XmlSchema.Read(sr, null));
				schemas.Compile();
			} catch (Exception e) {
				throw new NativeException(e, ParseErrorCode, "Could not load schema: " + e.Message);
			}
		}

		private void ValidateSchema(string text) {
			System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
			settings.ValidationType = System.Xml.ValidationType.Schema;
			settings.Schemas = schemas;
			try {
				using (System.Xml.XmlReader r = System.Xml.XmlReader.Create(new StringReader(text), settings)) while (r.Read()) { }
			} catch (Exception e) {
				throw new NativeException(e, ErrorInvalidOperation, "Schema validation failed: " + e.Message);
			}
		}

		public void LoadDOM(string fileName) {
			ResetParser();
			SetBuildDom(true);
			ParseFile(fileName);
			FinishDocument(true);
			ValidateXPath("/");
		}

		public void SaveDOM(string fileName) {
			if (GetSearchRoot() == null)
				throw new NativeException(ErrorDomNotBuilt, "DOM tree unavailable (set BuildDOM to true and reparse).");
			StringBuilder sb = new StringBuilder();
			WriteDocument(sb);
			try { File.WriteAllText(fileName, sb.ToString(), new UTF8Encoding(false)); }
			catch (IOException e) { throw new NativeException(e, FileWriteErrorCode, e.Message); }
		}

		public void Reset() {
			ResetParser();
			inputData = inputFile = outputData = outputFile = "";
			inputStream = null;
			outputStream = null;
			openTags.Clear();
			tagOpen = written = false;
			pending.Length = 0;
			CloseOutputFile();
			declaration = new NativeDeclaration();
		}

		// ---- writing ----
		private void Emit(string text) {
			if (!written) {
				written = true;
				if (declaration != null && declaration.GetVersion().Length > 0) pending.Append(declaration.ToText()).Append("\r\n");
			}
			pending.Append(text);
		}
		private void CloseStartTag() {
			if (tagOpen) { pending.Append('>'); tagOpen = false; }
		}
		public void StartElement(string name, string namespaceUri) {
			CloseStartTag();
			Emit("<" + name);
			if (!string.IsNullOrEmpty(namespaceUri)) {
				int colon = name.IndexOf(':');
				Emit(colon > 0 ? " xmlns:" + name.Substring(0, colon) + "=\"" + Escape(namespaceUri, true) + "\"" : " xmlns=\"" + Escape(namespaceUri, true) + "\"");
			}
			tagOpen = true;
			openTags.Add(name);
		}
		public void PutAttr(string name, string namespaceUri, string value) {
			if (!tagOpen) throw new NativeException(ErrorInvalidOperation, "No open start tag for the attribute.");
			if (!string.IsNullOrEmpty(namespaceUri)) {
				int colon = name.IndexOf(':');
				if (colon > 0) Emit(" xmlns:" + name.Substring(0, colon) + "=\"" + Escape(namespaceUri, true) + "\"");
			}
			Emit(" " + name + "=\"" + Escape(value, true) + "\"");
		}
		public void PutString(string text) { CloseStartTag(); Emit(Escape(text, false)); }
		public void PutRaw(string text) { CloseStartTag(); Emit(text); }
		public void PutCData(string text) { CloseStartTag(); Emit("<![CDATA[" + text + "]]>"); }
		public void PutComment(string text) { CloseStartTag(); Emit("<!--" + text + "-->"); }
		public void PutElement(string name, string namespaceUri, string value) {
			StartElement(name, namespaceUri);
			if (string.IsNullOrEmpty(value)) {
				pending.Append("/>");
				tagOpen = false;
				openTags.RemoveAt(openTags.Count - 1);
			} else {
				PutString(value);
				EndElement();
			}
		}
		public void EndElement() {
			if (openTags.Count == 0) throw new NativeException(ErrorUnbalancedElements, "No element is open.");
			string name = openTags[openTags.Count - 1];
			openTags.RemoveAt(openTags.Count - 1);
			if (tagOpen) { pending.Append("/>"); tagOpen = false; }
			else Emit("</" + name + ">");
		}

		// Sends what was written so far to the output (file, stream, or OutputData).
		public void Flush() {
			CloseStartTag();
			if (pending.Length == 0) return;
			string text = pending.ToString();
			pending.Length = 0;
			if (listener != null) listener.FireXML(text);
			if (outputFile.Length > 0) {
				if (outputFileStream == null) {
					if (File.Exists(outputFile) && !overwrite)
						throw new NativeException(FileWriteErrorCode, "File exists and Overwrite is false: " + outputFile);
					try { outputFileStream = new FileStream(outputFile, FileMode.Create, FileAccess.Write); }
					catch (IOException e) { throw new NativeException(e, ErrorCannotOpenFile, e.Message); }
				}
				byte[] b = GetEncoding().GetBytes(text);
				outputFileStream.Write(b, 0, b.Length);
				outputFileStream.Flush();
			} else if (outputStream != null) {
				outputStream.WriteBytes(GetEncoding().GetBytes(text));
				outputStream.Flush();
			} else {
				outputData += text;
			}
		}

		// Closes every open element and flushes. When nothing was written, the built DOM (as edited)
		// is written instead.
		public void Save() {
			if (!written && openTags.Count == 0) {
				if (GetSearchRoot() == null)
					throw new NativeException(ErrorDomNotBuilt, "Nothing to save: no document was written or parsed.");
				WriteDocument(pending);
				written = true;
			}
			while (openTags.Count > 0) EndElement();
			Flush();
			CloseOutputFile();
			written = false;
		}

		private void CloseOutputFile() {
			if (outputFileStream != null) { try { outputFileStream.Close(); } catch (IOException) { } outputFileStream = null; }
		}

		public override void Dispose(bool disposing) {
			CloseOutputFile();
			base.Dispose(disposing);
		}

		// ---- serializing ----
		private void WriteDocument(StringBuilder sb) {
			if (declaration != null && declaration.GetVersion().Length > 0) sb.Append(declaration.ToText()).Append("\r\n");
			for (ElementNode n = GetRootNode(); n != null; n = n.GetNextSibling()) WriteNode(sb, n);
		}

		private static string LocalName(ElementNode node) {
			string name = node.GetName();
			int colon = name.IndexOf(':');
			return colon > 0 ? name.Substring(colon + 1) : name;
		}

		private static void WriteNode(StringBuilder sb, ElementNode node) {
			if (node.IsComment()) { sb.Append("<!--").Append(((CommentNode)node).Content).Append("-->"); return; }
			if (node.IsText()) { sb.Append("<?").Append(((TextNode)node).Text).Append("?>"); return; }
			sb.Append('<').Append(node.GetName());
			// The parser hands the same declaration list to an element and its descendants, so a list
			// already written by the parent is not repeated.
			if (node.GetParent() == null || !object.ReferenceEquals(node.GetNamespaces(), node.GetParent().GetNamespaces()))
			foreach (object o in node.GetNamespaces()) {
				NamespaceDeclaration ns = (NamespaceDeclaration)o;
				sb.Append(ns.GetPrefix().Length > 0 ? " xmlns:" + ns.GetPrefix() : " xmlns").Append("=\"").Append(Escape(ns.GetNamespaceUri(), true)).Append('"');
			}
			foreach (object o in node.GetAttributes()) {
				NativeXmlAttribute a = (NativeXmlAttribute)o;
				sb.Append(' ').Append(a.GetPrefix().Length > 0 ? a.GetPrefix() + ":" + a.GetName() : a.GetName()).Append("=\"").Append(Escape(a.GetValue(), true)).Append('"');
			}
			string text = node.GetText();
			if (text.Length == 0 && node.GetFirstChild() == null) { sb.Append("/>"); return; }
			sb.Append('>').Append(Escape(text, false));
			for (ElementNode c = node.GetFirstChild(); c != null; c = c.GetNextSibling()) WriteNode(sb, c);
			sb.Append("</").Append(node.GetName()).Append('>');
		}

		private static string Escape(string s, bool attribute) {
			if (s == null) return "";
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s) {
				switch (c) {
					case '&': sb.Append("&amp;"); break;
					case '<': sb.Append("&lt;"); break;
					case '>': sb.Append("&gt;"); break;
					case '"': if (attribute) sb.Append("&quot;"); else sb.Append(c); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}
	}
}
