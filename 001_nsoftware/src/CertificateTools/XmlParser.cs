/*
 * Parses XML text incrementally, reading characters from a growing StringBuilder and reporting
 * start and end elements, text, whitespace, comments, declarations, CDATA, doctype and entity
 * references. These are reported as virtual On* events that forward to an IFileOperations handler,
 * and the parser can also build an ElementNode tree. Input arrives through WriteText,
 * WriteCharsCore, ParseStream or ParseFile, and each append is followed by Advance, which hands
 * the new end offset to ScanInput; FinishDocument then checks the final state. The cursor, the
 * lagging eventOffset and markupOffset, and the text, name and entity ranges all index
 * inputBuffer, are shared by every emit helper, and are shifted together by CompactBuffer when
 * content is not cached. Once a tree exists, path strings move a current node whose attribute and
 * namespace lists become the parser's own, so later attribute and namespace edits act on that
 * node.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Asn1Support;

namespace CertificateTools {
#pragma warning disable 0067
    internal partial class XmlParser : ByteConstants {

		
		/// <summary>
		/// Number of characters read per chunk in ParseFile; ParseStream uses its own 4096-char
		/// array instead.
		/// </summary>
		public const int BufferSize = 10000;

		/// <summary>
		/// Bit flags ORed into CharClassTable entries; one character can carry several, e.g. 'a'
		/// carries both CharNameStart and CharName.
		/// </summary>
		const byte CharWhitespace = 1;
		const byte CharNameStart = 2;
		const byte CharName = 4;

		
		/// <summary>
		/// Error codes passed to NativeException. ValidateElementIndex and ValidateNamespaceIndex
		/// throw the literal 202, which equals ErrorInvalidIndex, and ResolveElementPrefix also
		/// uses this code for unknown element prefixes.
		/// </summary>
		public const int ErrorUnbalancedTag = 201;
		public const int ErrorInvalidIndex = 202;
		public const int ErrorUnknownAttributePrefix = 203;
		public const int ErrorInvalidCharacter = 204;
		public const int ErrorInvalidEndState = 205;
		public const int ErrorUnbalancedElements = 206;
		public const int ErrorInvalidXPath = 207;
		public const int ErrorInvalidOperation = 208;
		public const int ErrorNotSupported = 209;
		public const int ErrorDomNotBuilt = 210;

		public const int ErrorAttributeMissing = 107;
		
		public const int ErrorOffsetCode = 10201;

		/// <summary>
		/// CompactBuffer compares state against ContextText, whose value 0 equals StateContent.
		/// </summary>
		const int ContextText = 0;
		const int ContextTag = 1;
		const int ContextDeclaration = 2;

		/// <summary>
		/// Modes for FlushCollectedText: Text fires all pending text, Whitespace fires it as
		/// whitespace, Trimmed splits trailing whitespace into its own event, and Content fires
		/// text up to trailing whitespace while keeping that whitespace pending. ResolveEntity
		/// compares stringProcessingOptions against 1, the value of FlushModeWhitespace.
		/// </summary>
		const int FlushModeText = 0;
		const int FlushModeWhitespace = 1;
		const int FlushModeTrimmed = 2;
		const int FlushModeContent = 3;

		/// <summary>
		/// Values stored in state; ResetState sets 0, which is StateContent. FinishDocument accepts
		/// only StateContent or StateAfterMarkup as a final state. ResetParser and FinishDocument
		/// treat StateAfterMarkup, StateContent and StateContentEntity as states where trailing
		/// characters still count as text.
		/// </summary>
		const int StateContent = 0;
		const int StateElementName = 1;
		const int StateTagOpen = 2;
		const int StateInTag = 3;
		const int StateAttributeName = 4;
		const int StateAfterAttributeName = 5;
		const int StateAfterEquals = 6;
		const int StateUnquotedValue = 7;
		const int StateAfterMarkup = 8;
		const int StateReserved9 = 9;
		const int StateReserved10 = 10;
		const int StateSingleQuotedValue = 11;
		const int StateDoubleQuotedValue = 12;
		const int StateEndTag = 13;
		const int StateEndTagTrailer = 29;
		const int StateContentEntity = 14;
		const int StateUnquotedEntity = 15;
		const int StateSingleQuotedEntity = 16;
		const int StateDoubleQuotedEntity = 17;
		const int StateAfterEndTag = 18;
		const int StateCommentStart = 19;
		const int StateComment = 20;
		const int StateCommentDash = 30;
		const int StateCommentEnd = 31;
		const int StateProcessingInstruction = 21;
		const int StateMarkupDeclaration = 22;
		const int StateDeclaration = 23;
		const int StateCData = 24;
		const int StateCDataKeyword = 25;
		const int StateDeclSingleQuote = 26;
		const int StateDeclDoubleQuote = 27;
		const int StateInternalSubset = 28;

		/// <summary>
		/// Bits in parsingOptions. Both are set by default, so unknown prefixes are reported
		/// through OnError instead of being thrown.
		/// </summary>
		const int IgnoreBadAttributePrefixesFlag = 1;
		const int IgnoreBadElementPrefixesFlag = 2;

		/// <summary>
		/// Matches name=value pairs in declaration text: group 1 is the name, group 3 is the value
		/// without quotes, and \2 requires a closing quote of the same kind as the opening one. For
		/// version="1.0" encoding='UTF-8' it yields (version, 1.0) and then (encoding, UTF-8).
		/// </summary>
		static RegexHelper AttributePattern = new RegexHelper("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");

		/// <summary>
		/// Compared case-insensitively with element names to set and clear inScript.
		/// </summary>
		const string ScriptTag = "SCRIPT";
		const string XmlnsPrefix = "xmlns";
		const string UnbalancedTagMessage = "Unbalanced element tag: ";

		/// <summary>
		/// These static checks read the shared table, so per-instance changes made by
		/// SetExtraNameChars or SetAllowLeadingDigit are not seen here; the instance methods
		/// IsNameStart and IsNameChar read charTable instead.
		/// </summary>
		internal static bool IsStaticNameStart(char c) { return (CharClassTable[(int)c] & CharNameStart) != 0; }
		internal static bool IsStaticNameChar(char c) { return (CharClassTable[(int)c] & CharName) != 0; }


		

		/// <summary>
		/// Holds one entry per UTF-16 code unit, so indexing with (int)c is in range for every
		/// char. All instances share it until EnsureOwnCharTable gives an instance its own copy.
		/// </summary>
		public static byte[] CharClassTable = new byte[65536];

		/// <summary>
		/// Fills the table once: first the whitespace characters, then characters that may start
		/// and continue a name, then characters that may only continue one, such as digits, '-',
		/// '.' and combining marks. The ranges follow the XML name character classes within the
		/// 16-bit range.
		/// </summary>
		static XmlParser() {
			MarkChars(' ', ' ', CharWhitespace);
			MarkChars('\t', '\t', CharWhitespace);
			MarkChars('\n', '\n', CharWhitespace);
			MarkChars('\r', '\r', CharWhitespace);
			MarkChars('\f', '\f', CharWhitespace);

			const byte startAndName = CharNameStart | CharName;
			MarkChars(':', ':', startAndName);
			MarkChars('_', '_', startAndName);
			MarkChars('A', 'Z', startAndName);
			MarkChars('a', 'z', startAndName);
			MarkChars(0xC0, 0xD6, startAndName);
			MarkChars(0xD8, 0xF6, startAndName);
			MarkChars(0xF8, 0x2FF, startAndName);
			MarkChars(0x370, 0x37D, startAndName);
			MarkChars(0x37F, 0x1FFF, startAndName);
			MarkChars(0x200C, 0x200D, startAndName);
			MarkChars(0x2070, 0x218F, startAndName);
			MarkChars(0x2C00, 0x2FEF, startAndName);
			MarkChars(0x3001, 0xD7FF, startAndName);
			MarkChars(0xF900, 0xFDCF, startAndName);
			MarkChars(0xFDF0, 0xFFFD, startAndName);

			MarkChars('-', '-', CharName);
			MarkChars('.', '.', CharName);
			MarkChars(0xB7, 0xB7, CharName);
			MarkChars('0', '9', CharName);
			MarkChars(0x300, 0x36F, CharName);
			MarkChars(0x203F, 0x2040, CharName);
		}

		/// <summary>
		/// Both ends are inclusive and the flags are ORed in, so overlapping ranges accumulate
		/// bits; MarkChars('0', '9', CharName) marks ten entries.
		/// </summary>
		private static void MarkChars(int first, int last, byte flags) {
			for (int i = first; i <= last; i++)
				CharClassTable[i] |= flags;
		}

   		protected internal const int SpaceDefault = 0;
		protected internal const int SpacePreserve = 1;

		/// <summary>
		/// Current scanner state, one of the State* constants.
		/// </summary>
		private int state;
		/// <summary>
		/// Turns buffer ranges into name strings; ResetState replaces it with a fresh instance
		/// every time.
		/// </summary>
		private NameAtomizer nameAtomizer;
		private string elementName;
		private string attributeName;
		 /// <summary>
		 /// Holds the input text, and every offset indexes into it. When cacheContent is off,
		 /// CompactBuffer removes already reported text from its front.
		 /// </summary>
		 protected  internal System.Text.StringBuilder inputBuffer;
		private bool validateNesting;
		private bool buildDom;
		private bool allowReservedCharacters;
		/// <summary>
		/// Checked by FinishDocument when validateNesting is on, and cleared there and in
		/// ResetParser.
		/// </summary>
		private bool markupFound;
		private bool htmlComments;
		
		 /// <summary>
		 /// Qualified names of open elements. StartElementName pushes them and EndElement pops them
		 /// when validateNesting is on; FinishDocument fails if any remain.
		 /// </summary>
		 protected  internal Asn1Support.ObjectList openElements;
		private NamespaceScope namespaceScope;
		 /// <summary>
		 /// Declarations collected for the element being parsed; SetXPath replaces this list with
		 /// the selected node's own list.
		 /// </summary>
		 protected  internal Asn1Support.ObjectList namespaces;
		private bool xpathCaseSensitive;
		 /// <summary>
		 /// Attributes collected for the element being parsed, or, after SetXPath, the selected
		 /// node's own list, which AddAttribute, UpdateAttribute and RemoveAttribute change in
		 /// place.
		 /// </summary>
		 protected  internal Asn1Support.ObjectList attributes;
		 protected  internal ElementNode rootNode;
		 /// <summary>
		 /// During parsing, new elements become children of this node; afterwards it is the
		 /// selection target. It is null when no node is open or selected.
		 /// </summary>
		 protected  internal ElementNode currentNode;

		private string extraNameChars;
		private string extraStartChars;
		/// <summary>
		/// Returns the text between the two lagging offsets, i.e. the markup read since the last
		/// event moved eventOffset forward.
		/// </summary>
		public string GetRawText() {
			return inputBuffer.ToString(eventOffset, markupOffset - eventOffset);
		}
		public string GetPendingText() { return inputBuffer.ToString(textStart, textEnd - textStart); }
		public string GetNameText() { return inputBuffer.ToString(nameStart, nameEnd - nameStart); }
		/// <summary>
		/// When the attribute value contained entities, valueBuffer already holds the decoded part
		/// before the current raw run nameStart..nameEnd, and that run is appended before
		/// returning. Otherwise the raw range is returned directly, or "" for an empty range.
		/// </summary>
		public string GetAttributeValueText() {
			if (valueHasEntities) {
				if (nameStart < nameEnd)
					valueBuffer.AppendString(inputBuffer.ToString(nameStart, nameEnd - nameStart));
				return valueBuffer.ToText();
			} else {
				if (nameEnd > nameStart)
					return inputBuffer.ToString(nameStart, nameEnd - nameStart);
				else
					return "";
			}
		}
		public string GetBufferRange(int start, int end) {
			return inputBuffer.ToString(start, end - start);
		}

		/// <summary>
		/// Result of the last SelectNode. It is reused only when the same absolute path is asked
		/// for again, and it is dropped by writes, tree edits and changes to XPathCaseSensitive.
		/// </summary>
		private ElementNode cachedNode;
		private string cachedXPath;
		
		/// <summary>
		/// Starts as the shared static table; EnsureOwnCharTable swaps in a copy before any
		/// per-instance change.
		/// </summary>
		private byte[] charTable = CharClassTable;
		
		/// <summary>
		/// When true, every character written stays in inputBuffer, which the node offsets and
		/// GetNodeStartText/GetNodeBodyText depend on; SetBuildDom(true) forces it on.
		/// </summary>
		private bool cacheContent = true;
		private bool validateLessThanSign = true;
		private bool recordNamespaces = true;
		
		/// <summary>
		/// Set while inside a SCRIPT element, and cleared at its end tag and by ResetState.
		/// </summary>
		private bool inScript;
		private bool preserveWhitespace;
		private bool errorOnEmptyAttr;
		// Offsets.  
		private int cursor; // Offset of our cursor
		private int eventOffset; // Lagging cursor offset for events
		private int markupOffset; // Lagging cursor offset for markup
		/// <summary>
		/// Number of characters CompactBuffer has removed from the front; added to elementStart
		/// when reporting absolute offsets.
		/// </summary>
		private int discardedCount;
		private int textStart; // Offset for the start of text/markup being collected
		private int textEnd; // Offset for the end of text/markup being collected
		private int nameStart; // Offset for an element name, entity name, etc
		private int nameEnd; // Offset for the end of an element name, entity name, etc
		private int entityStart; // Offset for the start of an entity
		private int entityEnd; // Offset for the end of an entity

		/// <summary>
		/// Set while an attribute value contains entities, so GetAttributeValueText reads
		/// valueBuffer; EndAttribute clears it.
		/// </summary>
		private bool valueHasEntities;
		private int elementStart; // start of element or attribute
		private string selectedXPath = "";		// XPath of the selected element.
		private bool resolveXPathOnSet = true;

		/// <summary>
		/// Both prefix-ignoring flags are on by default.
		/// </summary>
		private int parsingOptions = IgnoreBadAttributePrefixesFlag | IgnoreBadElementPrefixesFlag;

		private bool trackNewlines = true;

		private bool allowLeadingDigit;

		private bool flushOnEndTag = true;

		private bool treatEntityAsText;

		// Escape vars.
		private Asn1Support.TextBuffer valueBuffer = new Asn1Support.TextBuffer();

		/// <summary>
		/// When true, Advance and ParseFile rethrow any error recorded during scanning after each
		/// chunk.
		/// </summary>
		private bool checkPendingException = true;

		private bool disableEntityEvent;

		private bool emitAttributeEvents;

		/// <summary>
		/// Value 1 makes ResolveEntity decode built-in entities even when no tree is being built.
		/// </summary>
		private int stringProcessingOptions = FlushModeText;

		/// <summary>
		/// When false, names reported without a tree drop everything up to the first colon, through
		/// StripPrefix.
		/// </summary>
		protected  internal bool keepQualifiedNames = true;

		private bool stopRequested;
		private string detectedEncoding = "";

		/// <summary>
		/// NameData for open elements. ResolveElementName pushes an entry at each start tag and
		/// pops it at the matching end tag, and AddNamespace fills in URIs for entries that still
		/// lack one.
		/// </summary>
		Stack<NameData> nameStack = new Stack<NameData>();

		/// <summary>
		/// When set, top-level comments, declarations and elements are kept as a sibling chain
		/// starting at rootNode, and GetSearchRoot skips ahead to the first element in that chain.
		/// </summary>
		private bool searchFromRoot;

		private bool namespaceAware = true;

		private IFileOperations eventHandler;

		/// <summary>
		/// Set to 1 after StartElement, 2 after EndElement, and 0 after ResetState.
		/// </summary>
		private int lastTagKind;



		/// <summary>
		/// EnableEvents turns events on whatever handler is passed, but the handler is stored only
		/// if it implements IFileOperations; otherwise the On* methods have nothing to forward to.
		/// Initialize creates the lists that ResetState clears, so it must run before any parsing.
		/// </summary>
		public XmlParser(object handler, object owner) : base(owner) {
			EnableEvents(handler);
			if (handler is IFileOperations)
				eventHandler = (IFileOperations)handler;
			Initialize();
		}

		/// <summary>
		/// Drops references to the buffer, lists and tree before base disposal.
		/// </summary>
		public override void Dispose(bool disposing) {
			 openElements = null;
			namespaceScope = null;
			attributes = null;
			namespaces = null;
			nameAtomizer = null;
			rootNode = null;
			currentNode = null;
			inputBuffer = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// A handler that does not implement IFileOperations is ignored, and the previous handler
		/// stays.
		/// </summary>
		public void SetEventHandler(object handler) {
			if (handler is IFileOperations)
				eventHandler = (IFileOperations)handler;
		}
		/// <summary>
		/// Only sets the flag; ResetParser clears it.
		/// </summary>
		public void RequestStop() { stopRequested = true; }
		public ElementNode GetSearchRoot() {
			// With search from root enabled the chain may start with non-element nodes,
			// so the first element node in the chain is returned.
			if (searchFromRoot) {
				ElementNode p = rootNode;
				while (p != null && !p.IsElement()) {
					p = p.GetNextSibling();
				}
				return p;
			} else
				return rootNode;
		}
		
		public ElementNode GetRootNode() {
			return rootNode;
		}

		public void SetRootNode(ElementNode node) {
			rootNode = node;
		}
		
		public ElementNode GetCurrentNode() {
			return currentNode;
		}

		public Asn1Support.ObjectList GetAttributeList() {
			return attributes;
		}


		/// <summary>
		/// Gets or sets options by string name. Getters return bool or int ToString results, so
		/// booleans come back as "True" or "False"; setters, and names without a getter, fall
		/// through to return "". HasXPath works only in set form and returns the match result, and
		/// CustomNamespace can only be set. Unknown names go to the base class.
		/// </summary>
		protected  internal override string GetFeature(PropertyRequest request)  {
			if (request.IsName("IgnoreBadAttributePrefixes")) {
				if (request.IsGet())
					return GetIgnoreBadAttributePrefixes().ToString() ?? "";
				else
					SetIgnoreBadAttributePrefixes(request.GetBool());
			}
			else if (request.IsName("IgnoreBadElementPrefixes")) {
				if (request.IsGet())
					return GetIgnoreBadElementPrefixes().ToString() ?? "";
				else
					SetIgnoreBadElementPrefixes(request.GetBool());
			}
			else if (request.IsName("CacheContent")) {
				if (request.IsGet())
					return GetCacheContent().ToString() ?? "";
				else
					SetCacheContent(request.GetBool());
			}
			else if (request.IsName("DisableEvalEntityEvent")) {
				if (request.IsGet())
					return GetDisableEntityEvent().ToString() ?? "";
				else
					SetDisableEntityEvent(request.GetBool());
			}
			else if (request.IsName("HTMLComments")) {
				if (request.IsGet())
					return htmlComments.ToString() ?? "";
				else
					htmlComments = request.GetBool();
			}
			else if (request.IsName("ResolveXPathOnSet")) {
				if (request.IsGet())
					return resolveXPathOnSet.ToString() ?? "";
				else
					resolveXPathOnSet = request.GetBool();
			}
			else if (request.IsName("CustomNamespace")) {
				if (request.IsGet())
					return "";
				else
					AddNamespace(request.GetString());
			}
			else if (request.IsName("PreserveWhitespace")) {
				if (request.IsGet())
					return preserveWhitespace.ToString() ?? "";
				else
					preserveWhitespace = request.GetBool();
			}
			else if (request.IsName("ErrorOnEmptyAttr")) {
				if (request.IsGet())
					return errorOnEmptyAttr.ToString() ?? "";
				else
					errorOnEmptyAttr = request.GetBool();
			}
			else if (request.IsName("HasXPath") && (!request.IsGet())) {
				return HasXPathMatch(request.GetString()).ToString() ?? "";
			}
			else if (request.IsName("XPathCaseSensitive")) {
				if (request.IsGet())
					if (!xpathCaseSensitive)
						return "False";
					else
						return "True";
				else {
					// The cached selection depends on case sensitivity, so the cache is dropped
					// whenever this setting changes.
					xpathCaseSensitive = request.GetBool();
					cachedXPath = "";
					cachedNode = null;
				}
			}
			else if (request.IsName("CheckPendingException")) {
				if (request.IsGet())
					return checkPendingException.ToString() ?? "";
				else
					checkPendingException = request.GetBool();
			}
			else if (request.IsName("AllowLeadingDigit")) {
				if (request.IsGet())
					return GetAllowLeadingDigit().ToString() ?? "";
				else
					SetAllowLeadingDigit(request.GetBool());
			}
			else if (request.IsName("XContents") && request.IsGet())
				return GetNodeBodyText();
			else if (request.IsName("RawText") && request.IsGet())
				return GetRawText() ?? "";
			else if (request.IsName("StringProcessingOptions")) {
				 if (request.IsGet())
					return GetStringProcessingOptions().ToString() ?? "";
				else
					SetStringProcessingOptions(request.GetInt());
			}
			else if (request.IsName("CurrentElementOffset") && request.IsGet()) {
				// Without caching, the characters removed by CompactBuffer are added back so the
				// offset stays relative to the whole input.
				if (!cacheContent)
					return (discardedCount + elementStart).ToString() ?? "";
				else
					return elementStart.ToString() ?? "";
			}
			else if (request.IsName("ValidateLessThanSign")) {
				if (request.IsGet())
					return validateLessThanSign.ToString() ?? "";
				else
					validateLessThanSign = request.GetBool();
			}
			else if (request.IsName("AllowReservedCharacters")) {
				if (request.IsGet())
					if (!allowReservedCharacters)
						return "False";
					else
						return "True";
				else
					allowReservedCharacters = request.GetBool();
			}
			else if (request.IsName("TreatEntityAsText")) {
				if (request.IsGet())
					return GetTreatEntityAsText().ToString() ?? "";
				else
					SetTreatEntityAsText(request.GetBool());
			}
			else
				return base.GetFeature(request);
			return "";
		}


		
		// parsing options privates

		protected  internal bool GetPreserveWhitespace() { return preserveWhitespace; }
		protected  internal void SetPreserveWhitespace(bool value) { preserveWhitespace = value; }

		protected  internal bool GetFlushOnEndTag() { return flushOnEndTag; }
		protected  internal void SetFlushOnEndTag(bool value) { flushOnEndTag = value; }
		
		protected  internal bool GetTreatEntityAsText() { return treatEntityAsText; }
		protected  internal void SetTreatEntityAsText(bool value) { treatEntityAsText = value; }

		protected  internal bool GetKeepQualifiedNames() { return keepQualifiedNames; }
		protected  internal void SetKeepQualifiedNames(bool value) { keepQualifiedNames = value; }
		
		protected  internal bool GetDisableEntityEvent() { return disableEntityEvent; }
		protected  internal void SetDisableEntityEvent(bool value) { disableEntityEvent = value; }

		protected  internal bool GetEmitAttributeEvents() { return emitAttributeEvents; }
		protected  internal void SetEmitAttributeEvents(bool value) { emitAttributeEvents = value; }

		protected  internal int GetStringProcessingOptions() { return stringProcessingOptions; }
		protected  internal void SetStringProcessingOptions(int value) { stringProcessingOptions = value; }
	    
		/// <summary>
		/// Splits the value at the first colon into prefix and URI; e.g. "a:urn:b" gives prefix "a"
		/// and URI "urn:b". A value without a colon is ignored. While elements are open, NameData
		/// entries with that prefix and an empty URI receive this URI; otherwise the declaration
		/// goes into the current scope.
		/// </summary>
		public void AddNamespace(string value) {
			int sl = value.IndexOf(":", StringComparison.Ordinal);
			if (sl > -1) {
				string ns = StringUtil.Substring(value, 0, sl);
				string url = StringUtil.SubstringFrom(value, sl + 1);
				NamespaceDeclaration declaration = new NamespaceDeclaration(url, ns);
				if (recordNamespaces)
					namespaces.Add(declaration);
				if (nameStack.Count > 0) {
					System.Collections.IEnumerator names = nameStack.GetEnumerator();
					while (names.MoveNext()) {
						NameData name = ((NameData)names.Current);
						if (name.Prefix.Equals(ns) && name.NamespaceUri.Equals(""))
							name.NamespaceUri = url;
					}
				}
				else
					namespaceScope.AddDeclaration(declaration);
			}
		}
		
		public bool GetResolveXPathOnSet() {
		    return resolveXPathOnSet;
		}

		public void SetResolveXPathOnSet(bool value) {
			resolveXPathOnSet = value;
		}

		/// <summary>
		/// Has an empty body, so calls have no effect.
		/// </summary>
		public void ReservedHook(string value) {
		}

		public void SetIgnoreBadAttributePrefixes(bool value) {
			// Sets or clears a single bit and leaves the other bits of parsingOptions unchanged.
			parsingOptions = value ? (parsingOptions | IgnoreBadAttributePrefixesFlag) : ( parsingOptions & ~ IgnoreBadAttributePrefixesFlag);
		}

		public bool GetIgnoreBadAttributePrefixes() {
		    return ((parsingOptions & IgnoreBadAttributePrefixesFlag) != 0);
		}

		public void SetIgnoreBadElementPrefixes(bool value) {
			parsingOptions = value ? (parsingOptions | IgnoreBadElementPrefixesFlag) : ( parsingOptions & ~ IgnoreBadElementPrefixesFlag);
		}

		public bool GetIgnoreBadElementPrefixes() {
		    return ((parsingOptions & IgnoreBadElementPrefixesFlag) != 0);
		}

		public void SetNamespaceAware(bool value) {
            namespaceAware = value;
        }

        public bool GetNamespaceAware() {
            return namespaceAware;
        }

        public void SetSearchFromRoot(bool value) {
			searchFromRoot = value;
		}

		public bool GetSearchFromRoot() {
		    return searchFromRoot;
		}

		public void SetRecordNamespaces(bool value) {
			recordNamespaces = value;
		}
		
		public string GetDetectedEncoding() { return detectedEncoding; }


		/// <summary>
		/// Creates the lists before ResetState, because ResetState only clears lists that already
		/// exist.
		/// </summary>
		private void Initialize() {
			 openElements = new Asn1Support.ObjectList();
			namespaceScope = new NamespaceScope();
			attributes = new Asn1Support.ObjectList();
			namespaces = new Asn1Support.ObjectList();

			ResetState();
		}

		/// <summary>
		/// Returns every offset and the buffer to a fresh start, clears the lists and tree, and
		/// sets the encoding back to utf-8. Settings such as buildDom, cacheContent and
		/// preserveWhitespace are kept.
		/// </summary>
		private void ResetState() {
		    state = 0;
			inScript = false;
			elementName = "";
			attributeName = "";
			cursor = 0;
			elementStart = 0;
			eventOffset = 0;
			markupOffset = 0;
			discardedCount = 0;
			textStart = 0;
			textEnd = 0;
			nameStart = 0;
			nameEnd = 0;
			entityStart = 0;
			entityEnd = 0;

			if (openElements != null)
				 openElements.Clear();
			if (namespaceScope != null)
				namespaceScope.Clear();
			rootNode = null;
			currentNode = null;

			if (attributes != null)
				attributes.Clear();
			if (namespaces != null)
				namespaces.Clear();

			nameAtomizer = new NameAtomizer();
			inputBuffer = new System.Text.StringBuilder();
			SetEncoding("utf-8");
			lastTagKind = 0;
		}

		internal int GetAttributeCount() {
			return attributes.Count;
		}
		internal string GetAttributeName(int index) {
			return ((NativeXmlAttribute)attributes[index]).GetName();
		}
		internal string GetAttributeValueAt(int index) {
			return ((NativeXmlAttribute)attributes[index]).GetValue();
		}

		/// <summary>
		/// Compares stored names exactly and case-sensitively, and the first match wins. A missing
		/// attribute returns "" unless ErrorOnEmptyAttr is set, in which case it throws
		/// ErrorAttributeMissing.
		/// </summary>
		internal string GetAttributeValueByName(string name) {
		    Int32 na = attributes.Count;
			for (int i = 0; i < na; i++) {
				NativeXmlAttribute attr = (NativeXmlAttribute)attributes[i];
				if (attr.GetName().Equals(name))
					return attr.GetValue();
			}
            if (errorOnEmptyAttr) {
				// Throw an exception if it does not exist.
				throw new NativeException(ErrorAttributeMissing, "Attribute does not exist.");
			}
			return "";
		}

		/// <summary>
		/// Compares case-insensitively only when ignoreCase is true; otherwise it delegates to the
		/// exact lookup. The missing-attribute rule is the same.
		/// </summary>
		internal string GetAttributeValueMatching(string name, bool ignoreCase) {
			if (!ignoreCase)
				return GetAttributeValueByName(name);
			Int32 na = attributes.Count;
			for (int i = 0; i < na; i++) {
				NativeXmlAttribute attr = (NativeXmlAttribute)attributes[i];
				if (StringUtil.EqualsIgnoreCase(attr.GetName(), name))
					return attr.GetValue();
			}
            if (errorOnEmptyAttr) {
				// Throw an exception if it does not exist.
				throw new NativeException(ErrorAttributeMissing, "Attribute does not exist.");
			}
			return "";
		}

		internal bool HasAttribute(string name) {
			Int32 na = attributes.Count;
			for (int i = 0; i < na; i++) {
				if (((NativeXmlAttribute) attributes[i]).NameEquals(name))
				    return true;
			}
			return false;
		}
		

		/// <summary>
		/// Requires BuildDOM and a current node. The text before the first colon of name goes to
		/// SetPrefix and the rest to SetNamespaceUri, namespaceUri goes to SetValue, and the new
		/// element becomes the last child of the current node without changing the selection.
		/// </summary>
		public void AppendElement(string name, string namespaceUri, string text) {
			// First, make sure we can do this!
			if (!(GetBuildDom() && currentNode != null))
				throw new NativeException(ErrorDomNotBuilt, "BuildDOM must have been enabled when parsing the file");

			// Create the new element.
			ElementNode element = new ElementNode();
			int sl = name.IndexOf(':');
			if (sl >= 0) {
				element.SetPrefix(StringUtil.Substring(name, 0, sl));
				element.SetNamespaceUri(StringUtil.SubstringFrom(name, sl + 1));
			} else {
				element.SetNamespaceUri(name);
			}
			element.SetValue(namespaceUri);
			element.SetText(text);
			
			currentNode.AppendChild(element);
		}

		public void AddAttribute(string name, string namespaceUri, string value) {
			// First, validate
			if (!(GetBuildDom() && attributes != null))
				throw new NativeException(ErrorDomNotBuilt, "BuildDOM must have been enabled when parsing the file");
			// Names "xmlns" or "xmlns:p" are stored as namespace declarations, not as attributes.
			if (namespaceAware && IsNamespaceAttribute(name)) {
				AddNamespaceDeclaration(name, value);
				return;
			}
			if (HasAttribute(name)) {
				throw new NativeException(ErrorDomNotBuilt, "Attribute already exist");
			}
		    
		    // A colon at position 0 does not count as a prefix separator, so ":x" stays the local
		    // name with no prefix.
		    int sl = name.IndexOf(':');
			string prefix = sl > 0 ? StringUtil.Substring(name, 0, sl) : "";
			string localName = sl > 0 ? StringUtil.SubstringFrom(name, sl + 1) : name;

		    // For "ds:Id" with no URI given, looks up "xmlns:ds" among the current namespaces and
		    // throws if it is not found.
		    if (namespaceAware && sl > 0 && namespaceUri.Length == 0) {
		        NamespaceDeclaration declaration = FindNamespace("xmlns:" + prefix);
		        if (declaration == null)
		            throw new NativeException(ErrorDomNotBuilt, "NamespaceURI not exist");
		        namespaceUri = declaration.GetNamespaceUri();
		    }

			// Add the attribute.
		    attributes.Add(new NativeXmlAttribute(localName, namespaceUri, prefix, value));
		}
		
		/// <summary>
		/// Updates the first attribute whose name matches; an empty namespaceUri keeps the
		/// attribute's existing URI. xmlns names are routed to UpdateNamespace instead.
		/// </summary>
		public void UpdateAttribute(string name, string namespaceUri, string value) {
			// First, validate
			if (!(GetBuildDom() && attributes != null))
				throw new NativeException(ErrorDomNotBuilt, "BuildDOM must have been enabled when parsing the file");
			if (namespaceAware && IsNamespaceAttribute(name)) {
				UpdateNamespace(name, value);
				return;
			}
			if (!HasAttribute(name)) {
				throw new NativeException(ErrorDomNotBuilt, "Attribute not exist");
			}


		    Int32 na = attributes.Count;
			for (int i = 0; i < na; i++) {
				NativeXmlAttribute attr = (NativeXmlAttribute)attributes[i];
				if (attr.NameEquals(name)) {
					if (namespaceUri.Length > 0)
						attr.SetNamespaceUri(namespaceUri);
					attr.SetValue(value);
					break;
				}
			}
		}
		
		/// <summary>
		/// Rejects a declaration that is already present. "xmlns" yields prefix "" and "xmlns:ds"
		/// yields "ds".
		/// </summary>
		public void AddNamespaceDeclaration(string name, string namespaceUri) {
			if (!(GetBuildDom() && attributes != null))
				throw new NativeException(ErrorDomNotBuilt, "BuildDOM must have been enabled when parsing the file");
			if (FindNamespace(name) != null)
				throw new NativeException(ErrorDomNotBuilt, "Namespace already exist");
			
			int sl = name.IndexOf(':');
			string prefix = sl > 0 ? StringUtil.SubstringFrom(name, sl + 1) : "";

			namespaces.Add(new NamespaceDeclaration(namespaceUri, prefix));
		}

		public void UpdateNamespace(string name, string namespaceUri) {
			if (!(GetBuildDom() && attributes != null))
				throw new NativeException(ErrorDomNotBuilt, "BuildDOM must have been enabled when parsing the file");
			NamespaceDeclaration declaration = FindNamespace(name);
			if (declaration == null)
				throw new NativeException(ErrorDomNotBuilt, "Namespace doesn't exist");
			
			declaration.SetNamespaceUri(namespaceUri);
		}
		
		public void ExitCurrentNode(bool removeNode) {
			// Either removes the current element or only its children.
			
			// First, check to see if everything is ok for this method:
			if (!(buildDom && currentNode != null))
				throw new NativeException(ErrorDomNotBuilt, "BuildDOM must have been enabled when parsing the file");
			
			if (removeNode) {
				if (currentNode.GetParent() == null) {
					// Removing the top element wipes out the whole tree.
					currentNode = rootNode = null;
				} else {
					ElementNode parent = currentNode.GetParent();
					parent.RemoveChild(currentNode);
					currentNode = parent;
				}
			} else {
				currentNode.RemoveAllChildren();
			}
			// The removed node or its children may be the cached selection, so the cache is
			// cleared.
			cachedNode = null;
			cachedXPath = "";
		}
		
		public string GetAttribute(string name) {
			return GetAttributeValueByName(name);
		}
		
		/// <summary>
		/// Removes only the first matching attribute; a name that is not found is not an error.
		/// </summary>
		public void RemoveAttribute(string name) {
			// First, check to see if everything is ok for this method:
			if (!(buildDom && attributes != null))
				throw new NativeException(ErrorDomNotBuilt, "BuildDOM must have been enabled when parsing the file");
			Int32 na = attributes.Count;
			for (int i = 0; i < na; i++) {
				if (((NativeXmlAttribute)attributes[i]).NameEquals(name)) {
					attributes.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Requires that markup was found, as FinishDocument(true) does.
		/// </summary>
		public virtual void Finish() {
			FinishDocument(true);
		}

		public virtual void Write(string text) {
			// For the event
			WriteText(text);
		}

		public void WriteChars(char[] buffer, int offset, int count) {
			WriteCharsCore(buffer, offset, count);
		}

		/// <summary>
		/// Resolves prefix through LookupNamespaceUri on the current node, falling back to the root
		/// node, and returns "" when there is no tree.
		/// </summary>
		public string GetValueByXPath(string prefix) {
			if (currentNode != null)
				return currentNode.LookupNamespaceUri(prefix);
			if (rootNode != null)
				return rootNode.LookupNamespaceUri(prefix);
			return "";
		}

		/// <summary>
		/// Works out the encoding from a byte order mark or the first four bytes. It then reads raw
		/// bytes up to the first '&gt;' and feeds that header, decoded, to WriteText, so the parser
		/// sees the XML declaration before the reader takes over. For UTF-8 and UTF-32 byte order
		/// marks it returns without feeding anything, leaving the stream just past the mark.
		/// </summary>
		private void DetectEncoding(ByteStream stream) {
			detectedEncoding = "";
			bool utf16 = false;
			ByteBuffer2 header = new ByteBuffer2();
			int b0 = (int)stream.ReadByte() & 0xFF;
			int b1 = (int)stream.ReadByte() & 0xFF;
			int b2 = (int)stream.ReadByte() & 0xFF;

			if (b0 == 0xef && b1 == 0xbb && b2 == 0xbf) {
				detectedEncoding = "UTF-8";
				return;
			}
			// The fourth byte is read only when there is no UTF-8 byte order mark.
			int b3 = (int)stream.ReadByte() & 0xFF;

			if (b0 == 0x00 && b1 == 0x00 && b2 == 0xFE && b3 == 0xFF)
				detectedEncoding = "UTF-32BE";
			else if (b0 == 0xFF && b1 == 0xFE && b2 == 0x00 && b3 == 0x00)
				detectedEncoding = "UTF-32LE";
			else if (b0 == 0xFE && b1 == 0xFF) {
				detectedEncoding = "UTF-16BE";
				utf16 = true;
			} else if (b0 == 0xFF && b1 == 0xFE) {
				detectedEncoding = "UTF-16LE";
				utf16 = true;
			}

			// After a UTF-16 byte order mark, bytes 3 and 4 are already content and are kept; a
			// UTF-32 mark uses all four bytes.
			if (!StringUtil.IsNullOrEmpty(detectedEncoding)) {
				if (!utf16)
					return;
				header.AppendBytes(new byte[] { (byte)b2, (byte)b3 });
			} else {
				// Without a byte order mark, "<?" written as 16-bit units shows the byte order.
				// Anything else is taken as UTF-8, and all four bytes are kept.
				if (b0 == 0x00 && b1 == '<' && b2 == 0x00 && b3 == '?')
					detectedEncoding = "UTF-16BE";
				else if (b0 == '<' && b1 == 0x00 && b2 == '?' && b3 == 0x00)
					detectedEncoding = "UTF-16LE";
				else
					detectedEncoding = "UTF-8";
				header.AppendBytes(new byte[] { (byte)b0, (byte)b1, (byte)b2, (byte)b3 });
			}

			// Stops at the first '>' byte or when the stream has no bytes left.
			byte current = 0;
			do {
				current = (byte)((int)stream.ReadByte() & 0xFF);
				header.AppendByte(current);
			} while (current != '>' && stream.AvailableBytes() > 0);

			String s = StringUtil.DecodeBytes(header.ToArray(), detectedEncoding);

			// In UTF-16LE the '>' byte comes before its zero byte, so the first decode can lack
			// the final character; this loop adds bytes until the decoded text ends with '>' or
			// the input runs out.
			while (!s.EndsWith(">", StringComparison.Ordinal) && stream.AvailableBytes() > 0) {
				header.AppendByte((byte)((int)stream.ReadByte() & 0xFF));
				s = StringUtil.DecodeBytes(header.ToArray(), detectedEncoding);
			}
			WriteText(s);
		}

		/// <summary>
		/// Detects the encoding, then reads the rest of the stream as characters through a reader
		/// using that encoding, feeding the parser in 4096-char chunks. IO errors are rethrown as
		/// NativeException with IoErrorCode.
		/// </summary>
		public void ParseStream(ByteStream stream) {
			try {
				// Try to read the XML declaration for charset:
				DetectEncoding(stream);

				// Set the encoding
				SetEncoding(detectedEncoding);

				StreamReader reader = ArrayUtil.CreateStreamReader(ByteStream.ToStream(stream), GetEncoding());
				char[] chars = new char[4096];
				int size;
				while ((size = reader.Read(chars, 0, chars.Length)) > 0) {
					WriteCharsCore(chars, 0, size);
				}
			} catch (IOException ex) {
				throw new NativeException(ex, IoErrorCode, NativeException.GetMessage(ex));
			}
		}

        /// <summary>
        /// Works out the encoding the same way as ParseStream, then reads the file in BufferSize
        /// chunks, compacting the buffer first when content is not cached. After the last chunk, if
        /// a tree exists, selects the root with ValidateXPath("/"). The reader is closed if it was
        /// created, otherwise the file stream is, and errors on close are ignored.
        /// </summary>
        public virtual void ParseFile(string path)
        {
            ByteStream fileStream = null;
            TextReader reader = null;
            cachedXPath = "";
            try
            {
                fileStream = new FileReadStream(path);

                // Try to read the XML declaration for charset:
                DetectEncoding(fileStream);

                // Set the encoding
                SetEncoding(detectedEncoding);

                reader = ThreadWaiter.CreateReader(ByteStream.FromStream(new RewindableStream(ByteStream.ToStream(fileStream))), GetEncoding());
                char[] chars = new char[BufferSize];
                int size;
                while ((size = reader.Read(chars, 0, chars.Length)) > 0)
                {
                    if (cacheContent)
                    {
                        inputBuffer.Append(chars, 0, size);
                    }
                    else
                    {
                        CompactBuffer();
                        inputBuffer.Append(chars, 0, size);
                    }
                    Advance(cursor + size);
                    if (checkPendingException)
                        ThrowPendingException();
                }
                if (GetSearchRoot() != null)
                {
                    ValidateXPath("/");
                }
                return;
            }
            catch (IOException ex)
            {
                throw new NativeException(ex, ParseErrorCode, "Could not parse XML file: " + NativeException.GetMessage(ex));
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
                if (reader == null && fileStream != null)
                {
                    try
                    {
                        fileStream.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public virtual void Clear()
        {
            ResetParser();
        }

		/// <summary>
		/// Delegates to XmlLoader, passing this parser.
		/// </summary>
		public void ParseString(string text) {
			XmlLoader loader = new XmlLoader();
			loader.LoadString(this, text);
		}
		
		public void ParseStreamSource(ByteStream stream) {
			XmlLoader loader = new XmlLoader();
			loader.LoadStream(this, stream, false);
		}
		
		public virtual bool HasNode(string xpath) {
			return HasXPathMatch(xpath);
		}

		/// <summary>
		/// Null, empty or "." paths, and a missing tree, return false; otherwise the selection
		/// moves when the path matches.
		/// </summary>
		public bool SelectionExists(string xpath) {
			// Selects from the existing tree, or returns false if no tree was built.

			// Test for empty string
			if (xpath == null || xpath.Equals("") || xpath.Equals(".")) {
				return false;
			}

			// Get tree or return false
			if (GetSearchRoot() == null) {
				return false;
			}

			return SetXPath(xpath);
		}		
    	
		/// <summary>
		/// Requires BuildDOM and an existing tree.
		/// </summary>
		public void ExecuteXPath(string xpath) {
			if (!(buildDom && GetSearchRoot() != null))
				throw new NativeException(ErrorDomNotBuilt, "BuildDOM must have been enabled when parsing the file");
		
			XPathExecutor executor = new XPathExecutor();
			executor.Execute(this, xpath);
		}
		
		public void SetCacheContent(bool value) {
			cacheContent = value;
		}

		public bool GetCacheContent() {
		    return cacheContent;
		}

		public Asn1Support.ObjectList GetAttributeCollection() {
			return attributes;
		}

		/// <summary>
		/// Appends without checking for duplicates or xmlns names, unlike AddAttribute.
		/// </summary>
		internal void AddAttributeCore(string name, string namespaceUri, string prefix, string value) {
		    attributes.Add(new NativeXmlAttribute(name, namespaceUri, prefix, value));
		}

		/// <summary>
		/// index must lie in 0..child count - 1 of the current node, otherwise 202 is thrown.
		/// </summary>
		public ElementNode GetNodeAt(int index) {
			// Test validity
			ValidateElementIndex(index);
			return currentNode.GetChildAt(index);
		}

		internal void ValidateElementIndex(int index) {
			if (index < 0 || index >= currentNode.GetChildCount())
				throw new NativeException(202, "Invalid ElementIndex.");
		}

		public Asn1Support.ObjectList GetChildNodes() {
		    if (currentNode == null)
		        return new Asn1Support.ObjectList();
			return currentNode.GetElements();
		}

		public int GetElementCount() {
			if (currentNode == null)
				return 0;
			return currentNode.GetChildCount();
		}

		public NamespaceDeclaration GetNamespaceAt(int index) {
			// Test validity
			ValidateNamespaceIndex(index);
			return (NamespaceDeclaration)namespaces[index];
		}

		internal void ValidateNamespaceIndex(int index) {
			if (index < 0 || index >= namespaces.Count)
				throw new NativeException(202, "Invalid NamespaceIndex.");
		}

		public Asn1Support.ObjectList GetNamespaces() {
			return namespaces;
		}

		public int GetNamespaceCount() { return namespaces.Count; }

		public string GetExtraNameChars() { if (extraNameChars != null) return extraNameChars; else return ""; }

		// The HTML mailer's names: a "name=value" setting, and the charset of the input.
		public string _sjA(string text) { return Config(text); }
		public void _Hsf(string value) { SetCharset(value); }
		/// <summary>
		/// Gives each character both name flags in this instance's table. Null or empty input is
		/// ignored and keeps the previous value, and a later call only adds characters, never
		/// removes them.
		/// </summary>
		public void SetExtraNameChars(string chars) {
			if (chars == null || chars.Length == 0)
				return;

			EnsureOwnCharTable();

			Int32 na = chars.Length;
			for (int i = 0; i < na; i++)
				charTable[(int)chars[i]] |= CharNameStart | CharName;

			extraNameChars = chars;
		}

		public string GetExtraStartChars() { if (extraStartChars != null) return extraStartChars; else return ""; }

		/// <summary>
		/// Gives each character the whitespace flag in this instance's table; null or empty input
		/// is ignored.
		/// </summary>
		public void SetExtraStartChars(string chars) {
			if (chars == null || chars.Length == 0)
				return;

			EnsureOwnCharTable();

			Int32 na = chars.Length;
			for (int i = 0; i < na; i++)
				charTable[(int)chars[i]] |= CharWhitespace;

			extraStartChars = chars;
		}

		public bool GetAllowLeadingDigit() { return allowLeadingDigit; }
		
		/// <summary>
		/// Adds or removes only the name-start flag on '0' through '9'; digits keep their name flag
		/// either way.
		/// </summary>
		public void SetAllowLeadingDigit(bool value) {
			EnsureOwnCharTable();

			for (int i = '0'; i < '9' + 1; i++)
				charTable[i] = value ? (byte)(charTable[i] | CharNameStart) : (byte)(charTable[i] & ~CharNameStart);
				
			allowLeadingDigit = value;
		}

		public int GetParsingOptions() { return parsingOptions; }
		public void SetParsingOptions(int value) {
			parsingOptions = value;
		}

		public bool GetTrackNewlines() {
		    return trackNewlines;
		}

		public void SetTrackNewlines(bool value) {
			trackNewlines = value;
		}

		public bool GetBuildDom() { return buildDom; }
		/// <summary>
		/// Enabling forces nesting validation and content caching on. Disabling turns caching off
		/// but leaves validateNesting as it was.
		/// </summary>
		public void SetBuildDom(bool value) {
			buildDom = value;
			if (value) {
				validateNesting = true;
			    cacheContent = true;
			} else {
				cacheContent = false;
			}
		}
		public bool GetValidateNesting() { return validateNesting; }
		public void SetValidateNesting(bool value) {
			validateNesting = value;
		}
		/// <summary>
		/// Relative to the current buffer, so after CompactBuffer it excludes the discarded
		/// characters.
		/// </summary>
		public int GetReadPosition() {
			return cursor;
		}
		public void WriteElement(string text, bool requireMarkup) {
			WriteElementCore(text, requireMarkup, true);
		}
		/// <summary>
		/// With reset true, clears all state first. It then parses text as a complete document with
		/// a tree and selects the root, so a missing tree throws even when FinishDocument did not.
		/// </summary>
		public void WriteElementCore(string text, bool requireMarkup, bool reset) {
			// No reset before this method.
			if (reset)
				ResetParser();
			SetBuildDom(true);
			WriteText(text);
			FinishDocument(requireMarkup);
			
			// Above call may not throw an exception, this is here to throw one.
			ValidateXPath("/");
		}

		/// <summary>
		/// Clears the cached path because new input can change the tree. Without caching,
		/// CompactBuffer first drops already reported text and shifts the offsets, so cursor +
		/// length still marks the new end.
		/// </summary>
		public virtual void WriteText(string text) {
			cachedXPath = "";
			if (cacheContent)
				inputBuffer.Append(text);
			else {
				CompactBuffer();
				inputBuffer.Append(text);
			}

		    var length = text.Length;
		    Advance(cursor + length);
		}

		/// <summary>
		/// A null buffer or negative offset is ignored. count is clamped to the array; e.g. length
		/// 10, offset 8 and count 5 give count 2.
		/// </summary>
		public virtual void WriteCharsCore(char[] buffer, int offset, int count) {
			if (buffer == null || offset < 0)
				return;
			cachedXPath = "";
			if (offset + count > buffer.Length)
				count = buffer.Length - offset;
			if (cacheContent)
				inputBuffer.Append(buffer, offset, count);
			else {
				CompactBuffer();
				inputBuffer.Append(buffer, offset, count);
			}
			cachedXPath = "";
			Advance(cursor + count);
		}

		/// <summary>
		/// Flushes pending text as a text event only when flush is true.
		/// </summary>
		public void FlushPending(bool flush) {
			if (flush) 
				FlushCollectedText(FlushModeText);
		}

		public void ResetDocument(bool flush) {
			if (flush) 
				FlushCollectedText(FlushModeText);
			ResetState();
		}

		/// <summary>
		/// If no text range is pending but the scanner is in a content state, the text up to the
		/// cursor counts as pending, so it is flushed first. Then state, selection, the pending
		/// exception and the stop flag are all reset.
		/// </summary>
		public virtual void ResetParser() {
			if (textStart >= textEnd) {
				if (state == StateAfterMarkup || state == StateContent || state == StateContentEntity) {
					textEnd = cursor;
				}
			}
			FlushCollectedText(FlushModeText);
			ResetState();
			selectedXPath = "";
			cachedXPath = "";
			cachedNode = null;
			SetPendingException(null);
			markupFound = false;
			stopRequested = false;
		}

		/// <summary>
		/// Counts trailing characters in a content state as text and flushes them with trailing
		/// whitespace split off. Then checks, in order: open elements remaining, a required tree
		/// that is absent, the scanner stopped inside markup, and no markup at all. For the input
		/// "&lt;a&gt;" the first check throws ErrorUnbalancedElements.
		/// </summary>
		internal void FinishDocument(bool requireMarkup) {
			markupOffset = cursor;
			if (textStart >= textEnd) {
				if (state == StateAfterMarkup || state == StateContent || state == StateContentEntity)
					textEnd = cursor;
			}
			FlushCollectedText(FlushModeTrimmed);
			if (validateNesting && openElements.Count > 0)
				throw new NativeException(ErrorUnbalancedElements, "Document contains unbalanced elements.");
			if (buildDom) {
				if (requireMarkup && currentNode == null)
					throw new NativeException(ErrorDomNotBuilt, "DOM tree unavailable: no XML markup was found in input text.");
			}
			if (state != StateContent && state != StateAfterMarkup)
				throw new NativeException(ErrorInvalidEndState, "Invalid end state for parser.");

			if (validateNesting && !markupFound)
				throw new NativeException(ErrorInvalidEndState, "no XML markup was found in input text.");

			markupFound = false;
		}

		/// <summary>
		/// Returns the range from StartIndex to LineNumber, which EndElement sets to the cursor
		/// after the end tag. It needs cached content because the offsets index the full buffer.
		/// </summary>
		public string GetNodeStartText()
		{
			if (currentNode == null || !cacheContent)
				return "";
			return GetRange(currentNode.StartIndex, currentNode.LineNumber);
		}

		/// <summary>
		/// Returns the range from EndIndex to LinePosition, which EndElement sets to elementStart
		/// at the end tag, or to EndIndex for an empty element, so the result is then "".
		/// </summary>
		public string GetNodeBodyText()
		{
			if (currentNode == null || !cacheContent)
				return "";
			return GetRange(currentNode.EndIndex, currentNode.LinePosition);
		}

		public string GetRange(int start, int end) {
		    return inputBuffer.ToString(start, end - start);
		}

		/// <summary>
		/// Each of these accessors returns "" (or 0) when nothing is selected, and otherwise
		/// returns the single property of the current node read in its body.
		/// </summary>
		public String GetNodeValue(){
    		if (currentNode == null)
    			return "";
    		return currentNode.GetNamespaceUri();
    	}

    	public String GetNodeFullText(){
    		if (currentNode == null)
    			return "";
    		return currentNode.GetName();
    	}

	   	public String GetNodeInnerValue(){
    		if (currentNode == null)
    			return "";
    		return currentNode.GetBaseUri();
    	}

	   	public String GetNodeOuterValue(){
    		if (currentNode == null)
    			return "";
    		return currentNode.GetValue();
    	}

    	public String GetParentNodeFullText(){
    		if (currentNode == null || currentNode.GetParent() == null)
    			return "";
    		return currentNode.GetParent().GetName();
    	}

    	public Int32 GetNodeDepth(){
    		if (currentNode == null)
    			return 0;
    		return currentNode.GetCount();
    	}

    	public String GetNodeNamespace(){
    		if (currentNode == null)
    			return "";
    		return currentNode.GetPrefix();
    	}

    	public String GetNodeName(){
    		if (currentNode == null)
    			return "";
    		return currentNode.GetText();
    	}
    	
    	public string GetSelectedValue() { return selectedXPath; }

		/// <summary>
		/// Uses SelectNode, which updates the path cache but leaves currentNode unchanged.
		/// </summary>
		public bool HasXPathMatch(string xpath) {
			// Finds whether the given XPath points to a valid location in the current tree,
			// without changing the selection.

			// Don't waste time
			if (xpath == null || xpath.Equals("") || xpath.Equals(".")) {
				return false;
			}

			// No tree, no go.
			if (GetSearchRoot() == null) {
				return false;
			}

			return SelectNode(xpath) != null;
		}

		public ElementNode GetLastNode() {
			return currentNode;
		}

		/// <summary>
		/// A cache hit requires an absolute path, because relative paths depend on currentNode. A
		/// leading '/' starts from the search root; a relative path starts from currentNode, or
		/// from the search root when nothing is selected. Steps come from splitting on '/' with
		/// empty parts skipped, so "/a//b" yields a and b, and "/" alone returns the search root.
		/// </summary>
		public ElementNode SelectNode(string xpath) {
			if (xpath.Equals(cachedXPath) && cachedXPath.StartsWith("/", StringComparison.Ordinal))
				return cachedNode;

			cachedXPath = xpath;
			bool absolute = false;
			if (xpath.StartsWith("/", StringComparison.Ordinal)) {
				absolute = true;
				xpath = StringUtil.SubstringFrom(xpath, 1);
			}
			ElementNode node = null;
			if (absolute || currentNode == null) {
				node = GetSearchRoot();
			} else {
				node = currentNode;
			}

			var steps = new FileEnumerator(xpath, "/");
			steps.SetSkipEmpty(true);
			if (steps.HasNext() && node != null)
				node = node.SelectCore(steps, absolute, namespaceAware, searchFromRoot, xpathCaseSensitive);

			cachedNode = node;
			return node;
		}

		/// <summary>
		/// Null, empty or "." is accepted silently; any other path that does not match throws
		/// ErrorInvalidXPath.
		/// </summary>
		public virtual void ValidateXPath(string xpath) {
			// Test for empty string
			if (xpath == null || xpath.Equals("") || xpath.Equals(".")) {
				return;
			}

			if (!SetXPath(xpath)) {
				throw new NativeException(ErrorInvalidXPath, "Invalid XPath.");
			}
		}

		/// <summary>
		/// On a match, switches currentNode and adopts the node's attribute and namespace lists. It
		/// stores either the node's full path or the given path as the selection. No match leaves
		/// the selection unchanged.
		/// </summary>
		public bool SetXPath(string xpath) {
			// Test for empty string
			if (xpath == null || xpath.Equals("") || xpath.Equals("."))
			    return false;

			// Get tree or return false
			if (GetSearchRoot() == null)
				throw new NativeException(ErrorDomNotBuilt, "DOM tree unavailable (set BuildDOM to true and reparse).");

			// Match against full path.
			ElementNode node = SelectNode(xpath);
			if (node != null) {
				currentNode = node;
				attributes = currentNode.Attributes;
				namespaces = currentNode.Namespaces;

				// Only convert to full path if requested.
				if (resolveXPathOnSet)
					xpath = node.GetPath();

				selectedXPath = xpath;
			}
			return node != null;
		}

		public void SetNodeValue(string text) {
		    if (currentNode != null)
		        currentNode.SetText(text);
	    }

		/// <summary>
		/// Clears result first and swallows every exception, so a failed lookup leaves result
		/// empty; on a match the selection moves to xpath.
		/// </summary>
		public void TryGetAttributeValue(string xpath, string name, TextBuffer result) {
		    try  {
    			result.Clear();
    			if (HasXPathMatch(xpath)) {
    				ValidateXPath(xpath);
    				result.SetText(GetAttributeValueByName(name));
    			}
    		}
    		catch (Exception){}
    	}

		/// <summary>
		/// Works like TryGetAttributeValue but stores GetNodeName, which is the current node's
		/// text.
		/// </summary>
		public void TryGetNodeValue(string xpath, TextBuffer result) {
		    try  {
    			result.Clear();
    			if (HasXPathMatch(xpath)) {
    				ValidateXPath(xpath);
    				result.SetText(GetNodeName());
    			}
    		}
    		catch (Exception){}
    	}

		protected  internal bool IsWhitespace(char c) {
			return (charTable[(int)c] & CharWhitespace) != 0;
		}

		protected  internal bool IsNameChar(char c) {
			return (charTable[(int)c] & CharName) != 0;
		}

		protected  internal bool IsNameStart(char c) {
			return (charTable[(int)c] & CharNameStart) != 0;
		}
		
		/// <summary>
		/// True when nesting is not validated or reserved characters are allowed; in that case
		/// ResolveEntity accepts an empty entity name.
		/// </summary>
		private bool IsLenient() {
			return (!validateNesting || allowReservedCharacters);
		}

		/// <summary>
		/// Reports entity text as text and moves both lagging offsets forward, so the same span is
		/// not reported again.
		/// </summary>
		private void EmitEntityText(string text) {
			 if (text.Length > 0) {
				OnText(text);

				if (buildDom && currentNode != null) {
					currentNode.AppendText(text);
				}

				// Move lagging cursors to show where we have read to.
				eventOffset = markupOffset;
				textStart = textEnd;
			}
		}

		private void FlushCollectedText(int mode) {

			// Checks the lagging cursor positions, fires the text events as appropriate, and
			// moves the lagging cursors along when the events have happened.

			// If we're actually not behind, just reset everything.
			if (textStart >= textEnd) {
				// With nothing pending, the text start follows the cursor, except right after
				// markup when whitespace is not preserved, where the start is kept.
				if (preserveWhitespace || state != StateAfterMarkup)
					textStart = cursor;
				return;
			}
			string text;
			int i;
			switch (mode) {
				case FlushModeText:
					text = GetPendingText();
					OnText(text);
					if (buildDom && currentNode != null) {
						currentNode.AppendText(text);
					}
					break;
				case FlushModeWhitespace:
					OnWhitespace(GetPendingText());
					break;
				case FlushModeTrimmed:
					// Separate trailing whitespace unless it is preserved.
					i = textEnd;
					if (!preserveWhitespace) {
						// e.g. pending "ab  " from 0 to 4 stops i at 2, firing text "ab" and then
						// whitespace "  ".
						for (; i > textStart && ((charTable[inputBuffer[i - 1]] & CharWhitespace) != 0); i--)
						{
						}
					}
					if (i > textStart) {
						text = inputBuffer.ToString(textStart, i-textStart);
						OnText(text);
						if (buildDom && currentNode != null) {
							currentNode.AppendText(text);
						}
					}
					if (i < textEnd) {
						OnWhitespace(inputBuffer.ToString(i, textEnd-i));
					}
					break;
				case FlushModeContent:
					// Content up to the trailing whitespace - fire regardless of whitespace setting.
					 i = textEnd;
					for (; i > textStart && ((charTable[inputBuffer[i - 1]] & CharWhitespace) != 0); i--)
					{
					}
					if (i > textStart) {
						text = inputBuffer.ToString(textStart, i-textStart);
						OnText(text);
						eventOffset = markupOffset;
						if (buildDom && currentNode != null) {
							currentNode.AppendText(text);
						}
					}
					textStart = i;
					return;// Skip lag settings below.
			}
			// Reset lagging cursors.
			eventOffset = markupOffset;
			textStart = textEnd;
		}

		/// <summary>
		/// Recognizes lt, gt, amp, apos, quot and numeric references; "#x41" is read as hex and
		/// "#65" as decimal, and both give 'A'. A number that fails to parse appends nothing, and
		/// any other name leaves output empty.
		/// </summary>
		private void ResolveBuiltInEntity(System.Text.StringBuilder buffer, int start, int end, Asn1Support.TextBuffer output) {

			// Examine the entity name to see if it is a predefined entity or a character reference.

			var length = end - start;
			if (length == 2 && buffer[start]=='l' && buffer[start+1]=='t') {
				output.AppendChar('<');
				return;
			} else if (length ==2 && buffer[start]=='g' && buffer[start+1]=='t') {
				output.AppendChar('>');
				return;
			} else if (length ==3 && buffer[start]=='a' && buffer[start+1]=='m' && buffer[start+2]=='p') {
				output.AppendChar('&');
				return;
			} else if (length ==4 && buffer[start]=='a' && buffer[start+1]=='p' && buffer[start+2]=='o' && buffer[start+3]=='s') {
				output.AppendChar('\'');
				return;
			} else if (length ==4 && buffer[start]=='q' && buffer[start+1]=='u' && buffer[start+2]=='o' && buffer[start+3]=='t') {
				output.AppendChar('\"');
				return;
			} else if (length > 0 && buffer[start]=='#') {
				try{
					if (buffer[start+1] =='x')
						output.AppendChar((char)StringUtil.ParseHex(buffer.ToString(start+2, end-(start+2))));
					else
						output.AppendChar((char)int.Parse(buffer.ToString(start+1, end-(start+1))));
				} catch (Exception){}
				return;
			}
		}

		/// <summary>
		/// Built-in entities are decoded only when building a tree or when stringProcessingOptions
		/// is 1. Otherwise, or for unknown names, the reference is rebuilt as '&amp;' plus the
		/// name, plus ';' only if ';' ended it. The entity event may then replace the value.
		/// </summary>
		private string ResolveEntity(char terminator)
		{
			Asn1Support.TextBuffer value = new Asn1Support.TextBuffer(16);

			// resolve the entity 
			if (buildDom || stringProcessingOptions == 1) {
				ResolveBuiltInEntity(inputBuffer, entityStart, entityEnd, value);
			}
			if (value.Length == 0)
			{
				string name = GetBufferRange(entityStart, entityEnd);
				// An empty name means a bare '&'. Outside lenient mode this throws, quoting the
				// character just before the entity.
				if (!IsLenient() && StringUtil.IsNullOrEmpty(name))
					throw new NativeException(ErrorInvalidCharacter, "Unescaped character " + inputBuffer[entityStart-1].ToString() + " in the XML");

				value.AppendChar('&');
				value.AppendString(name); 
				if (terminator==';')
					value.AppendChar(terminator);
			}

			if (!disableEntityEvent) {
				// Fire an event even if not resolved.
				String entityName = GetBufferRange(entityStart, entityEnd);
				OnEntityReference(entityName, value);
			}

			return value.ToText();
		}

		/// <summary>
		/// Takes the element name from the name range and moves nameStart forward for the
		/// attributes that follow. With validateNesting it opens a namespace scope and records the
		/// name for matching the end tag.
		/// </summary>
		private void StartElementName() {
			elementName = nameAtomizer.GetName(inputBuffer, nameStart, nameEnd);
			nameStart = cursor;
			attributeName = "";  // flags the attribute parse

			if (validateNesting) {
				namespaceScope.PushScope();
				openElements.Add(elementName);
			}
		}

		private void EndAttributeName() {
			attributeName = nameAtomizer.GetName(inputBuffer, nameStart, nameEnd);
			nameStart = cursor;
		}

		/// <summary>
		/// xmlns attributes are handled only when validateNesting and namespaceAware are both on.
		/// The prefix after the colon ("" for plain xmlns) is then declared in scope and recorded,
		/// and it is applied to this element's already collected attributes with that prefix, since
		/// those can come before the declaration.
		/// </summary>
		private void EndAttribute(){
		    if (validateNesting && namespaceAware && attributeName.StartsWith(XmlnsPrefix, StringComparison.Ordinal)) {
				string prefix = "";
				int pos = attributeName.IndexOf(":", StringComparison.Ordinal);
				if (pos > 0)
					prefix = StringUtil.SubstringFrom(attributeName, pos + 1);
				string uri = GetNameText();
				NamespaceDeclaration declaration = new NamespaceDeclaration(uri, prefix);
				if (recordNamespaces)
					namespaces.Add(declaration);
				namespaceScope.AddDeclaration(declaration);
			    	Int32 na = attributes.Count;
				for (int i = 0; i < na; i++) {
					NativeXmlAttribute attr = (NativeXmlAttribute)attributes[i];
					if (attr != null && prefix.Equals(attr.GetPrefix()))
						attr.SetNamespaceUri(uri);
				}
				OnNamespaceDeclaration(prefix, uri);
			} else if (emitAttributeEvents){
				// report the attribute directly instead of collecting it
			    OnAttribute(attributeName, GetAttributeValueText());
			} else {
				// In strict mode an unknown prefix throws NativeException; it is caught here and
				// the attribute is kept under its unresolved name.
				NameData name;
				try {
					name = namespaceAware ? ResolveAttributeName(attributeName) : new NameData(attributeName);
				} catch (NativeException){
					name = new NameData(attributeName);
				}
				AddAttributeCore(name.LocalName, name.NamespaceUri, name.Prefix, GetAttributeValueText());
			}
			// Resets the per-attribute state for the next attribute.
			attributeName = "";	// flag the attribute parse
			nameStart = cursor;
			valueHasEntities = false;
		}

		/// <summary>
		/// A self-closing tag fires both the start and end events, in that order, with isEmpty
		/// true.
		/// </summary>
		private void EmptyElement() {
			StartElement(true);
			EndElement(true);
		}
		/// <summary>
		/// Opens an element: detects SCRIPT, resolves the name when validating (pushing it on
		/// nameStack) and fires OnStartElement. With BuildDOM it then creates a node holding the
		/// current attribute and namespace lists and the offsets elementStart and cursor, and
		/// descends into that node.
		/// </summary>
		private void StartElement(bool isEmpty) {
		    if (elementName.Length == 6
		        && StringUtil.EqualsIgnoreCase(ScriptTag, elementName))
		        inScript = true;

			if (buildDom || validateNesting) {
				NameData name;
				if (validateNesting) {
					name = ResolveElementName(elementName, true);
				} else {
					name = new NameData(keepQualifiedNames ? elementName : StripPrefix(elementName));
				}
				OnStartElement(name.NamespaceUri, name.LocalName, elementName, isEmpty);
				if (buildDom) {
					// Create a new element.
					ElementNode element = new ElementNode(currentNode, name, attributes, namespaces, elementStart, cursor);
					AddNode(element);
					currentNode = element;
					// A cached path that found nothing before may match now that a new node
					// exists, so the cached path is forgotten.
					if (cachedNode == null && cachedXPath != null && cachedXPath.Length > 0) {
						cachedXPath = "";
					}
				}
			} else {
				OnStartElement("", keepQualifiedNames ? elementName : StripPrefix(elementName), elementName, isEmpty);
			}
			eventOffset = markupOffset;
		    lastTagKind = 1;
		}

    	/// <summary>
    	/// Closes an element: flushes text, takes the name (elementName for empty tags, otherwise
    	/// the end-tag name range), records the end offsets on the node and returns to the parent.
    	/// With validateNesting it also checks the name against the innermost open element and
    	/// closes its namespace scope.
    	/// </summary>
    	private void EndElement(bool isEmpty) {
    		FlushCollectedText(FlushModeText);
    		string s = isEmpty ? elementName : nameAtomizer.GetName(inputBuffer, nameStart, nameEnd);
    		if (inScript && StringUtil.EqualsIgnoreCase(s, ScriptTag)) {
    			inScript = false;
    		}

    		if (buildDom || validateNesting) {
    			NameData name;
    			if (validateNesting) {
    				name = ResolveElementName(s, false);
    			} else {
    				name = new NameData(keepQualifiedNames ? s : StripPrefix(s));
    			}

    			if (buildDom && currentNode != null) {
    				// LineNumber receives the offset after the end tag and LinePosition the offset
    				// where the element's body ends; GetNodeStartText and GetNodeBodyText read
    				// these.
    				currentNode.LineNumber = cursor;
    				if (isEmpty)
    					currentNode.LinePosition = currentNode.EndIndex;
    				else
    					currentNode.LinePosition = elementStart;
    				
    				// set the text if whitespace is preserved and there is no child content
    				if (preserveWhitespace && ((currentNode.GetText()).Length == 0) && currentNode.LinePosition > currentNode.EndIndex) {  
    					// e.g. for "<a>  </a>" with whitespace preserved, the body "  " is set as
    					// the node's text.
    					bool allWhitespace = true;
    					for (int i = currentNode.EndIndex; allWhitespace && i < currentNode.LinePosition; i++) {
    						if ((charTable[inputBuffer[i]]&CharWhitespace) == 0)
    							allWhitespace = false;
    					}
    					string content = GetRange(currentNode.EndIndex, currentNode.LinePosition);
    					if (allWhitespace) { // this element was all white space so we set the text
    						currentNode.SetText(content);
    					} 
    				}
    			}

    			ElementNode parent = currentNode == null ? null : currentNode.GetParent();
    			OnEndElement(name.NamespaceUri, name.LocalName, s, isEmpty);
    			if (buildDom && parent != null) {
    				currentNode = parent;
    			}
    			// With searchFromRoot, closing a top-level element clears currentNode, so the next
    			// top-level node joins the root sibling chain in AddNode.
    			if (buildDom && searchFromRoot && parent == null) {
    				currentNode = null;
    			}
    			if (validateNesting) {
    				// The end name must equal the innermost open name; "<a><b></a>" throws
    				// ErrorUnbalancedTag naming "a".
    				if (openElements.Count == 0 || !((Object)s).Equals(ArrayHelpers.LastItemOrNull(openElements)))
    					throw new NativeException(ErrorUnbalancedTag, UnbalancedTagMessage + s);

    				openElements.RemoveAt(openElements.Count - 1);
    				IList<NamespaceDeclaration> scopeDeclarations = namespaceScope.GetScopeDeclarations();
    				if (scopeDeclarations != null) {
    					NamespaceDeclaration declaration;
    					for (int i = 0; i < scopeDeclarations.Count; i++) {
    						declaration = scopeDeclarations[i];
    						// Fires one OnNamespaceEnd per declaration made in this element's
    						// scope, before the scope is popped.
    						OnNamespaceEnd(declaration.GetNamespaceUri());
    					}
    				}
    				namespaceScope.PopScope();
    			}
    		} else {
    			OnEndElement("", keepQualifiedNames ? s : StripPrefix(s), s, isEmpty);
    		}
			nameStart = cursor;

			eventOffset = markupOffset;
		    lastTagKind = 2;
    	}

    	/// <summary>
    	/// Children go under currentNode. With no current node, the first node becomes rootNode,
    	/// and later ones are appended at the end of its sibling chain, which is walked from the
    	/// start each time.
    	/// </summary>
    	private void AddNode(ElementNode node) {
			// Add it at the current node.
			if (currentNode != null) {
				currentNode.AppendChild(node);
			} else {
				// if no parent, append it to whatever happens to be our 'top' node.
				if (rootNode == null) {
					rootNode = node;
				} else {
					// Find the chain.
					ElementNode last = rootNode;
					while (last.GetNextSibling() != null) {
						last = last.GetNextSibling();
					}
					last.InsertAfter(node);
				}
			}
		}

		/// <summary>
		/// Flushes preceding text first, so events keep document order; a comment node is added to
		/// the tree only with searchFromRoot.
		/// </summary>
		private void EmitComment() {
			FlushCollectedText(FlushModeText);

			String text = GetNameText();

			OnComment(text);
			if (searchFromRoot) {
				AddNode(new CommentNode(currentNode, text, elementStart, cursor));
			}
			eventOffset = markupOffset;
		}

		/// <summary>
		/// The text after the first space is scanned for name=value pairs, and an encoding pair
		/// overwrites detectedEncoding. Pairs go to OnAttribute or into attributes, which is
		/// cleared after OnDeclaration, so they are visible only during that event. e.g. "xml
		/// version="1.0"" reports version with value 1.0.
		/// </summary>
		private void EmitDeclaration() {
    		FlushCollectedText(FlushModeText);

			String text;
			if (nameStart < nameEnd)
				text = GetBufferRange(nameStart, nameEnd);
			else
				text = "";

			// Check for pseudo-attributes such as an encoding declaration.
			int tp = text.IndexOf(" ", StringComparison.Ordinal);
			if (tp > -1) {
				string rest = StringUtil.SubstringFrom(text, tp + 1);

				DirEntryFields match = AttributePattern.Match(rest);
				if (match.Success()) {
					do {
						String name = match.Group(1);
						String value = match.Group(3);
						if (StringUtil.EqualsIgnoreCase(name, "encoding"))
						{
							detectedEncoding = value;
						}
						if (emitAttributeEvents){
							// report the attribute directly instead of collecting it
							OnAttribute(name, value);
						} else {
							attributes.Add(new NativeXmlAttribute(name, "", "", value));
						}
					} while (match.NextMatch());
				}
			}

			OnDeclaration(text);
			if (searchFromRoot) {
				AddNode(new TextNode(currentNode, text, elementStart, cursor));
			}
			if (!emitAttributeEvents)
				attributes.Clear();
			eventOffset = markupOffset;
			nameStart = cursor;
		}

		private void EmitDoctype() {
			FlushCollectedText(FlushModeText);

			OnDoctype(GetNameText());
			eventOffset = markupOffset;
		}

		/// <summary>
		/// Reports the trimmed section name; only a name of exactly "CDATA" adds the text to the
		/// tree.
		/// </summary>
		private void EmitCData() {
			string name = GetNameText();
			string text = "";
			if (textEnd > textStart)
				text = GetPendingText();

			OnCData(name.Trim(), text);
			if (buildDom && name.Equals("CDATA") && currentNode != null) {
				currentNode.AppendText(text);
			}

			eventOffset = markupOffset;
			textStart = cursor;
			nameStart = cursor;
		}

		/// <summary>
		/// At a start tag, creates and pushes the name. At an end tag, reuses and pops the top
		/// entry when its qualified name matches; otherwise it builds a fresh name and leaves the
		/// stack alone, so EndElement's own check reports the mismatch. An empty stack makes Peek
		/// throw, which becomes ErrorUnbalancedTag.
		/// </summary>
		private NameData ResolveElementName(string qualifiedName, bool isStart) {
			NameData name = null;
			if (isStart) {
				name = CreateElementName(qualifiedName);
				nameStack.Push(name);
			} else {
				try {
					name = nameStack.Peek();
				} catch (Exception) {
					throw new NativeException(ErrorUnbalancedTag, UnbalancedTagMessage + qualifiedName);
				}
				if (name.QualifiedName.Equals(qualifiedName))
					nameStack.Pop();
				else
					name = CreateElementName(qualifiedName);
			}
			return name;
		}

		/// <summary>
		/// Splits at the first colon past position 0, e.g. "ds:Sig" gives prefix "ds" and local
		/// name "Sig"; the prefix is then resolved in the current scope.
		/// </summary>
		private NameData CreateElementName(string qualifiedName) {
			string f = qualifiedName;
			int sl = f.IndexOf(':');
			string localName, prefix;
			if (sl > 0) {
				localName = StringUtil.SubstringFrom(f, sl + 1);
				prefix = StringUtil.Substring(f, 0, sl);
			} else {
				localName = f;
				prefix = "";
			}
			return new NameData(prefix, localName, ResolveElementPrefix(prefix), qualifiedName);
		}

		/// <summary>
		/// Unprefixed names also go through FindPrefix, with "". An unknown prefix throws unless
		/// IgnoreBadElementPrefixes is set, in which case OnError is fired and the URI is "".
		/// </summary>
		private string ResolveElementPrefix(string prefix) {
			// Resolves prefix to a namespace.

			NamespaceDeclaration declaration = namespaceScope.FindPrefix(prefix);
			if (declaration == null) {
				string message = "Unknown element prefix (can't find namespace).";
				if (!GetIgnoreBadElementPrefixes())
					throw new NativeException(ErrorInvalidIndex, message);
				OnError(ErrorInvalidIndex, message);
				return "";
			} else
				return declaration.GetNamespaceUri();
		}

		/// <summary>
		/// Follows the same policy as for elements, except that no prefix means no namespace
		/// instead of a scope lookup.
		/// </summary>
		private string ResolveAttributePrefix(string prefix) {
			// Resolves prefix to a namespace.
			// May be "" == namespace
			if (prefix == null || prefix.Length == 0)
				return "";
			
			NamespaceDeclaration declaration = namespaceScope.FindPrefix(prefix);
			if (declaration == null) {
				string message = "Unknown attribute prefix (can't find namespace).";
				if (!GetIgnoreBadAttributePrefixes())
					throw new NativeException(ErrorUnknownAttributePrefix, message);
				OnError(ErrorUnknownAttributePrefix, message);
				return "";
			} else
				return declaration.GetNamespaceUri();
		}

		/// <summary>
		/// Returns the text after the first colon when that colon is past position 0, otherwise the
		/// whole name.
		/// </summary>
		private string StripPrefix(string name) {
			int sl = name.IndexOf(':');
			if (sl > 0)
				return StringUtil.SubstringFrom(name, sl + 1);
			return name;
		}

		private void CompactBuffer() {
			// Drops the text that has already been reported and shifts all offsets.
			if (state == ContextText && textStart < eventOffset) {
				inputBuffer.Remove(0, textStart);
				eventOffset = textStart;
				discardedCount += textStart;
			} else if (eventOffset > 0) {
				// Otherwise everything before eventOffset is dropped, but never more than the
				// buffer holds.
				int count = eventOffset < inputBuffer.Length ? eventOffset : inputBuffer.Length;
				inputBuffer.Remove(0, count);
				discardedCount += count;
			}

			if (eventOffset > 0) {
				// Offsets that pointed into removed text are clamped to 0.
				nameStart = nameStart < eventOffset ? 0 : nameStart - eventOffset;
				nameEnd = nameEnd < eventOffset ? 0 : nameEnd - eventOffset;
				textStart = textStart < eventOffset ? 0 : textStart - eventOffset;
				textEnd = textEnd < eventOffset ? 0 : textEnd - eventOffset;
				markupOffset = markupOffset < eventOffset ? 0 : markupOffset - eventOffset;
				cursor = cursor < eventOffset ? 0 : cursor - eventOffset;
				elementStart = elementStart < eventOffset ? 0 : elementStart - eventOffset;
				entityStart = entityStart < eventOffset ? 0 : entityStart - eventOffset;
				entityEnd = entityEnd < eventOffset ? 0 : entityEnd - eventOffset;

				// While a node's body end is not yet recorded, its EndIndex is shifted together
				// with the buffer, because the whitespace check in EndElement reads from it.
				if (preserveWhitespace && buildDom && currentNode != null && currentNode.LinePosition == 0 && currentNode.EndIndex >= eventOffset) {
					currentNode.EndIndex -= eventOffset;
				}

				eventOffset = 0;
			}
		}

		/// <summary>
		/// The xml prefix always maps to the fixed XML namespace without a scope lookup; every
		/// other prefix goes through ResolveAttributePrefix.
		/// </summary>
		private NameData ResolveAttributeName(string qualifiedName) {
			string localName = qualifiedName;
			string namespaceUri = "";
			string prefix = "";
			int sl = qualifiedName.IndexOf(':');
			if (sl > 0) {
				prefix = StringUtil.Substring(qualifiedName, 0, sl);
				if (prefix.Equals("xml"))
					namespaceUri = "http://www.w3.org/XML/1998/namespace";
				localName = StringUtil.SubstringFrom(qualifiedName, sl + 1);
			}
			if (!prefix.Equals("xml"))
				namespaceUri = ResolveAttributePrefix(prefix);
			return new NameData(prefix, localName, namespaceUri, qualifiedName);
		}
		/// <summary>
		/// Scans up to the new end, then, when checkPendingException is on, rethrows any error
		/// recorded during the scan.
		/// </summary>
		private void Advance(int end) {
			ScanInput(end);
			if (checkPendingException)
				ThrowPendingException();
		}

		/// <summary>
		/// Copy on write: the first per-instance change copies the shared table, so other parsers
		/// keep the defaults.
		/// </summary>
		private void EnsureOwnCharTable() {
            if (charTable == CharClassTable) {
                charTable = new byte[CharClassTable.Length];
				ArrayUtil.Copy(CharClassTable, 0, charTable, 0, CharClassTable.Length);
			}
		}
		

		/// <summary>
		/// Matches exactly "xmlns" or any name starting with "xmlns:".
		/// </summary>
		private bool IsNamespaceAttribute(string name) {
			return (
				((Object)name).Equals(XmlnsPrefix)
				||
				name.StartsWith("xmlns:", StringComparison.Ordinal)
				);
		}
		/// <summary>
		/// A declaration with an empty prefix matches "xmlns"; any other declaration matches
		/// "xmlns:" plus its prefix. The first match in list order wins.
		/// </summary>
		private NamespaceDeclaration FindNamespace(string name) {
			Int32 na = namespaces.Count;
			for (int i = 0; i < na; i++) {
				NamespaceDeclaration declaration = (NamespaceDeclaration)namespaces[i];
			    
				if ((declaration.GetPrefix().Length == 0 && name.Equals(XmlnsPrefix))
				    || name.Equals("xmlns:" + declaration.GetPrefix())
				    ) {
				    return declaration;
				}
			}

			return null;
		}

		// Override these methods to receive the events that take place during
		// parsing. By default they are passed to the handler.
		
		public virtual void OnText(string text) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.DeleteFile(text);
		}
		
		public virtual void OnNamespaceDeclaration(string prefix, string namespaceUri) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.RenameEntry(prefix, namespaceUri);
		}
		
		public virtual void OnNamespaceEnd(string namespaceUri) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.RemoveDirectory(namespaceUri);
		}
		
		public virtual void OnWhitespace(string text) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.ChangeDirectory(text);
		}
		
		/// <summary>
		/// The handler receives the value in a one-element array and may replace it; the buffer
		/// then holds the handler's value, which ResolveEntity returns.
		/// </summary>
		public virtual void OnEntityReference(string name, Asn1Support.TextBuffer value) {
			if (eventHandler != null && eventsEnabled) {
				string[] values = new string[] { value.ToText() };
				eventHandler.ListNames(name, values);
				value.SetLength(0);
				value.AppendString(values[0]);
			}
		}
		
		public virtual void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.AppendFile(namespaceUri, localName, qualifiedName, isEmpty);
		}
		
		public virtual void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.CopyFile(namespaceUri, localName, qualifiedName, isEmpty);
		}
		
		/// <summary>
		/// Has no effect, even when a handler is set.
		/// </summary>
		public virtual void OnAttribute(string name, string value) {
			if (eventHandler != null && eventsEnabled) {}
		}
		
		public virtual void OnDeclaration(string text) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.CheckExists(text);
		}
		
		public virtual void OnComment(string text) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.MakeDirectory(text);
		}
		
		public virtual void OnCData(string name, string text) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.MoveFile(name, text);
		}
		
		public virtual void OnDoctype(string text) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.GetFileInfo(text);
		}
		
		public override void OnError(int code, string message) {
			if (eventHandler != null && eventsEnabled)
				eventHandler.ReportError(code, message);
		}

		/// <summary>
		/// Turns events on whatever handler is passed.
		/// </summary>
		private void EnableEvents(object handler)  { eventsEnabled = true; }

		private  bool eventsEnabled = false;
    }
}
