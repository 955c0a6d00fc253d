/*
 * Three classes handle WebDAV and form-based HTTP traffic. DavResponseParser is an event-driven
 * XML parser that walks a multistatus document through a small state machine. It reports each
 * response either as directory-listing entries or as property sets with their status text, all
 * through the owning DavClient. FormRequest and FileUploadRequest extend HttpClient2 to build
 * request bodies: URL-encoded, multipart or query-string for FormRequest, and multipart with files
 * written through a temp file for FileUploadRequest. Both classes allow only one action at a time
 * under the base syncRoot lock and forward transport events to an optional listener taken from the
 * owner.
 */
using System;
using System.Text;
using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// Event-driven parser for multistatus bodies. State moves start, multistatus, response,
	/// propstat, prop as the matching DAV: elements open, and steps back one level as each closes.
	/// Results are written into the owning client rather than returned.
	/// </summary>
	internal class DavResponseParser : XmlParser {
		/// <summary>
		/// State values 0 to 4 are used as literals in the switch statements below, so the
		/// constants and the case labels must stay in step.
		/// </summary>
		private const int StateStart = 0;
		
		private const int StateMultiStatus = 1;
		
		private const int StateResponse = 2;
		
		private const int StatePropStat = 3;
		
		private const int StateProp = 4;
		
		/// <summary>
		/// Set when a DAV:collection element appears two levels under DAV:prop in listing mode.
		/// Cleared at the end of each propstat.
		/// </summary>
		private bool isCollection;
		
		private DavClient client;
		
		private int state;
		
		/// <summary>
		/// Counts open elements that are not being walked as state changes. Outside state 4 a
		/// non-zero value means the parser is inside an ignored or leaf element, and it swallows
		/// start and end tags. In state 4 it is the depth below DAV:prop: 0 means directly inside
		/// prop, and 1 means inside a property element.
		/// </summary>
		private int skipDepth;
		
		/// <summary>
		/// Receives DAV:href text for the current response. It is replaced at each DAV:response
		/// start and set to null at its end.
		/// </summary>
		private TextBuffer href = new TextBuffer();
		
		private TextBuffer status = new TextBuffer();
		
		private TextBuffer responseDescription = new TextBuffer();
		
		private TextBuffer displayName = new TextBuffer();
		
		private TextBuffer contentLanguage = new TextBuffer();
		
		private TextBuffer contentLength = new TextBuffer();
		
		private TextBuffer contentType = new TextBuffer();
		
		private TextBuffer lastModified = new TextBuffer();
		
		/// <summary>
		/// Buffer that OnText and OnCData currently append to, or null when text is being ignored.
		/// Every start tag resets it, so only text directly inside a recognized element is
		/// captured.
		/// </summary>
		private TextBuffer currentText;
		
		/// <summary>
		/// Raw XML of the current property element in non-listing mode, filled by WriteText after
		/// the start tag is written.
		/// </summary>
		private TextBuffer propertyXml;
		
		/// <summary>
		/// Client property count when the current propstat began, so the propstat's status can be
		/// applied only to properties added after it. -1 outside a propstat.
		/// </summary>
		private int propStatStart = -1;
		
		/// <summary>
		/// Raw XML of the current DAV:response, handed to the client at the response's end in
		/// non-listing mode.
		/// </summary>
		private ByteBuffer2 responseXml;
		
		/// <summary>
		/// In-scope prefix-to-URI pairs, kept as parallel lists that share the same index.
		/// </summary>
		private ObjectList namespacePrefixes = new ObjectList();
		
		private ObjectList namespaceUris = new ObjectList();
		
		/// <summary>
		/// Snapshot of the last start tag's attributes, used to build the property's attribute text
		/// when that element closes.
		/// </summary>
		private ObjectList currentAttributes = new ObjectList();
		
		/// <summary>
		/// Uses the parser in event mode only, with no DOM built, and has nesting checked by the
		/// base parser.
		/// </summary>
		internal DavResponseParser(DavClient owner, object context) : base(null, context) {
			this.client = owner;
			this.SetBuildDom(false);
			this.SetValidateNesting(true);
		}
		
		/// <summary>
		/// Copies the raw text one character at a time into whichever capture buffers are active.
		/// It also passes each character to the base writer as a separate one-character string.
		/// </summary>
		public override void WriteText(string text) {
			if (text == null || text.Length == 0) {
				return;
			}
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (this.propertyXml != null) {
					this.propertyXml.AppendChar(c);
				}
				if (this.responseXml != null) {
					this.responseXml.AppendChar(c);
				}
				base.WriteText(StringUtil.Substring(text, i, i + 1));
			}
		}
		
		/// <summary>
		/// Puts the state machine back at its start state after the base reset.
		/// </summary>
		public override void ResetParser() {
			base.ResetParser();
			this.state = 0;
		}
		
		/// <summary>
		/// Returns a string of in-scope xmlns declarations followed by the current element's
		/// attributes, each preceded by a space. For prefix D mapped to DAV: and no attributes, the
		/// result is  xmlns:D="DAV:". A failure on a namespace pair is dropped silently, while a
		/// failure on an attribute is reported as a warning.
		/// </summary>
		private string BuildNamespaceAttributes() {
			TextBuffer result = new TextBuffer();
			for (int i = 0; i < this.namespacePrefixes.Count; i++) {
				try {
					result.AppendString(" xmlns:").AppendString((string)this.namespacePrefixes[i]).AppendString("=\"").AppendString((string)(this.namespaceUris[i])).AppendString("\"");
				}
				catch (System.Exception) {
				}
			}
			for (int i = 0; i < this.attributes.Count; i++) {
				NativeXmlAttribute attribute = (NativeXmlAttribute)(this.attributes[i]);
				try {
					result.AppendString(" ").AppendString(string.IsNullOrEmpty(attribute.GetPrefix()) ? "" : attribute.GetPrefix() + ":").AppendString(attribute.GetName()).AppendString("=\"").AppendString(attribute.GetValue()).AppendString("\"");
				}
				catch (NativeException ex) {
					this.client.ReportWarning(ex);
				}
			}
			// Copies the attribute list because the base list changes with each later start tag.
			this.currentAttributes = (ObjectList)(this.attributes.Clone());
			return result.ToText();
		}
		
		/// <summary>
		/// Moves the state machine forward on recognized DAV: elements. Any other element raises
		/// skipDepth so that its matching end tag is swallowed. Recognized leaf elements such as
		/// href or status also raise skipDepth after selecting a text buffer, so their end tags do
		/// not change state.
		/// </summary>
		public override void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			this.currentText = null;
			// Inside an ignored subtree every start tag only deepens the count, whatever its name,
			// except under DAV:prop, where depth is tracked by case 4.
			if (this.skipDepth > 0 && this.state != 4) {
				this.skipDepth++;
				return;
			}
			// Names are matched as namespace URI plus local name. For example, an element named
			// response in the DAV: namespace becomes "DAV:response", whatever prefix the document
			// uses.
			string name = namespaceUri + localName;
			switch (this.state) {
			default:
				{
					return;
				}
			case 0:
				{
					if (name.Equals("DAV:multistatus")) {
						this.state = 1;
						return;
					}
					this.skipDepth++;
					return;
				}
			case 1:
				{
					if (name.Equals("DAV:response")) {
						this.state = 2;
						// Each response starts with an empty property list on the client.
						this.client.ClearProperties();
						this.responseXml = new ByteBuffer2();
						this.href = new TextBuffer();
						// The response buffer starts with a rebuilt start tag that carries the
						// in-scope namespace declarations, so the buffered XML can be read on its
						// own.
						this.responseXml.Append("<").Append(qualifiedName).Append(this.BuildNamespaceAttributes()).Append(">");
						return;
					}
					this.skipDepth++;
					return;
				}
			case 2:
				{
					if (name.Equals("DAV:href")) {
						this.currentText = this.href;
					}
					else if (name.Equals("DAV:propstat")) {
						this.state = 3;
						// Records where this propstat's properties will begin in the client list.
						this.propStatStart = this.client.GetPropertyCount();
						this.status = new TextBuffer();
						return;
					}
					this.skipDepth++;
					return;
				}
			case 3:
				{
					if (name.Equals("DAV:status")) {
						this.currentText = this.status;
					}
					else if (name.Equals("DAV:prop")) {
						this.state = 4;
						return;
					}
					else if (name.Equals("DAV:responsedescription")) {
						this.currentText = this.responseDescription;
					}
					// DAV:status and DAV:responsedescription fall through to here. Their text
					// still goes to currentText, and their end tags are absorbed by the skip
					// branch.
					this.skipDepth++;
					return;
				}
			case 4:
				{
					// Only direct children of DAV:prop are properties. Deeper elements only raise
					// the depth.
					if (this.skipDepth == 0) {
						// In listing mode the five standard DAV: properties, and any local name
						// listed in client.PropertyNames, get a fresh text buffer. Other
						// properties are counted but their text is dropped.
						if (this.client.IsListingResources) {
							if (name.Equals("DAV:displayname")) {
								this.currentText = new TextBuffer();
							}
							else if (name.Equals("DAV:getcontentlanguage")) {
								this.currentText = new TextBuffer();
							}
							else if (name.Equals("DAV:getcontentlength")) {
								this.currentText = new TextBuffer();
							}
							else if (name.Equals("DAV:getcontenttype")) {
								this.currentText = new TextBuffer();
							}
							else if (name.Equals("DAV:getlastmodified")) {
								this.currentText = new TextBuffer();
							}
							else if (this.client.PropertyNames.IndexOfName(localName) >= 0) {
								this.currentText = new TextBuffer();
							}
						}
						else {
							// In property mode every property's XML is buffered, beginning with
							// its rebuilt start tag. An empty element closes immediately with
							// "/>".
							this.propertyXml = new TextBuffer();
							this.propertyXml.AppendString("<").AppendString(qualifiedName).AppendString(this.BuildNamespaceAttributes()).AppendString(isEmpty ? "/>" : ">");
						}
					}
					this.skipDepth++;
					return;
				}
			}
		}
		
		/// <summary>
		/// Mirrors OnStartElement. Each end tag either unwinds one skipped level or steps the state
		/// back and emits what the finished element collected.
		/// </summary>
		public override void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			// Skipped elements close here without touching state. This includes the href, status
			// and responsedescription leaf elements.
			if (this.skipDepth > 0 && this.state != 4) {
				this.skipDepth--;
				return;
			}
			switch (this.state) {
			default:
				{
					return;
				}
			case 1:
				{
					// End of DAV:multistatus returns the state to the start.
					this.state = 0;
					return;
				}
			case 2:
				{
					this.state = 1;
					if (!this.client.IsListingResources) {
						// Property mode delivers the whole response at once: href text plus the
						// buffered response XML.
						this.client.OnResourceProperties(this.href.ToText(), this.responseXml.ToText());
					}
					this.href = null;
					this.responseXml = null;
					return;
				}
			case 3:
				{
					this.state = 2;
					if (this.client.IsListingResources) {
						// Listing mode emits one entry per propstat. An empty content length
						// becomes 0 instead of being parsed, and other missing values pass as
						// empty text.
						this.client.OnDirList(this.href.ToText(), this.displayName.ToText(), this.contentLanguage.ToText(), this.contentLength.Length() == 0 ? 0L : StringUtil.ParseLong(this.contentLength.ToText()), this.contentType.ToText(), this.lastModified.ToText(), this.isCollection);
					}
					else {
						try {
							// A status of "HTTP/1.1 404 Not Found" gives code "404" and text "Not
							// Found". With a responsedescription of "gone", the stored text
							// becomes "Not Found: gone".
							string code = this.ParseStatusCode(this.status.ToText());
							string statusText = this.ParseStatusText(this.status.ToText());
							if (!code.Equals("200") && this.responseDescription.Length() > 0) {
								statusText = statusText + ": " + this.responseDescription.ToText();
							}
							// The status text is written as the value of each property added since
							// this propstat began. Nothing is written when the propstat had no
							// status text.
							if (this.propStatStart > -1 && this.status.Length() > 0) {
								for (int i = this.propStatStart; i < this.client.GetPropertyCount(); i++) {
									this.client.GetProperty2(i).SetValue(statusText);
								}
							}
						}
						catch (NativeException) {
						}
					}
					// Clears the per-propstat values so the next propstat starts empty.
					this.displayName = new TextBuffer();
					this.contentLanguage = new TextBuffer();
					this.contentLength = new TextBuffer();
					this.contentType = new TextBuffer();
					this.lastModified = new TextBuffer();
					this.isCollection = false;
					// In listing mode any matched custom properties are dropped once the entry has
					// been emitted.
					if (this.client.PropertyNames.GetCount() > 0 && this.client.IsListingResources) {
						this.client.ClearProperties();
					}
					this.propStatStart = -1;
					this.status = new TextBuffer();
					return;
				}
			case 4:
				{
					// Depth 0 here means the DAV:prop element itself is closing.
					if (this.skipDepth == 0) {
						this.state = 3;
						return;
					}
					// After this decrement, 0 means a direct property child of prop has just
					// closed.
					this.skipDepth--;
					if (this.skipDepth == 0) {
						string name = namespaceUri + localName;
						try {
							if (this.client.IsListingResources) {
								if (name.Equals("DAV:displayname")) {
									this.displayName = this.currentText;
								}
								else if (name.Equals("DAV:getcontentlanguage")) {
									this.contentLanguage = this.currentText;
								}
								else if (name.Equals("DAV:getcontentlength")) {
									this.contentLength = this.currentText;
								}
								else if (name.Equals("DAV:getcontenttype")) {
									this.contentType = this.currentText;
								}
								else if (name.Equals("DAV:getlastmodified")) {
									this.lastModified = this.currentText;
								}
								else if (this.client.PropertyNames.IndexOfName(localName) >= 0) {
									// A matched custom property is appended to the client list,
									// with its captured text as the value, or empty text if no
									// buffer was selected.
									int index = this.client.GetPropertyCount();
									this.client.ResizeProperties(index + 1);
									DavProperty property = this.client.GetProperty2(index);
									property.SetLocalName(localName);
									property.SetNamespaceUri(namespaceUri);
									property.SetCulture(this.currentText == null ? "" : this.currentText.ToText());
								}
							}
							else {
								// In property mode every property becomes a new entry whose text
								// holds its attributes as prefix:name="value", separated by
								// spaces.
								int index = this.client.GetPropertyCount();
								this.client.ResizeProperties(index + 1);
								DavProperty property = this.client.GetProperty2(index);
								string attributeText = "";
								for (int i = 0; i < this.currentAttributes.Count; i++) {
									if (i > 0) {
										attributeText += " ";
									}
									NativeXmlAttribute attribute = (NativeXmlAttribute)(this.currentAttributes[i]);
									attributeText = attributeText + attribute.GetPrefix() + ":" + attribute.GetName() + "=\"" + attribute.GetValue() + "\"";
								}
								this.currentAttributes.Clear();
								// The prefix is whatever precedes the first colon in the qualified
								// name, or empty text when there is none. For "D:getetag" the
								// prefix is "D".
								string prefix = qualifiedName.IndexOf(":", StringComparison.Ordinal) >= 0 ? StringUtil.Substring(qualifiedName, 0, qualifiedName.IndexOf(":", StringComparison.Ordinal)) : "";
								property.SetText(attributeText);
								property.SetLocalName(localName);
								// The namespace comes from the client's declaration list by
								// prefix, not from the URI the parser reported.
								property.SetNamespaceUri(this.ResolveNamespaceUri(prefix));
								// The value is the text after the first '>' and before the last
								// '<' of the buffered XML. For an empty element buffered as
								// "<a:x/>" the last '<' comes before the first '>', so no value is
								// set.
								string xml = this.propertyXml.ToText();
								int start = xml.IndexOf(">", StringComparison.Ordinal) + 1;
								int end = xml.LastIndexOf("<", StringComparison.Ordinal);
								if (start > 0 && end > start) {
									property.SetCulture(StringUtil.Substring(xml, start, end));
								}
								this.propertyXml = null;
							}
						}
						catch (NativeException) {
						}
					}
					else if (this.skipDepth == 1 && this.client.IsListingResources && (namespaceUri + localName).Equals("DAV:collection")) {
						this.isCollection = true;
					}
					return;
				}
			}
		}

		
		/// <summary>
		/// Resolves the five predefined XML entities and decimal character references; "#65" gives
		/// 'A'. Any other entity, or a reference that int.Parse rejects such as "#x41", is written
		/// back unchanged as "&amp;#x41;".
		/// </summary>
		public override void OnEntityReference(string entity, Asn1Support.TextBuffer output) {
			output.SetLength(0);
			if (entity.Equals("lt")) {
				output.AppendString("<");
			}
			else if (entity.Equals("gt")) {
				output.AppendString(">");
			}
			else if (entity.Equals("amp")) {
				output.AppendString("&");
			}
			else if (entity.Equals("apos")) {
				output.AppendString("\'");
			}
			else if (entity.Equals("quot")) {
				output.AppendString("\"");
			}
			else if (entity.StartsWith("#", StringComparison.Ordinal)) {
				try {
					char c = (char)int.Parse(StringUtil.SubstringFrom(entity, 1));
					output.AppendChar(c);
				}
				catch (System.Exception) {
				}
			}
			if (output.Length == 0) {
				output.AppendString("&" + entity + ";");
			}
		}
		
		/// <summary>
		/// Returns the URI of the first client declaration with this prefix, or empty text if none
		/// matches.
		/// </summary>
		private string ResolveNamespaceUri(string prefix) {
			for (int i = 0; i < this.client.GetNamespaces().Count; i++) {
				NamespaceDeclaration declaration = (NamespaceDeclaration)(this.client.GetNamespaces()[i]);
				if (declaration.GetPrefix().Equals(prefix)) {
					return declaration.GetNamespaceUri();
				}
			}
			return "";
		}
		
		/// <summary>
		/// Returns the second whitespace-separated token of the status line. For "HTTP/1.1 207
		/// Multi-Status" that is "207". If tokenizing throws, it returns "200".
		/// </summary>
		protected internal string ParseStatusCode(string statusLine) {
			StringTokenizer tokenizer = new StringTokenizer(statusLine);
			try {
				tokenizer.NextToken();
				return tokenizer.NextToken();
			}
			catch (System.Exception) {
				return "200";
			}
		}
		
		/// <summary>
		/// Returns everything after the status code. A line that ends at the code, or one that
		/// fails to tokenize, yields "OK".
		/// </summary>
		protected internal string ParseStatusText(string statusLine) {
			StringTokenizer tokenizer = new StringTokenizer(statusLine);
			try {
				tokenizer.NextToken();
				string code = tokenizer.NextToken();
				// For "HTTP/1.1 200 OK", the code "200" is found at index 9, so start is 9 + 3 + 1
				// = 13, which gives "OK". The search takes the first occurrence of the code text.
				int start = statusLine.IndexOf(code, StringComparison.Ordinal) + code.Length + 1;
				if (start < statusLine.Length) {
					return StringUtil.SubstringFrom(statusLine, start);
				}
				return "OK";
			}
			catch (System.Exception) {
				return "OK";
			}
		}
		
		/// <summary>
		/// Records each declaration in two places. The client's document-wide list gains it only if
		/// its URI is new, so a second prefix for the same URI is not added there. The local
		/// in-scope table always gets it.
		/// </summary>
		public override void OnNamespaceDeclaration(string prefix, string uri) {
			ObjectList namespaces = this.client.GetNamespaces();
			bool known = false;
			for (int i = 0; i < namespaces.Count; i++) {
				if (((NamespaceDeclaration)(namespaces[i])).GetNamespaceUri().Equals(uri)) {
					known = true;
				}
			}
			if (!known) {
				this.client.GetNamespaces().Add(new NamespaceDeclaration(uri, prefix));
			}
			// Redeclaring a prefix overwrites its URI in place instead of adding a second entry.
			int index = this.namespacePrefixes.IndexOf(prefix);
			if (index < 0) {
				this.namespacePrefixes.Add(prefix);
				this.namespaceUris.Add(uri);
				return;
			}
			this.namespaceUris.SetAt(uri, index);
		}
		
		/// <summary>
		/// Removes the prefix from the in-scope table when its declaring element closes.
		/// </summary>
		public override void OnNamespaceEnd(string prefix) {
			int index = this.namespacePrefixes.IndexOf(prefix);
			if (index > -1) {
				this.namespacePrefixes.RemoveAt(index);
				this.namespaceUris.RemoveAt(index);
			}
		}
		
		/// <summary>
		/// Text outside a selected buffer is discarded.
		/// </summary>
		public override void OnText(string text) {
			if (this.currentText != null) {
				this.currentText.AppendString(text);
			}
		}
		
		/// <summary>
		/// Only sections of type "CDATA" are captured.
		/// </summary>
		public override void OnCData(string sectionType, string text) {
			if (this.currentText != null && sectionType.Equals("CDATA")) {
				this.currentText.AppendString(text);
			}
		}
	}
	
	/// <summary>
	/// HTTP client that sends its form variables in one of three encodings. It runs one send or
	/// reset at a time, and forwards connection and transfer events to the owner when the owner
	/// implements IHttpRequestEventListener.
	/// </summary>
	internal class FormRequest : HttpClient2 {
		/// <summary>
		/// Encoding values 0 to 2 appear as literals in ExecuteAction and SetEncodingType.
		/// </summary>
		internal const int EncodingUrlEncoded = 0;
		
		internal const int EncodingMultipart = 1;
		
		internal const int EncodingRaw = 2;
		
		/// <summary>
		/// Action values 0 to 2 are passed as literals by CancelRequest, Send and Reset.
		/// </summary>
		protected internal const int FormCancelAction = 0;
		
		protected internal const int FormSendAction = 1;
		
		protected internal const int FormResetAction = 2;
		
		/// <summary>
		/// Non-zero while a send or reset is running. Read and written only under syncRoot.
		/// </summary>
		private int currentAction;
		
		private int encoding;
		
		private ObjectList formVariables = new ObjectList();
		
		private MimeEngine mimeEngine;
		
		private IHttpRequestEventListener listener;
		
		/// <summary>
		/// Events are forwarded only when the owner implements the listener interface. Otherwise
		/// they are dropped.
		/// </summary>
		public FormRequest(object owner, object context) : base(owner, context) {
			if (owner is IHttpRequestEventListener) {
				this.listener = (IHttpRequestEventListener)owner;
			}
			// Separate MIME engine used to build multipart bodies. The -1 message limit is passed
			// as is.
			this.mimeEngine = new MimeEngine(null, context);
			this.mimeEngine.SetMessageLimit(-1);
		}
		
		public override void Dispose(bool disposing) {
			if (this.mimeEngine != null) {
				this.mimeEngine.Dispose();
			}
			base.Dispose(disposing);
		}
		
		public void AddFormVariable(string name, string value) {
			this.formVariables.Add(new FormData(name, value));
		}
		
		public override void CancelRequest() {
			this.ExecuteAction(0);
		}
		
		public override void Reset() {
			this.ExecuteAction(2);
		}
		
		public void Send() {
			this.ExecuteAction(1);
		}
		
		public void SendToUrl(string url) {
			this.SetUrl(url);
			this.ExecuteAction(1);
		}
		
		/// <summary>
		/// Joins the variables as name=value pairs separated by '&amp;'. Two variables a=1 and b=2
		/// give "a=1&amp;b=2". The value comes from GetBoundary on each FormData.
		/// </summary>
		private string BuildQueryString() {
			TextBuffer query = new TextBuffer();
			for (int i = 0; i < this.GetFormVariableCount(); i++) {
				FormData variable = this.GetFormVariable(i);
				query.AppendString(StringUtil.UrlEncode(3, variable.GetName()));
				query.AppendChar('=');
				query.AppendString(StringUtil.UrlEncode(3, variable.GetBoundary()));
				if (i < this.GetFormVariableCount() - 1) {
					query.AppendChar('&');
				}
			}
			return query.ToText();
		}
		
		/// <summary>
		/// The usePlatformURLEncoder setting always reads "false", and writes to it are accepted
		/// but ignored. All other settings go to the base class.
		/// </summary>
		protected internal override string HandleProperty(PropertyRequest request) {
			if (request.NameEquals("usePlatformURLEncoder") == false) {
				return base.HandleProperty(request);
			}
			if (request.IsGet() == true) {
				return "false";
			}
			return "";
		}
		
		public override void Get(string url) {
			this.SetUrl(url);
			base.ExecuteMethod(1);
		}
		
		public override void Head(string url) {
			this.SetUrl(url);
			base.ExecuteMethod(3);
		}
		
		public override void Post(string url) {
			this.SetUrl(url);
			base.ExecuteMethod(2);
		}
		
		public override void Delete(string url) {
			this.SetUrl(url);
			base.ExecuteMethod(6);
		}
		
		/// <summary>
		/// Cancel interrupts at once without taking the lock, so it can stop a send that is running
		/// on another thread. A send or reset claims currentAction under the lock, runs with the
		/// lock released, and clears the claim in the finally block.
		/// </summary>
		public void ExecuteAction(int action) {
			if (action == 0) {
				this.Interrupt();
				return;
			}
			object lockObject = this.syncRoot;
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(lockObject, ref lockTaken);
				// A second send or reset started while one is running fails with error 143 rather
				// than waiting.
				if (this.currentAction != 0) {
					throw new NativeException(143, "Busy performing other action.");
				}
				this.PrepareAction();
				this.currentAction = action;
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			try {
				// Reset clears the variables and MIME parts, resets the base client, and restores
				// URL-encoding and a 60-second timeout.
				if (action == 2) {
					this.formVariables.Clear();
					this.mimeEngine.DoAction(5);
					base.ExecuteMethod(4);
					this.SetEncodingType(0);
					this.SetTimeout(60);
					return;
				}
				switch (this.encoding) {
				default:
					{
						return;
					}
				case 0:
					{
						// URL-encoded mode posts the query string as the body.
						this.SetPostData(StringUtil.GetBytes(this.BuildQueryString()));
						base.ExecuteMethod(2);
						return;
					}
				case 1:
					{
						// Multipart mode clears old parts, adds one part per variable with a
						// form-data Content-Disposition header, builds the message, and posts it.
						this.mimeEngine.DoAction(5);
						ObjectList parts = this.mimeEngine.GetParts();
						for (int i = 0; i < this.GetFormVariableCount(); i++) {
							FormData variable = this.GetFormVariable(i);
							variable.SetData(StringUtil.GetBytes(variable.GetBoundary()));
							variable.SetEncoding(0);
							variable.SetHeaders("Content-Disposition: form-data; name=\"" + variable.GetName() + "\"\r\n");
							parts.Add(variable);
						}
						// The boundary is read only after the message has been built.
						this.mimeEngine.DoAction(4);
						this.SetContentType("multipart/form-data; boundary=\"" + this.mimeEngine.GetBoundary() + "\"");
						this.SetPostData(this.mimeEngine.GetMessageBytes());
						base.ExecuteMethod(2);
						return;
					}
				case 2:
					{
						// Raw mode sends a GET with the query string appended. Base URL U becomes
						// U?a=1.
						string baseUrl = this.GetUrl();
						this.SetUrl(baseUrl + "?" + this.BuildQueryString());
						try {
							base.ExecuteMethod(1);
						}
						finally {
							// The base URL is restored even when the GET throws, so the query is
							// not appended twice on the next send.
							this.SetUrl(baseUrl);
						}
						return;
					}
				}
			}
			finally {
				// Runs on success, failure or an early return, so the busy flag is always cleared.
				lockObject = this.syncRoot;
				lockTaken = false;
				try {
					System.Threading.Monitor.Enter(lockObject, ref lockTaken);
					this.currentAction = 0;
				}
				finally {
					if (lockTaken) {
						System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
		}
		
		/// <summary>
		/// Changing the encoding also resets the Content-Type. Raw mode clears it, and values other
		/// than 0 to 2 leave it unchanged.
		/// </summary>
		public void SetEncodingType(int value) {
			this.encoding = value;
			switch (this.encoding) {
			default:
				{
					return;
				}
			case 0:
				{
					this.SetContentType("application/x-www-form-urlencoded");
					return;
				}
			case 1:
				{
					this.SetContentType("multipart/form-data");
					return;
				}
			case 2:
				{
					this.SetContentType("");
					return;
				}
			}
		}
		
		public int GetEncodingType() {
			return this.encoding;
		}
		
		public FormData GetFormVariable(int index) {
			this.EnsureFormVariable(index);
			return (FormData)(this.formVariables[index]);
		}
		
		/// <summary>
		/// Throws error 202 outside 0 to Count-1. A null slot is replaced with an empty FormData,
		/// so the getter never returns null.
		/// </summary>
		internal void EnsureFormVariable(int index) {
			if (index < 0 || index >= this.formVariables.Count) {
				throw new NativeException(202, "Invalid FormVarIndex.");
			}
			if (this.formVariables[index] == null) {
				this.formVariables.SetAt(new FormData(), index);
			}
		}
		
		public ObjectList GetFormVariables() {
			return this.formVariables;
		}
		
		public int GetFormVariableCount() {
			return this.formVariables.Count;
		}
		
		/// <summary>
		/// Negative counts are rejected with error 202.
		/// </summary>
		public void SetFormVariableCount(int count) {
			if (count < 0) {
				throw new NativeException(202, "Invalid FormVarCount.");
			}
			this.formVariables.SetCount(count);
		}
		
		public override void OnConnected(int statusCode, string description) {
			if (this.listener != null) {
				this.listener.FireConnected(statusCode, description);
			}
		}
		
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail) {
			if (this.listener != null) {
				this.listener.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		
		public override void FireRedirect(string location, bool[] accept) {
			if (this.listener != null) {
				this.listener.FireRedirect(location, accept);
			}
		}
		
		public override void OnDisconnected(int statusCode, string description) {
			base.OnDisconnected(statusCode, description);
			if (this.listener != null) {
				this.listener.FireDisconnected(statusCode, description);
			}
		}
		
		/// <summary>
		/// Header and cookie events are passed on only while no response object is set.
		/// </summary>
		public override void FireHeader(string field, string value) {
			if (this.listener != null && this.response == null) {
				this.listener.FireHeader(field, value);
			}
		}
		
		public override void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (this.listener != null && this.response == null) {
				this.listener.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}
		
		public override void OnStartTransfer(int direction) {
			if (this.listener != null) {
				this.listener.FireStartTransfer(direction);
			}
		}
		
		/// <summary>
		/// The percentage comes from the per-direction transfer tracker.
		/// </summary>
		public override void OnTransfer(int direction, long bytesTransferred, byte[] text) {
			if (this.listener != null) {
				this.listener.FireTransfer(direction, bytesTransferred, this.transfers[direction].GetPercentDone(bytesTransferred), text);
			}
		}
		
		public override void OnEndTransfer(int direction) {
			if (this.listener != null) {
				this.listener.FireEndTransfer(direction);
			}
		}
		
		public override void RaiseError(int errorCode, string description) {
			if (this.listener != null) {
				this.listener.FireError(errorCode, description);
			}
		}
		
		public override void OnLog(int logLevel, string message, string logType) {
			if (this.listener != null) {
				this.listener.FireLog(logLevel, message, logType);
			}
		}
		
		public override void FireStatus(string httpVersion, int statusCode, string description) {
			if (this.listener != null) {
				this.listener.FireStatus(httpVersion, statusCode, description);
			}
		}
	}
	
	/// <summary>
	/// HTTP client that posts form fields and files as multipart/form-data. The body is written to
	/// a temporary file before sending. Like FormRequest, it allows one action at a time and
	/// forwards events to an IUploadEventListener owner.
	/// </summary>
	internal class FileUploadRequest : HttpClient2 {
		public const int BusyErrorCode = 532;
		
		private const int ActionCancel = 0;
		
		private const int ActionSend = 1;
		
		private const int ActionReset = 2;
		
		/// <summary>
		/// Writer for the multipart body. Its parts list is rebuilt on every send.
		/// </summary>
		protected internal MimeEngine multipartWriter;
		
		private int currentAction;
		
		private ObjectList fileVariables = new ObjectList();
		
		private ObjectList formFields = new ObjectList();
		
		private IUploadEventListener listener;
		
		public FileUploadRequest(object owner, object context) : base(owner, context) {
			if (owner is IUploadEventListener) {
				this.listener = (IUploadEventListener)owner;
			}
			this.multipartWriter = new MimeEngine(null, context);
			// Headers are left out of the writer's output so the body holds only the parts.
			// Content-Type is sent separately with the boundary.
			this.multipartWriter.SetIncludeHeaders(false);
			this.multipartWriter.SetMessageLimit(-1);
		}
		
		public override void Dispose(bool disposing) {
			if (this.multipartWriter != null) {
				this.multipartWriter.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Maps upload-specific settings onto the writer or file variables. Setter branches end
		/// with empty text, and unknown names go to the base class.
		/// </summary>
		protected internal override string HandleProperty(PropertyRequest request) {
			if (request.NameEquals("DontFoldHeaders") == true) {
				return this.multipartWriter.HandleProperty(request);
			}
			if (request.NameEquals("FoldHeaders") == true) {
				if (request.IsGet() == true) {
					// bool.ToString gives "True" or "False", the inverse of the writer's
					// DontFoldHeaders flag.
					return (!this.multipartWriter.GetDontFoldHeaders()).ToString() ?? "";
				}
				this.multipartWriter.SetDontFoldHeaders(!request.GetBoolValue());
			}
			else if (request.NameEquals("FileVarContentTransferEncoding") == true) {
				int index = request.GetIndex();
				if (request.IsGet() == true) {
					return this.GetFileVariable(index).GetFieldName();
				}
				this.GetFileVariable(index).SetFieldName(request.GetValue());
			}
			else if (request.NameEquals("HTTPMethod") == true) {
				// An unset method reads as "POST".
				if (request.IsGet() == true) {
					if (this.GetRequestMethod().Length != 0) {
						return this.GetRequestMethod();
					}
					return "POST";
				}
				this.SetRequestMethod(request.GetValue());
			}
			else {
				return base.HandleProperty(request);
			}
			return "";
		}
		
		public void AddFileVariable(string name, string fileName) {
			this.fileVariables.Add(new FormDataPart(name, fileName, null, null));
		}
		
		public void AddFormField(string name, string value) {
			this.formFields.Add(new FormData(name, value));
		}
		
		public override void CancelRequest() {
			this.PerformAction(0);
		}
		
		public override void Reset() {
			this.PerformAction(2);
		}
		
		public void SendRequest() {
			this.PerformAction(1);
		}
		
		public void SendRequestToUrl(string url) {
			this.SetUrl(url);
			this.PerformAction(1);
		}
		
		public FormData GetFormField(int index) {
			this.EnsureFormField(index);
			return (FormData)(this.formFields[index]);
		}
		
		internal void EnsureFormField(int index) {
			if (index < 0 || index >= this.formFields.Count) {
				throw new NativeException(202, "Invalid FormVarIndex.");
			}
			if (this.formFields[index] == null) {
				this.formFields.SetAt(new FormData(), index);
			}
		}
		
		public ObjectList GetFormFields() {
			return this.formFields;
		}
		
		public int GetFormFieldCount() {
			return this.formFields.Count;
		}
		
		public void AppendFormField(FormData field) {
			this.formFields.Add(field);
		}
		
		public void RemoveFormField(int index) {
			this.formFields.RemoveAt(index);
		}
		
		public FormDataPart GetFileVariable(int index) {
			this.EnsureFileVariable(index);
			return (FormDataPart)(this.fileVariables[index]);
		}
		
		internal void EnsureFileVariable(int index) {
			if (index < 0 || index >= this.fileVariables.Count) {
				throw new NativeException(202, "Invalid FileVarIndex.");
			}
			if (this.fileVariables[index] == null) {
				this.fileVariables.SetAt(new FormDataPart(), index);
			}
		}
		
		public int GetFileVariableCount() {
			return this.FileVariableTotal();
		}
		
		public ObjectList GetFileVariables() {
			return this.fileVariables;
		}
		
		public int FileVariableTotal() {
			return this.fileVariables.Count;
		}
		
		public void AppendFileVariable(FormDataPart file) {
			this.fileVariables.Add(file);
		}
		
		public void RemoveFileVariable(int index) {
			this.fileVariables.RemoveAt(index);
		}
		
		public override void Get(string url) {
			this.SetUrl(url);
			base.ExecuteMethod(1);
		}
		
		public override void Head(string url) {
			this.SetUrl(url);
			base.ExecuteMethod(3);
		}
		
		public override void Post(string url) {
			this.SetUrl(url);
			base.ExecuteMethod(2);
		}
		
		public override void Delete(string url) {
			this.SetUrl(url);
			base.ExecuteMethod(6);
		}
		
		/// <summary>
		/// Same locking as FormRequest.ExecuteAction but with busy error 532. The cleanup here also
		/// deletes the temp body file and settles any response, under the lock.
		/// </summary>
		private void PerformAction(int action) {
			if (action == 0) {
				this.Interrupt();
				return;
			}
			object lockObject = this.syncRoot;
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(lockObject, ref lockTaken);
				if (this.currentAction != 0) {
					throw new NativeException(BusyErrorCode, "Busy performing current action.");
				}
				this.PrepareAction();
				this.currentAction = action;
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			// Stays null unless a body is built, so cleanup knows whether there is a file to
			// delete.
			ExpiryInfo tempFile = null;
			try {
				// Reset clears fields and files, resets the base client, and restores redirects 0,
				// a transfer limit of 0 and a 60-second timeout.
				if (action == 2) {
					this.formFields.Clear();
					this.fileVariables.Clear();
					base.ExecuteMethod(4);
					this.SetFollowRedirects(0);
					this.SetTransferredDataLimit(0L);
					this.SetTimeout(60);
					return;
				}
				// Clears parts left from an earlier send before adding the current ones.
				this.multipartWriter.DoAction(5);
				int fieldCount = this.GetFormFieldCount();
				int fileCount = this.FileVariableTotal();
				ObjectList parts = this.multipartWriter.GetParts();
				for (int i = 0; i < fieldCount; i++) {
					FormData field = this.GetFormField(i);
					// Field values are encoded with the request charset instead of a fixed
					// encoding.
					field.SetData(StringUtil.EncodeString(field.GetBoundary(), this.GetCharset()));
					// For names that pass IsAsciiName the raw name is cleared.
					if (field.IsAsciiName()) {
						field.SetNameRaw("");
					}
					field.SetEncoding(0);
					field.SetTransferEncoding("");
					parts.Add(field);
				}
				for (int i = 0; i < fileCount; i++) {
					FormDataPart file = this.GetFileVariable(i);
					// A file with no content type gets "application/octet-stream", stored through
					// SetName.
					if (file.GetContentType().Length == 0) {
						file.SetName("application/octet-stream");
					}
					// With no transfer encoding configured, the part uses encoding 4 and no
					// transfer-encoding header. Otherwise the configured value is used.
					if (file.GetFieldName().Length == 0) {
						file.SetEncoding(4);
						file.SetTransferEncoding("");
					}
					else {
						file.SetTransferEncoding(file.GetFieldName());
					}
					parts.Add(file);
				}
				// With no fields and no files, no body or boundary is built, and the POST goes out
				// with whatever post data was already set.
				if (fieldCount + fileCount > 0) {
					tempFile = ExpiryInfo.CreateTempFile("ipw","tmp");
					this.multipartWriter.SetOutputFile(StringUtil.GetBytes(tempFile.GetPath()));
					this.multipartWriter.DoAction(3);
					// A Content-Type set by the caller keeps its value and gains the boundary
					// parameter, for example "multipart/mixed; boundary=\"...\"". Otherwise
					// multipart/form-data is used.
					string contentType = this.GetContentType();
					if (contentType.Length > 0) {
						this.SetContentType(contentType + "; boundary=\"" + this.multipartWriter.GetBoundary() + "\"");
					}
					else {
						this.SetContentType("multipart/form-data; boundary=\"" + this.multipartWriter.GetBoundary() + "\"");
					}
					this.SetPostDataFile(tempFile.GetPath());
				}
				// Always POSTs, whatever HTTPMethod holds at this point.
				base.ExecuteMethod(2);
				return;
			}
			finally {
				// The temp file is deleted after every send attempt. A failed delete becomes a
				// warning rather than an error.
				if (tempFile != null) {
					try {
						tempFile.Delete();
					}
					catch (System.Exception) {
						this.ReportWarning(new NativeException(TempFileErrorCode, "Could not delete temporary file \"" + tempFile.GetFileName() + "\"."));
					}
				}
				lockObject = this.syncRoot;
				lockTaken = false;
				try {
					System.Threading.Monitor.Enter(lockObject, ref lockTaken);
					try {
						// A 201 response is read before being cleared, and read errors are
						// ignored. Any other response is cleared without reading.
						if (this.response != null) {
							if (this.response.GetStatusCode() == 201) {
								try {
									this.ReadResponse(false, false);
								}
								catch (NativeException) {
								}
							}
							this.ClearResponse();
						}
					}
					finally {
						// Runs even if reading or clearing the response throws, so the busy flag
						// is always released.
						this.currentAction = 0;
						this.FinishAction();
					}
				}
				finally {
					if (lockTaken) {
						System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
		}
		
		public override void OnConnected(int statusCode, string description) {
			if (this.listener != null) {
				this.listener.FireConnected(statusCode, description);
			}
		}
		
		public override void OnConnectionStatus(string connectionEvent, int statusCode, string description, string detail) {
			if (this.listener != null) {
				this.listener.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		
		public override void FireRedirect(string location, bool[] accept) {
			if (this.listener != null) {
				this.listener.FireRedirect(location, accept);
			}
		}
		
		public override void OnDisconnected(int statusCode, string description) {
			base.OnDisconnected(statusCode, description);
			if (this.listener != null) {
				this.listener.FireDisconnected(statusCode, description);
			}
		}
		
		public override void NotifyError(int errorCode, string description) {
			if (this.listener != null) {
				this.listener.FireError(errorCode, description);
			}
		}
		
		public override void FireHeader(string field, string value) {
			if (this.listener != null && this.response == null) {
				this.listener.FireHeader(field, value);
			}
		}
		
		public override void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (this.listener != null && this.response == null) {
				this.listener.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}
		
		/// <summary>
		/// Direction 0 is reported as upload progress starting at 0. Other directions go through as
		/// ordinary transfer events.
		/// </summary>
		public override void OnStartTransfer(int direction) {
			if (this.listener != null) {
				if (direction == 0) {
					this.listener.FireUploadProgress(0);
				}
				else {
					this.listener.FireStartTransfer(direction);
				}
			}
		}
		
		/// <summary>
		/// For direction 0 only the percentage is reported, with no byte count or data.
		/// </summary>
		public override void OnTransfer(int direction, long bytesTransferred, byte[] text) {
			if (this.listener != null) {
				int percentDone = this.transfers[direction].GetPercentDone(bytesTransferred);
				if (direction == 0) {
					this.listener.FireUploadProgress(percentDone);
				}
				else {
					this.listener.FireTransfer(direction, bytesTransferred, percentDone, text);
				}
			}
		}
		
		public override void OnEndTransfer(int direction) {
			if (this.listener != null) {
				if (direction == 0) {
					this.listener.FireUploadProgress(100);
				}
				else {
					this.listener.FireEndTransfer(direction);
				}
			}
		}
		
		public override void OnLog(int logLevel, string message, string logType) {
			if (this.listener != null) {
				this.listener.FireLog(logLevel, message, logType);
			}
		}
		
		public override void FireStatus(string httpVersion, int statusCode, string description) {
			if (this.listener != null) {
				this.listener.FireStatus(httpVersion, statusCode, description);
			}
		}
	}
}
