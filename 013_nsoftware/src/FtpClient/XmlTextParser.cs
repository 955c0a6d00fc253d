/*
 * Parses XML, or looser HTML-like markup, incrementally. Text from AppendText, AppendChars or a
 * file read by ParseInput is collected in a StringBuilder and scanned by a character-level state
 * machine that can stop at any chunk boundary and resume on the next append. As markup is
 * recognised, callbacks for elements, text, whitespace, comments, declarations, sections, entities
 * and namespace mappings are forwarded to an IMimeMessage handler when one was given. With
 * BuildTree on, an XmlNode tree is also built, and SelectPath and related methods navigate it.
 * Well-formed mode tracks open elements and namespace scopes and throws ProtocolException on
 * imbalance or bad characters; FinishDocument or WriteFragment flushes trailing text and runs the
 * end-of-input checks.
 */
using ObjectList2 = FtpClient.DirEntryList2; using TextBuilder2 = FtpClient.HeaderBuilder; using ConfigContext = FtpClient.SettingAccessor; using StringUtil = FtpClient.ByteArrayHelper; using ByteBuffer = FtpClient.BodyEncoder; using ArrayCopier = FtpClient.RandomSource; using ListHelper2 = FtpClient.CollectionHelper;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace FtpClient
{
internal class XmlTextParser : ClientBase {
  /// <summary>
  /// Matches name=value pairs in a declaration: group 1 is the name, group 2 the opening quote if
  /// any, and group 3 the value, read up to the matching quote or as a run of word characters when
  /// unquoted.
  /// </summary>
  private static PatternMatcher declarationPattern= new PatternMatcher("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
  /// <summary>
  /// Bit flags per UTF-16 code unit: 1 marks whitespace, 2 a character that may start a name, 4 a
  /// character that may appear inside a name, so 6 sets both name bits. Covering all 65536 char
  /// values lets every lookup index by the char directly.
  /// </summary>
  public static byte[] NameCharClasses=new byte[65536];
  /// <summary>
  /// Fills the shared table once: letters, ':' , '_' and the listed Unicode blocks get 6, while
  /// hyphen, dot, middle dot, digits and combining marks get only 4, so they may continue a name
  /// but not begin one.
  /// </summary>
  static XmlTextParser(){
    // Space, tab, LF, CR and form feed are the whitespace characters (bit 1).
    NameCharClasses[32] |= 1;
    NameCharClasses[9] |= 1;
    NameCharClasses[10] |= 1;
    NameCharClasses[13] |= 1;
    NameCharClasses[12] |= 1;
    // ':' is a name character, so a qualified name such as a:b scans as one token and its prefix
    // is split off later.
    NameCharClasses[58] |= 6;
    NameCharClasses[95] |= 6;
    for (int code = 65; code <= 90; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 97; code <= 122; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 192; code <= 214; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 216; code <= 246; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 248; code <= 767; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 880; code <= 893; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 895; code <= 8191; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 8204; code <= 8205; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 8304; code <= 8591; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 11264; code <= 12271; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 12289; code <= 55295; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 63744; code <= 64975; code++) {
      NameCharClasses[code] |= 6;
    }
    for (int code = 65008; code <= 65533; code++) {
      NameCharClasses[code] |= 6;
    }
    NameCharClasses[45] |= 4;
    NameCharClasses[46] |= 4;
    NameCharClasses[183] |= 4;
    // Digits get only bit 4 here; SetAllowLeadingDigit adds bit 2 on a per-instance copy.
    for (int code = 48; code <= 57; code++) {
      NameCharClasses[code] |= 4;
    }
    for (int code = 768; code <= 879; code++) {
      NameCharClasses[code] |= 4;
    }
    for (int code = 8255; code <= 8256; code++) {
      NameCharClasses[code] |= 4;
    }
  }
  /// <summary>
  /// Starts as the shared static table; CopyCharClasses swaps in a private copy before any
  /// per-instance change, so one parser's settings never alter another's.
  /// </summary>
  private byte[] charClasses = NameCharClasses;
  /// <summary>
  /// Current scanner state; Scan keeps it between calls so a token split across two appended chunks
  /// resumes where it stopped. 0 is text and 8 follows a closed tag, and FinishInput accepts only
  /// these two as end states.
  /// </summary>
  private int state= 0;
  private NameTable nameTable= null;
  private string elementName= null;
  private string attributeName= null;
  /// <summary>
  /// Holds the input not yet discarded; every offset field below indexes into it.
  /// </summary>
  protected internal System.Text.StringBuilder buffer= null;
  private bool wellFormed= false;
  private bool buildTree= false;
  /// <summary>
  /// When false, consumed text is cut from the front of buffer before each append (see
  /// CompactBuffer), and GetTagText and GetContentText return empty.
  /// </summary>
  private bool cacheContent= true;
  private bool validateLessThanSign = true;
  private bool allowReservedCharacters= false;
  private bool markupFound = false;
  private bool htmlComments= false;
  protected internal ObjectList2 openElements = null;
  protected internal ObjectList2 namespaces= null;
  private bool collectNamespaces= true;
  private string lastPath = "";
  private bool resolvePathOnSet= true;
  protected internal ObjectList2 attributeList= null;
  protected internal XmlNode rootNode= null;
  protected internal XmlNode currentNode= null;
  /// <summary>
  /// Bit 1 ignores unknown attribute prefixes and bit 2 unknown element prefixes; the default 3
  /// sets both, so such prefixes are reported through ReportError instead of thrown.
  /// </summary>
  private int prefixFlags = 3;
  private bool flushOnNewline = true;
  private bool inScript = false;
  private bool preserveWhitespace = false;
  private bool errorOnEmptyAttr = false;
  /// <summary>
  /// Index in buffer of the next character Scan reads; each append scans from here up to the new
  /// buffer length.
  /// </summary>
  private int position = 0;
  /// <summary>
  /// Collects the pieces of an attribute value that contains entities: the literal text before each
  /// entity plus its resolved text, with the tail added by GetPendingText.
  /// </summary>
  private TextBuilder2 valueBuilder = new TextBuilder2();
  /// <summary>
  /// Set by the first entity in an attribute value so GetPendingText reads valueBuilder;
  /// EndAttribute clears it.
  /// </summary>
  private bool valueHasEntities = false;
  private IMimeMessage handler = null;
  private bool checkPendingException = true;
  private bool allowLeadingDigit = false;
  private bool treatEntityAsText = false;
  protected internal bool keepPrefix = true;
  private bool disableEntityEvent = false;
  private bool attributeEvents = false;
  private int stringOptions = 0;
  private string detectedEncoding = "";
  /// <summary>
  /// NodeInfo for each started element in well-formed mode; GetNodeInfo pops it on the matching end
  /// tag, and AddNamespace fills in URIs for entries still open.
  /// </summary>
  private Stack<NodeInfo> nodeInfoStack = new Stack<NodeInfo>();
  private NamespaceStack namespaceStack;
  private XmlNode cachedNode;
  private string cachedPath;
  /// <summary>
  /// Buffer offsets, shifted together by CompactBuffer: raw spans the input consumed since the last
  /// event, text the pending character data, token the current name or value, entity the name after
  /// '&amp;', and elementStart the '&lt;' of the latest tag.
  /// </summary>
  private int rawStart;
  private int rawEnd;
  /// <summary>
  /// Characters already removed from the front of buffer; adding it to a buffer offset gives the
  /// offset in the whole input.
  /// </summary>
  private int bufferOffset;
  private int textStart;
  private int textEnd;
  private int tokenStart;
  private int tokenEnd;
  private int entityStart;
  private int entityEnd;
  private int elementStart;
  /// <summary>
  /// Only an IMimeMessage handler is kept; for any other object the handler stays null and every
  /// On* callback does nothing.
  /// </summary>
  public XmlTextParser(object eventHandler,object owner):base(owner){
    if (eventHandler is IMimeMessage) {
      handler = (IMimeMessage) eventHandler;
    }
    Initialize();
  }
  /// <summary>
  /// Drops the buffer, the tree and the collections; the fields stay null afterwards.
  /// </summary>
  public override void ReleaseBuffers(bool disposing) {
    openElements = null;
    namespaceStack = null;
    attributeList = null;
    namespaces = null;
    nameTable = null;
    rootNode = null;
    currentNode = null;
    buffer = null;
    base.ReleaseBuffers(disposing);
  }
  /// <summary>
  /// Handles settings by name: for each known name, a query returns the current value as text, and
  /// an assignment stores the parsed value and returns the empty string; unknown names go to the
  /// base class. HasXPath acts only on assignment and returns whether the given path exists, while
  /// XContents and RawText answer only queries.
  /// </summary>
  protected internal override string GetSetting(ConfigContext setting) {
    if (setting.Is("IgnoreBadAttributePrefixes")) {
      if (setting.IsQuery()) return GetIgnoreBadAttributePrefixes().ToString() ?? "";
      SetIgnoreBadAttributePrefixes(setting.BoolValue());
    } else if (setting.Is("IgnoreBadElementPrefixes")) {
      if (setting.IsQuery()) return GetIgnoreBadElementPrefixes().ToString() ?? "";
      SetIgnoreBadElementPrefixes(setting.BoolValue());
    } else if (setting.Is("CacheContent")) {
      if (setting.IsQuery()) return this.GetCacheContent().ToString() ?? "";
      SetCacheContent(setting.BoolValue());
    } else if (setting.Is("DisableEvalEntityEvent")) {
     if (setting.IsQuery()) return GetDisableEntityEvent().ToString() ?? "";
     SetDisableEntityEvent(setting.BoolValue());
   } else if (setting.Is("HTMLComments")) {
      if (setting.IsQuery()) return htmlComments.ToString() ?? "";
      htmlComments = setting.BoolValue();
    } else if (setting.Is("ResolveXPathOnSet")) {
      if (setting.IsQuery()) return resolvePathOnSet.ToString() ?? "";
      resolvePathOnSet = setting.BoolValue();
    } else if (setting.Is("CustomNamespace")) {
      if (setting.IsQuery()) return "";
      AddNamespace(setting.Value());
    } else if (setting.Is("PreserveWhitespace")) {
      if (setting.IsQuery()) return preserveWhitespace.ToString() ?? "";
      preserveWhitespace = setting.BoolValue();
    } else if (setting.Is("ErrorOnEmptyAttr")) {
      if (setting.IsQuery()) return errorOnEmptyAttr.ToString() ?? "";
      errorOnEmptyAttr = setting.BoolValue();
    } else if (setting.Is("HasXPath") && !setting.IsQuery()) {
      return HasPath(setting.Value()).ToString() ?? "";
    } else if (setting.Is("CheckPendingException")) {
      if (setting.IsQuery()) return checkPendingException.ToString() ?? "";
      checkPendingException = setting.BoolValue();
    } else if (setting.Is("AllowLeadingDigit")) {
      if (setting.IsQuery()) return GetAllowLeadingDigit().ToString() ?? "";
      SetAllowLeadingDigit(setting.BoolValue());
    } else if (setting.Is("XContents") && setting.IsQuery()) {
      return GetContentText();
    } else if (setting.Is("RawText") && setting.IsQuery()) {
      return GetRawText();
    } else if (setting.Is("StringProcessingOptions")) {
      if (setting.IsQuery()) return GetStringOptions().ToString() ?? "";
      SetStringOptions(setting.IntValue());
    } else if (setting.Is("CurrentElementOffset") && setting.IsQuery()) {
      if (!cacheContent) return (bufferOffset+elementStart).ToString() ?? "";
      else return elementStart.ToString() ?? "";
    } else if (setting.Is("ValidateLessThanSign")) {
      if (setting.IsQuery()) return validateLessThanSign.ToString() ?? "";
      validateLessThanSign = setting.BoolValue();
    } else if (setting.Is("AllowReservedCharacters")) {
      if (setting.IsQuery()) return allowReservedCharacters? "True" : "False";
      allowReservedCharacters = setting.BoolValue();
    } else if (setting.Is("TreatEntityAsText")) {
      if (setting.IsQuery()) return GetTreatEntityAsText().ToString() ?? "";
      SetTreatEntityAsText(setting.BoolValue());
    } else {
      return base.GetSetting(setting);
    }
    return "";
  }
  protected internal bool GetTreatEntityAsText() {
    return treatEntityAsText;
  }
  protected internal void SetTreatEntityAsText(bool value) {
    treatEntityAsText = value;
  }
  protected internal bool GetDisableEntityEvent() {
    return disableEntityEvent;
  }
  protected internal void SetDisableEntityEvent(bool value) {
    disableEntityEvent = value;
  }
  protected internal int GetStringOptions() {
    return stringOptions;
  }
  protected internal void SetStringOptions(int value) {
    stringOptions = value;
  }
  /// <summary>
  /// Accepts "prefix:uri" split at the first colon, so "p:urn:x:y" gives prefix p and uri urn:x:y;
  /// a declaration without a colon is ignored.
  /// </summary>
  public void AddNamespace(string declaration) {
    int colon = declaration.IndexOf(":", StringComparison.Ordinal);
    if (colon > -1) {
      string prefix = StringUtil.Substring(declaration, 0, colon);
      string uri = StringUtil.Substring(declaration, colon + 1);
      XmlNamespace ns = new XmlNamespace(uri, prefix);
      if (collectNamespaces) this.namespaces.Add(ns);
      // While elements are open, open NodeInfo entries with this prefix and an empty URI take the
      // new URI; otherwise the namespace goes into the current scope for later lookups.
      int openCount = nodeInfoStack.Count;
      if (openCount > 0) {
        IEnumerator infos = nodeInfoStack.GetEnumerator();
        while (infos.MoveNext()) {
          NodeInfo info = (NodeInfo) infos.Current;
          if (info.Prefix.Equals(prefix) && info.Uri.Equals("")) info.Uri = uri;
        }
      } else {
        namespaceStack.Add(ns);
      }
    }
  }
  public void SetIgnoreBadAttributePrefixes(bool value) {
    prefixFlags = value ? prefixFlags|1 : prefixFlags&~1;
  }
  public bool GetIgnoreBadAttributePrefixes() {
    return (prefixFlags & 1) != 0;
  }
  public void SetIgnoreBadElementPrefixes(bool value) {
    prefixFlags = value ? prefixFlags|2 : prefixFlags&~2;
  }
  public bool GetIgnoreBadElementPrefixes() {
    return (prefixFlags & 2) != 0;
  }
  /// <summary>
  /// Spans the input consumed since the previous event, because each event handler moves rawStart
  /// up to rawEnd after it fires.
  /// </summary>
  public string GetRawText(){
    return buffer.ToString(rawStart, rawEnd - rawStart);
  }
  public string GetTextValue(){
    return buffer.ToString(textStart, textEnd - textStart);
  }
  public string GetCurrentName(){
    return buffer.ToString(tokenStart, this.tokenEnd - tokenStart);
  }
  /// <summary>
  /// Value text of the attribute just ended. With entities, valueBuilder already holds everything
  /// up to the last entity, so only the literal tail from tokenStart to tokenEnd is added; e.g.
  /// a="x&amp;amp;y" gives "x" plus the entity text first, then "y" here. Without entities the
  /// token span is the whole value, empty when tokenEnd does not exceed tokenStart.
  /// </summary>
  public string GetPendingText() {
    if (valueHasEntities) {
      if (tokenStart < this.tokenEnd) valueBuilder.Append(buffer.ToString(tokenStart, this.tokenEnd - tokenStart));
      return valueBuilder.GetText();
    }
    else {
      if (this.tokenEnd <= tokenStart) return "";
      else return buffer.ToString(tokenStart, this.tokenEnd - tokenStart);
    }
  }
  public string SliceText(int start,int end){
    return buffer.ToString(start, end - start);
  }
  /// <summary>
  /// The lists are created before ResetState because ResetState clears them.
  /// </summary>
  private void Initialize() {
    openElements = new ObjectList2();
    namespaceStack = new NamespaceStack();
    attributeList = new ObjectList2();
    namespaces = new ObjectList2();
    ResetState();
  }
  /// <summary>
  /// Returns the scanner to state 0 with every offset zero, a fresh buffer and name table, and
  /// UTF-8 as the encoding; the handler, settings and character table are kept.
  /// </summary>
  private void ResetState() {
    state = 0;
    inScript = false;
    elementName = "";
    attributeName = "";
    position = 0;
    elementStart = 0;
    rawStart = 0;
    rawEnd = 0;
    bufferOffset = 0;
    textStart = 0;
    textEnd = 0;
    tokenStart = 0;
    this.tokenEnd = 0;
    entityStart = 0;
    entityEnd = 0;
    openElements.Clear();
    namespaceStack.Clear();
    rootNode = null;
    currentNode = null;
    attributeList.Clear();
    namespaces.Clear();
    nameTable = new NameTable();
    buffer = new System.Text.StringBuilder();
    SetEncoding("utf-8");
  }
  /// <summary>
  /// Linear search of the current attribute list; the first exact name match wins.
  /// </summary>
  internal string GetAttribute(string name) {
    for (int index = 0; index < attributeList.Count; index++) {
      XmlAttribute attribute = (XmlAttribute) attributeList[index];
      if (attribute.GetName().Equals(name)) {
        return attribute.GetValue();
      }
    }
    // An absent attribute gives the empty string unless ErrorOnEmptyAttr is set.
    if (errorOnEmptyAttr) throw new ProtocolException(107, "Attribute does not exist.");
    return "";
  }
  public string LookupAttribute(string name) {
    return GetAttribute(name);
  }
  public virtual void FinishDocument() {
    FinishInput(true);
  }
  public virtual void AppendLiteral(string text) {
    AppendText(text);
  }
  /// <summary>
  /// Sniffs the encoding from the first bytes and feeds the decoded head of the input, up to the
  /// first '&gt;', into the parser, so an XML declaration there is handled before the rest is read
  /// as characters.
  /// </summary>
  private void DetectEncoding(ByteSource source) {
    detectedEncoding = "";
    bool isUtf16 = false;
    ByteBuffer header = new ByteBuffer();
    // ReadNext results are masked to a byte value 0 to 255 before comparison.
    int first = source.ReadNext() & 0xff;
    int second = source.ReadNext() & 0xff;
    int third = source.ReadNext() & 0xff;
    // A UTF-8 byte order mark is consumed and not passed on; only three bytes are read in this
    // case.
    if (first == 0xef && second == 0xbb && third == 0xbf) {
      detectedEncoding = "UTF-8";
    } else {
      // The UTF-32 marks are checked before UTF-16 because FF FE also begins the little-endian
      // UTF-32 mark.
      int fourth = source.ReadNext() & 0xff;
      if (first == 0x00 && second == 0x00 && third == 0xfe && fourth == 0xff) {
        detectedEncoding = "UTF-32BE";
      } else if (first == 0xff && second == 0xfe && third == 0x00 && fourth == 0x00) {
        detectedEncoding = "UTF-32LE";
      } else if (first == 0xfe && second == 0xff) {
        detectedEncoding = "UTF-16BE";
        isUtf16 = true;
      } else if (first == 0xff && second == 0xfe) {
        detectedEncoding = "UTF-16LE";
        isUtf16 = true;
      }

      // For UTF-32 the method returns after the four mark bytes and leaves the rest to the reader;
      // for UTF-16 the two mark bytes are dropped, and the third and fourth bytes, already read,
      // start the header.
      if (!StringUtil.IsEmpty(detectedEncoding)) {
        if (!isUtf16) return;
        header.Append(new byte[]{(byte) third, (byte) fourth});
      } else {
        // Without a mark, '<?' encoded as 00 3C 00 3F or 3C 00 3F 00 shows UTF-16 big or little
        // endian; anything else is taken as UTF-8, and all four bytes are kept.
        if (first == 0x00 && second == 0x3c && third == 0x00 && fourth == 0x3f) {
          detectedEncoding = "UTF-16BE";
        } else if (first == 0x3c && second == 0x00 && third == 0x3f && fourth == 0x00) {
          detectedEncoding = "UTF-16LE";
        } else {
          detectedEncoding = "UTF-8";
        }
        header.Append(new byte[] {(byte) first, (byte) second, (byte) third, (byte) fourth});
      }
      // Reads byte by byte up to the first '>' byte or the end of input.
      byte current = 0;
      do {
        current = (byte) (source.ReadNext()&0xff);
        header.Append(current);
      }
      while (current != '>' && source.BytesAvailable() > 0);
      string declaration = StringUtil.DecodeBytes(header.ToArray(), detectedEncoding);
      // In UTF-16LE the '>' byte is followed by a zero byte, so the decoded text does not yet end
      // in '>'; bytes are added until it does.
      while (!declaration.EndsWith(">", StringComparison.Ordinal) && source.BytesAvailable() > 0) {
        header.Append((byte) (source.ReadNext()&0xff));
        declaration = StringUtil.DecodeBytes(header.ToArray(), detectedEncoding);
      }
      // Scanning the header here lets HandleDeclaration overwrite detectedEncoding with a declared
      // encoding before ParseInput applies it.
      AppendText(declaration);
    }
  }
  /// <summary>
  /// Reads a file in 10000-character chunks through a decoding reader and scans each chunk as it
  /// arrives; when a tree was built, its root is selected at the end.
  /// </summary>
  public virtual void ParseInput(string path) {
    ByteSource source = null;
    TextReader reader = null;
    cachedPath = "";
    try {
      source = new PathStreamWrapper(path);
      DetectEncoding(source);
      // detectedEncoding now holds either the sniffed encoding or the one named in the XML
      // declaration.
      SetEncoding(detectedEncoding);
      reader = EncodingReaders.CreateReader(new ReaderStreamWrapper(source), GetEncoding());
      char[] chunk = new char[10000];
      int count = 0;
      while ((count = reader.Read(chunk, 0, chunk.Length)) > 0) {
        if (cacheContent) {
          buffer.Append(chunk, 0, count);
        } else {
          // Drops the consumed front of the buffer before appending, so without caching the buffer
          // does not keep the whole file.
          CompactBuffer();
          buffer.Append(chunk, 0, count);
        }
        Process(position + count);
        if (checkPendingException) base.CheckPendingException();
      }
      if (rootNode != null) {
        ValidatePath("/");
      }
    } catch (IOException ex) {
      // Read failures are rethrown as ProtocolException 303 carrying the original message.
      throw new ProtocolException(ex, 303, "Could not parse XML file: " + ProtocolException.GetMessage(ex));
    } finally {
      if (reader != null) {
        try {
          reader.Close();
        } catch (IOException) { }
      }
      // The source is closed directly only when no reader was created over it.
      if (reader == null && source != null) {
        try {
          source.CloseSource();
        } catch (Exception) { }
      }
    }
  }
  public virtual void ResetForNewInput() {
    ResetParser();
  }
  public virtual bool ExistsPath(string path) {
    return HasPath(path);
  }
  /// <summary>
  /// Like SelectPath, but returns false instead of throwing when no tree exists.
  /// </summary>
  public bool TrySelectPath(string path) {
    if ((path == null) || path.Equals("") || path.Equals(".")) {
      return false;
    }
    if (rootNode == null) {
      return false;
    }
    return SelectPath(path);
  }
  public void SetCacheContent(bool value) {
    cacheContent = value;
  }
  public bool GetCacheContent() {
    return cacheContent;
  }
  public ObjectList2 GetAttributeList() {
    return attributeList;
  }
  internal void AddAttribute(string name,string uri,string prefix,string value) {
    attributeList.Add(new XmlAttribute(name, uri, prefix, value));
  }
  public ObjectList2 GetNodeAttributes() {
    if (currentNode == null) return new ObjectList2();
    else return currentNode.GetChildren();
  }
  /// <summary>
  /// The index must fall within the current namespace list, which SelectPath may have replaced with
  /// a node's list; otherwise 202 is thrown.
  /// </summary>
  public XmlNamespace GetNamespaceAt(int index) {
    ValidateNamespaceIndex(index);
    return (XmlNamespace) namespaces[index];
  }
  internal void ValidateNamespaceIndex(int index) {
    if (index < 0 || !(index < this.namespaces.Count)) {
      throw new ProtocolException(202, "Invalid NamespaceIndex.");
    }
  }
  public ObjectList2 GetNamespaceList() {
    return namespaces;
  }
  public int GetNamespaceCount() {
    return namespaces.Count;
  }
  public bool GetAllowLeadingDigit() {
    return allowLeadingDigit;
  }
  /// <summary>
  /// True copies the table first and gives digits bit 2, so names may begin with one; false clears
  /// that bit only in a private copy, since the shared table never has it set.
  /// </summary>
  public void SetAllowLeadingDigit(bool value) {
    if (value) CopyCharClasses();
    for (int digit = 48; digit < 58; digit++) {
      if (value) charClasses[digit] |= 2;
      else if (charClasses != NameCharClasses) charClasses[digit] &= 0xFD;
    }
    allowLeadingDigit = value;
  }
  public bool GetBuildTree() {
    return buildTree;
  }
  /// <summary>
  /// Tree nodes store buffer offsets used by GetTagText and GetContentText, so true also forces
  /// caching and well-formed checking, while false turns caching off and leaves well-formed
  /// checking as it was.
  /// </summary>
  public void SetBuildTree(bool value) {
    buildTree = value;
    if (value) {
      this.wellFormed = true;
      cacheContent = true;
    } else {
      cacheContent = false;
    }
  }
  public bool IsWellFormed() {
    return this.wellFormed;
  }
  public void SetWellFormed(bool value) {
    this.wellFormed = value;
  }
  public void WriteFragment(string text, bool requireRoot) {
    this.WriteFragmentCore(text, requireRoot, true);
  }
  /// <summary>
  /// Parses a complete fragment as a tree in one call: optional reset, append, finish with the end
  /// checks, then select the root so the node accessors start there.
  /// </summary>
  public void WriteFragmentCore(string text,bool requireRoot,bool reset) {
    if (reset) {
      ResetParser();
    }
    SetBuildTree(true);
    AppendText(text);
    FinishInput(requireRoot);
    ValidatePath("/");
  }
  /// <summary>
  /// Clears the cached path result because new elements may change what a path resolves to.
  /// </summary>
  public virtual void AppendText(string text) {
    cachedPath = "";
    if (cacheContent) {
      buffer.Append(text);
    } else {
      CompactBuffer();
      buffer.Append(text);
    }
    int length = text.Length;
    Process(position + length);
  }
  /// <summary>
  /// A null array or negative offset is ignored, and a count running past the array is cut to the
  /// chars that exist; e.g. offset 8 and count 5 on a 10-char array append 2.
  /// </summary>
  public virtual void AppendChars(char[] chars,int offset,int count) {
    if (chars == null || offset < 0) {
      return;
    }
    cachedPath = "";
    if (offset + count > chars.Length) {
      count = chars.Length - offset;
    }
    if (cacheContent) {
      buffer.Append(chars, offset, count);
    } else {
      CompactBuffer();
      buffer.Append(chars, offset, count);
    }
    cachedPath = "";
    Process(position + count);
  }
  public virtual void ResetParser() {
    // Before clearing, pending character data in a text state (0, 8 or 14) is extended to the scan
    // position and flushed, so text fed since the last markup still reaches the handler.
    if (textStart >= textEnd && (this.state == 8 || this.state == 0 || this.state == 14)) textEnd = position;
    FlushText(0);
    ResetState();
    lastPath = "";
    cachedPath = "";
    cachedNode = null;
    SetPendingException(null);
    markupFound = false;
  }
  /// <summary>
  /// Ends the input: flushes the remaining text with trailing whitespace reported separately, then
  /// checks that no element is open in well-formed mode, that a required tree root exists, that the
  /// scanner stopped between tokens, and that well-formed input contained markup.
  /// </summary>
  internal void FinishInput(bool requireRoot) {
    rawEnd = position;
    if (textStart >= textEnd && (this.state == 8 || this.state == 0 || this.state == 14)) textEnd = position;
    FlushText(2);
    if (wellFormed) {
      if (openElements.Count > 0) {
        throw new ProtocolException(206, "Document contains unbalanced elements.");
      }
    }
    if (buildTree) {
      if (requireRoot && currentNode == null) {
        throw new ProtocolException(210, "DOM tree unavailable: no XML markup was found in input text.");
      }
    }
    // Any other state means the input ended inside markup, an entity or a comment; e.g. lenient
    // input ending with "<a " leaves state 3 and throws here.
    if (this.state != 0 && this.state != 8) {
      throw new ProtocolException(205, "Invalid end state for parser.");
    }
    if (wellFormed && !markupFound) {
      throw new ProtocolException(205, "no XML markup was found in input text.");
    }
    markupFound = false;
  }
  /// <summary>
  /// Slices from the node's StartPosition to LineNumber, which EndElement sets to the offset just
  /// past the end tag; this needs the whole input cached, since compaction shifts the offsets.
  /// </summary>
  public string GetTagText() {
    if (currentNode == null || !cacheContent) {
      return "";
    }
    return SliceBuffer(currentNode.StartPosition, currentNode.LineNumber);
  }
  /// <summary>
  /// Slices from EndPosition to Index, which EndElement sets to the '&lt;' of the end tag, or to
  /// EndPosition for a self-closing tag, giving an empty string.
  /// </summary>
  public string GetContentText() {
    if (currentNode == null || !cacheContent) {
      return "";
    }
    return SliceBuffer(currentNode.EndPosition, currentNode.Index);
  }
  public string SliceBuffer(int start,int end) {
    return buffer.ToString(start, end - start);
  }
  public string GetNodeName() {
    if (currentNode == null) {
      return "";
    }
    return currentNode.GetName();
  }
  public string GetNodeValue() {
    if (currentNode == null) {
      return "";
    }
    return currentNode.GetUri();
  }
  public string GetNodePrefix() {
    if (currentNode == null) {
      return "";
    }
    return currentNode.GetLocalName();
  }
  public string GetParentName() {
    if (currentNode == null || currentNode.GetParent() == null) {
      return "";
    }
    return currentNode.GetParent().GetName();
  }
  public string GetNodeNamespace() {
    if (currentNode == null) {
      return "";
    }
    return currentNode.GetValue();
  }
  public string GetNodeText() {
    if (currentNode == null) {
      return "";
    }
    return currentNode.Text.ToString();
  }
  public string GetLastValue() {
    return lastPath;
  }
  /// <summary>
  /// False for null, empty or "." paths and before any tree exists; otherwise true when ResolvePath
  /// finds a node.
  /// </summary>
  public bool HasPath(string path) {
    if ((path == null) || path.Equals("") || path.Equals(".")) {
      return false;
    }
    if (rootNode == null) {
      return false;
    }
    return ResolvePath(path) != null;
  }
  /// <summary>
  /// Absolute paths (leading '/') start at the root, and relative ones at the current node, or at
  /// the root if none is selected. Only absolute paths are answered from the one-entry cache, since
  /// a relative result depends on the current node; e.g. "/" strips to an empty path with no steps
  /// and returns the root.
  /// </summary>
  public XmlNode ResolvePath(string path) {
    if (path.Equals(cachedPath) && cachedPath.StartsWith("/", StringComparison.Ordinal)) {
      return cachedNode;
    } else {
      cachedPath = path;
      bool absolute = false;
      if (path.StartsWith("/", StringComparison.Ordinal)) {
        absolute = true;
        path = StringUtil.Substring(path,1);
      }
      XmlNode node = null;
      if (absolute || currentNode == null) {
        node = rootNode;
      } else {
        node = currentNode;
      }
      ElementReader steps = new ElementReader(path, "/");
      if (steps.HasMoreTokens() && node != null) {
        node = node.SelectNode(steps, absolute);
      }
      cachedNode = node;
      return node;
    }
  }
  /// <summary>
  /// Null, empty and "." are accepted without action; any other path that selects nothing throws
  /// 207.
  /// </summary>
  public virtual void ValidatePath(string path) {
    if ((path == null) || path.Equals("") || path.Equals(".")) {
      return;
    }
    if (!SelectPath(path)) {
      throw new ProtocolException(207, "Invalid XPath.");
    }
  }
  /// <summary>
  /// On success the node becomes current and its attribute and namespace lists replace the parser's
  /// own, so GetAttribute and GetNamespaceAt then describe that node. lastPath records either the
  /// given path or, with ResolveXPathOnSet, the node's own path.
  /// </summary>
  public bool SelectPath(string path) {
    if ((path == null) || path.Equals("") || path.Equals(".")) {
      return false;
    } else {
      if (rootNode == null) {
        throw new ProtocolException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
      }
      XmlNode node = ResolvePath(path);
      if (node != null) {
        currentNode = node;
        attributeList = currentNode.Attributes;
        namespaces = currentNode.Namespaces;
        if (resolvePathOnSet) {
          path = node.GetPath();
        }
        lastPath = path;
      }
      return node != null;
    }
  }
  /// <summary>
  /// Relaxed checks apply when well-formedness is off or AllowReservedCharacters is set: a stray
  /// '&lt;', a bare '&amp;' and bad attribute-name characters are then accepted.
  /// </summary>
  private bool IsLenient() {
    return !wellFormed || allowReservedCharacters;
  }
  /// <summary>
  /// Sends resolved entity text as character data and marks it consumed by moving the text and raw
  /// starts up to their ends; empty text sends nothing and leaves the offsets as they are.
  /// </summary>
  private void EmitEntityText(string text) {
    if (text.Length <= 0) return;
    OnTextRead(text);
    if (buildTree && currentNode != null) {
      currentNode.Text += text;
    }
    rawStart = rawEnd;
    textStart = textEnd;
  }
  /// <summary>
  /// Sends pending character data between textStart and textEnd. Mode 0 sends it all as text, 1 as
  /// ignorable whitespace, 2 splits trailing whitespace off into a whitespace event unless
  /// whitespace is preserved, and 3 sends the text up to trailing whitespace but leaves that
  /// whitespace pending.
  /// </summary>
  private void FlushText(int mode) {
    if (textStart < textEnd) {
      string text;
      int trimmedEnd;
      switch (mode) {
        case 0:
          text = GetTextValue();
          OnTextRead(text);
          if (buildTree && currentNode != null) {
            currentNode.Text += text;
          }
          break;
        case 1:
          OnWhitespace(GetTextValue());
          break;
        case 2:
          trimmedEnd = textEnd;
          if (!preserveWhitespace) {
            while (trimmedEnd > textStart && (charClasses[buffer[trimmedEnd - 1]] & 1) != 0) {
              trimmedEnd--;
            }
          }
          if (trimmedEnd > textStart) {
            text = buffer.ToString(textStart, trimmedEnd - textStart);
            OnTextRead(text);
            if (buildTree && currentNode != null) {
              currentNode.Text += text;
            }
          }
          if (trimmedEnd < textEnd) {
            OnWhitespace(buffer.ToString(trimmedEnd, textEnd - trimmedEnd));
          }
          break;
        // Used at each newline: in "abc \n" only "abc" is sent and textStart stays on the space,
        // so the whitespace joins the next flush, where mode 2 can still split it off before a
        // tag.
        case 3:
          trimmedEnd = textEnd;
          while (trimmedEnd > textStart && (charClasses[buffer[trimmedEnd - 1]] & 1) != 0) {
            trimmedEnd--;
          }
          if (trimmedEnd > textStart) {
            text = buffer.ToString(textStart, trimmedEnd - textStart);
            OnTextRead(text);
            rawStart = rawEnd;
            if (buildTree && currentNode != null) {
              currentNode.Text += text;
            }
          }
          textStart = trimmedEnd;
          return;
      }
      rawStart = rawEnd;
      textStart = textEnd;
    }
    else {
      // With nothing pending, text starts again at the scan position; in state 8 this happens only
      // when whitespace is preserved.
      if (preserveWhitespace || state != 8) textStart = position;
    }
  }
  /// <summary>
  /// Appends the character for the entity name in text[start, end): the five predefined names and
  /// numeric references, hex when the name begins with "#x", e.g. "#x41" gives 'A'. Anything else,
  /// or a number that fails to parse, appends nothing, so ResolveEntity keeps the reference as
  /// written.
  /// </summary>
  private void DecodeEntity(System.Text.StringBuilder text,int start,int end,TextBuilder2 output) {
    int length = end - start;
    if (length == 2 && text[start] == 'l' && text[start+1] == 't') {
      output.Append('<');
    } else if (length == 2 && text[start] == 'g' && text[start+1] == 't') {
      output.Append('>');
    } else if (length == 3 && text[start] == 'a' && text[start+1] == 'm' && text[start+2] == 'p') {
      output.Append('&');
    } else if (length == 4 && text[start] == 'a' && text[start+1] == 'p' && text[start+2] == 'o' && text[start+3] == 's') {
      output.Append('\'');
    } else if (length == 4 && text[start] == 'q' && text[start+1] == 'u' && text[start+2] == 'o' && text[start+3] == 't') {
      output.Append('"');
    } else if (length > 0 && text[start] == '#') {
      try {
        if (text[start+1] == 'x') {
          output.Append((char) StringUtil.ParseHex(text.ToString(start + 2, end - (start + 2))));
        } else {
          output.Append((char) (int.Parse(text.ToString(start + 1, end - (start + 1)))));
        }
      } catch (Exception) { }
    }
  }
  /// <summary>
  /// Decoding happens only when building a tree or with string option 1; otherwise, or when
  /// decoding gives nothing, the reference is rebuilt as '&amp;' plus the name, with ';' only if
  /// that was the terminator, so "&amp;amp;" stays "&amp;amp;" and "&amp;amp " becomes "&amp;amp".
  /// The handler may then replace the result.
  /// </summary>
  private string ResolveEntity(char terminator) {
    TextBuilder2 result = new TextBuilder2(16);
    if (buildTree || stringOptions == 1) {
      DecodeEntity(buffer, entityStart, entityEnd, result);
    }
    if (result.GetLength() == 0) {
      string name = SliceText(entityStart, entityEnd);
      // In strict mode an '&' followed directly by a non-name character is rejected; the character
      // named in the message is the '&' itself.
      if (!IsLenient() && StringUtil.IsEmpty(name)) throw new ProtocolException(204, "Unescaped character " + buffer[entityStart-1] + " in the XML");
      result.Append('&');
      result.Append(name);
      if (terminator == ';') {
        result.Append(terminator);
      }
    }
    if (!disableEntityEvent) {
      string entityName = SliceText(entityStart, entityEnd);
      OnEntityResolved(entityName, result);
    }
    return result.GetText();
  }
  /// <summary>
  /// The name is interned through the name table. In well-formed mode it is pushed and a namespace
  /// scope is opened now, before attributes are read, so xmlns attributes on this tag land in the
  /// tag's own scope.
  /// </summary>
  private void ReadElementName() {
    elementName = nameTable.Get(buffer, tokenStart, this.tokenEnd);
    tokenStart = position;
    attributeName = "";
    if (wellFormed) {
      openElements.Add(elementName);
      namespaceStack.PushScope();
    }
  }
  private void ReadAttributeName() {
    attributeName = nameTable.Get(buffer, tokenStart, this.tokenEnd);
    tokenStart = position;
  }
  /// <summary>
  /// In well-formed mode, attributes whose names start with xmlns become namespace declarations:
  /// the prefix is the part after the colon (empty for plain xmlns) and the value is the URI.
  /// Attributes already read on this tag with that prefix get the URI, which covers prefixed
  /// attributes written before their declaration. Other attributes are stored with prefix and URI
  /// resolved, and an unresolvable prefix falls back to the bare name.
  /// </summary>
  private void EndAttribute() {
    if (wellFormed && attributeName.StartsWith("xmlns", StringComparison.Ordinal)) {
      string prefix = "";
      int colon = attributeName.IndexOf(":", StringComparison.Ordinal);
      if (colon > 0) prefix = StringUtil.Substring(attributeName, colon + 1);
      string uri = GetCurrentName();
      XmlNamespace ns = new XmlNamespace(uri, prefix);
      if (collectNamespaces) {
        namespaces.Add(ns);
      }
      namespaceStack.Add(ns);
      for (int index = 0; index < attributeList.Count; index++) {
        XmlAttribute attribute = (XmlAttribute) attributeList[index];
        if (attribute != null && prefix.Equals(attribute.GetPrefix())) {
          attribute.SetScope(uri);
        }
      }
      OnNamespaceDeclared(prefix, uri);
    } else {
      if (attributeEvents) {
        OnAttributeRead(attributeName, GetPendingText());
      } else {
        NodeInfo info;
        try {
          info = CreateAttributeInfo(attributeName);
        } catch (ProtocolException) {
          info = new NodeInfo(attributeName);
        }
        AddAttribute(info.LocalName, info.Uri, info.Prefix, GetPendingText());
      }
    }
    attributeName = "";
    tokenStart = position;
    valueHasEntities = false;
  }
  /// <summary>
  /// A self-closing tag raises a start event and an end event back to back.
  /// </summary>
  private void HandleEmptyElement() {
    StartElement(true);
    EndElement(true);
  }
  /// <summary>
  /// Opening a SCRIPT element, in any letter case, makes later start tags scan as text until the
  /// SCRIPT end tag.
  /// </summary>
  private void StartElement(bool isEmpty) {
    if (elementName.Length == 6 && StringUtil.EqualsIgnoreCase("SCRIPT", elementName)) {
      inScript = true;
    }
    if (buildTree || wellFormed) {
      NodeInfo info;
      if (wellFormed) {
        info = GetNodeInfo(elementName, true);
      } else {
        info = new NodeInfo(keepPrefix ? elementName : StripPrefix(elementName));
      }
      OnElementStart(info.Uri, info.LocalName, elementName, isEmpty);
      if (buildTree) {
        // The node gets the parent, the parsed name info, this tag's attribute and namespace
        // lists, the '<' offset and the offset after '>'; the first node created without a parent
        // becomes the root.
        currentNode = new XmlNode(currentNode, info, attributeList, namespaces, elementStart, position);
        if (currentNode.GetParent() == null) {
          rootNode = currentNode;
        } else {
          currentNode.GetParent().AppendChild(currentNode);
        }
        // A path lookup that found nothing is dropped from the cache so a later lookup can see the
        // new element.
        if (cachedNode == null && cachedPath != null && cachedPath.Length > 0) {
          cachedPath = "";
        }
      }
    } else {
      OnElementStart("", keepPrefix ? elementName : StripPrefix(elementName), elementName, isEmpty);
    }
    rawStart = rawEnd;
  }
  /// <summary>
  /// Closes the current element: sends the end events, records the end-tag offsets on the tree
  /// node, and steps the tree back to the parent; in well-formed mode it checks the name against
  /// the innermost open element and closes that element's namespace scope with one event per
  /// namespace declared in it.
  /// </summary>
  private void EndElement(bool isEmpty) {
    // Text is flushed first so it goes to the element being closed.
    FlushText(0);
    // A self-closing tag takes its name from the start tag, and any other end tag from the end-tag
    // token.
    string name = isEmpty ? elementName : nameTable.Get(buffer, tokenStart, this.tokenEnd);
    if (inScript && StringUtil.EqualsIgnoreCase(name, "SCRIPT")) {
      inScript = false;
    }
    if (buildTree || wellFormed) {
      NodeInfo info;
      if (wellFormed) {
        info = GetNodeInfo(name, false);
      } else {
        info = new NodeInfo(keepPrefix ? name : StripPrefix(name));
      }
      if (buildTree && currentNode != null) {
        // LineNumber gets the offset just past the end tag, and Index the '<' of the end tag,
        // which state 2 stored in elementStart.
        currentNode.LineNumber = position;
        if (isEmpty) {
          currentNode.Index = currentNode.EndPosition;
        } else {
          currentNode.Index = elementStart;
        }
        // With whitespace preserved, the whitespace before the end tag was sent as a whitespace
        // event and not added as text, so whitespace-only content is set as the node text here.
        if (preserveWhitespace && currentNode.GetText().Length == 0) {
          if (currentNode.Index > currentNode.EndPosition) {
            bool allWhitespace = true;
            for (int index = currentNode.EndPosition; allWhitespace && index < currentNode.Index; index++) {
              if ((charClasses[buffer[index]] & 1) == 0) allWhitespace = false;
            }
            string content = SliceBuffer(currentNode.EndPosition, currentNode.Index);
            if (allWhitespace) currentNode.SetText(content);
          }
        }
      }
      XmlNode parent = currentNode == null ? null : currentNode.GetParent();
      OnElementEnd(info.Uri, info.LocalName, name, isEmpty);
      if (buildTree && parent != null) currentNode = parent;
      if (wellFormed) {
        // The end tag must match the innermost open name exactly; e.g. <a><b></a> throws 201 at
        // </a>, after the end event has already been raised.
        if (openElements.IsEmpty() || !name.Equals(ListHelper2.Last(openElements))) {
          throw new ProtocolException(201, "Unbalanced element tag: " + name);
        }
        openElements.RemoveAt(openElements.Count - 1);
        IList<XmlNamespace> scope = namespaceStack.CurrentScope();
        if (scope != null) {
          XmlNamespace ns = null;
          for (int index = 0; index < scope.Count; index++) {
            ns = scope[index];
            OnNamespaceEnded(ns.GetUri());
          }
        }
        namespaceStack.PopScope();
      }
    } else {
      OnElementEnd("", keepPrefix ? name : StripPrefix(name), name, isEmpty);
    }
    tokenStart = position;
    rawStart = rawEnd;
  }
  /// <summary>
  /// The comment text runs from after "&lt;!--" to before the closing dashes.
  /// </summary>
  private void HandleComment() {
    FlushText(0);
    OnComment(GetCurrentName());
    rawStart = rawEnd;
  }
  /// <summary>
  /// Handles &lt;?...?&gt;: the token is everything between "&lt;?" and "?&gt;", e.g. xml
  /// version="1.0" encoding="UTF-8". Pairs after the first space are matched as name=value with
  /// single, double or no quotes, and an encoding pair updates detectedEncoding. The pairs stay in
  /// the attribute list only for the declaration event.
  /// </summary>
  private void HandleDeclaration() {
    FlushText(0);
    string declaration;
    if (tokenStart < this.tokenEnd) declaration = SliceText(tokenStart, this.tokenEnd);
    else declaration = "";
    int space = declaration.IndexOf(" ", StringComparison.Ordinal);
    if (space > -1) {
      string attributes = StringUtil.Substring(declaration,space+1);
      PatternMatch match = declarationPattern.Match(attributes);
      if (match.Found()) {
        do {
          string name = match.Group(1);
          string value = match.Group(3);
          if (StringUtil.EqualsIgnoreCase(name, "encoding")) {
            detectedEncoding = value;
          }
          if (attributeEvents) {
            OnAttributeRead(name, value);
          } else {
             attributeList.Add(new XmlAttribute(name, "", "", value));
          }
        }
        while (match.NextMatch());
      }
    }
    OnXmlDeclaration(declaration);
    if (!attributeEvents) attributeList.Clear();
    rawStart = rawEnd;
    tokenStart = position;
  }
  private void HandleDocType() {
    FlushText(0);
    OnDocType(GetCurrentName());
    rawStart = rawEnd;
  }
  /// <summary>
  /// Handles &lt;![name[content]]&gt; and &lt;![name]&gt;: the name lies between the brackets and
  /// is trimmed for the event, and only CDATA content is added to the node text, unchanged and
  /// without entity decoding.
  /// </summary>
  private void HandleSection() {
    string name = GetCurrentName();
    string content = "";
    if (textEnd > textStart) content = GetTextValue();
    OnSpecialNode(name.Trim(), content);
    if (buildTree && name.Equals("CDATA") && currentNode != null) {
      currentNode.Text += content;
    }
    rawStart = rawEnd;
    textStart = position;
    tokenStart = position;
  }
  /// <summary>
  /// Start tags push fresh info. End tags reuse the top entry and pop it when its qualified name
  /// matches; otherwise they build new info without popping and leave the mismatch to the
  /// open-element check. An end tag with nothing open turns the empty-stack error into 201.
  /// </summary>
  private NodeInfo GetNodeInfo(string qualifiedName,bool isStart) {
    NodeInfo info = null;
    if (isStart) {
      info = CreateNodeInfo(qualifiedName);
      nodeInfoStack.Push(info);
    } else {
      try {
        info = nodeInfoStack.Peek();
      } catch(Exception) {
        throw new ProtocolException(201, "Unbalanced element tag: " + qualifiedName);
      }
      if (info.QualifiedName.Equals(qualifiedName)) {
        nodeInfoStack.Pop();
      } else {
        info = CreateNodeInfo(qualifiedName);
      }
    }
    return info;
  }
  /// <summary>
  /// Splits at the first colon only when it is not the first character, so ":a" keeps the whole
  /// name with an empty prefix.
  /// </summary>
  private NodeInfo CreateNodeInfo(string qualifiedName) {
    string name = qualifiedName;
    int colon = name.IndexOf(':');
    string localName;
    string prefix;
    if (colon > 0) {
      localName = StringUtil.Substring(name,colon+1);
      prefix = StringUtil.Substring(name, 0, colon);
    } else {
      localName = name;
      prefix = "";
    }
    string uri = ResolveElementPrefix(prefix);
    return new NodeInfo(prefix, localName, uri, qualifiedName);
  }
  /// <summary>
  /// Unknown prefixes throw 202 unless IgnoreBadElementPrefixes is set, in which case the error
  /// goes to ReportError and the URI is empty.
  /// </summary>
  private string ResolveElementPrefix(string prefix) {
    XmlNamespace ns = namespaceStack.Find(prefix);
    if (ns == null) {
      string message = "Unknown element prefix (can't find namespace).";
      if (!GetIgnoreBadElementPrefixes()) {
        throw new ProtocolException(202, message);
      }
      ReportError(202,message);
      return "";
    }
    return ns.GetUri();
  }
  /// <summary>
  /// Unprefixed attributes get an empty URI without a lookup; unknown prefixes throw 203 or are
  /// reported, depending on IgnoreBadAttributePrefixes.
  /// </summary>
  private string ResolveAttributePrefix(string prefix) {
    if (prefix == null || prefix.Length == 0) {
      return "";
    }
    XmlNamespace ns = namespaceStack.Find(prefix);
    if (ns == null) {
      string message = "Unknown attribute prefix (can't find namespace).";
      if (!GetIgnoreBadAttributePrefixes()) {
        throw new ProtocolException(203, message);
      }
      ReportError(203,message);
      return "";
    }
    return ns.GetUri();
  }
  /// <summary>
  /// Used when well-formed checking is off and keepPrefix is false: returns the part after the
  /// first colon unless the colon comes first.
  /// </summary>
  private string StripPrefix(string qualifiedName) {
    int colon = qualifiedName.IndexOf(':');
    if (colon > 0) {
      return StringUtil.Substring(qualifiedName,colon+1);
    } else {
      return qualifiedName;
    }
  }
  /// <summary>
  /// Cuts the consumed front of the buffer and shifts every offset down by the amount removed. In
  /// text state with pending text before rawStart, the cut is at textStart so that text survives;
  /// otherwise everything before rawStart goes. E.g. rawStart 60 and position 100: 60 chars are
  /// removed, bufferOffset grows by 60, position becomes 40, and a tokenStart of 70 becomes 10;
  /// offsets below the cut clamp to 0.
  /// </summary>
  private void CompactBuffer() {
    if (state == 0 && textStart < rawStart) {
      buffer.Remove(0, textStart);
      // Setting rawStart to the cut makes the shift below use the amount actually removed.
      rawStart = textStart;
      bufferOffset += textStart;
    } else if (rawStart > 0) {
      int removed;
      removed = rawStart < buffer.Length ? rawStart : buffer.Length;
      buffer.Remove(0, removed);
      bufferOffset += removed;
    }
    if (rawStart > 0) {
      tokenStart = tokenStart < rawStart ? 0 : tokenStart - rawStart;
      this.tokenEnd = this.tokenEnd < rawStart ? 0 : this.tokenEnd - rawStart;
      textStart = textStart < rawStart ? 0 : textStart - rawStart;
      textEnd = textEnd < rawStart ? 0 : textEnd - rawStart;
      rawEnd = rawEnd < rawStart ? 0 : rawEnd - rawStart;
      position = position < rawStart ? 0 : position - rawStart;
      elementStart = elementStart < rawStart ? 0 : elementStart - rawStart;
      entityStart = entityStart < rawStart ? 0 : entityStart - rawStart;
      entityEnd = entityEnd < rawStart ? 0 : entityEnd - rawStart;
      // The open node's EndPosition is shifted as well, so EndElement can still slice its content
      // for the whitespace check.
      if (preserveWhitespace && buildTree && currentNode != null && currentNode.Index == 0 && !(currentNode.EndPosition < rawStart)) {
        currentNode.EndPosition -= rawStart;
      }
      rawStart = 0;
    }
  }
  private NodeInfo CreateAttributeInfo(string qualifiedName) {
    string localName = qualifiedName;
    string uri = "";
    string prefix = "";
    int colon = qualifiedName.IndexOf(':');
    if (colon > 0) {
      prefix = StringUtil.Substring(qualifiedName, 0, colon);
      if (prefix.Equals("xml")) {
        uri = "http://www.w3.org/XML/1998/namespace";
      }
      localName = StringUtil.Substring(qualifiedName,colon+1);
    }
    uri = ResolveAttributePrefix(prefix);
    return new NodeInfo(prefix, localName, uri, qualifiedName);
  }
  /// <summary>
  /// Scans the new characters, then, when CheckPendingException is on, lets the base class raise
  /// any pending exception.
  /// </summary>
  private void Process(int end) {
    Scan(end);
    if (checkPendingException) base.CheckPendingException();
  }
  /// <summary>
  /// State machine over buffer[position, end). Each state loops over characters and returns when
  /// they run out, leaving state and offsets so that the next call continues the same token. goto
  /// case passes the current character on to another state, and goto nextChar ends the step.
  /// States: 0 text, 8 after a tag, 2 and 1 tag name, 3 to 7 attributes, 11 and 12 quoted values,
  /// 13, 29 and 18 end tag, 14 to 17 entities, 21 processing instruction, the rest declarations,
  /// comments and sections.
  /// </summary>
  private void Scan(int end) {
    while (position != end) {
      char ch = buffer[position++];
      switch (state) {
        // After a tag, whitespace is skipped; if it ends at '<', or whitespace is not preserved,
        // it is reported as ignorable whitespace, and the first other character is then handled as
        // text.
        case 8:
          while ((charClasses[ch] & 1) != 0) {
            if (position == end) return;
            ch = buffer[position++];
          }
          if (ch == '<' || !preserveWhitespace) {
            rawEnd = position - 1;
            textEnd = position - 1;
            tokenStart = position - 1;
            FlushText(1);
          }
          state = 0;
          goto case 0;
        case 0:
          while (true) {
            switch (ch) {
              // '&' ends the text run before it and starts an entity name, unless
              // TreatEntityAsText keeps it as a literal character.
              case '&':
                if (!treatEntityAsText) {
                  textEnd = position - 1;
                  entityStart = position;
                  state = 14;
                  goto nextChar;
                }
                break;
              // '<' flushes the text before it with trailing whitespace split off; a new attribute
              // list is made so the node built from the previous tag keeps its own list.
              case '<':
                rawEnd = position - 1;
                textEnd = position - 1;
                tokenStart = position;
                FlushText(2);
                state = 2;
                markupFound = true;
                if (!attributeEvents) attributeList = new ObjectList2();
                goto nextChar;
              // Each newline sends the line's text at once, keeping its trailing whitespace
              // pending.
              case '\n':
                if (flushOnNewline) {
                  rawEnd = position;
                  textEnd = position;
                  FlushText(3);
                }
                break;
            }
            if (position == end) return;
            ch = buffer[position++];
          }
        // Entity in text: name characters and '#' are collected, and the first other character
        // ends the name. If that character is not ';', position and textStart step back one so it
        // is scanned again as text; e.g. "&amp<" resolves the entity, then handles '<' as a tag
        // start.
        case 14:
          while (state == 14) {
            if ((charClasses[ch] & 4) == 0 && ch != '#') {
              rawEnd = position;
              entityEnd = position - 1;
              FlushText(0);
              string entityText = ResolveEntity(ch);
              textEnd = position;
              EmitEntityText(entityText);
              state = 0;
              if (ch != ';') {
                textStart--;
                position--;
              }
              break;
            } else {
              if (position == end) return;
              ch = buffer[position++];
            }
          }
          break;
        // Entity inside an unquoted value: the literal text before it and the resolved text go to
        // valueBuilder and the value continues in state 7; a terminator other than ';' is scanned
        // again as part of the value.
        case 15:
          while (state == 15) {
            if ((charClasses[ch] & 4) == 0 && ch != '#') {
              rawEnd = position;
              entityEnd = position - 1;
              string entityText = ResolveEntity(ch);
              if (tokenEnd > tokenStart) valueBuilder.Append(SliceText(tokenStart, tokenEnd));
              valueBuilder.Append(entityText);
              state = 7;
              if (ch != ';') {
                tokenStart = entityEnd;
                position--;
              } else {
                tokenStart = position;
              }
              break;
            } else {
              if (position == end) return;
              ch = buffer[position++];
            }
          }
          break;
        // Same for single-quoted values, returning to state 11.
        case 16:
          while (state == 16) {
            if ((charClasses[ch] & 4) == 0 && ch != '#') {
              rawEnd = position;
              entityEnd = position - 1;
              string entityText = ResolveEntity(ch);
              valueBuilder.Append(SliceText(tokenStart, tokenEnd));
              valueBuilder.Append(entityText);
              this.tokenStart = tokenEnd = entityEnd;
              state = 11;
              if (ch != ';') {
                position--;
              } else {
                tokenStart = position;
              }
              break;
            } else {
              if (position == end) return;
              ch = buffer[position++];
            }
          }
          break;
        // Same for double-quoted values, returning to state 12.
        case 17:
          while (state == 17) {
            if ((charClasses[ch] & 4) == 0 && ch != '#') {
              rawEnd = position;
              entityEnd = position - 1;
              string entityText = ResolveEntity(ch);
              valueBuilder.Append(SliceText(tokenStart, tokenEnd));
              valueBuilder.Append(entityText);
              this.tokenStart = tokenEnd = entityEnd;
              state = 12;
              if (ch != ';') {
                position--;
              } else {
                tokenStart = position;
              }
              break;
            } else {
              if (position == end) return;
              ch = buffer[position++];
            }
          }
          break;
        // Processing instruction runs until a '>' directly preceded by '?'.
        case 21:
          while (state == 21) {
            if (ch == '>' && buffer[position - 2] == '?') {
              rawEnd = position;
              this.tokenEnd = position - 2;
              HandleDeclaration();
              state = 8;
              break;
            }
            if (position == end) return;
            ch = buffer[position++];
          }
          break;
        // After "<!-": a second '-' opens a comment whose text starts here; anything else is
        // handled as a DOCTYPE-style declaration.
        case 19:
          if (ch == '-') {
            tokenStart = position;
            state = 20;
          } else {
            state = 23;
          }
          break;
        // Comment body runs until a '-'.
        case 20:
          while (state == 20) {
            if (ch == '-') {
              state = 30;
              break;
            }
            if (position == end) return;
            ch = buffer[position++];
          }
          break;
        // A '-' after '-' makes "--"; a single dash returns to the body.
        case 30:
          if (ch == '-') {
            state = 31;
          } else {
            state = 20;
          }
          break;
        // After "--", strict comment syntax allows only '>', and any other character throws; the
        // comment text ends three characters back, before "-->".
        case 31:
          // With HTMLComments, further dashes and whitespace after "--" are accepted instead of
          // throwing.
          if (htmlComments) {
            if (ch == '-') {
              state = 31;
              continue;
            }
            if (char.IsWhiteSpace(ch)) {
              if (buffer[position - 3] == '-' && buffer[position - 2] == '-') {
                rawEnd = position;
                this.tokenEnd = position - 3;
                HandleComment();
              }
              continue;
            }
          }
          if (ch != '>') {
            throw new ProtocolException(204, "Invalid XML: extra characters in comment declaration.");
          }
          rawEnd = position;
          this.tokenEnd = position - 3;
          HandleComment();
          textStart = position;
          state = 8;
          break;
        // Section name after "<![": '[' starts the content, and "]>" ends a section that has none.
        case 25:
          while (state == 25) {
            if (ch == '[') {
              state = 24;
              textStart = position;
              this.tokenEnd = position - 1;
              break;
            }
            if (ch == '>' && buffer[position - 2] == ']') {
              rawEnd = position;
              this.tokenEnd = position - 2;
              HandleSection();
              state = 0;
              break;
            }
            if (position == end) return;
            ch = buffer[position++];
          }
          break;
        // Section content runs until "]]>".
        case 24:
          while (state == 24) {
            if (ch == '>' && buffer[position - 2] == ']' && buffer[position - 3] == ']') {
              rawEnd = position;
              textEnd = position - 3;
              HandleSection();
              state = 0;
              break;
            }
            if (position == end) return;
            ch = buffer[position++];
          }
          break;
        // After "<!": '[' begins a section, '-' a possible comment, '>' an empty declaration, and
        // anything else a DOCTYPE-style declaration.
        case 22:
          switch (ch) {
            case '[':
              tokenStart = position;
              state = 25;
              break;
            case '-':
              state = 19;
              break;
            case '>':
              textStart = position;
              state = 8;
              break;
            default:
              state = 23;
              break;
          }
          break;
        // The declaration ends at '>', but a '>' inside quotes or a bracketed internal subset does
        // not end it; states 26, 27 and 28 skip those parts and return here.
        case 23:
          while (state == 23) {
            switch (ch) {
              case '>':
                rawEnd = position;
                this.tokenEnd = position - 1;
                HandleDocType();
                state = 8;
                break;
              case '[':
                state = 28;
                break;
              case '"':
                state = 27;
                break;
              case '\'':
                state = 26;
                break;
              default:
                if (position == end) return;
                ch = buffer[position++];
                break;
            }
          }
          break;
        case 28:
          while (state == 28) {
            if (ch == ']') {
              state = 23;
            } else {
              if (position == end) return;
              ch = buffer[position++];
            }
          }
          break;
        case 26:
          while (state == 26) {
            if (ch == '\'') {
              state = 23;
            } else {
              if (position == end) return;
              ch = buffer[position++];
            }
          }
          break;
        case 27:
          while (state == 27) {
            if (ch == '"') {
              state = 23;
            } else {
              if (position == end) return;
              ch = buffer[position++];
            }
          }
          break;
        // First character after '<', which elementStart marks. If it can neither start a name nor
        // be '/', '?' or '!', the '<' is taken as text and the character is scanned again; strict
        // mode with ValidateLessThanSign throws instead, e.g. for "a < b".
        case 2:
          elementStart = position - 2;
          if ((charClasses[ch] & 2) == 0 && ch != '/' && ch != '?' && ch != '!') {
            textStart = position - 2;
            state = 0;
            position--;
            if (!IsLenient() && validateLessThanSign && buffer[position - 1] == '<') throw new ProtocolException(204, "Unescaped character < in the XML");
            break;
          }
          state = 1;
          goto case 1;
        // Tag name: name characters are consumed until the first other character. '!' and '?'
        // flush text and go to the declaration states, and '/' right after '<' starts an end tag.
        // Inside a SCRIPT element a start tag goes back to text. Otherwise the name ends: '>'
        // completes a start tag, and any other character, such as the '/' of "<br/>", leads to the
        // attribute states.
        case 1:
          while (true) {
            if ((charClasses[ch] & 4) != 0) {
              if (position == end) return;
              ch = buffer[position++];
            } else {
              rawEnd = position;
              switch (ch) {
                case '!':
                  tokenStart = position;
                  FlushText(0);
                  state = 22;
                  goto nextChar;
                case '?':
                  tokenStart = position;
                  FlushText(0);
                  state = 21;
                  goto nextChar;
                case '/':
                  if (buffer[position - 2] == '<') {
                    state = 13;
                    tokenStart = position;
                    goto nextChar;
                  }
                  break;
              }
              if (inScript) {
                textStart--;
                state = 0;
                position--;
                goto nextChar;
              }
              tokenEnd = position - 1;
              ReadElementName();
              if (ch == '>') {
                textStart = position;
                if (buffer[position - 2] == '/') {
                  HandleEmptyElement();
                } else {
                  StartElement(false);
                }
                state = 8;
              } else {
                state = 3;
              }
              goto nextChar;
            }
          }
        // Between attributes: whitespace and '/' are skipped; '>' ends the start tag, self-closing
        // when a '/' comes right before it; anything else starts an attribute name, which strict
        // mode requires to be a name-start character.
        case 3:
          while ((charClasses[ch] & 1) != 0 || ch == '/') {
            textStart = position;
            if (position == end) return;
            ch = buffer[position++];
          }
          if (ch == '>') {
            rawEnd = position;
            textStart = position;
            if (buffer[position - 2] == '/') {
              HandleEmptyElement();
            } else {
              StartElement(false);
            }
            state = 8;
          } else {
            if (!IsLenient() && (charClasses[ch] & 2) == 0) throw new ProtocolException(204, "Invalid character " + ch + " used as the Attribute Name");
            tokenStart = position - 1;
            state = 4;
          }
          goto nextChar;
        // Attribute name ends at whitespace, '=', '/' or '>'. Whitespace may still be followed by
        // '=' (state 5), and '=' moves to the value. '/' or '>' ends a valueless attribute, whose
        // value is empty because ReadAttributeName leaves tokenEnd before tokenStart.
        case 4:
          while (true) {
            bool isSpace = (charClasses[ch] & 1) != 0;
            bool isClose = ch == '>';
            bool isEquals = ch == '=';
            bool isSlash = ch == '/';
            if (isSpace || isClose || isEquals || isSlash) {
              tokenEnd = position - 1;
              ReadAttributeName();
              if (isSpace) {
                state = 5;
                tokenStart = position;
              } else if (isEquals) {
                state = 6;
              } else {
                tokenEnd = position - 1;
                EndAttribute();
                if (isClose) {
                  textStart = position;
                  if (buffer[position - 2] == '/') {
                    HandleEmptyElement();
                  } else {
                    StartElement(false);
                  }
                  state = 8;
                } else {
                  state = 3;
                }
              }
              goto nextChar;
            }
            if (!IsLenient() && (charClasses[ch] & 4) == 0) throw new ProtocolException(204, "Invalid character " + ch + " used as the Attribute Name");
            if (position == end) return;
            ch = buffer[position++];
          }
        // After the name and whitespace, '=' leads to the value, while '>' or another name ends
        // this attribute without a value; e.g. <input checked name=x> stores checked with an empty
        // value.
        case 5:
          while ((charClasses[ch] & 1) != 0) {
            if (position == end) return;
            ch = buffer[position++];
          }
          tokenStart = position - 1;
          switch (ch) {
            case '>':
              rawEnd = position;
              tokenEnd = position - 1;
              EndAttribute();
              if (buffer[position - 2] == '/') {
                HandleEmptyElement();
              } else {
                StartElement(false);
              }
              state = 8;
              break;
            case '=':
              state = 6;
              break;
            default:
              tokenEnd = position - 1;
              EndAttribute();
              tokenStart = position - 1;
              state = 4;
              break;
          }
          break;
        // After '=', whitespace is skipped. A quote starts a quoted value, '&' an unquoted value
        // beginning with an entity, and any other character an unquoted value; '>' right after '='
        // gives an empty value in lenient mode and throws in well-formed mode.
        case 6:
          while ((charClasses[ch] & 1) != 0) {
            if (position == end) return;
            ch = buffer[position++];
          }
          switch (ch) {
            case '>':
              if (wellFormed) {
                throw new ProtocolException(204, "Invalid XML markup.");
              }
              rawEnd = position;
              tokenEnd = position - 1;
              EndAttribute();
              if (buffer[position - 2] == '/') {
                HandleEmptyElement();
              } else {
                StartElement(false);
              }
              state = 8;
              break;
            case '\'':
              state = 11;
              tokenStart = position;
              break;
            case '"':
              state = 12;
              tokenStart = position;
              break;
            case '&':
              state = 15;
              entityStart = position;
              valueHasEntities = true;
              valueBuilder.SetLength(0);
              break;
            default:
              tokenStart = position - 1;
              state = 7;
              break;
          }
          break;
        // Unquoted value runs to whitespace or '>'; a '/' right before '>' is left out of the
        // value and makes the tag self-closing, so <a b=c/> gives b the value c.
        case 7:
          while (true) {
            bool isClose = ch == '>';
            // An entity switches to state 15, starting valueBuilder afresh at the first entity of
            // this value.
            if (ch == '&') {
              if (!valueHasEntities) {
                valueHasEntities = true;
                valueBuilder.SetLength(0);
              }
              tokenEnd = position - 1;
              state = 15;
              entityStart = position;
              goto nextChar;
            }
            if ((charClasses[ch] & 1) != 0 || isClose) {
              tokenEnd = position - 1;
              bool selfClosing = buffer[position - 2] == '/';
              if (isClose && selfClosing) {
                tokenEnd = position - 2;
              }
              rawEnd = position;
              EndAttribute();
              if (isClose) {
                textStart = position;
                if (selfClosing) {
                  HandleEmptyElement();
                } else {
                  StartElement(false);
                }
                state = 8;
              } else {
                state = 3;
              }
              goto nextChar;
            }
            if (position == end) return;
            ch = buffer[position++];
          }
        // Single-quoted value ends at the next single quote, so double quotes inside it are
        // literal; entities go through state 16 unless TreatEntityAsText is set.
        case 11:
          while (true) {
            switch (ch) {
              case '&':
                if (!treatEntityAsText) {
                  if (!valueHasEntities) {
                    valueHasEntities = true;
                    valueBuilder.SetLength(0);
                  }
                  tokenEnd = position - 1;
                  entityStart = position;
                  state = 16;
                  goto nextChar;
                }
                break;
              case '\'':
                tokenEnd = position - 1;
                EndAttribute();
                state = 3;
                goto nextChar;
            }
            if (position == end) return;
            ch = buffer[position++];
          }
        // Double-quoted value, the same as state 11 with the quote characters swapped and state 17
        // for entities.
        case 12:
          while (true) {
            switch (ch) {
              case '&':
                if (!treatEntityAsText) {
                  if (!valueHasEntities) {
                    valueHasEntities = true;
                    valueBuilder.SetLength(0);
                  }
                  tokenEnd = position - 1;
                  entityStart = position;
                  state = 17;
                  goto nextChar;
                }
                break;
              case '"':
                tokenEnd = position - 1;
                EndAttribute();
                state = 3;
                goto nextChar;
            }
            if (position == end) return;
            ch = buffer[position++];
          }
        // End-tag name: if the character after "</" cannot start a name, "</" is handled as text;
        // otherwise name characters are consumed and state 29 waits for the next non-whitespace
        // character.
        case 13:
          if (buffer[position - 2] == '/' && (charClasses[ch] & 2) == 0) {
            textStart--;
            state = 0;
            position--;
            break;
          }
          while ((charClasses[ch] & 4) != 0) {
            if (position == end) return;
            ch = buffer[position++];
          }
          state = 29;
          this.tokenEnd = position - 1;
          goto case 29;
        // The first non-whitespace character after the name ends the element; if it is not '>',
        // state 18 skips to '>' in lenient mode and throws in well-formed mode.
        case 29:
          if ((charClasses[ch] & 1) == 0) {
            rawEnd = position;
            EndElement(false);
            state = ch != '>' ? 18 : 8;
          }
          break;
        case 18:
          if (wellFormed) {
            throw new ProtocolException(204, "Invalid XML markup.");
          }
          if (ch == '>') {
            state = 0;
          }
          break;
      }
      // Every state step ends here, including after a state change that must not reuse the current
      // character.
      nextChar: ;
    }
  }
  /// <summary>
  /// Only the first call on an instance copies the shared table; later calls change the copy
  /// already made.
  /// </summary>
  private void CopyCharClasses() {
    if (charClasses == NameCharClasses) {
      charClasses = new byte[NameCharClasses.Length];
      ArrayCopier.Copy(NameCharClasses, 0, charClasses, 0, NameCharClasses.Length);
    }
  }
  public virtual void OnTextRead(string text) {
    if (handler != null) {
      handler.FireCharacters(text);
    }
  }
  public virtual void OnNamespaceDeclared(string prefix,string uri) {
    if (handler != null) {
      handler.FireStartPrefixMapping(prefix, uri);
    }
  }
  public virtual void OnNamespaceEnded(string prefix) {
    if (handler != null) {
      handler.FireEndPrefixMapping(prefix);
    }
  }
  public virtual void OnWhitespace(string text) {
    if (handler != null) {
      handler.FireIgnorableWhitespace(text);
    }
  }
  /// <summary>
  /// The handler receives the value in a one-element array and may replace it; the replacement is
  /// written back into the builder that ResolveEntity returns from.
  /// </summary>
  public virtual void OnEntityResolved(string entity,TextBuilder2 value) {
    if (handler != null) {
      var values = new[] {value.GetText()};
      handler.FireEvalEntity(entity, values);
      value.SetLength(0);
      value.Append(values[0]);
    }
  }
  public virtual void OnElementStart(string uri,string localName,string qualifiedName,bool isEmpty) {
    if (handler != null) {
      handler.FireStartElement(uri, localName, qualifiedName, isEmpty);
    }
  }
  public virtual void OnElementEnd(string uri,string localName,string qualifiedName,bool isEmpty) {
    if (handler != null) {
      handler.FireEndElement(uri, localName, qualifiedName, isEmpty);
    }
  }
  public virtual void OnAttributeRead(string name,string value) {
    if (handler != null) {

    }
  }
  public virtual void OnXmlDeclaration(string text) {
    if (handler != null) {
      handler.FireXmlDeclaration(text);
    }
  }
  public virtual void OnComment(string text) {
    if (handler != null) {
      handler.FireComment(text);
    }
  }
  public virtual void OnSpecialNode(string sectionId,string text) {
    if (handler != null) {
      handler.FireSpecialSection(sectionId, text);
    }
  }
  public virtual void OnDocType(string text) {
    if (handler != null) {
      handler.FireDocType(text);
    }
  }
  /// <summary>
  /// With the ignore-prefix settings on, prefix errors arrive here and go to the handler's error
  /// event instead of being thrown.
  /// </summary>
  public override void ReportError(int code, string description) {
    if (handler != null) {
      handler.FireError(code, description);
    }
  }
}
}
