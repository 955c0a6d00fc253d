/*
 * Holds the input buffer, character classes and result state of a markup parser, and offers the
 * calls that feed it text and read back elements, attributes and namespaces. Text arrives through
 * ReadFile, WriteRaw, WriteChars or WriteElement, and each of these appends to InputBuffer and
 * then calls AdvanceBuffer with the new end position. ReadFile first sniffs a byte-order mark or
 * the leading bytes to choose a decoding. A static table classes every UTF-16 code unit as
 * whitespace, name-start or name character, and per-instance calls can add characters to the table
 * referenced by charTable. After parsing, RootNode and CurrentNode anchor the tree, Attributes
 * holds the current element's attributes and Attributes2 the namespace declarations, and most edit
 * methods that change them require DOM building to be on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace TlsHandshake {

internal partial class DocumentLoader : LicenseChecker {
  /// <summary>
  /// Number of chars ReadFile asks the reader for on each pass; InputBuffer grows by at most this
  /// much per loop iteration.
  /// </summary>
  public const int BufferSize = 10000;
  /// <summary>
  /// Error codes carried by MailException; the shown code raises 202 for bad element or namespace
  /// indexes, 210 when DOM editing is not available and 107 for a missing attribute.
  /// </summary>
  public const int ErrorInvalidState = 201;
  public const int ErrorInvalidIndex = 202;
  public const int AttributePrefixErrorCode = 203;
  public const int ErrorAttributeExists = 204;
  public const int ErrorAttributeMissing = 205;
  public const int ErrorNamespaceMissing = 206;
  public const int ErrorUnknownNamespace = 207;
  public const int ErrorUnbalancedTag = 208;
  public const int ErrorSyntax = 209;
  public const int DomUnavailableErrorCode = 210;
  public const int ErrorAttributeNotFound = 107;
  public const int ErrorUnknown = 10201;

  /// <summary>
  /// Matches name=value pairs where the value is single-quoted, double-quoted or a bare word; the
  /// \2 backreference makes the closing quote the same character as the opening one.
  /// </summary>
  private static readonly PatternMatcher attributePattern =
    new PatternMatcher("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");

  // Constants.

  // Parsing Status
  private const int ScanNone = 0;
  private const int ScanText = 1;
  private const int ScanTag = 2;

  // Parsing States
  private const int ModeNone = 0;
  private const int ModeStart = 1;
  private const int ModeEnd = 2;
  private const int ModeEmpty = 3;

  // Parsing Scopes
  private const int StateStart = 0;
  private const int StateName = 1;
  private const int StateAttrName = 2;
  private const int StateAttrEquals = 3;
  private const int StateAttrValue = 4;
  private const int StateAttrQuote = 5;
  private const int StateText = 6;
  private const int StateTag = 7;
  private const int StateComment = 8;
  private const int StateCData = 9;
  private const int StateDoctype = 10;
  private const int StateAttrValueSingleQuote = 11;
  private const int StateAttrValueDoubleQuote = 12;
  private const int StateEndTag = 13;
  private const int StateError = 29;
  private const int ScriptTagLength = 14;
  private const int StateAfterTag = 15;
  private const int EntityBufferSize = 16;
  private const int StateAttrEntitySingleQuote = 17;
  private const int StateAfterDeclaration = 18;
  private const int StateAfterValue = 19;
  private const int StateCommentBody = 20;
  private const int StateCommentDashDash = 30;
  private const int StateCommentEndDash = 31;
  private const int StateNamespace = 21;
  private const int StateBang = 22;
  private const int StateDeclaration = 23;
  private const int StateCData2 = 24;
  private const int StateDoctypeSubset = 25;
  private const int StateCharRef = 26;
  private const int StateCodeRef = 27;
  private const int StateBracketedLiteral = 28;

  // Characters masks.
  private const byte WhitespaceFlag = 1;
  private const byte NameStartFlag = 2;
  private const byte NameCharFlag = 4;

  // Constants for namespace or DTD lists.
  protected internal const int ResultNone = 0;
  protected internal const int ResultFound = 1;

  // Index type.
  private const int FlagStrict = 1;
  private const int FlagRelaxed = 2;

  private const string ScriptElementName = "SCRIPT";
  private const string XmlnsPrefix = "xmlns";
  private const string UnbalancedTagMessage = "Unbalanced element tag: ";

  /// <summary>
  /// One entry per UTF-16 code unit (65536), so any char can index it directly without a bounds
  /// check.
  /// </summary>
  public static byte[] CharClassTable;

  /// <summary>
  /// Builds the shared class table once per type: the listed chars become whitespace, and letters,
  /// ':', '_' and the Unicode ranges get both name flags. '-', '.', digits and the combining ranges
  /// get only NameCharFlag, so "a-1" is a valid name but "-a" cannot start one. Because entries are
  /// OR-ed, later calls add flags and never clear earlier ones.
  /// </summary>
  static DocumentLoader() {
    const byte nameFlags = NameStartFlag | NameCharFlag;
    CharClassTable = new byte[65536];
    CharClassTable[' '] |= WhitespaceFlag;
    CharClassTable['\t'] |= WhitespaceFlag;
    CharClassTable['\n'] |= WhitespaceFlag;
    CharClassTable['\r'] |= WhitespaceFlag;
    CharClassTable[12] |= WhitespaceFlag;
    CharClassTable[':'] |= nameFlags;
    CharClassTable['_'] |= nameFlags;
    MarkRange('A', 'Z', nameFlags);
    MarkRange('a', 'z', nameFlags);
    MarkRange(192, 214, nameFlags);
    MarkRange(216, 246, nameFlags);
    MarkRange(248, 767, nameFlags);
    MarkRange(880, 893, nameFlags);
    MarkRange(895, 8191, nameFlags);
    MarkRange(8204, 8205, nameFlags);
    MarkRange(8304, 8591, nameFlags);
    MarkRange(11264, 12271, nameFlags);
    MarkRange(12289, 55295, nameFlags);
    MarkRange(63744, 64975, nameFlags);
    MarkRange(65008, 65533, nameFlags);
    CharClassTable['-'] |= NameCharFlag;
    CharClassTable['.'] |= NameCharFlag;
    CharClassTable[183] |= NameCharFlag;
    MarkRange('0', '9', NameCharFlag);
    MarkRange(768, 879, NameCharFlag);
    MarkRange(8255, 8256, NameCharFlag);
  }

  /// <summary>
  /// Inclusive on both ends: MarkRange('A', 'Z', f) sets f on all 26 uppercase letters.
  /// </summary>
  private static void MarkRange(int first, int last, byte flags) {
    for (int code = first; code <= last; code++) {
      CharClassTable[code] |= flags;
    }
  }

  /// <summary>
  /// Reads the static table, so extra chars added per instance through charTable are not seen here
  /// unless that table is the same array.
  /// </summary>
  internal static bool IsNameStartChar(char value) {
    return (CharClassTable[value] & NameStartFlag) != 0;
  }

  internal static bool IsNameChar(char value) {
    return (CharClassTable[value] & NameCharFlag) != 0;
  }

  /// <summary>
  /// Only sets the flag; the owner argument is ignored here.
  /// </summary>
  void MarkInitialized(object owner) {
     initialized = true;
  }

  // Variables.

  private int depth;
  private NameTable scanner;
  private string currentElementName;
  private string attributeName;
  protected internal StringBuilder InputBuffer;
  private bool buildTree;
  private bool buildDom;
  private bool allowDanglingText;
  private bool inElement;
  private bool commentStrict;
  protected internal Common.ObjectList Elements;
  private ScopeStack2 namespaceScope;
  protected internal Common.ObjectList Attributes2;
  private bool isSelfClosing;
  protected internal Common.ObjectList Attributes;
  protected internal XmlNode RootNode;
  protected internal XmlNode CurrentNode;
  private string extraNameChars;
  private string extraStartChars;
  private XmlNode lastNode;
  private string lastText;
  private bool hasRoot;
  private bool ignoreMarkup;
  private bool throwOnMissing;
  private int position;
  private int discardCount;
  private int markerPosition;
  private int discardedCharCount;
  private int nameStart;
  private int nameEnd2;
  private int nameStart2;
  private int nameEnd;
  private int entityStart;
  private int entityEnd;
  private bool decodeEntities;
  private int columnOffset;
  private IRemoteCommands parentReader;
  private bool allowDigits;
  private bool expandEntities2;
  private bool inCData;
  private bool captureDeclAttributes;
  private int entityMode;
  private bool isClosed;
  private bool buildNodes;
  private int depth2;
  private bool initialized;

  /// <summary>
  /// Starts out referring to the shared static table; AddExtraNameChars, AddExtraStartChars and
  /// SetAllowDigits call EnsureCharTable before editing it.
  /// </summary>
  private byte[] charTable = CharClassTable;
  private bool collectText = true;
  private bool strictLessThan = true;
  private bool addNamespaceDecl = true;
  private string currentXPath = "";
  private bool expandEntities = true;
  /// <summary>
  /// Both option bits set by default (1 | 2 = 3), so IsOptionStrict and IsOptionRelaxed both return
  /// true until changed.
  /// </summary>
  private int optionFlags = 3;
  private bool normalizeNewlines = true;
  private bool emitWhitespace = true;
  private Common.TextBuilder textBuilder = new Common.TextBuilder();
  private bool flushEnabled = true;
  protected internal bool Trimming = true;
  private string declaredEncoding = "";
  /// <summary>
  /// Pending qualified names whose namespace URI may still be empty; AddNamespaceDeclaration fills
  /// them in when a matching prefix is declared.
  /// </summary>
  private Stack<QualifiedName> namespaceFrames = new Stack<QualifiedName>();
  private bool namespaceAware = true;
  private SemaphoreSlim asyncLock = new SemaphoreSlim(1, 1);

    /// <summary>
    /// The owner is kept as parentReader only when it implements IRemoteCommands;
    /// InitializeCollections then creates the lists and runs ResetState, so the buffer and encoding
    /// are ready before any input.
    /// </summary>
    public DocumentLoader(object owner, object config) : base(config) {
    MarkInitialized(owner);
    if (owner is IRemoteCommands) {
      parentReader = (IRemoteCommands)owner;
    }

    InitializeCollections();
  }

  ///<summary>
  ///Frees resources held by the parser.
  ///</summary>
  public override void Dispose(bool disposing) {
    // Drops references to the tree, lists and buffer; after this, accessors such as
    // GetAttributeCount or GetTagText would dereference null.
    Elements = null;
    namespaceScope = null;
    Attributes = null;
    Attributes2 = null;
    scanner = null;
    RootNode = null;
    CurrentNode = null;
    InputBuffer = null;
    base.Dispose(disposing);
  }

  public void SetParentReader(object owner) {
    if (owner is IRemoteCommands) {
      parentReader = (IRemoteCommands)owner;
    }
  }

  public void MarkEndPending() {
    isClosed = true;
  }

  /// <summary>
  /// With buildNodes on, RootNode may be a non-element node, so this walks its siblings and returns
  /// the first element, or null if none. With buildNodes off, RootNode is returned as is.
  /// </summary>
  public XmlNode FindFirstElement() {
    if (buildNodes) {
      XmlNode node = RootNode;
      while ((node != null) && (!(node.IsElement()))) {
        node = node.GetNextSibling();
      }
      return node;
    }
    return RootNode;
  }

  public XmlNode GetRootNode() {
    return RootNode;
  }

  public void SetRootNode(XmlNode node) {
    RootNode = node;
  }

  public XmlNode GetCurrentNode2() {
    return CurrentNode;
  }

  ///<summary>
  ///Returns the attributes of the current element.
  ///</summary>
  public Common.ObjectList GetAttributes() {
    return Attributes;
  }

  protected internal bool IsTagClosed() {
    return ignoreMarkup;
  }

  protected internal void SetTagClosed(bool value) {
    ignoreMarkup = value;
  }

  protected internal bool GetKeepWhitespace() {
    return emitWhitespace;
  }

  protected internal void SetKeepWhitespace(bool value) {
    emitWhitespace = value;
  }

  protected internal bool IsInDocType() {
    return expandEntities2;
  }

  protected internal void SetInDocType(bool value) {
    expandEntities2 = value;
  }

  protected internal bool GetTrimming() {
    return Trimming;
  }

  protected internal void SetTrimming(bool value) {
    Trimming = value;
  }

  protected internal bool IsInCData() {
    return inCData;
  }

  protected internal void SetInCData(bool value) {
    inCData = value;
  }

  protected internal bool IsInProcessing() {
    return captureDeclAttributes;
  }

  protected internal void SetInProcessing(bool value) {
    captureDeclAttributes = value;
  }

  protected internal int GetMaxDepth() {
    return entityMode;
  }

  protected internal void SetMaxDepth(int value) {
    entityMode = value;
  }

  /// <summary>
  /// Expects "prefix:uri" and splits at the first colon, so "a:urn:x" gives prefix "a" and uri
  /// "urn:x"; input without a colon is ignored.
  /// </summary>
  public void AddNamespaceDeclaration(string name) {
    int colon = name.IndexOf(":", StringComparison.Ordinal);
    if ((colon > -1)) {
      string prefix = StringUtil.Substring(name, 0, colon);
      string uri = StringUtil.SubstringFrom(name, colon + 1);
      XmlNamespace ns = new XmlNamespace(uri, prefix);
      if (addNamespaceDecl) {
        Attributes2.Add(ns);
      }

      // When pending frames exist, every frame with this prefix and an empty URI receives the new
      // URI, and the declaration is not pushed onto namespaceScope.
      if ((namespaceFrames.Count > 0)) {
        IEnumerator frames = ((IEnumerator)(namespaceFrames.GetEnumerator()));
        while (frames.MoveNext()) {
          QualifiedName qname = (QualifiedName)(frames.Current);
          if ((qname.Prefix.Equals(prefix) && qname.NamespaceUri.Equals(""))) {
            qname.NamespaceUri = uri;
          }
        }

        return;
      }

      namespaceScope.Add2(ns);
    }
  }

  public bool GetExpandEntities() {
    return expandEntities;
  }

  public void SetExpandEntities(bool value) {
    expandEntities = value;
  }

  public void OnDeclaration(string text) {
  }

  /// <summary>
  /// Sets or clears bit 1 only; for example, with flags 3, SetOptionStrict(false) leaves 2.
  /// </summary>
  public void SetOptionStrict(bool value) {
    optionFlags = value ? (optionFlags | 1) : (optionFlags & ~1);
  }

  public bool IsOptionStrict() {
    return (optionFlags & 1) != 0;
  }

  public void SetOptionRelaxed(bool value) {
    optionFlags = value ? (optionFlags | 2) : (optionFlags & ~2);
  }

  public bool IsOptionRelaxed() {
    return (optionFlags & 2) != 0;
  }

  public void SetNamespaceAware(bool value) {
    namespaceAware = value;
  }

  public bool IsNamespaceAware() {
    return namespaceAware;
  }

  public void SetWalkElements(bool value) {
    buildNodes = value;
  }

  public bool GetWalkElements() {
    return buildNodes;
  }

  public void SetRecordNamespaces(bool value) {
    addNamespaceDecl = value;
  }

  public string GetDetectedEncoding() {
    return declaredEncoding;
  }

  ///<summary>
  ///Returns the contents of the last opening tag parsed.
  ///</summary>
  public string GetTagText() {
    // Slices InputBuffer between offsets set during parsing; both must lie within the buffer, and
    // after ResetState both are 0, giving "".
    return InputBuffer.ToString(discardCount, markerPosition - discardCount);
  }

  public string GetNameText() {
    return InputBuffer.ToString(nameStart, nameEnd2 - nameStart);
  }

  public string GetTextRange() {
    return InputBuffer.ToString(nameStart2, nameEnd - nameStart2);
  }

  /// <summary>
  /// With decodeEntities on, the raw range still pending is appended to textBuilder, which may
  /// already hold decoded text, and the combined result is returned. Otherwise the raw range is
  /// returned, or "" when the end does not lie past the start.
  /// </summary>
  public string GetTextContent() {
    if (decodeEntities) {
      if (nameStart2 < nameEnd) {
        textBuilder.AppendString(InputBuffer.ToString(nameStart2, nameEnd - nameStart2));
      }

      return textBuilder.ToText();
    }
    else if ((nameEnd > nameStart2)) {
      return InputBuffer.ToString(nameStart2, nameEnd - nameStart2);
    }
    else {
      return "";
    }
  }

  public string GetSubstring(int start, int end) {
    return InputBuffer.ToString(start, end - start);
  }

  private void InitializeCollections() {
    Elements = new Common.ObjectList();
    namespaceScope = new ScopeStack2();
    Attributes = new Common.ObjectList();
    Attributes2 = new Common.ObjectList();
    ResetState();
  }

  /// <summary>
  /// Zeroes every buffer offset, clears the lists, drops the tree, replaces the name table and
  /// buffer, and sets the encoding back to utf-8, so the next input is parsed as a new document.
  /// </summary>
  private void ResetState() {
    depth = 0;
    hasRoot = false;
    currentElementName = "";
    attributeName = "";
    position = 0;
    columnOffset = 0;
    discardCount = 0;
    markerPosition = 0;
    discardedCharCount = 0;
    nameStart = 0;
    nameEnd2 = 0;
    nameStart2 = 0;
    nameEnd = 0;
    entityStart = 0;
    entityEnd = 0;
    if ((Elements != null)) {
      Elements.Clear();
    }

    if ((namespaceScope != null)) {
      namespaceScope.Reset();
    }

    RootNode = null;
    CurrentNode = null;
    if ((Attributes != null)) {
      Attributes.Clear();
    }

    if ((Attributes2 != null)) {
      Attributes2.Clear();
    }

    scanner = new NameTable();
    InputBuffer = new StringBuilder();
    SetEncoding("utf-8");
    depth2 = 0;
  }

  internal int GetAttributeCount() {
    return Attributes.Count;
  }

  internal string GetAttributeName(int index) {
    return ((AttributeEntry2)Attributes[index]).GetLocalName();
  }

  internal string GetAttributeValue(int index) {
    return ((AttributeEntry2)Attributes[index]).GetValue();
  }

  /// <summary>
  /// Linear, case-sensitive search on the local name; the first match wins. A missing name yields
  /// "" unless throwOnMissing is set, in which case error 107 is raised.
  /// </summary>
  internal string GetAttributeValueByName(string name) {
    int i;
    for (i = 0; i < Attributes.Count; i++) {
      AttributeEntry2 attribute = (AttributeEntry2)Attributes[i];
      if (attribute.GetLocalName().Equals(name)) {
        return attribute.GetValue();
      }
    }

    if (throwOnMissing) {
      throw new MailException(ErrorAttributeNotFound, "Attribute does not exist.");
    }

    return "";
  }

  /// <summary>
  /// The ignoreCase path uses StringUtil.EqualsIgnoreCase and keeps the same first-match and
  /// missing-name rules as GetAttributeValueByName.
  /// </summary>
  internal string GetAttributeValueMatch(string name, bool ignoreCase) {
    if ((!ignoreCase)) {
      return GetAttributeValueByName(name);
    }

    int i;
    for (i = 0; i < Attributes.Count; i++) {
      AttributeEntry2 attribute = (AttributeEntry2)Attributes[i];
      if (StringUtil.EqualsIgnoreCase(attribute.GetLocalName(), name)) {
        return attribute.GetValue();
      }
    }

    if (throwOnMissing) {
      throw new MailException(ErrorAttributeNotFound, "Attribute does not exist.");
    }

    return "";
  }

  /// <summary>
  /// Uses AttributeEntry2.Matches rather than a local-name compare, so the rule for a match is
  /// whatever Matches applies to the full name.
  /// </summary>
  internal bool HasAttribute(string name) {
    int i;
    for (i = 0; i < Attributes.Count; i++) {
      if (((AttributeEntry2)Attributes[i]).Matches(name)) {
        return true;
      }
    }

    return false;
  }

  ///<summary>Adds an element as the last child to the lastElement.</summary>
  public void AddElement(string name, string uri, string content) {
    // Needs DOM building and a current node, because the new node is appended as the last child of
    // CurrentNode; CurrentNode itself does not move.
    if ((!(IsBuildingDom())) || (CurrentNode == null)) {
      throw new MailException(DomUnavailableErrorCode, "BuildDOM must have been enabled when parsing the file");
    }

    XmlNode node = new XmlNode();
    // Splits at the first colon: "p:item" passes "p" to SetUri and "item" to SetLocalName, while a
    // name without a colon is used whole as the local name.
    int colon = name.IndexOf(':');
    if ((colon >= 0)) {
      node.SetUri(StringUtil.Substring(name, 0, colon));
      node.SetLocalName(StringUtil.SubstringFrom(name, colon + 1));
    }
    else {
      node.SetLocalName(name);
    }

    node.SetValue(uri);
    node.SetContent(content);
    CurrentNode.AppendChild(node);
  }

  ///<summary>Sets a new attribute/value pair in the element.</summary>
  public void AddAttribute(string name, string uri, string value) {
    if ((!(IsBuildingDom())) || (Attributes == null)) {
      throw new MailException(DomUnavailableErrorCode, "BuildDOM must have been enabled when parsing the file");
    }

    // When namespaceAware is on, names recognised by IsXmlnsAttribute go to the namespace list
    // rather than Attributes.
    if ((namespaceAware && IsXmlnsAttribute(name))) {
      AddNamespace(name, value);
      return;
    }

    if (HasAttribute(name)) {
      throw new MailException(DomUnavailableErrorCode, "Attribute already exist");
    }

    // Uses colon > 0, so a name starting with ':' has no prefix and keeps the colon in its local
    // name.
    int colon = name.IndexOf(':');
    string prefix = ((colon > 0) ? StringUtil.Substring(name, 0, colon) : "");
    string localName = ((colon > 0) ? StringUtil.SubstringFrom(name, colon + 1) : name);
    // A prefixed name with no URI given takes its URI from the matching "xmlns:prefix"
    // declaration; if none is found, error 210 is raised and nothing is added.
    if (((namespaceAware && (colon > 0)) && (uri.Length == 0))) {
      XmlNamespace ns = FindNamespaceAttribute("xmlns:" + prefix);
      if ((ns == null)) {
        throw new MailException(DomUnavailableErrorCode, "NamespaceURI not exist");
      }

      uri = ns.GetUri();
    }

    Attributes.Add(new AttributeEntry2(localName, uri, prefix, value));
  }

  ///<summary>Updates an existing attribute/value pair in the element.</summary>
  public void UpdateAttribute(string name, string uri, string value) {
    if ((!(IsBuildingDom())) || (Attributes == null)) {
      throw new MailException(DomUnavailableErrorCode, "BuildDOM must have been enabled when parsing the file");
    }

    if ((namespaceAware && IsXmlnsAttribute(name))) {
      UpdateNamespace(name, value);
      return;
    }

    // The existence check runs first, so the loop below always finds a match. The URI is replaced
    // only when a non-empty one is given, while the value is always replaced.
    if ((!HasAttribute(name))) {
      throw new MailException(DomUnavailableErrorCode, "Attribute not exist");
    }

    int i;
    for (i = 0; i < Attributes.Count; i++) {
      AttributeEntry2 attribute = (AttributeEntry2)Attributes[i];
      if (attribute.Matches(name)) {
        if ((uri.Length > 0)) {
          attribute.SetNamespaceUri(uri);
        }

        attribute.SetValue(value);
        return;
      }
    }
  }

  ///<summary>Sets a new namespace in the namespace list.</summary>
  public void AddNamespace(string name, string uri) {
    if ((!(IsBuildingDom())) || (Attributes == null)) {
      throw new MailException(DomUnavailableErrorCode, "BuildDOM must have been enabled when parsing the file");
    }

    // Duplicates are rejected by FindNamespaceAttribute on the full name. The prefix stored is the
    // text after the colon, so "xmlns:p" stores "p" and "xmlns" stores "" as the default
    // namespace.
    if (FindNamespaceAttribute(name) != null) {
      throw new MailException(DomUnavailableErrorCode, "Namespace already exist");
    }

    int colon = name.IndexOf(':');
    string prefix = ((colon > 0) ? StringUtil.SubstringFrom(name, colon + 1) : "");
    Attributes2.Add(new XmlNamespace(uri, prefix));
  }

  ///<summary>Modifies an existing namespace entry in the namespace list.</summary>
  public void UpdateNamespace(string name, string uri) {
    if ((!(IsBuildingDom())) || (Attributes == null)) {
      throw new MailException(DomUnavailableErrorCode, "BuildDOM must have been enabled when parsing the file");
    }

    XmlNamespace ns = FindNamespaceAttribute(name);
    if ((ns == null)) {
      throw new MailException(DomUnavailableErrorCode, "Namespace doesn't exist");
    }

    ns.SetUri(uri);
  }

  ///<summary>Deletes the last element in the tree or clears its children.</summary>
  public void PopElement(bool remove) {
    if ((!(buildDom)) || (CurrentNode == null)) {
      throw new MailException(DomUnavailableErrorCode, "BuildDOM must have been enabled when parsing the file");
    }

    // With remove set, CurrentNode is detached and its parent becomes current; a node without a
    // parent clears both CurrentNode and RootNode. Otherwise only its children are cleared.
    if (remove) {
      // Delete the last element.
      if ((CurrentNode.GetParent() == null)) {
        CurrentNode = RootNode = null;
      }
      else {
        XmlNode parent = CurrentNode.GetParent();
        parent.RemoveChild(CurrentNode);
        CurrentNode = parent;
      }
    }
    else {
      CurrentNode.ClearChildren();
    }

    // Resets the last node and text so that later appends do not refer to a node that was just
    // removed or emptied.
    lastNode = null;
    lastText = "";
  }

  public string GetAttribute(string name) {
    return GetAttributeValueByName(name);
  }

  ///<summary>Deletes an existing attribute in the element.</summary>
  public void RemoveAttribute(string name) {
    if ((!(buildDom)) || (Attributes == null)) {
      throw new MailException(DomUnavailableErrorCode, "BuildDOM must have been enabled when parsing the file");
    }

    int i;
    // Removes only the first matching entry and then stops, so the index shift after RemoveAt
    // causes no problem.
    for (i = 0; i < Attributes.Count; i++) {
      if (((AttributeEntry2)Attributes[i]).Matches(name)) {
        Attributes.RemoveAt(i);
        break;
      }
    }
  }

  public virtual void BeginElement() {
    FinishDocument(true);
    return;
  }

  public virtual void WriteText(string text) {
    WriteRaw(text);
  }

  public void WriteBuffer(char[] buffer, int offset, int count) {
    WriteChars(buffer, offset, count);
  }

  /// <summary>
  /// Resolution starts at CurrentNode and falls back to RootNode; with no tree at all the result is
  /// "".
  /// </summary>
  public string LookupNamespace(string prefix) {
    if ((CurrentNode != null)) {
      return CurrentNode.ResolveNamespace(prefix);
    }

    if ((RootNode != null)) {
      return RootNode.ResolveNamespace(prefix);
    }

    return "";
  }

  /// <summary>
  /// Reads the first three bytes; a UTF-8 BOM (239 187 191) is consumed and dropped. A fourth byte
  /// is then read to check for UTF-32 BOMs, which also end detection with those bytes dropped.
  /// </summary>
  private void DetectEncoding(Common.StreamAdapter source) {
    declaredEncoding = "";
    bool hasBom = false;
    ByteBuffer header = new ByteBuffer();
    int first = (source.ReadByte() & 255);
    int second = (source.ReadByte() & 255);
    int third = (source.ReadByte() & 255);
    if (((first == 239) && (second == 187) && (third == 191))) {
      declaredEncoding = "UTF-8";
      return;
    }

    int fourth = (source.ReadByte() & 255);
    if (((first == 0) && (second == 0) && (third == 254) && (fourth == 255))) {
      declaredEncoding = "UTF-32BE";
    }
    else if (((first == 255) && (second == 254) && (third == 0) && (fourth == 0))) {
      declaredEncoding = "UTF-32LE";
    }
    else if (((first == 254) && (second == 255))) {
      declaredEncoding = "UTF-16BE";
      hasBom = true;
    }
    else if (((first == 255) && (second == 254))) {
      declaredEncoding = "UTF-16LE";
      hasBom = true;
    }

    if ((!StringUtil.IsEmpty(declaredEncoding))) {
      if ((!hasBom)) {
        return;
      }

      header.AppendBytes(new byte[]{
                      ((byte)(third)),
                      ((byte)(fourth))});
    }
    else {
      // Without a BOM, the byte pattern of "<?" in 16-bit form chooses big or little endian, and
      // anything else defaults to UTF-8; all four bytes are kept because they are content.
      if (((first == 0) && (second == 60) && (third == 0) && (fourth == 63))) {
        declaredEncoding = "UTF-16BE";
      }
      else if (((first == 60) && (second == 0) && (third == 63) && (fourth == 0))) {
        declaredEncoding = "UTF-16LE";
      }
      else {
        declaredEncoding = "UTF-8";
      }

      header.AppendBytes(new byte[]{
                      ((byte)(first)),
                      ((byte)(second)),
                      ((byte)(third)),
                      ((byte)(fourth))});
    }

    // Reads until byte 62 ('>' in ASCII) or until the stream reports nothing available. In UTF-16
    // the '>' byte has a partner byte, so the loop below keeps reading until the decoded text
    // really ends with ">".
    byte current = 0;
    do {
      current = ((byte)(source.ReadByte() & 255));
      header.AppendByte(current);
    } while (((current != 62)
                && (source.Available() > 0)));
    string text = StringUtil.DecodeBytes(header.ToArray(), declaredEncoding);
    while ((!text.EndsWith(">", StringComparison.Ordinal) && (source.Available() > 0))) {
      header.AppendByte(((byte)(source.ReadByte() & 255)));
      text = StringUtil.DecodeBytes(header.ToArray(), declaredEncoding);
    }

    // The decoded header enters the buffer here because these bytes were taken from the source
    // before ReadFile wraps it in a text reader.
    WriteRaw(text);
  }

  /// <summary>
  /// DetectEncoding must run first: it consumes the header bytes, writes them, and sets
  /// declaredEncoding, which SetEncoding applies before the reader is built on the rest of the
  /// stream.
  /// </summary>
  public virtual void ReadFile(string path) {
    Common.StreamAdapter source = null;
    TextReader reader = null;
    lastText = "";
    try {
      source = new Common.FileReadAdapter(path);
      DetectEncoding(source);
      SetEncoding(declaredEncoding);
      reader = NetworkHelpers.CreateTextReaderWithEncoding(
        Common.StreamAdapter.Wrap(new Common.ReadAheadStream(Common.StreamAdapter.GetStream(source))),
        GetEncodingName());
      char[] buffer = new char[BufferSize];
      int count = 0;
      while ((count = reader.Read(buffer, 0, buffer.Length)) > 0) {
        // With collectText off, CompactBuffer runs before each chunk is appended, as in WriteRaw
        // and WriteChars.
        if (!collectText) {
          CompactBuffer();
        }

        InputBuffer.Append(buffer, 0, count);
        // Passes the new end position, for example position 0 and 10000 chars read gives 10000.
        AdvanceBuffer(position + count);
        if (flushEnabled) {
          Flush();
        }
      }

      // The "/" path check runs only when parsing produced at least one element.
      if (FindFirstElement() != null) {
        ValidateXPath("/");
      }
    }
    catch (IOException ex) {
      // I/O failures are rethrown as MailException with FileErrorCode and the original exception
      // attached.
      throw new MailException(ex, FileErrorCode, "Could not parse XML file: " + MailException.GetMessage(ex));
    }
    finally {
      // Closing the reader is preferred when it exists; the raw source is closed only when the
      // reader was never built. Errors while closing are swallowed so they cannot hide the outcome
      // of the parse.
      if (reader != null) {
        try {
          reader.Close();
        }
        catch (IOException) {
        }
      }
      else if (source != null) {
        try {
          source.Close();
        }
        catch (Exception) {
        }
      }
    }
  }

  public virtual void ReadAll() {
    ResetParser();
  }

  public virtual bool HasElement(string path) {
    return HasXPathMatch(path);
  }

  /// <summary>
  /// Returns false for null, "" and "." and when no element has been parsed; only then is the path
  /// tried with TrySelectXPath.
  /// </summary>
  public bool CanAcceptChild(string path) {
    if (((path == null)
                || (path.Equals("") || path.Equals(".")))) {
      return false;
    }

    if ((FindFirstElement() == null)) {
      return false;
    }

    return TrySelectXPath(path);
  }

  public void SetCollectText(bool value) {
    collectText = value;
  }

  public bool GetCollectText() {
    return collectText;
  }

  public Common.ObjectList GetAttributeList() {
    return Attributes;
  }

  internal void AddAttributeRaw(string name, string uri, string prefix, string value) {
    Attributes.Add(new AttributeEntry2(name, uri, prefix, value));
  }

  /// <summary>
  /// CurrentNode must be set; an index outside 0..childCount-1 raises error 202.
  /// </summary>
  public XmlNode GetElementAt(int index) {
    ValidateElementIndex(index);
    return CurrentNode.GetChildAt(index);
  }

  internal void ValidateElementIndex(int index) {
    if (((index < 0)
                || (index >= CurrentNode.GetChildCount()))) {
      throw new MailException(202, "Invalid ElementIndex.");
    }
  }

  public Common.ObjectList GetElements() {
    if ((CurrentNode == null)) {
      return new Common.ObjectList();
    }

    return CurrentNode.GetElements();
  }

  /// <summary>Returns the number of child elements of the current element.</summary>
  public int GetElementCount() {
    if ((CurrentNode == null)) {
      return 0;
    }

    return CurrentNode.GetChildCount();
  }

  ///<summary>Returns the indexed namespace.</summary>
  public XmlNamespace GetNamespaceAt(int index) {
    ValidateNamespaceIndex(index);
    return (XmlNamespace)Attributes2[index];
  }

  internal void ValidateNamespaceIndex(int index) {
    if (((index < 0)
                || (index >= Attributes2.Count))) {
      throw new MailException(202, "Invalid NamespaceIndex.");
    }
  }

  ///<summary>Returns the list of namespaces.</summary>
  public Common.ObjectList GetNamespaceList() {
    return Attributes2;
  }

  ///<summary>Returns the number of namespaces.</summary>
  public int GetNamespaceCount() {
    return Attributes2.Count;
  }

  public string GetExtraNameChars() {
    if (extraNameChars != null) {
      return extraNameChars;
    }

    return "";
  }

  /// <summary>
  /// Gives each listed char both name flags in charTable, so it may start or continue a name; null
  /// or empty input changes nothing.
  /// </summary>
  public void AddExtraNameChars(string chars) {
    if ((chars == null)
                || chars.Length == 0) {
      return;
    }

    EnsureCharTable();
    int i = 0;
    for (; (i < chars.Length); i++) {
      charTable[((int)(chars[i]))] |= NameStartFlag | NameCharFlag;
    }

    extraNameChars = chars;
  }

  public string GetExtraStartChars() {
    if (extraStartChars != null) {
      return extraStartChars;
    }

    return "";
  }

  /// <summary>
  /// Each listed char gets WhitespaceFlag in charTable, and the string is remembered for
  /// GetExtraStartChars.
  /// </summary>
  public void AddExtraStartChars(string chars) {
    if ((chars == null)
                || (chars.Length == 0)) {
      return;
    }

    EnsureCharTable();
    int i = 0;
    for (; (i < chars.Length); i++) {
      charTable[((int)(chars[i]))] |= WhitespaceFlag;
    }

    extraStartChars = chars;
  }

  public bool GetAllowDigits() {
    return allowDigits;
  }

  /// <summary>
  /// Sets or clears NameStartFlag on codes 48 through 57 only; NameCharFlag stays, so digits remain
  /// valid inside names either way.
  /// </summary>
  public void SetAllowDigits(bool value) {
    EnsureCharTable();

    int i = 48; //0
    for (; (i < 58); i++) {
      charTable[i] = value ? (byte)(charTable[i] | NameStartFlag) : (byte)(charTable[i] & ~NameStartFlag);
    }

    allowDigits = value;
  }

  public int GetOptionFlags() {
    return optionFlags;
  }

  public void SetOptionFlags(int value) {
    optionFlags = value;
  }

  public bool GetNormalizeNewlines() {
    return normalizeNewlines;
  }

  public void SetNormalizeNewlines(bool value) {
    normalizeNewlines = value;
  }

  public bool IsBuildingDom() {
    return buildDom;
  }

  /// <summary>
  /// Turning DOM building on also turns on buildTree and text collection. Turning it off clears
  /// collectText but leaves buildTree as it was, so WasDomBuilt can still report an earlier build.
  /// </summary>
  public void SetBuildDom(bool value) {
    buildDom = value;
    if (value) {
      buildTree = true;
      collectText = true;
    }
    else {
      collectText = false;
    }
  }

  public bool WasDomBuilt() {
    return buildTree;
  }

  public void SetDomWasBuilt(bool value) {
    buildTree = value;
  }

  public int GetPosition() {
    return position;
  }

  public void WriteElement(string markup, bool strict) {
    WriteElementCore(markup, strict, true);
  }

  /// <summary>
  /// Forces DOM building on, feeds the whole markup, ends the document with the given strictness
  /// and then checks the "/" path, so the string must be a complete document. With reset false, the
  /// markup is added to what the parser already holds.
  /// </summary>
  public void WriteElementCore(string markup, bool strict, bool reset) {
    if (reset) {
      ResetParser();
    }

    SetBuildDom(true);
    WriteRaw(markup);
    FinishDocument(strict);
    ValidateXPath("/");
  }

  ///<summary>Append to the current element's content.</summary>
  public virtual void WriteRaw(string text) {
    // Clears the remembered last text, because the appended input makes it stale.
    lastText = "";
    if ((collectText)) {
      InputBuffer.Append(text);
    }
    else {
      CompactBuffer();
      InputBuffer.Append(text);
    }

    int length = text.Length;
    AdvanceBuffer((position + length));
  }

  public virtual void WriteChars(char[] buffer, int offset, int count) {
    // Held on syncRoot so concurrent writers cannot interleave appends and position updates. A
    // null buffer or negative offset is ignored.
    lock (syncRoot) {
      if (buffer == null || offset < 0) {
        return;
      }

      lastText = "";
      // The count is clamped to the chars that remain: a buffer of length 10 with offset 8 and
      // count 5 appends 2.
      if (offset + count > buffer.Length) {
        count = buffer.Length - offset;
      }

      if ((collectText)) {
        InputBuffer.Append(buffer, offset, count);
      }
      else {
        CompactBuffer();
        InputBuffer.Append(buffer, offset, count);
      }

      lastText = "";
      AdvanceBuffer((position + count));
    }
  }
}
}
