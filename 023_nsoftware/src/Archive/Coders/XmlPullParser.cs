using ArchiveCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace Archive.Coders {
  /// <summary>
  /// All parse progress lives in instance fields, so an instance works through one document at a
  /// time; Clear or Reset returns it to the start while keeping the option flags.
  /// </summary>
  internal class XmlPullParser : ArchiveBase {

    /// <summary>
    /// Size, in chars, of each chunk that ParseFile reads from the decoded file before parsing it.
    /// </summary>
    public const int BufferSize = 10000;

    /// <summary>
    /// Error codes carried by the ArchiveException instances thrown here; callers can compare a
    /// caught code against these constants.
    /// </summary>
    public const int ErrElementTagMismatch = 201;
    public const int ErrInvalidIndex = 202;
    public const int ErrInvalidAttributePrefix = 203;
    public const int ErrInvalidMarkup = 204;
    public const int ErrInvalidEndState = 205;
    public const int ErrUnbalancedElements = 206;
    public const int ErrInvalidXPath = 207;
    public const int ErrInvalidOperation = 208;
    public const int ErrInvalidArgument = 209;
    public const int ErrDomUnavailable = 210;

    /// <summary>
    /// Used with "Attribute does not exist." by the attribute lookups, but only when
    /// errorOnEmptyAttr is set.
    /// </summary>
    public const int ErrAttributeMissing = 107;
    public const int ErrGeneric = 10201;

    private const int PhaseText = 0;
    private const int PhaseTagName = 1;
    private const int PhaseTagOpen = 2;
    private const int PhaseInTag = 3;
    /// <summary>
    /// Values of the state field that RunParser switches on. The numbering has gaps and is out of
    /// order (for example ModeEndTagName is 29), and only equality with state matters.
    /// </summary>
    private const int ModeText = 0;
    private const int ModeTagName = 1;
    private const int ModeTagOpen = 2;
    private const int ModeInTag = 3;
    private const int ModeAttrName = 4;
    private const int ModeAfterAttrName = 5;
    private const int ModeBeforeAttrValue = 6;
    private const int ModeAttrValue = 7;
    private const int ModeAfterTag = 8;
    private const int ModeIgnored1 = 9;
    private const int ModeIgnored2 = 10;
    private const int ModeSingleQuotedValue = 11;
    private const int ModeDoubleQuotedValue = 12;
    private const int ModeEndTagStart = 13;
    private const int ModeEndTagName = 29;
    private const int ModeTextEntity = 14;
    private const int ModeValueEntity = 15;
    private const int ModeSingleQuotedEntity = 16;
    private const int ModeDoubleQuotedEntity = 17;
    private const int ModeAfterEndTag = 18;
    private const int ModeCommentStart = 19;
    private const int ModeComment = 20;
    private const int ModeCommentDash = 30;
    private const int ModeCommentEnd = 31;
    private const int ModeProcessingInstruction = 21;
    private const int ModeMarkupDecl = 22;
    private const int ModeDeclaration = 23;
    private const int ModeCData = 24;
    private const int ModeCDataStart = 25;
    private const int ModeDeclSingleQuote = 26;
    private const int ModeDeclDoubleQuote = 27;
    private const int ModeDeclSubset = 28;

    /// <summary>
    /// Bit flags stored in each CharClassTable entry, and a char can carry several of them. The
    /// static constructor gives CharName to every char it marks CharNameStart, and it adds a few
    /// name-only chars such as '-', '.' and the digits.
    /// </summary>
    private const byte CharSpace = 1;
    private const byte CharNameStart = 2;
    private const byte CharName = 4;

    /// <summary>
    /// Bits of processingFlags. The default value 3 sets both bits, so unknown prefixes are passed
    /// to OnError by default instead of being thrown.
    /// </summary>
    private const int IgnoreBadAttributePrefixesFlag = 1;
    private const int IgnoreBadElementPrefixesFlag = 2;

    /// <summary>
    /// FlushText modes 0 and 1: pending text is reported as text or as whitespace. FlushText also
    /// handles modes 2 and 3, which callers pass as literals.
    /// </summary>
    protected internal const int FlushModeText = 0;
    protected internal const int FlushModeWhitespace = 1;

    /// <summary>
    /// Used by EmitXmlDeclaration to find name=value pairs. Group 1 is the name, group 2 the
    /// optional opening quote, and group 3 the value: everything up to a matching quote, or a run
    /// of word characters when unquoted. For example, version="1.0" encoding='UTF-8' yields
    /// ("version","1.0") and ("encoding","UTF-8").
    /// </summary>
    private static RegexWrapper AttributePattern = new RegexWrapper("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
    /// <summary>
    /// Compared with start and end tag names to switch inScript on and off.
    /// </summary>
    private const string ScriptTag = "SCRIPT";
    private const string XmlnsPrefix = "xmlns";
    /// <summary>
    /// Shared class table indexed directly by a char's UTF-16 code, so 65536 entries cover every
    /// char. An instance reads it through charClasses until EnsureOwnCharClasses gives that
    /// instance its own copy.
    /// </summary>
    public static byte[] CharClassTable = new byte[65536];
    const string UnbalancedTagMessage = "Unbalanced element tag: ";

    /// <summary>
    /// Holds the current Mode value between RunParser calls, which lets parsing resume mid-token
    /// when more input arrives.
    /// </summary>
    int state;
    /// <summary>
    /// normalizeNewlines starts true, so each '\n' in character data flushes the text read so far
    /// (FlushText mode 3) instead of holding it until the next tag.
    /// </summary>
    bool inScript, trackElements, buildDom, treatEntityAsText, normalizeNewlines = true, addNamespaces = true, htmlComments = false, validateLessThan = true,
      resolveXPathOnSet = true, errorOnEmptyAttr, allowReservedChars, preserveWhitespace;
    /// <summary>
    /// tagName holds the last start-tag name, read again by EmitStartElement and EmitEmptyElement;
    /// attrName holds the attribute currently being scanned and is cleared by EndAttribute.
    /// </summary>
    string tagName, attrName, nameCharSet, startCharSet;
    NameScanner nameScanner = null;
    /// <summary>
    /// Every index field points into this buffer. It holds the whole input while cacheContent is
    /// on, and only the unconsumed tail after CompactBuffer runs.
    /// </summary>
    protected internal System.Text.StringBuilder textBuffer;
    IErrorEvents eventSink;
    /// <summary>
    /// Names of the open elements while trackElements is on. EmitEndElement requires the end-tag
    /// name to equal the last entry and then removes it.
    /// </summary>
    protected internal NodeList openElements;
    NamespaceStack namespaceStack;
    /// <summary>
    /// Attributes of the tag being scanned. A fresh list is made at each '&lt;' (unless
    /// reportXmlDecl), so a DomNode built from it keeps its own list; SelectXPath points this field
    /// at the selected node's list.
    /// </summary>
    protected internal NodeList attributeList;
    protected internal NodeList namespaceList;
    /// <summary>
    /// rootNode is the first element created while buildDom is on. currentNode is the innermost
    /// open element during parsing, and the selected node after SelectXPath.
    /// </summary>
    protected internal DomNode rootNode, currentNode;
    /// <summary>
    /// Together with cachedXPath, remembers the last SelectNode answer, null included. Writing new
    /// input clears cachedXPath, so the next lookup runs again.
    /// </summary>
    DomNode cachedNode;
    /// <summary>
    /// position is the next buffer index RunParser reads. rawStart..rawEnd bounds the markup
    /// returned by GetRawText, textStart..textEnd the pending character data, tokenStart..tokenEnd
    /// the current name, value or markup body, and entityStart..entityEnd an entity name without
    /// '&amp;' and terminator. discardedCount counts chars removed by CompactBuffer.
    /// </summary>
    int processingFlags = 3, position, rawStart, rawEnd, discardedCount, textStart, textEnd, tokenStart, tokenEnd, entityStart, entityEnd;
    /// <summary>
    /// When true, ProcessTo and ParseFile call _WKA after each parsed chunk.
    /// </summary>
    bool checkPendingException = true;
    protected internal bool useRawNames = true;
    string cachedXPath;
    /// <summary>
    /// valueHasEntities marks an attribute value that contained an entity reference, so that
    /// GetValueText builds the value in valueBuilder instead of slicing the buffer. cacheContent
    /// starts true.
    /// </summary>
    bool valueHasEntities, allowLeadingDigit, cacheContent = true, disableEvalEntityEvent, reportXmlDecl;
    /// <summary>
    /// Buffer index of the '&lt;' of the latest tag, set in ModeTagOpen. It becomes a new node's
    /// start offset and, for a non-empty element, its inner-content end.
    /// </summary>
    int elementOffset;
    /// <summary>
    /// Starts as the shared table; the name-set methods replace it with a private copy before
    /// changing anything.
    /// </summary>
    private byte[] charClasses = CharClassTable;
    /// <summary>
    /// Path of the last successful SelectXPath, possibly resolved through _dVA when
    /// resolveXPathOnSet is on.
    /// </summary>
    string xpathValue = "";
    /// <summary>
    /// Collects an attribute value piece by piece when it contains entities: literal runs and
    /// resolved entities are appended in order.
    /// </summary>
    PathBuilder valueBuilder = new PathBuilder();
    string encodingName = "";

    /// <summary>
    /// Resolved ElementTag for each open element while trackElements is on. An end tag whose name
    /// matches the top entry reuses it, so start and end events report the same namespace.
    /// </summary>
    private Stack<ElementTag> elementTags = new Stack<ElementTag>();

    /// <summary>
    /// The value 1 makes ResolveEntity decode the standard entities even when buildDom is off.
    /// </summary>
    int stringProcessingOptions;

    /// <summary>
    /// Runs once per process and fills the shared table: space, tab, LF and CR get CharSpace, and
    /// the ranges below get the name classes.
    /// </summary>
    static XmlPullParser() {
      CharClassTable[32] |= CharSpace; CharClassTable[9] |= CharSpace; CharClassTable[10] |= CharSpace; CharClassTable[13] |= CharSpace; CharClassTable[ModeDoubleQuotedValue] |= CharSpace;
      CharClassTable[58] |= CharNameStart | CharName; CharClassTable[95] |= CharNameStart | CharName;
      for (int i = 65; i <= 90; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 97; i <= 122; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 192; i <= 214; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 216; i <= 246; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 248; i <= 767; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 880; i <= 893; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 895; i <= 8191; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 8204; i <= 8205; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 8304; i <= 8591; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 11264; i <= 12271; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 12289; i <= 55295; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 63744; i <= 64975; i++) CharClassTable[i] |= CharNameStart | CharName;
      for (int i = 65008; i <= 65533; i++) CharClassTable[i] |= CharNameStart | CharName;
      // '-' and '.' may appear inside a name but not start one; the digits and the ranges that
      // follow are treated the same way.
      CharClassTable[45] |= CharName; CharClassTable[46] |= CharName; CharClassTable[183] |= CharName;
      for (int i = 48; i <= 57; i++) CharClassTable[i] |= CharName;
      for (int i = 768; i <= 879; i++) CharClassTable[i] |= CharName;
      for (int i = 8255; i <= 8256; i++) CharClassTable[i] |= CharName;
    }

    /// <summary>
    /// Read the shared static table, so changes an instance makes with SetNameCharSet or
    /// SetAllowLeadingDigit do not affect these two checks.
    /// </summary>
    internal static bool HasNameStartClass(Char ch) { return ((CharClassTable[ch] & CharNameStart) != 0); }
    internal static bool HasNameClass(Char ch) { return ((CharClassTable[ch] & CharName) != 0); }

    /// <summary>
    /// The events object is kept only if it implements IErrorEvents; otherwise the handlers have no
    /// sink and events go nowhere unless a subclass overrides them. Initialize then allocates the
    /// lists and resets all positions.
    /// </summary>
    public XmlPullParser(object events, object owner) : base(owner) {
      if (events is IErrorEvents) {
        eventSink = (IErrorEvents)events;
      }
      Initialize();
    }

    /// <summary>
    /// Drops the buffer, lists, scanner and tree before delegating to the base class, so these
    /// fields are null afterwards.
    /// </summary>
    public override void ResetState(bool disposing) {
      openElements = null;
      namespaceStack = null;
      attributeList = null;
      namespaceList = null;
      nameScanner = null;
      rootNode = null;
      currentNode = null;
      textBuffer = null;
      base.ResetState(disposing);
    }

    /// <summary>
    /// An argument that is not an IErrorEvents leaves the current sink, possibly null, in place.
    /// </summary>
    public void SetEventSink(object events) {
      if (events is IErrorEvents) {
        eventSink = (IErrorEvents)events;
      }
    }

    public DomNode GetRootNode() {
      return rootNode;
    }

    public void SetRootNode(DomNode node) {
      rootNode = node;
    }

    public DomNode GetCurrentNode() {
      return currentNode;
    }

    public NodeList GetAttributes() {
      return attributeList;
    }

    /// <summary>
    /// Each recognised option name has two paths: if option._On() holds, the current setting is
    /// returned as a string; otherwise the setting is assigned from the option and "" is returned.
    /// HasXPath answers only when _On() is false, and XContents, RawText and CurrentElementOffset
    /// answer only when it is true. Unrecognised names go to the base class.
    /// </summary>
    protected internal override string GetOption(ArchiveOption option) {
      if (option._fh("IgnoreBadAttributePrefixes")) {
        if (option._On()) return GetIgnoreBadAttributePrefixes().ToString();
        SetIgnoreBadAttributePrefixes(option._4db());
      } else if (option._fh("IgnoreBadElementPrefixes")) {
        if (option._On()) return GetIgnoreBadElementPrefixes().ToString();
        SetIgnoreBadElementPrefixes(option._4db());
      } else if (option._fh("CacheContent")) {
        if (option._On()) return GetCacheContent().ToString();
        SetCacheContent(option._4db());
      } else if (option._fh("DisableEvalEntityEvent")) {
        if (option._On()) return GetDisableEvalEntityEvent().ToString();
        SetDisableEvalEntityEvent(option._4db());
      } else if (option._fh("HTMLComments")) {
        if (option._On()) return htmlComments.ToString();
        htmlComments = option._4db();
      } else if (option._fh("ResolveXPathOnSet")) {
        if (option._On()) return resolveXPathOnSet.ToString();
        resolveXPathOnSet = option._4db();
      } else if (option._fh("CustomNamespace")) {
        if (option._On()) return "";
        AddCustomNamespace(option._7d());
      } else if (option._fh("PreserveWhitespace")) {
        if (option._On()) return preserveWhitespace.ToString();
        preserveWhitespace = option._4db();
      } else if (option._fh("ErrorOnEmptyAttr")) {
        if (option._On()) return errorOnEmptyAttr.ToString();
        errorOnEmptyAttr = option._4db();
      } else if (option._fh("HasXPath") && !option._On()) {
        return HasXPathNode(option._7d()).ToString();
      } else if (option._fh("CheckPendingException")) {
        if (option._On()) return checkPendingException.ToString();
        checkPendingException = option._4db();
      } else if (option._fh("AllowLeadingDigit")) {
        if (option._On()) return GetAllowLeadingDigit().ToString();
        SetAllowLeadingDigit(option._4db());
      } else if (option._fh("XContents") && option._On()) {
        return GetXContents();
      } else if (option._fh("RawText") && option._On()) {
        return GetRawText();
      } else if (option._fh("StringProcessingOptions")) {
        if (option._On()) return GetStringProcessingOptions().ToString();
        SetStringProcessingOptions(option._ei());
      } else if (option._fh("CurrentElementOffset") && option._On()) {
        // Offsets shrink when CompactBuffer discards text, so the discarded count is added back to
        // give a position in the whole input. For example, 5000 discarded chars and an
        // elementOffset of 12 give 5012.
        if (!cacheContent) return (discardedCount + elementOffset).ToString();
        return elementOffset.ToString();
      } else if (option._fh("ValidateLessThanSign")) {
        if (option._On()) return validateLessThan.ToString();
        validateLessThan = option._4db();
      } else if (option._fh("AllowReservedCharacters")) {
        if (option._On()) return allowReservedChars ? "True" : "False";
        allowReservedChars = option._4db();
      } else if (option._fh("TreatEntityAsText")) {
        if (option._On()) return GetTreatEntityAsText().ToString();
        SetTreatEntityAsText(option._4db());
      } else {
        return base.GetOption(option);
      }
      return "";
    }

    protected internal bool GetPreserveWhitespace() {
      return preserveWhitespace;
    }

    protected internal void SetPreserveWhitespace(bool value) {
      preserveWhitespace = value;
    }

    protected internal bool GetTreatEntityAsText() {
      return treatEntityAsText;
    }

    protected internal void SetTreatEntityAsText(bool value) {
      treatEntityAsText = value;
    }

    protected internal bool GetUseRawNames() {
      return useRawNames;
    }

    protected internal void SetUseRawNames(bool value) {
      useRawNames = value;
    }

    protected internal bool GetDisableEvalEntityEvent() {
      return disableEvalEntityEvent;
    }

    protected internal void SetDisableEvalEntityEvent(bool value) {
      disableEvalEntityEvent = value;
    }

    protected internal bool GetReportXmlDecl() {
      return reportXmlDecl;
    }

    protected internal void SetReportXmlDecl(bool value) {
      reportXmlDecl = value;
    }

    protected internal int GetStringProcessingOptions() {
      return stringProcessingOptions;
    }

    protected internal void SetStringProcessingOptions(int value) {
      stringProcessingOptions = value;
    }

    /// <summary>
    /// The part before the first ':' becomes the prefix and the rest becomes the URI, so "p:urn:x"
    /// maps prefix "p" to "urn:x"; text without ':' is ignored. While elements are open, only
    /// entries in elementTags with that prefix and an empty URI receive it, and the method returns
    /// before the namespace stack is touched.
    /// </summary>
    public void AddCustomNamespace(string value) {
      int pos = value.IndexOf(":", StringComparison.Ordinal);
      if (pos > -1) {
        string prefix = PathUtils._7G(value, 0, pos);
        string uri = PathUtils._50(value, pos + 1);
        NamespaceEntry ns = new NamespaceEntry(uri, prefix);
        if (addNamespaces) {
          namespaceList.Add(ns);
        }
        if (elementTags.Count > 0) {
          foreach (ElementTag tag in elementTags) {
            if (tag._E5A.Equals(prefix) && tag._yLA.Equals("")) {
              tag._yLA = uri;
            }
          }
          return;
        }
        namespaceStack._qfA(ns);
      }
    }

    public bool GetResolveXPathOnSet() {
      return resolveXPathOnSet;
    }

    public void SetResolveXPathOnSet(bool value) {
      resolveXPathOnSet = value;
    }

    public void OnDeclaration(string value) {
    }

    /// <summary>
    /// Sets or clears one bit and leaves the other alone. For example, flags of 3 become 2 when the
    /// attribute bit is cleared.
    /// </summary>
    public void SetIgnoreBadAttributePrefixes(bool value) {
      processingFlags = value ? processingFlags | IgnoreBadAttributePrefixesFlag : processingFlags & ~IgnoreBadAttributePrefixesFlag;
    }

    public bool GetIgnoreBadAttributePrefixes() {
      return (processingFlags & IgnoreBadAttributePrefixesFlag) != 0;
    }

    public void SetIgnoreBadElementPrefixes(bool value) {
      processingFlags = value ? processingFlags | IgnoreBadElementPrefixesFlag : processingFlags & ~IgnoreBadElementPrefixesFlag;
    }

    public bool GetIgnoreBadElementPrefixes() {
      return (processingFlags & IgnoreBadElementPrefixesFlag) != 0;
    }

    public void SetAddNamespaces(bool value) {
      addNamespaces = value;
    }

    internal int GetAttributeCount() { return attributeList.Count; }
    internal string GetAttributeName(int i) { return ((XmlAttribute)attributeList[i])._V6(); }
    internal string GetAttributeValue(int i) { return ((XmlAttribute)attributeList[i])._ov(); }

    /// <summary>
    /// Linear search over the current attribute list, so with duplicate names the first one wins.
    /// Without a match it returns "", or throws ErrAttributeMissing when errorOnEmptyAttr is set.
    /// </summary>
    internal string GetAttributeByName(string name) {
      string d = "";
      int i;
      for (i = 0; i < attributeList.Count; i++) {
        XmlAttribute at = (XmlAttribute)(attributeList[i]);
        if (at._V6().Equals(name)) return at._ov();
      }
      if (errorOnEmptyAttr) throw new ArchiveException(ErrAttributeMissing, "Attribute does not exist.");
      return d;
    }

    /// <summary>
    /// With ignoreCase false this is GetAttributeByName. Otherwise each name is compared through
    /// PathUtils._rIA, with the same first-match and missing-attribute rules.
    /// </summary>
    internal string GetAttributeByNameOrPrefix(string name, bool ignoreCase) {
      if (!ignoreCase) return GetAttributeByName(name);
      int i;
      for (i = 0; i < attributeList.Count; i++) {
        XmlAttribute at = (XmlAttribute)(attributeList[i]);
        if (PathUtils._rIA(at._V6(), name)) return at._ov();
      }
      if (errorOnEmptyAttr) throw new ArchiveException(ErrAttributeMissing, "Attribute does not exist.");
      return "";
    }

    /// <summary>
    /// Needs buildDom and a current node. With includeEntities, the parent (if any) gets _Nfb
    /// called with the current node and becomes current; a node without a parent leaves currentNode
    /// null. Otherwise _Cob is called on the current node. Either way the SelectNode cache is
    /// cleared, so the next lookup walks the tree again.
    /// </summary>
    public void BuildDom(bool includeEntities) {
      if (!buildDom || currentNode == null)
        throw new ArchiveException(ErrDomUnavailable, "BuildDOM must have been enabled when parsing the file");
      if (includeEntities) {
        if (currentNode._Gi() == null) {
          currentNode = null;
        } else {
          DomNode newNode = currentNode._Gi();
          newNode._Nfb(currentNode);
          currentNode = newNode;
        }
      } else currentNode._Cob();
      cachedNode = null;
      cachedXPath = "";
    }

    public string GetAttributeValueOf(string name) { return GetAttributeByName(name); }

    /// <summary>
    /// Close(true) also requires a DOM element when buildDom is on, and throws on unbalanced input
    /// or an unfinished token.
    /// </summary>
    public virtual void Finish() {
      Close(true);
    }

    public virtual void Write(string data) {
      WriteString(data);
    }

    public void WriteChars(char[] c, int start, int len) {
      WriteCharBuffer(c, start, len);
    }

    /// <summary>
    /// Looks the name up on the current node, falls back to the root, and returns "" before any
    /// element exists.
    /// </summary>
    public string GetPrefixedValue(string name) {
      if (currentNode != null) return currentNode._Fgb(name);
      if (rootNode != null) return rootNode._Fgb(name);
      return "";
    }

    /// <summary>
    /// Reads the first bytes of the source to choose encodingName. It then collects the bytes up to
    /// the first '&gt;', turns them into text and passes that text through WriteString, so the
    /// opening tag or declaration is parsed before the caller sets up a reader for the rest. A
    /// UTF-8 mark of EF BB BF returns at once and nothing is written.
    /// </summary>
    private void DetectEncoding(ByteStream v) {
      encodingName = "";
      bool tryUTF16 = false;
      ByteBuffer buf = new ByteBuffer();
      int b1, b2, b3, b4;
      b1 = v._aiA() & 0xff;
      b2 = v._aiA() & 0xff;
      b3 = v._aiA() & 0xff;
      if ((b1 == 0xEF) && (b2 == 0xBB) && (b3 == 0xBF)) {
        encodingName = "UTF-8";
        return;
      }
      b4 = v._aiA() & 0xff;
      // UTF-32 and UTF-16 byte-order marks; matching only b1 and b2 covers the two-byte UTF-16
      // marks.
      if ((b1 == 0x00) && (b2 == 0x00) && (b3 == 0xFE) && (b4 == 0xFF)) {
        encodingName = "UTF-32BE";
      } else if ((b1 == 0xFF) && (b2 == 0xFE) && (b3 == 0x00) && (b4 == 0x00)) {
        encodingName = "UTF-32LE";
      } else if ((b1 == 0xFE) && (b2 == 0xFF)) {
        encodingName = "UTF-16BE";
        tryUTF16 = true;
      } else if ((b1 == 0xFF) && (b2 == 0xFE)) {
        encodingName = "UTF-16LE";
        tryUTF16 = true;
      }

      // In the first branch only UTF-16 continues, keeping b3 and b4 (the bytes after the mark) as
      // the start of the text. In the second, the four bytes choose between UTF-16BE, UTF-16LE and
      // UTF-8, and all four are kept.
      if (!PathUtils._VtA(encodingName)) {
        if (!tryUTF16) return;
        buf._joA(new byte[] { (byte)b3, (byte)b4 });
      } else {
        // The patterns 00 3C 00 3F and 3C 00 3F 00 are "<?" in UTF-16BE and UTF-16LE, which
        // identifies UTF-16 input that has no mark.
        if ((b1 == 0x00) && (b2 == 0x3C) && (b3 == 0x00) && (b4 == 0x3F)) {
          encodingName = "UTF-16BE";
        } else if ((b1 == 0x3C) && (b2 == 0x00) && (b3 == 0x3F) && (b4 == 0x00)) {
          encodingName = "UTF-16LE";
        } else {
          encodingName = "UTF-8";
        }
        buf._joA(new byte[] { (byte)b1, (byte)b2, (byte)b3, (byte)b4 });
      }
      // Reads one byte at a time until a '>' byte or until v._TEb() is no longer positive.
      byte xt = 0;
      do {
        xt = (byte)(v._aiA() & 0xff);
        buf._rnb(xt);
      } while (xt != '>' && v._TEb() > 0);
      string s = PathUtils._oAb(buf._1f(), encodingName);
      // Reads more bytes until the converted text ends with '>'. In UTF-16LE, '>' is 3E 00, so the
      // loop above stops after 3E with one char half read; one more byte completes it.
      while (!s.EndsWith(">", StringComparison.Ordinal) && v._TEb() > 0) {
        buf._rnb((byte)(v._aiA() & 0xff));
        s = PathUtils._oAb(buf._1f(), encodingName);
      }
      // Parsing this prefix can run EmitXmlDeclaration, which replaces encodingName with the
      // declaration's encoding attribute before the caller hands encodingName to _uD.
      WriteString(s);
    }

    /// <summary>
    /// DetectEncoding must run first: it consumes the leading bytes and may change encodingName.
    /// The rest of the stream is decoded with the encoding named by _Ieb() and fed in 4096-char
    /// chunks. Close is not called here. An IOException is rethrown as an ArchiveException.
    /// </summary>
    public void ParseStream(ByteStream a) {
      try {
        DetectEncoding(a);
        _uD(encodingName);
        StreamReader sr = new StreamReader(ByteStream._dY(a), Encoding.GetEncoding(_Ieb()));
        char[] ca = new char[4096];
        int r = 0;
        while ((r = sr.Read(ca, 0, ca.Length)) > 0) {
          WriteCharBuffer(ca, 0, r);
        }
      } catch (IOException e) {
        throw new ArchiveException(e, _zU, ArchiveException._HT(e));
      }
    }

    /// <summary>
    /// Same encoding step as ParseStream, then the decoded file is parsed in BufferSize chunks, and
    /// the root is selected if a DOM was built. Close is not called. The reader wraps the source,
    /// so closing the reader is enough; the source itself is closed only when no reader was
    /// created.
    /// </summary>
    public void ParseFile(string f) {
      ByteStream a = null;
      TextReader sr = null;
      cachedXPath = "";
      try {
        a = new FileInputSource(f);
        DetectEncoding(a);
        _uD(encodingName);
        sr = EncodingResolver._eDb(ByteStream._h3(new ByteToCharStream(ByteStream._dY(a))), _Ieb());
        char[] c = new char[XmlPullParser.BufferSize];
        int l = 0;
        while ((l = sr.Read(c, 0, c.Length)) > 0) {
          // With caching off, consumed text is dropped before each append; ProcessTo(position + l)
          // then parses exactly the new chars, because CompactBuffer has already shifted position.
          if (cacheContent) { textBuffer.Append(c, 0, l); }
          else {
            CompactBuffer();
            textBuffer.Append(c, 0, l);
          }
          ProcessTo(position + l);
          if (checkPendingException) _WKA();
        }
        // Makes the root the current node and loads its attribute and namespace lists.
        if (rootNode != null) ValidateXPath("/");
        return;
      } catch (IOException e) {
        throw new ArchiveException(e, _YEA, "Could not parse XML file: " + ArchiveException._HT(e));
      } finally {
        if (sr != null)
          try {
            sr.Close();
          } catch (IOException) { }
        if (sr == null) {
          if (a != null)
            try {
              a._DA();
            } catch (Exception) { }
        }
      }
    }

    public virtual void Reset() {
      Clear();
    }

    public void ParseFileWithLoader(string s) {
      DocumentLoader stfp = new DocumentLoader();
      stfp._gYA(this, s);
    }
		
		/// <summary>
		/// Hands this parser and the stream to a DocumentLoader with a false flag; all reading
		/// happens there.
		/// </summary>
		public void ParseStreamWithLoader (ByteStream s) {
			DocumentLoader stfp = new DocumentLoader ();
			stfp._Iv (this, s, false);
		}

    public bool HasXPathMatch(string xpath) {
      return HasXPathNode(xpath);
    }

    /// <summary>
    /// Not just a test: on success SelectXPath also moves currentNode and the attribute and
    /// namespace lists. It returns false for null, "" or "." and when no DOM exists, instead of
    /// throwing.
    /// </summary>
    public bool IsXPathValid(string xpath) {
      if (xpath == null || "".Equals(xpath) || ".".Equals(xpath)) return false;
      if (rootNode == null) return false;
      return SelectXPath(xpath);
    }

    /// <summary>
    /// Needs buildDom and a root node; DocumentSaver does the writing.
    /// </summary>
    public void SaveDom(string fileName) {
      if (!buildDom || rootNode == null) throw new ArchiveException(ErrDomUnavailable, "BuildDOM must have been enabled when parsing the file");
      DocumentSaver sppd = new DocumentSaver();
      sppd._PE(this, fileName);
    }

    public void SetCacheContent(bool value) {
      cacheContent = value;
    }

    public bool GetCacheContent() {
      return cacheContent;
    }

    public NodeList GetAttributeList() {
      return attributeList;
    }

    /// <summary>
    /// Appends without checking for duplicates, so repeated names all stay in the list.
    /// </summary>
    internal void AddAttribute(string name, string prefix, string type, string value) {
      attributeList.Add(new XmlAttribute(name, prefix, type, value));
    }

    public DomNode GetElementAt(int index) {
      CheckElementIndex(index);
      return currentNode._LNb(index);
    }

    /// <summary>
    /// Valid indexes run from 0 to one less than currentNode._amA(), the same count that
    /// GetElementCount returns.
    /// </summary>
    internal void CheckElementIndex(int index) {
      if (index < 0 || index >= currentNode._amA()) {
        throw new ArchiveException(ErrInvalidIndex, "Invalid ElementIndex.");
      }
    }

    public NodeList GetChildElements() {
      if (currentNode == null) return new NodeList();
      return currentNode._Odb();
    }

    public int GetElementCount() {
      if (currentNode == null) return 0;
      return currentNode._amA();
    }

    public NamespaceEntry GetNamespaceAt(int n) {
      CheckNamespaceIndex(n);
      return (NamespaceEntry)namespaceList[n];
    }

    /// <summary>
    /// Valid indexes run from 0 to namespaceList.Count - 1 of the current list, which SelectXPath
    /// can replace.
    /// </summary>
    internal void CheckNamespaceIndex(int index) {
      if (index < 0 || index >= namespaceList.Count) {
        throw new ArchiveException(ErrInvalidIndex, "Invalid NamespaceIndex.");
      }
    }

    public NodeList GetNamespaces() {
      return namespaceList;
    }

    public int GetNamespaceCount() {
      return namespaceList.Count;
    }

    public string GetNameCharSet() {
      if (nameCharSet != null) return nameCharSet;
      return "";
    }

    /// <summary>
    /// Each char of the string becomes both a name-start and a name char in this instance's own
    /// table. A null or empty string is ignored. Marks are only ever added, so chars from earlier
    /// calls stay marked even though nameCharSet keeps only the latest string.
    /// </summary>
    public void SetNameCharSet(string chars) {
      if (chars == null || chars.Length == 0)
        return;
      EnsureOwnCharClasses();
      for (int i = 0; i < chars.Length; i++) {
        charClasses[chars[i]] |= CharNameStart | CharName;
      }
      nameCharSet = chars;
    }

    public string GetStartCharSet() {
      if (startCharSet != null) return startCharSet;
      return "";
    }

    public void SetStartCharSet(string chars) {
      if (chars == null || chars.Length == 0)
        return;
      EnsureOwnCharClasses();
      for (int i = 0; i < chars.Length; i++) {
        charClasses[chars[i]] |= CharSpace;
      }
      startCharSet = chars;
    }

    public bool GetAllowLeadingDigit() {
      return allowLeadingDigit;
    }

    /// <summary>
    /// True makes '0' through '9' valid name-start chars in this instance's own table, so a name
    /// such as "1a" is accepted.
    /// </summary>
    public void SetAllowLeadingDigit(bool value) {
      if (value) {
        EnsureOwnCharClasses();
        for (int i = 48; i < 58; i++) {
          charClasses[i] |= CharNameStart;
        }
      }
      allowLeadingDigit = value;
    }

    public int GetProcessingFlags() {
      return processingFlags;
    }

    public void SetProcessingFlags(int val) {
      processingFlags = val;
    }

    public bool GetNormalizeNewlines() {
      return normalizeNewlines;
    }

    public void SetNormalizeNewlines(bool value) {
      normalizeNewlines = value;
    }

    public bool GetBuildDom() {
      return buildDom;
    }

    /// <summary>
    /// Turning the DOM on also turns on trackElements and cacheContent, because node offsets are
    /// later used to slice textBuffer. Turning it off disables caching but leaves trackElements
    /// unchanged.
    /// </summary>
    public void SetBuildDom(bool value) {
      buildDom = value;
      if (value) {
        trackElements = true;
        cacheContent = true;
      } else cacheContent = false;
    }

    public bool GetTrackElements() {
      return trackElements;
    }

    public void SetTrackElements(bool value) {
      trackElements = value;
    }

    public int GetPosition() {
      return position;
    }

    public void ParseXmlFragment(string data, bool saved) {
      ParseXmlFragmentWithOptions(data, saved, true);
    }

    /// <summary>
    /// Steps run in a fixed order: optional Clear, DOM on, parse, Close(saved), then select the
    /// root. With saved, Close throws when no element was found; otherwise ValidateXPath throws
    /// ErrDomUnavailable through SelectXPath when no root exists.
    /// </summary>
    public void ParseXmlFragmentWithOptions(string data, bool saved, bool startClean) {
      if (startClean) Clear();
      SetBuildDom(true);
      WriteString(data);
      Close(saved);
      ValidateXPath("/");
    }

    /// <summary>
    /// Parses only the appended chars. Example: with 100 chars parsed and position 100, appending
    /// 20 parses indexes 100 to 119. With caching off and rawStart 80, CompactBuffer first drops 80
    /// chars, so position is 20 and parsing runs to 40.
    /// </summary>
    public virtual void WriteString(string data) {
      cachedXPath = "";
      if (cacheContent) {
        textBuffer.Append(data);
      } else {
        CompactBuffer();
        textBuffer.Append(data);
      }
      int l = data.Length;
      ProcessTo(position + l);
    }

    /// <summary>
    /// Ignores a null array or a negative start and clips the length to the array end. For example,
    /// start 4 and length 10 on a 10-char array append 6 chars.
    /// </summary>
    public virtual void WriteCharBuffer(char[] data, int start, int length) {
      if (data == null || start < 0) return;
      cachedXPath = "";
      if (start + length > data.Length) { length = data.Length - start; }
      if (cacheContent) {
        textBuffer.Append(data, start, length);
      } else {
        CompactBuffer();
        textBuffer.Append(data, start, length);
      }
      cachedXPath = "";
      ProcessTo(position + length);
    }

    public void FlushIfNeeded(bool flush) {
      if (flush) {
        FlushText(FlushModeText);
      }
    }

    /// <summary>
    /// With keepSettings the pending text is reported as a text event before the reset; otherwise
    /// it is discarded. Option flags survive either way, because ResetParser does not touch them.
    /// </summary>
    public void ResetWithFlush(bool keepSettings) {
      if (keepSettings) FlushText(FlushModeText);
      ResetParser();
    }

    /// <summary>
    /// If nothing is pending but the parser is in a text state, the text from textStart up to
    /// position is made pending, so the flush reports it before everything is reset and the
    /// selection state is cleared.
    /// </summary>
    public virtual void Clear() {
      if (textStart >= textEnd) {
        if (state == ModeAfterTag || state == ModeText || state == ModeTextEntity) textEnd = position;
      }
      FlushText(FlushModeText);
      ResetParser();
      xpathValue = "";
      cachedXPath = "";
      cachedNode = null;
      _jNb(null);
    }

    private void Initialize() {
      openElements = new NodeList();
      namespaceStack = new NamespaceStack();
      attributeList = new NodeList();
      namespaceList = new NodeList();
      ResetParser();
    }

    /// <summary>
    /// Resets only parse progress: state, indexes, open-element and namespace stacks, tree and
    /// lists, plus a new scanner and buffer. Option fields keep their values, and _uD is given
    /// "utf-8".
    /// </summary>
    private void ResetParser() {
      state = ModeText;
      inScript = false;
      tagName = "";
      attrName = "";
      position = 0;
      elementOffset = 0;
      rawStart = 0;
      rawEnd = 0;
      discardedCount = 0;
      textStart = 0;
      textEnd = 0;
      tokenStart = 0;
      tokenEnd = 0;
      entityStart = 0;
      entityEnd = 0;
      openElements.Clear();
      namespaceStack._nF();
      rootNode = null;
      currentNode = null;
      attributeList.Clear();
      namespaceList.Clear();
      nameScanner = new NameScanner();
      textBuffer = new StringBuilder();
      _uD("utf-8");
    }

    /// <summary>
    /// Only meaningful while cacheContent keeps the whole input, because node offsets are positions
    /// in the uncompacted buffer. _EY is the position just past the closing tag, as set by
    /// EmitEndElement.
    /// </summary>
    public string GetContentValue() {
      if (currentNode != null) {
        if (cacheContent) return SliceRange(currentNode._o4, currentNode._EY);
      }
      return "";
    }

    /// <summary>
    /// Slices from _EI to _TP, where EmitEndElement sets _TP to the '&lt;' of the closing tag, or
    /// to _EI for an empty element, which gives "".
    /// </summary>
    public string GetXContents() {
      if (currentNode != null) {
        if (cacheContent) return SliceRange(currentNode._EI, currentNode._TP);
      }
      return "";
    }

    /// <summary>
    /// The second argument is an exclusive end index, not a length. For example, SliceRange(3, 7)
    /// returns the 4 chars at indexes 3 to 6; SliceText works the same way.
    /// </summary>
    public string SliceRange(int s, int l) {
      return textBuffer.ToString(s, l - s);
    }

    /// <summary>
    /// Makes any trailing text pending and flushes it with mode 2, so trailing whitespace becomes a
    /// separate whitespace event. It then checks balance (when tracking), the presence of a DOM
    /// element (when d and buildDom) and the end state. Input ending in "&lt;a" stops in
    /// ModeTagName and throws ErrInvalidEndState.
    /// </summary>
    internal void Close(bool d) {
      rawEnd = position;
      if (textStart >= textEnd) {
        if (state == ModeAfterTag || state == ModeText || state == ModeTextEntity) textEnd = position;
      }
      FlushText(2);
      if (trackElements) {
        if (openElements.Count > 0)
          throw new ArchiveException(ErrUnbalancedElements, "Document contains unbalanced elements.");
      }
      if (buildDom) {
        if (d) {
          if (currentNode == null) {
            throw new ArchiveException(ErrDomUnavailable, "DOM tree unavailable: no XML markup was found in input text.");
          }
        }
      }
      if (state != ModeText && state != ModeAfterTag) throw new ArchiveException(ErrInvalidEndState, "Invalid end state for parser.");
    }

    public string GetCurrentName() {
      if (currentNode == null) return "";
      return currentNode._s1A();
    }

    public string GetCurrentText() {
      if (currentNode == null) return "";
      return currentNode._Ex();
    }

    public string GetCurrentPath() {
      if (currentNode == null) return "";
      return currentNode._3ZA();
    }

    public string GetCurrentValue() {
      if (currentNode == null) return "";
      return currentNode._fV();
    }

    public string GetParentText() {
      if (currentNode == null) return "";
      if (currentNode._Gi() == null) return "";
      return currentNode._Gi()._Ex();
    }

    public int GetCurrentDepth() {
      if (currentNode == null) return 0;
      return currentNode._Z4();
    }

    public string GetCurrentTag() {
      if (currentNode == null) return "";
      return currentNode._tW();
    }

    public string GetXPathResultText() {
      if (currentNode == null) return "";
      return currentNode._ohb.ToString();
    }

    public string GetXPathValue() {
      return xpathValue;
    }

    /// <summary>
    /// Returns the current token slice: a name, an attribute value without entities, or a comment,
    /// declaration or instruction body, depending on the state that set the bounds.
    /// </summary>
    public string GetTagText() {
      return textBuffer.ToString(tokenStart, tokenEnd - tokenStart);
    }

    /// <summary>
    /// With entities, the literal tail after the last entity is appended to the pieces already in
    /// valueBuilder. For example, a="x&amp;amp;y" collects "x", then the resolved '&amp;', then
    /// "y", giving "x&amp;y" when decoding is enabled. An empty or reversed slice gives "".
    /// </summary>
    public string GetValueText() {
      if (valueHasEntities) {
        if (tokenStart < tokenEnd) valueBuilder._Kw(textBuffer.ToString(tokenStart, tokenEnd - tokenStart));
        return valueBuilder._Gs();
      } else {
        if (tokenEnd > tokenStart) return textBuffer.ToString(tokenStart, tokenEnd - tokenStart);
        return "";
      }
    }

    public string SliceText(int s, int l) {
      return textBuffer.ToString(s, l - s);
    }

    /// <summary>
    /// Markup of the last emitted construct, bounded by rawStart and rawEnd; the Emit methods move
    /// rawStart up to rawEnd after each event.
    /// </summary>
    public string GetRawText() {
      return textBuffer.ToString(rawStart, rawEnd - rawStart);
    }

    public string GetNameText() {
      return textBuffer.ToString(textStart, textEnd - textStart);
    }

    /// <summary>
    /// Does not move the current node, but it does fill the SelectNode cache. It returns false for
    /// null, "" or "." and when no DOM exists.
    /// </summary>
    public bool HasXPathNode(string xpath) {
      if (xpath == null || "".Equals(xpath) || ".".Equals(xpath)) return false;
      if (rootNode == null) return false;
      return SelectNode(xpath) != null;
    }

    public DomNode GetCurrentElement() {
      return currentNode;
    }

    /// <summary>
    /// The cache answers only a repeated absolute path. A leading '/' starts the walk at the root;
    /// a relative path starts at the current node, or at the root when none is selected. Segments
    /// split on '/' go to _4wA, and the result is cached even when it is null.
    /// </summary>
    public DomNode SelectNode(string xpath) {
      if (xpath.Equals(cachedXPath) && cachedXPath.StartsWith("/", StringComparison.Ordinal))
        return cachedNode;
      cachedXPath = xpath;
      bool fromTop = false;
      if (xpath.StartsWith("/", StringComparison.Ordinal)) {
        fromTop = true;
        xpath = PathUtils._50(xpath, 1);
      }
      DomNode node = null;
      if (fromTop || currentNode == null) node = rootNode;
      else node = currentNode;
      XPathSegments xp = new XPathSegments(xpath, "/");
      if (xp._CbA() && node != null) {
        node = node._4wA(xp, fromTop);
      }
      cachedNode = node;
      return node;
    }

    /// <summary>
    /// Null, "" and "." are silently accepted. Any other path that selects nothing throws
    /// ErrInvalidXPath, and a missing DOM throws ErrDomUnavailable through SelectXPath.
    /// </summary>
    public void ValidateXPath(string xpath) {
      if (xpath == null || "".Equals(xpath) || ".".Equals(xpath)) return;
      if (!SelectXPath(xpath))
        throw new ArchiveException(ErrInvalidXPath, "Invalid XPath.");
    }

    /// <summary>
    /// On success the current node and both lists switch to the selected node, so later attribute
    /// and namespace calls read that element. The stored path is the one _dVA returns when
    /// resolveXPathOnSet is on, and the path as given otherwise.
    /// </summary>
    public bool SelectXPath(string xpath) {
      if (xpath == null || "".Equals(xpath) || ".".Equals(xpath)) return false;
      if (rootNode == null)
        throw new ArchiveException(ErrDomUnavailable, "DOM tree unavailable (set BuildDOM to true and reparse).");
      DomNode r = SelectNode(xpath);
      if (r != null) {
        currentNode = r;
        attributeList = currentNode._jQA;
        namespaceList = currentNode._ae;
        if (resolveXPathOnSet) xpath = r._dVA();
        xpathValue = xpath;
      }
      return (r != null);
    }

    /// <summary>
    /// Calls sink._KMb() first, then passes the attribute value only when the path selects a node.
    /// Every exception is swallowed, so a failure leaves the sink as _KMb left it.
    /// </summary>
    public void TryGetAttribute(string xpath, string attName, IValueSink sink) {
      try {
        sink._KMb();
        if (HasXPathNode(xpath)) {
          ValidateXPath(xpath);
          sink._WKb(GetAttributeByName(attName));
        }
      } catch (Exception) { }
    }

    public void TryGetXPathText(string xpath, IValueSink sink) {
      try {
        sink._KMb();
        if (HasXPathNode(xpath)) {
          ValidateXPath(xpath);
          sink._WKb(GetXPathResultText());
        }
      } catch (Exception) { }
    }

    protected internal bool IsNameStartChar(char ch) {
      return ((charClasses[ch]) & CharSpace) != 0;
    }
    protected internal bool IsNameChar(char ch) {
      return ((charClasses[ch]) & CharName) != 0;
    }
    protected internal bool IsDigitChar(char ch) {
      return ((charClasses[ch]) & CharNameStart) != 0;
    }

    /// <summary>
    /// The strict checks (an unescaped '&lt;' or '&amp;', bad attribute-name chars, a '&gt;' right
    /// after '=', junk after an end-tag name) apply only while trackElements is on and
    /// allowReservedChars is off.
    /// </summary>
    private bool IsLenient() {
      return (!trackElements || allowReservedChars);
    }

    /// <summary>
    /// Reports a resolved entity as its own text event and adds it to the node text. It then moves
    /// the raw and text marks past it so the entity is not reported twice; empty text changes
    /// nothing.
    /// </summary>
    void EmitEntityText(string text) {
      if (text.Length > 0) {
        OnTextHandler(text);

        if (buildDom) {
          if (currentNode != null) {
            currentNode._ohb += text;
          }
        }
        rawStart = rawEnd;
        textStart = textEnd;
      }
    }

    /// <summary>
    /// Reports the pending range textStart..textEnd. With nothing pending, only textStart moves to
    /// position, except in ModeAfterTag without preserveWhitespace, where it stays so the
    /// whitespace after a tag can still be reported.
    /// </summary>
    void FlushText(int s) {
      if (textStart >= textEnd) {
        if (preserveWhitespace || state != ModeAfterTag) { textStart = position; }
        return;
      }
      string text;
      switch (s) {
        case 0:
          text = GetNameText();
          OnTextHandler(text);
          if (buildDom) {
            if (currentNode != null) {
              currentNode._ohb += text;
            }
          }
          break;
        // Mode 1 reports the whole range through OnWhitespaceHandler and adds nothing to the node
        // text.
        case 1:
          OnWhitespaceHandler(GetNameText());
          break;
        // Mode 2 splits off trailing whitespace unless preserveWhitespace is set. For example,
        // "abc  \n" gives text "abc" and then whitespace "  \n".
        case 2: {
            int stop = textEnd;
            if (!preserveWhitespace)
              for (; stop > textStart && (charClasses[textBuffer[stop - 1]] & CharSpace) != 0; stop--) { }
            if (stop > textStart) {
              text = textBuffer.ToString(textStart, stop - textStart);
              OnTextHandler(text);

              if (buildDom) {
                if (currentNode != null) {
                  currentNode._ohb += text;
                }
              }
            }
            if (stop < textEnd) OnWhitespaceHandler(textBuffer.ToString(stop, textEnd - stop));
          }
          break;
        // Mode 3, used at a newline, reports the text up to its last non-space char and leaves
        // textStart on the trailing whitespace, so that whitespace joins the next range. For
        // example, "ab\n" reports "ab" and keeps "\n" pending. This mode ignores
        // preserveWhitespace.
        case 3: {
            int stop = textEnd;
            for (; stop > textStart && (charClasses[textBuffer[stop - 1]] & CharSpace) != 0; stop--) { }
            if (stop > textStart) {
              text = textBuffer.ToString(textStart, stop - textStart);
              OnTextHandler(text);

              rawStart = rawEnd;
              if (buildDom) {
                if (currentNode != null) {
                  currentNode._ohb += text;
                }
              }
            }
            textStart = stop; return;
          }
      }
      // Modes 0 to 2 consume the whole range and the raw span.
      rawStart = rawEnd;
      textStart = textEnd;
    }

    /// <summary>
    /// Decodes lt, gt, amp, apos, quot and numeric references: "#65" becomes 'A' through int.Parse,
    /// and a name starting "#x" is read through PathUtils._8n. Any exception during parsing is
    /// swallowed, and str stays unchanged so that the caller keeps the literal.
    /// </summary>
    private void ResolveStandardEntity(StringBuilder rt, int start, int end, PathBuilder str) {
      int l = end - start;
      if (l == 2 && rt[start] == 'l' && rt[start + 1] == 't') { str._nB('<'); return; }
      if (l == 2 && rt[start] == 'g' && rt[start + 1] == 't') { str._nB('>'); return; }
      if (l == 3 && rt[start] == 'a' && rt[start + 1] == 'm' && rt[start + 2] == 'p') { str._nB('&'); return; }
      if (l == 4 && rt[start] == 'a' && rt[start + 1] == 'p' && rt[start + 2] == 'o' && rt[start + 3] == 's') { str._nB('\''); return; }
      if (l == 4 && rt[start] == 'q' && rt[start + 1] == 'u' && rt[start + 2] == 'o' && rt[start + 3] == 't') { str._nB('"'); return; }
      if (l > 0 && rt[start] == '#') {
        try {
          if (rt[start + 1] == 'x') {
            str._nB((char)PathUtils._8n(rt.ToString(start + 2, end - (start + 2))));
          } else {
            str._nB((char)int.Parse(rt.ToString(start + 1, end - (start + 1))));
          }
        } catch (Exception) { }
      }
    }

    private string ResolveEntity(char ch) {
      PathBuilder os = new PathBuilder(ModeSingleQuotedEntity);

      // Entities are decoded only while building a DOM or when stringProcessingOptions is 1;
      // otherwise they stay literal.
      if (buildDom || stringProcessingOptions == 1) {
        ResolveStandardEntity(textBuffer, entityStart, entityEnd, os);
      }
      // When os._ElA is 0, the entity is rebuilt literally. "&foo;" stays "&foo;", and "&foo "
      // gives "&foo" while the caller reparses the space. In strict mode the check throws
      // ErrInvalidMarkup naming the char just before the name, which is the '&'.
      if (os._ElA == 0) {
        string resolve = SliceText(entityStart, entityEnd);
        if (!IsLenient() && PathUtils._VtA(resolve)) {
          throw new ArchiveException(ErrInvalidMarkup, "Unescaped character " + textBuffer[entityStart - 1] + " in the XML");
        }
        os._nB('&');
        os._Kw(resolve);
        if (ch == ';') os._nB(ch);
      }

      // The sink sees the raw name and the value so far and may replace it, unless
      // disableEvalEntityEvent is set.
      if (!disableEvalEntityEvent) {
        string v = SliceText(entityStart, entityEnd);
        OnEntityHandler(v, os);
      }
      return os._Gs();
    }

    /// <summary>
    /// Takes the name from the token, then prepares for attributes. While tracking, it calls
    /// namespaceStack._bcb() and adds the name to openElements before any attribute is read, so the
    /// tag's xmlns attributes are handled after that call.
    /// </summary>
    private void BeginTag() {
      tagName = nameScanner._WAb(textBuffer, tokenStart, tokenEnd);
      tokenStart = position;
      attrName = "";
      if (trackElements) {
        namespaceStack._bcb();
        openElements._1M(tagName);
      }
    }

    /// <summary>
    /// The attribute name is the token up to the char that ended it; the value token then starts at
    /// position.
    /// </summary>
    private void EndAttributeName() {
      attrName = nameScanner._WAb(textBuffer, tokenStart, tokenEnd);
      tokenStart = position;
    }

    /// <summary>
    /// Handles one finished attribute in three ways. While tracking, an xmlns declaration updates
    /// the namespace list and stack. With reportXmlDecl the pair goes only to OnAttributeHandler.
    /// Otherwise the name is resolved and stored with its value.
    /// </summary>
    private void EndAttribute() {
      if (trackElements && attrName.StartsWith(XmlnsPrefix, StringComparison.Ordinal)) {
        // "xmlns:p" declares prefix "p" and plain "xmlns" declares the empty prefix. The URI is
        // the raw token, so entities in it are not decoded.
        string prefix = "";
        int pos = attrName.IndexOf(":", StringComparison.Ordinal);
        if (pos > 0) {
          prefix = PathUtils._50(attrName, pos + 1);
        }
        string uri = GetTagText();
        NamespaceEntry ns = new NamespaceEntry(uri, prefix);
        if (addNamespaces) {
          namespaceList.Add(ns);
        }
        namespaceStack._qfA(ns);
        // Attributes read earlier on the same tag with this prefix are given the URI through _ep,
        // so declaration order within a tag does not matter for them.
        for (int i = 0; i < attributeList.Count; i++) {
          XmlAttribute at = (XmlAttribute)attributeList[i];
          if (at != null && prefix.Equals(at._8uA())) {
            at._ep(uri);
          }
        }
        OnNamespaceHandler(prefix, uri);
      } else if (reportXmlDecl) {
        OnAttributeHandler(attrName, GetValueText());
      } else {
        ElementTag tag;
        try {
          // An unknown prefix that would throw (IgnoreBadAttributePrefixes off) falls back to new
          // ElementTag(attrName), so the attribute is kept instead of aborting the parse.
          tag = CreateAttributeTag(attrName);
        } catch (ArchiveException) {
          tag = new ElementTag(attrName);
        }
        AddAttribute(tag._Mnb, tag._yLA, tag._E5A, GetValueText());
      }
      attrName = "";
      tokenStart = position;
      valueHasEntities = false;
    }

    /// <summary>
    /// Reads one char per outer step. Setting reprocess hands the same char to the new state within
    /// that step, as from ModeAfterTag to ModeText. Decrementing position instead makes the next
    /// outer step read the char again. The loop stops exactly at end, and state carries over to the
    /// next call.
    /// </summary>
    private void RunParser(int end) {
      char ch;
      bool reprocess;
      while (position != end) {
        ch = textBuffer[position++];
        do {
          reprocess = false;
          switch (state) {
            // Whitespace after a tag accumulates until a non-space char arrives. The run is then
            // reported as whitespace if that char is '<' or whitespace is not preserved; otherwise
            // it stays as the start of the following text.
            case ModeAfterTag:
              if ((charClasses[ch] & CharSpace) != 0) break;
              if (ch == '<' || !preserveWhitespace) {
                rawEnd = position - 1; textEnd = position - 1; tokenStart = position - 1;
                FlushText(FlushModeWhitespace);
              }
              state = ModeText;
              reprocess = true;
              break;
            case ModeText:
              switch (ch) {
                case '&':
                  // The text before '&' ends there, and the entity name starts after it. With
                  // treatEntityAsText, '&' is an ordinary char.
                  if (!treatEntityAsText) { textEnd = position - 1; entityStart = position; state = ModeTextEntity; }
                  break;
                case '<':
                  // The pending text is flushed in mode 2, so trailing whitespace before a tag is
                  // reported separately. A fresh attribute list keeps the previous element's list
                  // intact inside its DomNode.
                  rawEnd = position - 1; textEnd = position - 1; tokenStart = position;
                  FlushText(2); state = ModeTagOpen;
                  if (!reportXmlDecl) attributeList = new NodeList();
                  break;
                case '\n':
                  if (normalizeNewlines) {
                    rawEnd = position; textEnd = position;
                    FlushText(3);
                  }
                  break;
              }
              break;
            // An entity name ends at the first char that is neither a name char nor '#'. Preceding
            // text is flushed first, so the entity arrives as its own event. A terminator other
            // than ';' is stepped back over and reparsed as text, so "&amp b" continues with " b".
            case ModeTextEntity:
              if ((charClasses[ch] & CharName) == 0 && ch != '#') {
                rawEnd = position;
                entityEnd = position - 1;
                FlushText(FlushModeText);
                string ge = ResolveEntity(ch);
                textEnd = position;
                EmitEntityText(ge);
                state = ModeText;
                if (ch != ';') {
                  textStart--;
                  position--;
                }
              }
              break;
            // Unquoted value: the literal run before the entity and then the entity go into
            // valueBuilder. A terminator other than ';' becomes the start of the next run and is
            // read again.
            case ModeValueEntity:
              if ((charClasses[ch] & CharName) == 0 && ch != '#') {
                rawEnd = position;
                entityEnd = position - 1;
                string gf = ResolveEntity(ch);
                if (tokenEnd > tokenStart) valueBuilder._Kw(SliceText(tokenStart, tokenEnd));
                valueBuilder._Kw(gf);
                state = ModeAttrValue;
                if (ch != ';') { tokenStart = entityEnd; position--; }
                else tokenStart = position;
              }
              break;
            // Quoted values work the same way: the run before '&' plus the resolved entity go into
            // valueBuilder, and a ';' terminator is skipped.
            case ModeSingleQuotedEntity:
              if ((charClasses[ch] & CharName) == 0 && ch != '#') {
                rawEnd = position;
                entityEnd = position - 1;
                string gh = ResolveEntity(ch);
                valueBuilder._Kw(SliceText(tokenStart, tokenEnd));
                valueBuilder._Kw(gh);
                tokenEnd = entityEnd; tokenStart = tokenEnd;
                state = ModeSingleQuotedValue;
                if (ch != ';') position--;
                else tokenStart = position;
              }
              break;
            case ModeDoubleQuotedEntity:
              if ((charClasses[ch] & CharName) == 0 && ch != '#') {
                rawEnd = position;
                entityEnd = position - 1;
                string gi = ResolveEntity(ch);
                valueBuilder._Kw(SliceText(tokenStart, tokenEnd)); valueBuilder._Kw(gi);
                tokenEnd = entityEnd; tokenStart = tokenEnd;
                state = ModeDoubleQuotedValue;
                if (ch != ';') position--;
                else tokenStart = position;
              }
              break;
            // An instruction ends at "?>". Its body runs from after "<?" to before "?", so '<?xml
            // version="1.0"?>' gives 'xml version="1.0"'. Every instruction, xml or not, goes
            // through EmitXmlDeclaration.
            case ModeProcessingInstruction:
              if (ch == '>' && textBuffer[position - 2] == '?') {
                rawEnd = position;
                tokenEnd = position - 2;
                EmitXmlDeclaration();
                state = ModeAfterTag;
              }
              break;
            // After "<!-", a second '-' starts a comment whose body begins just after "<!--"; any
            // other char turns the construct into a declaration.
            case ModeCommentStart:
              if (ch == '-') {
                tokenStart = position;
                state = ModeComment;
              } else state = ModeDeclaration;
              break;
            // A single '-' inside a comment is ordinary: ModeCommentDash falls back to ModeComment
            // unless a second '-' follows.
            case ModeComment:
              if (ch == '-') state = ModeCommentDash;
              break;
            case ModeCommentDash:
              if (ch == '-') state = ModeCommentEnd;
              else state = ModeComment;
              break;
            case ModeCommentEnd:
              // With htmlComments, "--" followed by whitespace also closes the comment, and a
              // third '-' keeps the scan at the closing dashes. Otherwise "--" must be followed
              // directly by '>'.
              if (htmlComments) {
                if (ch == '-') { state = ModeCommentEnd; break; }
                if (Char.IsWhiteSpace(ch)) {
                  if (textBuffer[position - 3] == '-' && textBuffer[position - 2] == '-') {
                    rawEnd = position;
                    tokenEnd = position - 3;
                    EmitComment();
                  }
                  break;
                }
              }
              // tokenEnd = position - 3 leaves out "-->", so "<!-- hi -->" reports " hi ". Any
              // char other than '>' after "--" throws, even in lenient mode.
              if (ch != '>') throw new ArchiveException(ErrInvalidMarkup, "Invalid XML: extra characters in comment declaration.");
              rawEnd = position;
              tokenEnd = position - 3;
              EmitComment();
              textStart = position;
              state = ModeAfterTag;
              break;
            // After "<![", the name runs to the next '['; for "<![CDATA[" the name is "CDATA" and
            // the content starts after the second '['. A '>' right after ']' before any second '['
            // ends the section with only a name.
            case ModeCDataStart:
              if (ch == '[') {
                state = ModeCData;
                textStart = position;
                tokenEnd = position - 1;
              } else if (ch == '>' && textBuffer[position - 2] == ']') {
                rawEnd = position;
                tokenEnd = position - 2;
                EmitCData();
                state = ModeText;
              }
              break;
            case ModeCData:
              // Content ends at "]]>", so a single ']' or "]>" inside it is kept. The state
              // returns to ModeText, so whitespace after the section counts as text.
              if (ch == '>' && textBuffer[position - 2] == ']' && textBuffer[position - 3] == ']') {
                rawEnd = position;
                textEnd = position - 3;
                EmitCData();
                state = ModeText;
              }
              break;
            // After "<!": '-' leads to a comment, '[' to a CDATA-style section, and an immediate
            // '>' ("<!>") is skipped without an event; anything else starts a declaration such as
            // DOCTYPE.
            case ModeMarkupDecl:
              if (ch == '-') state = ModeCommentStart;
              else if (ch == '>') { textStart = position; state = ModeAfterTag; }
              else if (ch == '[') { tokenStart = position; state = ModeCDataStart; }
              else state = ModeDeclaration;
              break;
            // Quoted strings and a bracketed subset are skipped as units, so a '>' inside them
            // does not end the declaration; for example, "<!DOCTYPE x [<!ENTITY a 'b'>]>" ends
            // only at the last '>'.
            case ModeDeclaration:
              switch (ch) {
                case '>':
                  rawEnd = position;
                  tokenEnd = position - 1;
                  EmitDeclaration();
                  state = ModeAfterTag; break;
                case '[': state = ModeDeclSubset; break;
                case '"': state = ModeDeclDoubleQuote; break;
                case '\'': state = ModeDeclSingleQuote; break;
              }
              break;
            case ModeDeclSubset:
              if (ch == ']') state = ModeDeclaration;
              break;
            case ModeDeclSingleQuote:
              if (ch == '\'') state = ModeDeclaration;
              break;
            case ModeDeclDoubleQuote:
              if (ch == '"') state = ModeDeclaration;
              break;
            // elementOffset records the index of the '<'. A char that can neither start a name nor
            // be '/', '?' or '!' makes the '<' plain text: textStart moves back onto the '<' and
            // the char is read again in ModeText, so "a < b" stays text unless strict mode throws.
            case ModeTagOpen:
              elementOffset = position - 2;
              if ((charClasses[ch] & CharNameStart) == 0 && (ch != '/' && ch != '?' && ch != '!')) {
                textStart = position - 2;
                state = ModeText;
                position--;
                if (!IsLenient() && validateLessThan && textBuffer[position - 1] == '<')
                  throw new ArchiveException(ErrInvalidMarkup, "Unescaped character < in the XML");
                break;
              }
              state = ModeTagName;
              reprocess = true;
              break;
            // Name chars accumulate. The first other char decides the construct: '!' declaration,
            // '?' instruction, '/' right after '<' end tag. Otherwise the name is complete, unless
            // inScript, where "<name" is put back as text.
            case ModeTagName:
              if ((charClasses[ch] & CharName) != 0) break;
              rawEnd = position;
              if (ch == '!') { tokenStart = position; FlushText(FlushModeText); state = ModeMarkupDecl; break; }
              if (ch == '?') { tokenStart = position; FlushText(FlushModeText); state = ModeProcessingInstruction; break; }
              if (ch == '/' && textBuffer[position - 2] == '<') { state = ModeEndTagStart; tokenStart = position; break; }
              if (inScript) { textStart--; state = ModeText; position--; break; }
              tokenEnd = position - 1;
              BeginTag();
              // A '>' directly after the name ends a start tag with no attributes; textStart moves
              // past it so the following text starts there.
              if (ch == '>') {
                textStart = position;
                if (textBuffer[position - 2] == '/') EmitEmptyElement();
                else EmitStartElement(false);
                state = ModeAfterTag; break;
              }
              state = ModeInTag;
              break;
            case ModeInTag:
              // Whitespace and '/' between attributes are skipped. On '>', a '/' just before it
              // marks an empty element, so "<br/>" and "<br />" both emit start and end.
              if ((charClasses[ch] & CharSpace) != 0 || ch == '/') { textStart = position; break; }
              if (ch == '>') {
                rawEnd = position; textStart = position;
                if (textBuffer[position - 2] == '/') { EmitEmptyElement(); } else {
                  EmitStartElement(false);
                }
                state = ModeAfterTag; break;
              }
              // In strict mode an attribute name must begin with a name-start char, so "<a
              // 1x='y'>" throws ErrInvalidMarkup.
              if (!IsLenient() && (charClasses[ch] & CharNameStart) == 0) {
                throw new ArchiveException(ErrInvalidMarkup, "Invalid character " + ch + " used as the Attribute Name");
              }
              tokenStart = position - 1;
              state = ModeAttrName;
              break;
            // The name ends at whitespace, '=', '>' or '/'. Whitespace still allows a later '='.
            // At '>' or '/', tokenEnd lies before the new tokenStart, so the value is "": "<input
            // disabled>" stores disabled="".
            case ModeAttrName: {
                bool spce = (charClasses[ch] & CharSpace) != 0;
                bool endm = ch == '>';
                bool eqch = ch == '=';
                bool slsh = ch == '/';
                if (spce | endm | eqch | slsh) {
                  tokenEnd = position - 1;
                  EndAttributeName();
                  if (spce) {
                    state = ModeAfterAttrName;
                    tokenStart = position;
                  }
                  else if (eqch) {
                    state = ModeBeforeAttrValue;
                  } else {
                    tokenEnd = position - 1;
                    EndAttribute();
                    if (endm) {
                      textStart = position;
                      if (textBuffer[position - 2] == '/') EmitEmptyElement();
                      else EmitStartElement(false);
                      state = ModeAfterTag;
                    } else
                      state = ModeInTag;
                  }
                  break;
                }
                if (!IsLenient() && (charClasses[ch] & CharName) == 0) {
                  throw new ArchiveException(ErrInvalidMarkup, "Invalid character " + ch + " used as the Attribute Name");
                }
              }
              break;
            // After a valueless name, '=' still assigns a value. Any other char closes the
            // previous attribute with an empty value and starts a new name, so "<a b c='1'>" gives
            // b="" and c="1".
            case ModeAfterAttrName:
              if ((charClasses[ch] & CharSpace) != 0) break;
              tokenStart = position - 1;
              if (ch == '=') { state = ModeBeforeAttrValue; break; }
              if (ch == '>') {
                rawEnd = position;
                tokenEnd = position - 1;
                EndAttribute();
                if (textBuffer[position - 2] == '/')
                  EmitEmptyElement();
                else
                  EmitStartElement(false);
                state = ModeAfterTag; break;
              }
              tokenEnd = position - 1;
              EndAttribute(); tokenStart = position - 1; state = ModeAttrName;
              break;
            // A '>' right after '=' throws while tracking and otherwise stores an empty value. A
            // quote starts a quoted value after the quote, '&' starts a value with an entity, and
            // any other char starts an unquoted value that includes it.
            case ModeBeforeAttrValue:
              if ((charClasses[ch] & CharSpace) != 0) break;
              switch (ch) {
                case '>':
                  if (trackElements) { throw new ArchiveException(ErrInvalidMarkup, "Invalid XML markup."); }
                  rawEnd = position;
                  tokenEnd = position - 1;
                  EndAttribute();
                  if (textBuffer[position - 2] == '/')
                    EmitEmptyElement();
                  else
                    EmitStartElement(false);
                  state = ModeAfterTag;
                  break;
                case '\'':
                  state = ModeSingleQuotedValue;
                  tokenStart = position;
                  break;
                case '"':
                  state = ModeDoubleQuotedValue;
                  tokenStart = position;
                  break;
                case '&':
                  state = ModeValueEntity;
                  entityStart = position;
                  valueHasEntities = true;
                  // valueBuilder is emptied so that the value starts clean before its first entity
                  // is appended.
                  valueBuilder._BW(0);
                  break;
                default:
                  tokenStart = position - 1;
                  state = ModeAttrValue;
                  break;
              }
              break;
            // An unquoted value ends at whitespace or '>'. At "/>", tokenEnd steps back over the
            // '/', so "<a b=c/>" stores b="c" and emits an empty element.
            case ModeAttrValue: {
                bool endm = ch == '>';
                if (ch == '&') {
                  if (!valueHasEntities) {
                    valueHasEntities = true;
                    valueBuilder._BW(0);
                  }
                  tokenEnd = position - 1;
                  state = ModeValueEntity;
                  entityStart = position;
                  break;
                }
                if ((charClasses[ch] & CharSpace) != 0 || endm) {
                  tokenEnd = position - 1;
                  bool isEmpty = textBuffer[position - 2] == '/';
                  if (endm && isEmpty) tokenEnd = position - 2;
                  rawEnd = position;
                  EndAttribute();
                  if (endm) {
                    textStart = position;
                    if (isEmpty) EmitEmptyElement();
                    else EmitStartElement(false);
                    state = ModeAfterTag;
                  } else
                    state = ModeInTag;
                }
              }
              break;
            // Only the matching single quote ends the value, so '"' inside it is ordinary. After
            // the closing quote ModeInTag takes over, which handles a following "/>".
            case ModeSingleQuotedValue:
              switch (ch) {
                case '&':
                  if (!treatEntityAsText) {
                    if (!valueHasEntities) {
                      valueHasEntities = true;
                      valueBuilder._BW(0);
                    }
                    tokenEnd = position - 1;
                    entityStart = position;
                    state = ModeSingleQuotedEntity;
                  }
                  break;
                case '\'':
                  tokenEnd = position - 1;
                  EndAttribute();
                  state = ModeInTag;
                  break;
              }
              break;
            // Double-quoted values follow the same rules, with '"' as the closing quote and '\''
            // as an ordinary char.
            case ModeDoubleQuotedValue:
              if (ch == '"') {
                tokenEnd = position - 1;
                EndAttribute();
                state = ModeInTag;
              } else
                if (ch == '&' && !treatEntityAsText) {
                if (!valueHasEntities) {
                  valueHasEntities = true;
                  valueBuilder._BW(0);
                }
                tokenEnd = position - 1;
                entityStart = position;
                state = ModeDoubleQuotedEntity;
              }
              break;
            // Right after "</", a char that cannot start a name makes the "</" text again and the
            // char is read once more. Otherwise name chars accumulate, and the first other char
            // sets tokenEnd and is passed on to ModeEndTagName.
            case ModeEndTagStart:
              if (textBuffer[position - 2] == '/' && (charClasses[ch] & CharNameStart) == 0) {
                textStart--;
                state = ModeText; position--;
                break;
              }
              if ((charClasses[ch] & CharName) != 0) break;
              state = ModeEndTagName; tokenEnd = position - 1;
              reprocess = true;
              break;
            // Whitespace after the name is skipped, so "</a >" works. The first other char emits
            // the end element, and anything but '>' leads to ModeAfterEndTag.
            case ModeEndTagName:
              if ((charClasses[ch] & CharSpace) != 0) break;
              rawEnd = position;
              EmitEndElement(false);
              state = ch != '>' ? ModeAfterEndTag : ModeAfterTag;
              break;
            // Extra chars after an end-tag name throw while tracking; otherwise they are skipped
            // up to '>'. The state then becomes ModeText, not ModeAfterTag, so following
            // whitespace counts as text.
            case ModeAfterEndTag:
              if (trackElements)
                throw new ArchiveException(ErrInvalidMarkup, "Invalid XML markup.");
              if (ch == '>')
                state = ModeText;
              break;
            default:
              break;
          }
        } while (reprocess);
      }
    }

    /// <summary>
    /// A self-closing tag has no end-tag token, so the end event reuses tagName with isEmpty set.
    /// </summary>
    void EmitEmptyElement() {
      EmitStartElement(true);
      EmitEndElement(true);
    }

    void EmitStartElement(bool isEmpty) {
      // The length test is a cheap filter before the name is compared with "SCRIPT" through
      // PathUtils._rIA. While inScript, other "<name" sequences stay text until the matching end
      // tag.
      if (tagName.Length == 6) {
        if (PathUtils._rIA(ScriptTag, tagName)) {
          inScript = true;
        }
      }
      // While tracking, the tag is resolved against the namespace stack and pushed onto
      // elementTags; an unknown prefix can throw there. Without tracking, the URI is empty and the
      // local name is the raw name or the name without its prefix.
      if (buildDom || trackElements) {
        ElementTag snse;
        if (trackElements)
          snse = ResolveTag(tagName, true);
        else {
          snse = new ElementTag(useRawNames ? tagName : StripPrefix(tagName));
        }
        OnStartElementHandler(snse._yLA, snse._Mnb, tagName, isEmpty);
        if (buildDom) {
          // The new node takes the current node as parent, the current attribute and namespace
          // lists, the '<' offset and the position just past '>'. The first node without a parent
          // becomes rootNode.
          currentNode = new DomNode(currentNode, snse, attributeList, namespaceList, elementOffset, position);
          if (currentNode._Gi() == null) {
            rootNode = currentNode;
          } else {
            currentNode._Gi()._KpA(currentNode);
          }
          // A cached failed lookup is forgotten when a new element appears, because that path may
          // now match.
          if (cachedNode == null) { if (cachedXPath != null) if (cachedXPath.Length > 0) cachedXPath = ""; }
        }
      } else {
        OnStartElementHandler("", useRawNames ? tagName : StripPrefix(tagName), tagName, isEmpty);
      }
      // The next raw span starts after this tag.
      rawStart = rawEnd;
    }

    void EmitEndElement(bool isEmpty) {
      // Pending text is flushed first, so it reaches the handler and the node text before the end
      // event.
      FlushText(FlushModeText);
      string s = isEmpty ? tagName : nameScanner._WAb(textBuffer, tokenStart, tokenEnd);
      if (inScript) if (PathUtils._rIA(s, ScriptTag)) inScript = false;
      if (buildDom || trackElements) {
        ElementTag snse;
        if (trackElements)
          snse = ResolveTag(s, false);
        else {
          snse = new ElementTag(useRawNames ? s : StripPrefix(s));
        }
        if (buildDom) {
          if (currentNode != null) {
            // Records the position just past the end tag, and the '<' of the end tag as the
            // inner-content end; an empty element's inner range is empty.
            currentNode._EY = position;
            if (isEmpty) currentNode._TP = currentNode._EI;
            else currentNode._TP = elementOffset;
            // With preserveWhitespace, an element whose _8BA() is empty but whose inner range is
            // entirely whitespace gets that whitespace through _n6A, so "<a>  </a>" keeps "  ".
            if (preserveWhitespace) {
              if (currentNode._8BA().Length == 0 && currentNode._TP > currentNode._EI) {
                bool empt = true;
                for (int k = currentNode._EI; ((k < currentNode._TP) && empt); k++)
                  if ((charClasses[textBuffer[k]] & CharSpace) == 0) {
                    empt = false;
                  }
                string empS = SliceRange(currentNode._EI, currentNode._TP);
                if (empt) currentNode._n6A(empS);
              }
            }
          }
        }
        // The parent is read before the handler runs, and the handler still sees the ending
        // element as current; only after it returns does currentNode move up.
        DomNode atParent = currentNode == null ? null : currentNode._Gi();
        OnEndElementHandler(snse._yLA, snse._Mnb, s, isEmpty);
        if (buildDom) { if (atParent != null) currentNode = atParent; }
        if (trackElements) {
          // The end name must equal the last open name exactly, using Equals. In "<a><b></a>" this
          // throws "Unbalanced element tag: a", but only after the end event for "a" has already
          // been sent.
          if (openElements._XgA() || !s.Equals(openElements._2Fb())) {
            throw new ArchiveException(ErrElementTagMismatch, UnbalancedTagMessage + s);
          }
          // After the name is removed, every namespace that _7GA returns is reported by URI
          // through OnEndNamespaceHandler before _qt is called on the stack.
          openElements._D5(openElements.Count - 1);
          IList<NamespaceEntry> endedNamespaces = namespaceStack._7GA();
          if (endedNamespaces != null) {
            NamespaceEntry ns = null;
            for (int i = 0; i < endedNamespaces.Count; i++) {
              ns = endedNamespaces[i];
              OnEndNamespaceHandler(ns._xp());
            }
          }
          namespaceStack._qt();
        }
      } else {
        // Without tracking or a DOM, end tags are reported but never checked against start tags.
        OnEndElementHandler("", useRawNames ? s : StripPrefix(s), s, isEmpty);
      }
      // The next token and raw span start after this end tag.
      tokenStart = position;
      rawStart = rawEnd;
    }

    void EmitComment() {
      FlushText(FlushModeText);
      OnCommentHandler(GetTagText());
      rawStart = rawEnd;
    }

    /// <summary>
    /// Attribute-like pairs after the first space are parsed with AttributePattern. An "encoding"
    /// pair, compared through PathUtils._rIA, replaces encodingName. A body with no space, such as
    /// "&lt;?x?&gt;", yields no pairs.
    /// </summary>
    void EmitXmlDeclaration() {
      FlushText(FlushModeText);
      string text;
      if (tokenStart < tokenEnd)
        text = SliceText(tokenStart, tokenEnd);
      else
        text = "";
      int i = text.IndexOf(" ", StringComparison.Ordinal);
      if (i > -1) {
        string attrs = PathUtils._50(text, i + 1);
        RegexMatchResult match = AttributePattern._9db(attrs);
        if (match._8F()) {
          do {
            string n = match._1Ab(1);
            string v = match._1Ab(3);
            if (PathUtils._rIA(n, "encoding")) {
              encodingName = v;
            }
            if (reportXmlDecl) {
              OnAttributeHandler(n, v);
            } else {
              // Without reportXmlDecl, the pairs are placed in attributeList only while
              // OnDeclHandler runs, so a handler can read them; they are cleared right after.
              attributeList.Add(new XmlAttribute(n, "", "", v));
            }
          } while (match._DK());
        }
      }
      OnDeclHandler(text);
      if (!reportXmlDecl)
        attributeList.Clear();
      rawStart = rawEnd;
      tokenStart = position;
    }

    /// <summary>
    /// Reports a "&lt;!...&gt;" declaration through OnProcessingInstructionHandler. The body runs
    /// from after "&lt;!" to before '&gt;', so "&lt;!DOCTYPE x&gt;" gives "DOCTYPE x".
    /// </summary>
    void EmitDeclaration() {
      FlushText(FlushModeText);
      OnProcessingInstructionHandler(GetTagText());
      rawStart = rawEnd;
    }

    /// <summary>
    /// "&lt;![CDATA[x&lt;y]]&gt;" reports name "CDATA" and content "x&lt;y". Only an untrimmed name
    /// equal to "CDATA" adds the content to the node text; other names reach the handler only.
    /// </summary>
    void EmitCData() {
      string name = GetTagText();
      string content = "";
      if (textEnd > textStart) {
        content = GetNameText();
      }
      OnCDataHandler(name.Trim(), content);
      if (buildDom)
        if (name.Equals("CDATA"))
          if (currentNode != null) {
            currentNode._ohb += content;
          }
      rawStart = rawEnd;
      textStart = position;
      tokenStart = position;
    }

    /// <summary>
    /// A start tag is resolved and pushed. An end tag pops the top entry when that entry's _lsA
    /// equals the name; otherwise it is resolved again and the stack is left alone. With an empty
    /// stack, Peek throws, and this becomes ErrElementTagMismatch, as for "&lt;/a&gt;" with nothing
    /// open.
    /// </summary>
    ElementTag ResolveTag(string name, bool isStart) {
      ElementTag r = null;
      if (isStart) {
        r = CreateElementTag(name);
        elementTags.Push(r);
      } else {
        try {
          r = elementTags.Peek();
        } catch (Exception) {
          throw new ArchiveException(ErrElementTagMismatch, UnbalancedTagMessage + name);
        }
        if (r._lsA.Equals(name)) {
          elementTags.Pop();
        } else {
          r = CreateElementTag(name);
        }
      }
      return r;
    }

    /// <summary>
    /// A ':' after the first char splits the name into prefix and local name, so "p:item" gives "p"
    /// and "item". ":item" and "item" keep the whole text as the local name with an empty prefix,
    /// which is still looked up.
    /// </summary>
    ElementTag CreateElementTag(string qualifiedName) {
      string name = qualifiedName;
      int pos = name.IndexOf(':');
      string localName;
      string prefix;
      if (pos > 0) {
        localName = PathUtils._50(name, pos + 1);
        prefix = PathUtils._7G(name, 0, pos);
      }
      else {
        localName = name;
        prefix = "";
      }
      string uri = LookupElementNamespace(prefix);
      return new ElementTag(prefix, localName, uri, qualifiedName);
    }

    /// <summary>
    /// An unknown prefix throws ErrInvalidIndex unless IgnoreBadElementPrefixes is set. In that
    /// case it is reported through OnError and the URI is "", which is the default path because
    /// processingFlags starts at 3.
    /// </summary>
    string LookupElementNamespace(string prefix) {
      NamespaceEntry ns = namespaceStack._8p(prefix);
      if (ns == null) {
        string sOut = "Unknown element prefix (can't find namespace).";
        if (!GetIgnoreBadElementPrefixes())
          throw new ArchiveException(ErrInvalidIndex, sOut);
        else OnError(ErrInvalidIndex, sOut);
        return "";
      }
      return ns._xp();
    }

    /// <summary>
    /// Unprefixed attributes get no namespace and skip the lookup. An unknown prefix throws
    /// ErrInvalidAttributePrefix unless IgnoreBadAttributePrefixes is set, in which case it goes to
    /// OnError and the URI is "".
    /// </summary>
    string LookupAttributeNamespace(string prefix) {
      if (prefix == null || prefix.Length == 0)
        return "";
      NamespaceEntry ns = namespaceStack._8p(prefix);
      if (ns == null) {
        string sOut = "Unknown attribute prefix (can't find namespace).";
        if (!GetIgnoreBadAttributePrefixes())
          throw new ArchiveException(ErrInvalidAttributePrefix, sOut);
        else OnError(ErrInvalidAttributePrefix, sOut);
        return "";
      }
      return ns._xp();
    }

    /// <summary>
    /// "p:name" becomes "name". A name with no ':' or with ':' as its first char comes back
    /// unchanged.
    /// </summary>
    string StripPrefix(string name) {
      int pos = name.IndexOf(':');
      if (pos > 0) {
        pos += 1; return PathUtils._50(name, pos);
      }
      return name;
    }

    /// <summary>
    /// Removes consumed text from the front of the buffer: everything before textStart when pending
    /// text in ModeText starts before rawStart, otherwise everything before rawStart. Every index
    /// then shifts down by rawStart, with smaller values clamped to 0. Example: rawStart 50,
    /// position 60, tokenStart 55 leaves position 10 and tokenStart 5.
    /// </summary>
    void CompactBuffer() {
      if (state == ModeText && textStart < rawStart) {
        textBuffer.Remove(0, textStart);
        rawStart = textStart;
        discardedCount += textStart;
      } else
        if (rawStart > 0) {
        int count = (rawStart < textBuffer.Length) ? rawStart : textBuffer.Length;
        textBuffer.Remove(0, count);
        discardedCount += count;
      }
      if (rawStart > 0) {
        tokenStart = (tokenStart < rawStart) ? 0 : tokenStart - rawStart;
        tokenEnd = (tokenEnd < rawStart) ? 0 : tokenEnd - rawStart;
        textStart = (textStart < rawStart) ? 0 : textStart - rawStart;
        textEnd = (textEnd < rawStart) ? 0 : textEnd - rawStart;
        rawEnd = (rawEnd < rawStart) ? 0 : rawEnd - rawStart;
        position = (position < rawStart) ? 0 : position - rawStart;
        elementOffset = (elementOffset < rawStart) ? 0 : elementOffset - rawStart;
        entityStart = (entityStart < rawStart) ? 0 : entityStart - rawStart;
        entityEnd = (entityEnd < rawStart) ? 0 : entityEnd - rawStart;
        // Only the current node's inner-content start is shifted, and only while whitespace is
        // being preserved and the node has no end offset yet.
        if (preserveWhitespace)
          if (buildDom)
            if (currentNode != null)
              if (currentNode._TP == 0 && currentNode._EI >= rawStart) {
                currentNode._EI -= rawStart;
              }
        rawStart = 0;
      }
    }

    /// <summary>
    /// The prefix is the text before the first ':' and the local name the text after it. A name
    /// with no ':' after its first char has no prefix, and LookupAttributeNamespace then returns
    /// "".
    /// </summary>
    ElementTag CreateAttributeTag(string qualifiedName) {
      string localName = qualifiedName;
      string uri = "";
      string prefix = "";
      int pos = qualifiedName.IndexOf(':');
      if (pos > 0) {
        prefix = PathUtils._7G(qualifiedName, 0, pos);
        if (prefix.Equals("xml"))
          uri = "http://www.w3.org/XML/1998/namespace";
        localName = PathUtils._50(qualifiedName, pos + 1);
      }
      uri = LookupAttributeNamespace(prefix);
      return new ElementTag(prefix, localName, uri, qualifiedName);
    }

    /// <summary>
    /// len is an absolute buffer index, not a count. After parsing, _WKA runs when
    /// checkPendingException is set.
    /// </summary>
    void ProcessTo(int len) {
      RunParser(len);
      if (checkPendingException) _WKA();
    }

    /// <summary>
    /// The reference comparison shows whether this instance still shares the static table. If it
    /// does, a same-length array is filled from it through ArrayUtil._pQ, so later changes affect
    /// only this parser.
    /// </summary>
    private void EnsureOwnCharClasses() {
      if (charClasses == CharClassTable) {
        charClasses = new byte[CharClassTable.Length];
        ArrayUtil._pQ(CharClassTable, 0, charClasses, 0, CharClassTable.Length);
      }
    }

    /// <summary>
    /// Each handler is virtual so a subclass can intercept events; the base versions forward to the
    /// sink when one is set and otherwise do nothing.
    /// </summary>
    public virtual void OnTextHandler(string data) {
      if (eventSink != null) {
        eventSink._lQ(data);
      }
    }

    public virtual void OnNamespaceHandler(string prefix, string uri) {
      if (eventSink != null) {
        eventSink._YNb(prefix, uri);
      }
    }

    public virtual void OnEndNamespaceHandler(string uri) {
      if (eventSink != null) {
        eventSink._pw(uri);
      }
    }

    public virtual void OnWhitespaceHandler(string data) {
      if (eventSink != null) {
        eventSink._jj(data);
      }
    }

    /// <summary>
    /// The current value travels in a one-element array. Whatever the sink leaves in sv[0] replaces
    /// the builder's contents, so a sink can substitute its own text for "&amp;foo;".
    /// </summary>
    public virtual void OnEntityHandler(string data, PathBuilder value) {
      if (eventSink != null) {
        string[] sv = { value._Gs() };
        eventSink._zCA(data, sv);
        value._BW(0);
        value._Kw(sv[0]);
      }
    }

    public virtual void OnStartElementHandler(string uri, string localName, string qualifiedName, bool isEmpty) {
      if (eventSink != null) {
        eventSink._tvA(uri, localName, qualifiedName, isEmpty);
      }
    }

    public virtual void OnEndElementHandler(string uri, string localName, string qualifiedName, bool isEmpty) {
      if (eventSink != null) {
        eventSink._Fq(uri, localName, qualifiedName, isEmpty);
      }
    }

    /// <summary>
    /// Does nothing here. With reportXmlDecl, attributes go only to this method and are not stored,
    /// so they reach no one unless a subclass overrides it.
    /// </summary>
    public virtual void OnAttributeHandler(string name, string value) {  }

    public virtual void OnDeclHandler(string data) {
      if (eventSink != null) {
        eventSink._Glb(data);
      }
    }

    public virtual void OnCommentHandler(string data) {
      if (eventSink != null) {
        eventSink._b4A(data);
      }
    }

    public virtual void OnCDataHandler(string name, string content) {
      if (eventSink != null) {
        eventSink._FU(name, content);
      }
    }

    public virtual void OnProcessingInstructionHandler(string data) {
      if (eventSink != null) {
        eventSink._oDb(data);
      }
    }

    /// <summary>
    /// Gets the non-fatal prefix problems that the ignore flags turn from exceptions into reports;
    /// without a sink they are dropped.
    /// </summary>
    public override void OnError(int code, string message) {
      if (eventSink != null) {
        eventSink._uAA(code, message);
      }
    }
  }
}
