using System;
using System.IO;
using System.Text;

namespace CertificateTools {
	// Absent engine of the JSON component (and of DnsResolver's DNS-over-HTTPS JSON answers), written from
	// its callers over the JSON reader HttpClient (the PathNode DOM, root "json"): parsing from
	// InputData/InputFile/InputStream with the document events passed to the owner's IXmlContentHandler,
	// XPath navigation and DOM edits, an ErrorPath check, and a writer (StartObject/PutProperty/...) to
	// OutputFile/OutputStream/OutputData. Save writes what was written, or else the (edited) DOM.
	// A document written up to its end goes to the output at once; Flush sends a part written so far.
	// Value types are the reader's: 0 object, 1 array, 2 string, 3 number, 4 bool, 5 null; 6 raw text.
	// Insert positions: 0 before the selected element, 1 after it, 2 as its first child, 3 as its last.
	internal class JsonEngine : HttpClient {
		public const int TypeRaw = 6;
		private const int ErrorInvalidOperation = 208, ErrorPathFound = 211;
		private readonly IXmlContentHandler listener;
		private object syncRoot;
		private string charset = "utf-8";
		private string productName = "", buildNumber = "";
		private bool buildDom = true, validate = true, overwrite;
		private int arrayMode;
		private string inputData = "", inputFile = "", outputData = "", outputFile = "", errorPath = "";
		private Asn1Support.ByteStream inputStream, outputStream;
		private NativeException eventError;
		private PathNode document;

		// Writer state: one entry per open object/array (true while it has no item yet), and whether
		// a property name was written whose value is still to come.
		private System.Collections.Generic.List<bool> scopes = new System.Collections.Generic.List<bool>();
		private System.Collections.Generic.List<bool> scopeIsObject = new System.Collections.Generic.List<bool>();
		private bool nameWritten, written;
		private StringBuilder pending = new StringBuilder();
		private Stream outputFileStream;

		public JsonEngine(object owner, object syncRoot) : base(owner, owner) {
			listener = owner as IXmlContentHandler;
			this.syncRoot = syncRoot ?? new object();
		}

		public void SetProductName(string value) { productName = value; }
		public void SetBuildNumber(string value) { buildNumber = value; }
		public object GetSyncRoot() { return syncRoot; }
		public void SetSyncRoot(object value) { syncRoot = value ?? new object(); }
		public string GetCharset() { return charset; }
		public void SetEventError(NativeException e) { if (eventError == null) eventError = e; }
		public void Dispose() { CloseOutputFile(); }

		// "Name=Value" sets, "Name" reads. Codepage and the reader's relaxed mode are the settings kept.
		public string Config(string text) {
			PropertyRequest request = new PropertyRequest(text ?? "");
			if (request.Is("CodePage")) {
				if (request.IsGet()) return Encoding.GetEncoding(charset).CodePage.ToString();
				charset = Encoding.GetEncoding(request.GetInt()).WebName;
				return "";
			}
			if (request.Is("Relaxed")) {
				if (request.IsGet()) return "";
				SetRelaxed(request.GetBool());
				return "";
			}
			throw new NativeException(202, "Unknown config setting: " + request.GetName());
		}

		// ---- properties ----
		public bool GetBuildDOM() { return buildDom; }
		public void SetBuildDOM(bool value) { buildDom = value; }
		public string GetInputData() { return inputData; }
		public void SetInputData(string value) { inputData = value ?? ""; }
		public void SetInput(string value) { SetInputData(value); }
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
		// Validation off lets the reader accept a trailing comma and data after the document.
		public void SetValidate(bool value) { validate = value; SetRelaxed(!value); }
		public void SetArrayMode(int value) { arrayMode = value; }
		public string GetXErrorPath() { return errorPath; }
		public void SetXErrorPath(string value) { errorPath = value ?? ""; }

		// The names SsoProfile calls.
		public void _gtj(bool value) { SetBuildDOM(value); }
		public void _vDA(int options) { _zPG(options); }
		public void _08H(string json) { SetInputData(json); }
		public void _uhi() { Parse(); }
		public void _6Hg(string path) { SetXPath(path); }
		public PathNode _brineLin() { return GetNode(); }
		public void _WbH() { StartObject(); }
		public void _pqh() { EndObject(); }
		public void _C0b() { StartArray(); }
		public void _hwB() { EndArray(); }
		public void _E6d(string name) { PutName(name); }
		public void _dOh(string name, string value, int valueType) { PutProperty(name, value, valueType); }
		public void _URd(string value, int valueType) { PutValue(value, valueType); }
		public string _f9C() { return GetOutputData(); }

		// ---- parsing ----
		// Parses InputFile, else InputStream, else InputData, then fires the document events in
		// document order. With BuildDOM off the tree is dropped afterwards. When ErrorPath is set and
		// present in the document, the parse fails with the text found there.
		public void Parse() {
			string text;
			if (inputFile.Length > 0) {
				try { text = File.ReadAllText(inputFile, Encoding.GetEncoding(charset)); }
				catch (IOException e) { throw new NativeException(e, 303, "Could not read " + inputFile + ": " + e.Message); }
			} else if (inputStream != null) {
				using (StreamReader reader = new StreamReader(Asn1Support.ByteStream.ToStream(inputStream), Encoding.GetEncoding(charset), true)) text = reader.ReadToEnd();
			} else text = inputData;
			eventError = null;
			base.SetBuildDom(true);
			try {
				base.Parse(text);
			} catch (NativeException e) {
				if (listener != null) listener.FireError(e.GetCode(), e.Message);
				throw;
			}
			PathNode root = CurrentNode;
			document = root.GetParent();
			if (listener != null) {
				listener.FireStartDocument();
				FireElement(root);
				listener.FireEndDocument();
			}
			if (eventError != null) { NativeException e = eventError; eventError = null; throw e; }
			if (!buildDom) { document = null; CurrentNode = null; base.Reset(); }
			if (buildDom && errorPath.Length > 0 && HasXPath(errorPath)) {
				SetXPath(errorPath);
				string message = GetXText();
				SetXPath("/json");
				throw new NativeException(ErrorPathFound, message);
			}
		}

		private void FireElement(PathNode node) {
			listener.FireStartElement(node.GetName());
			int type = node.GetValue();
			if (type == TypeObject || type == TypeArray) {
				for (PathNode n = node.GetFirstChild(); n != null; n = n.GetNextSibling()) FireElement(n);
			} else listener.FireCharacters(node.GetPathName());
			listener.FireEndElement(node.GetName());
		}

		public void Reset() {
			base.Reset();
			document = null;
			inputData = inputFile = outputData = outputFile = errorPath = "";
			inputStream = outputStream = null;
			scopes.Clear(); scopeIsObject.Clear();
			nameWritten = written = false;
			pending.Length = 0;
			CloseOutputFile();
		}

		// ---- navigation ----
		private PathNode Selected() {
			if (CurrentNode == null) throw new NativeException(210, "BuildDOM must have been enabled when parsing the document.");
			return CurrentNode;
		}
		// The path from the root: names for members, [n] (1-based) for array items.
		private static string PathOf(PathNode node) {
			if (node.GetParent() == null) return "";
			string segment = node.GetName();
			if (segment.Length == 0) {
				int i = 1;
				for (PathNode p = node.GetPreviousSibling(); p != null; p = p.GetPreviousSibling()) i++;
				segment = "[" + i + "]";
			}
			return PathOf(node.GetParent()) + "/" + segment;
		}
		public new string GetXPath() { return PathOf(Selected()); }
		public bool TryXPath(string path) {
			if (!HasXPath(path)) return false;
			SetXPath(path);
			return true;
		}
		public bool TryPath(string path) { return TryXPath(path); }
		public PathNode GetNode() { return Selected(); }
		public PathNode GetChildAt(int index) { return Selected().GetChildAt(index); }
		// The children that are objects or arrays.
		public int GetChildElementCount() {
			int count = 0;
			for (PathNode n = Selected().GetFirstChild(); n != null; n = n.GetNextSibling())
				if (n.GetValue() == TypeObject || n.GetValue() == TypeArray) count++;
			return count;
		}
		public string GetXElement() { return Selected().GetName(); }
		public void SetXElement(string name) { SetName(name); }
		public int GetXElementType() { return Selected().GetValue(); }
		public string GetXText() { return GetText(); }
		public void SetXText(string value) { Selected().SetPathName(value ?? ""); }
		public string GetXParent() {
			PathNode p = Selected().GetParent();
			return p == null || p == document ? "" : PathOf(p);
		}
		public string GetXSubTree() { return GetSubTree(); }
		public Asn1Support.ObjectList GetXChildren() { return GetChildren(); }

		// ---- DOM edits ----
		public void SetName(string name) {
			PathNode node = Selected();
			if (node.GetParent() == document) throw new NativeException(ErrorInvalidOperation, "The root element cannot be renamed.");
			node.SetNameField(name ?? "");
		}
		public void SetValue(string value, int valueType) { Fill(Selected(), value, valueType); }
		public void InsertProperty(string name, string value, int valueType, int position) { Insert(name ?? "", value, valueType, position); }
		public void InsertValue(string value, int valueType, int position) { Insert("", value, valueType, position); }
		// Removes the selected element; its parent becomes the selection.
		public void Remove() {
			PathNode node = Selected();
			PathNode parent = node.GetParent();
			if (parent == null || parent == document) throw new NativeException(ErrorInvalidOperation, "The root element cannot be removed.");
			parent.RemoveChild(node);
			CurrentNode = parent;
		}

		private void Insert(string name, string value, int valueType, int position) {
			PathNode current = Selected();
			PathNode parent = position <= 1 ? current.GetParent() : current;
			if (parent == null || parent == document) throw new NativeException(ErrorInvalidOperation, "Nothing can be inserted beside the root element.");
			if (parent.GetValue() != TypeObject && parent.GetValue() != TypeArray) throw new NativeException(ErrorInvalidOperation, "Only objects and arrays hold elements.");
			PathNode node = new PathNode(parent, parent.GetValue() == TypeArray ? "" : name, 0);
			Fill(node, value, valueType);
			switch (position) {
				case 0:
					if (current.GetPreviousSibling() == null) parent.InsertRelative(node, 2);
					else parent.InsertChildAt(node, IndexOf(current.GetPreviousSibling()));
					break;
				case 1: parent.InsertChildAt(node, IndexOf(current)); break;
				case 2: parent.InsertRelative(node, 2); break;
				case 3: parent.InsertRelative(node, 3); break;
				default: throw new NativeException(ErrorInvalidOperation, "Invalid position: " + position);
			}
		}

		private static int IndexOf(PathNode node) {
			int i = 0;
			for (PathNode p = node.GetPreviousSibling(); p != null; p = p.GetPreviousSibling()) i++;
			return i;
		}

		// Gives node the type and value; an object or array value is parsed as JSON into its children.
		private void Fill(PathNode node, string value, int valueType) {
			value = value ?? "";
			node.ClearChildren();
			node.SetPathName("");
			if (valueType == TypeObject || valueType == TypeArray) {
				node.SetValueField(valueType);
				if (value.Trim().Length > 0) {
					HttpClient reader = new HttpClient(null, null);
					reader.Parse(value);
					if (reader.CurrentNode.GetValue() != valueType) throw new NativeException(ErrorInvalidOperation, "The value is not a JSON " + (valueType == TypeObject ? "object." : "array."));
					for (PathNode c = reader.CurrentNode.GetFirstChild(); c != null; ) {
						PathNode nextChild = c.GetNextSibling();
						node.AddChild(c);
						c = nextChild;
					}
				}
			} else if (valueType == TypeRaw) {
				HttpClient reader = new HttpClient(null, null);
				reader.Parse(value);
				node.SetValueField(reader.CurrentNode.GetValue());
				node.SetPathName(reader.CurrentNode.GetPathName());
				for (PathNode c = reader.CurrentNode.GetFirstChild(); c != null; ) { PathNode n = c.GetNextSibling(); node.AddChild(c); c = n; }
			} else if (valueType >= TypeString && valueType <= TypeNull) {
				node.SetValueField(valueType);
				node.SetPathName(valueType == TypeNull ? "null" : value);
			} else throw new NativeException(ErrorInvalidOperation, "Invalid value type: " + valueType);
		}

		// ---- writing ----
		private void BeforeItem(bool isName) {
			if (nameWritten) { nameWritten = false; return; }
			if (scopes.Count == 0) {
				if (written) throw new NativeException(ErrorInvalidOperation, "The document already has its top-level value.");
			} else {
				bool inObject = scopeIsObject[scopes.Count - 1];
				if (inObject && !isName) throw new NativeException(ErrorInvalidOperation, "A value in an object needs a name.");
				if (!inObject && isName) throw new NativeException(ErrorInvalidOperation, "Array items have no name.");
				if (!scopes[scopes.Count - 1]) pending.Append(',');
				scopes[scopes.Count - 1] = false;
			}
			written = true;
		}
		private static string Format(string value, int valueType) {
			switch (valueType) {
				case TypeString: { StringBuilder sb = new StringBuilder(); Quote(value ?? "", sb); return sb.ToString(); }
				case TypeNull: return "null";
				case TypeNumber: case TypeBool: case TypeRaw: case TypeObject: case TypeArray:
					if (string.IsNullOrEmpty(value)) return valueType == TypeObject ? "{}" : valueType == TypeArray ? "[]" : valueType == TypeBool ? "false" : "0";
					return value;
				default: throw new NativeException(ErrorInvalidOperation, "Invalid value type: " + valueType);
			}
		}
		private static void Quote(string s, StringBuilder sb) {
			sb.Append('"');
			foreach (char c in s) {
				switch (c) {
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default: if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
				}
			}
			sb.Append('"');
		}
		private void Open(bool isObject) {
			BeforeItem(false);
			pending.Append(isObject ? '{' : '[');
			scopes.Add(true);
			scopeIsObject.Add(isObject);
		}
		private void Close(bool isObject) {
			if (scopes.Count == 0 || scopeIsObject[scopes.Count - 1] != isObject || nameWritten)
				throw new NativeException(ErrorInvalidOperation, "No " + (isObject ? "object" : "array") + " is open.");
			scopes.RemoveAt(scopes.Count - 1);
			scopeIsObject.RemoveAt(scopeIsObject.Count - 1);
			pending.Append(isObject ? '}' : ']');
			// A finished document goes to the output at once.
			if (scopes.Count == 0) Flush();
		}
		public void StartObject() { Open(true); }
		public void EndObject() { Close(true); }
		public void StartArray() { Open(false); }
		public void EndArray() { Close(false); }
		public void PutName(string name) {
			BeforeItem(true);
			Quote(name ?? "", pending);
			pending.Append(':');
			nameWritten = true;
		}
		public void PutProperty(string name, string value, int valueType) {
			PutName(name);
			nameWritten = false;
			pending.Append(Format(value, valueType));
		}
		public void PutValue(string value, int valueType) {
			BeforeItem(false);
			pending.Append(Format(value, valueType));
			if (scopes.Count == 0) Flush();
		}
		public void PutRaw(string text) {
			if (scopes.Count > 0 && !nameWritten) {
				if (!scopes[scopes.Count - 1]) pending.Append(',');
				scopes[scopes.Count - 1] = false;
			}
			nameWritten = false;
			written = true;
			pending.Append(text);
		}

		// Sends what was written so far to the output (file, stream, or OutputData).
		public void Flush() {
			if (pending.Length == 0) return;
			string text = pending.ToString();
			pending.Length = 0;
			if (listener != null) listener.FireJSON(text);
			if (outputFile.Length > 0) {
				if (outputFileStream == null) {
					if (File.Exists(outputFile) && !overwrite)
						throw new NativeException(306, "File exists and Overwrite is false: " + outputFile);
					try { outputFileStream = new FileStream(outputFile, FileMode.Create, FileAccess.Write); }
					catch (IOException e) { throw new NativeException(e, 303, e.Message); }
				}
				byte[] b = Encoding.GetEncoding(charset).GetBytes(text);
				outputFileStream.Write(b, 0, b.Length);
				outputFileStream.Flush();
			} else if (outputStream != null) {
				outputStream.WriteBytes(Encoding.GetEncoding(charset).GetBytes(text));
				outputStream.Flush();
			} else outputData += text;
		}

		// Ends the document: with nothing written, the DOM is written; open objects/arrays are an error.
		public void Save() {
			if (!written) {
				if (document == null || CurrentNode == null) throw new NativeException(ErrorInvalidOperation, "Nothing to save: no document was written or parsed.");
				PathNode selected = CurrentNode;
				CurrentNode = document.GetFirstChild();
				pending.Append(GetSubTree());
				CurrentNode = selected;
			} else if (scopes.Count > 0 || nameWritten) throw new NativeException(ErrorInvalidOperation, "The document has open objects or arrays.");
			Flush();
			CloseOutputFile();
			written = false;
		}

		private void CloseOutputFile() {
			if (outputFileStream != null) { try { outputFileStream.Close(); } catch (IOException) { } outputFileStream = null; }
		}
	}
}
