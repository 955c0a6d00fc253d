/*
 * Wraps one Atom entry as an ElementNode tree and reads or writes its fields through short paths.
 * In a path, "/" descends to a child element and "@" names an attribute on the last element, so
 * "author/name" is element text and "link@href" is an attribute. Every typed getter and setter
 * routes through GetValue or SetValue, and setting an empty string removes the value and prunes
 * elements left empty. The title, content, summary and rights setters also keep a type attribute
 * in step. Edits set IsDirty, ToXml re-serializes through WriteTo only when dirty or uncached, and
 * LoadXml replaces the tree from parsed text.
 */
using System;

namespace CertificateTools {
  internal class AtomEntry : CloneableBase {
    public const string AtomNamespace = "http://www.w3.org/2005/Atom";
    /// <summary>
    /// Type codes for text constructs; TypeToString and ParseType map them to and from the
    /// attribute values "text", "html", "xhtml" and "application/xml".
    /// </summary>
    protected internal const int TextType = 0;
    protected internal const int HtmlType = 1;
    protected internal const int XhtmlType = 2;
    protected internal const int XmlType = 3;
    /// <summary>
    /// In these paths only the final part uses "@", so the attribute applies to the last element
    /// reached.
    /// </summary>
    public const string AuthorEmailPath = "author/email";
    public const string AuthorNamePath = "author/name";
    public const string AuthorUriPath = "author/uri";
    public const string CategoryLabelPath = "category@label";
    public const string CategorySchemePath = "category@scheme";
    public const string CategoryTermPath = "category@term";
    public const string ContentPath = "content";
    public const string ContentTypePath = "content@type";
    public const string ContributorEmailPath = "contributor/email";
    public const string ContributorNamePath = "contributor/name";
    public const string ContributorUriPath = "contributor/uri";
    public const string CopyrightPath = "copyright";
    public const string CreatedPath = "created";
    public const string IdPath = "id";
    public const string IssuedPath = "issued";
    public const string LinkHrefPath = "link@href";
    public const string LinkHreflangPath = "link@hreflang";
    public const string LinkLengthPath = "link@length";
    public const string LinkRelPath = "link@rel";
    public const string LinkTitlePath = "link@title";
    public const string LinkTypePath = "link@type";
    public const string ModifiedPath = "modified";
    public const string PublishedPath = "published";
    public const string RightsPath = "rights";
    public const string RightsTypePath = "rights@type";
    public const string SourcePath = "source";
    public const string SummaryPath = "summary";
    public const string SummaryTypePath = "summary@type";
    public const string TitlePath = "title";
    public const string TitleTypePath = "title@type";
    public const string UpdatedPath = "updated";
    /// <summary>
    /// Fallback type codes that the type getters return when the element has no type attribute. The
    /// type setters store into them even when the element does not exist yet, so a type chosen
    /// early is applied once the matching text is set.
    /// </summary>
    private int contentType;
    private int rightsType;
    private int summaryType;
    private int titleType;
    /// <summary>
    /// Root of this entry's element tree; every path is resolved relative to it.
    /// </summary>
    protected internal ElementNode EntryNode;
    /// <summary>
    /// Feed element this entry belongs to, or null for a standalone entry. WriteTo uses it to
    /// choose between an XML declaration and tab indentation, and LoadXml inserts into it.
    /// </summary>
    private ElementNode feedNode;
    /// <summary>
    /// The convenience constructors build an empty standalone entry and then apply the given
    /// values. Empty strings for content or link leave those elements absent, because SetValue
    /// treats an empty value as a removal.
    /// </summary>
    public AtomEntry(string title) : this(title, "", "") {}
    public AtomEntry(string title, string content) : this(title, content, "") {}
    public AtomEntry(string title, string content, string linkHref) : this((ElementNode)null, (ElementNode)null, -1, "") {
      SetTitle(title);
      SetContent(content);
      SetLinkHref(linkHref);
    }
    public AtomEntry() : this((ElementNode)null, (ElementNode)null, -1, "") {}
    /// <summary>
    /// Position of this entry among the feed node's children. LoadXml inserts the parsed entry at
    /// this index when it is 0 or more, and -1 means the entry is not placed in a feed.
    /// </summary>
    public int EntryIndex = -1;
    /// <summary>
    /// True when the tree has changed since cachedXml was produced; it starts true so a new entry
    /// is serialized on its first ToXml.
    /// </summary>
    public bool IsDirty = true;
    /// <summary>
    /// Serialized form that ToXml returns while IsDirty is false.
    /// </summary>
    private string cachedXml = "";
    /// <summary>
    /// Namespace declarations written by WriteTo as xmlns attributes on the entry start tag;
    /// WriteTo casts each item to NamespaceDeclaration.
    /// </summary>
    private Asn1Support.ObjectList namespaces = new Asn1Support.ObjectList();
    /// <summary>
    /// Builds an entry over an existing node, or creates a fresh "entry" element parented to
    /// feedNode when entryNode is null. A non-empty xml string is taken as the current
    /// serialization, so ToXml returns it unchanged until an edit marks the entry dirty.
    /// </summary>
    public AtomEntry(ElementNode entryNode, ElementNode feedNode, int index, string xml) {
      if (entryNode == null) { 
        entryNode = new ElementNode(feedNode, "", "entry", "", "entry", new Asn1Support.ObjectList(), new Asn1Support.ObjectList(), -1, -1);
      }
      EntryNode = entryNode;
      this.feedNode = feedNode;
      EntryIndex = index;
      if (xml.Length > 0) {
        IsDirty = false;
      }
      cachedXml = xml;
    }
    public ElementNode GetEntryNode() {
      return EntryNode;
    }
    public ElementNode GetFeedNode() {
      return feedNode;
    }
    public void SetFeedNode(ElementNode node) {
      feedNode = node;
    }
    public void SetNamespaces(Asn1Support.ObjectList list) {
      namespaces = list;
    }
    /// <summary>
    /// Linear search comparing names ordinally and case-sensitively; the first match wins when
    /// names repeat, and null means none.
    /// </summary>
    protected internal NativeXmlAttribute FindAttribute(Asn1Support.ObjectList attributes, string name) {
      for (int i = 0; i < attributes.Count; i++) {
        if (((NativeXmlAttribute)attributes[i]).GetName().Equals(name)) {
          return (NativeXmlAttribute)attributes[i];
        }
      }
      return null;
    }
    /// <summary>
    /// Reads the type attribute for an "element@attribute" path whose element is a direct child of
    /// the entry. It returns the parsed code, or -1 when the element or attribute is missing.
    /// Example: with &lt;title type="HTML"&gt;, "title@type" yields HtmlType because ParseType
    /// ignores case.
    /// </summary>
    public int GetAttributeTypeCode(string path) {
      ElementNode node = EntryNode;
      string attributeName = "";
      attributeName = StringUtil.SubstringFrom(path, path.IndexOf("@", StringComparison.Ordinal) + 1);
      path = StringUtil.SubstringRange(path, 0, path.IndexOf("@", StringComparison.Ordinal));
      node = node.FindChild(path);
      if (node == null || FindAttribute(node.Attributes, attributeName) == null) {
        return -1;
      }
      return ParseType(FindAttribute(node.Attributes, attributeName).GetValue());
    }
    /// <summary>
    /// Walks the path one element at a time from EntryNode and returns "" as soon as a step has no
    /// matching child. At the end it returns the named attribute's value, "" if that attribute is
    /// absent, or otherwise the element's text. A "@" at position 0 of a part is not treated as a
    /// separator, because the check requires an index above 0.
    /// </summary>
    public virtual string GetValue(string path) {
      string[] parts = StringUtil.Split(path, "/");
      ElementNode node = EntryNode;
      string attributeName = "";
      for (int i = 0; i < parts.Length; i++) {
        string part = parts[i];
        if (part.IndexOf("@", StringComparison.Ordinal) > 0) {
          attributeName = StringUtil.SubstringFrom(part, part.IndexOf("@", StringComparison.Ordinal) + 1);
          part = StringUtil.SubstringRange(part, 0, part.IndexOf("@", StringComparison.Ordinal));
        }
        node = node.FindChild(part);
        if (node == null) {
          return "";
        }
      }
      if (attributeName.Length > 0) {
        if (FindAttribute(node.Attributes, attributeName) == null) {
          return "";
        }
        return FindAttribute(node.Attributes, attributeName).GetValue();
      }
      return node.GetText();
    }
    public string GetAuthorEmail() {
      return GetValue(AuthorEmailPath);
    }
    public string GetAuthorName() {
      return GetValue(AuthorNamePath);
    }
    public string GetAuthorUri() {
      return GetValue(AuthorUriPath);
    }
    public string GetCategoryLabel() {
      return GetValue(CategoryLabelPath);
    }
    public string GetCategoryScheme() {
      return GetValue(CategorySchemePath);
    }
    public virtual string GetCategoryTerm() {
      return GetValue(CategoryTermPath);
    }
    public string GetContent() {
      return GetValue(ContentPath);
    }
    /// <summary>
    /// Each type getter prefers a type attribute already in the tree, such as one read from loaded
    /// XML. It falls back to the stored field only when that attribute is absent.
    /// </summary>
    public int GetContentType() {
      int type = GetAttributeTypeCode(ContentTypePath);
      if (type != -1) {
        return type;
      }
      return contentType;
    }
    public string GetContributorEmail() {
      return GetValue(ContributorEmailPath);
    }
    public string GetContributorName() {
      return GetValue(ContributorNamePath);
    }
    public string GetContributorUri() {
      return GetValue(ContributorUriPath);
    }
    public string GetCopyright() {
      return GetValue(CopyrightPath);
    }
    public string GetCreated() {
      return GetValue(CreatedPath);
    }
    public virtual string GetId() {
      return GetValue(IdPath);
    }
    public string GetIssued() {
      return GetValue(IssuedPath);
    }
    public string GetLinkHref() {
      return GetValue(LinkHrefPath);
    }
    public string GetLinkHreflang() {
      return GetValue(LinkHreflangPath);
    }
    public string GetLinkLength() {
      return GetValue(LinkLengthPath);
    }
    public string GetLinkRel() {
      return GetValue(LinkRelPath);
    }
    public string GetLinkTitle() {
      return GetValue(LinkTitlePath);
    }
    public string GetLinkType() {
      return GetValue(LinkTypePath);
    }
    public string GetModified() {
      return GetValue(ModifiedPath);
    }
    public string GetPublished() {
      return GetValue(PublishedPath);
    }
    public string GetRights() {
      return GetValue(RightsPath);
    }
    public int GetRightsType() {
      int type = GetAttributeTypeCode(RightsTypePath);
      if (type != -1) {
        return type;
      }
      return rightsType;
    }
    public string GetSource() {
      return GetValue(SourcePath);
    }
    public string GetSummary() {
      return GetValue(SummaryPath);
    }
    public int GetSummaryType() {
      int type = GetAttributeTypeCode(SummaryTypePath);
      if (type != -1) {
        return type;
      }
      return summaryType;
    }
    public virtual string GetTitle() {
      return GetValue(TitlePath);
    }
    public int GetTitleType() {
      int type = GetAttributeTypeCode(TitleTypePath);
      if (type != -1) {
        return type;
      }
      return titleType;
    }
    public string GetUpdated() {
      return GetValue(UpdatedPath);
    }
    public void SetAuthorEmail(string value) {
      SetValue(AuthorEmailPath, value);
    }
    public void SetAuthorName(string value) {
      SetValue(AuthorNamePath, value);
    }
    public void SetAuthorUri(string value) {
      SetValue(AuthorUriPath, value);
    }
    public void SetCategoryLabel(string value) {
      SetValue(CategoryLabelPath, value);
    }
    public void SetCategoryScheme(string value) {
      SetValue(CategorySchemePath, value);
    }
    public void SetCategoryTerm(string value) {
      SetValue(CategoryTermPath, value);
    }
    /// <summary>
    /// The text-construct setters write the text first and then the type attribute, so the type
    /// lands on the element just created. An empty value makes SetValue remove the element, and
    /// passing true makes SetTypeAttribute remove it again and stop, so no type attribute is left
    /// behind.
    /// </summary>
    public void SetContent(string value) {
      SetValue(ContentPath, value);
      SetTypeAttribute(ContentTypePath, GetContentType(), value.Length == 0);
    }
    /// <summary>
    /// Stores the code, and writes it as an attribute only if the content element already exists;
    /// otherwise the next non-empty SetContent applies it.
    /// </summary>
    public void SetContentType(int type) {
      contentType = type;
      SetTypeAttribute(ContentTypePath, type, false);
    }
    public void SetContributorEmail(string value) {
      SetValue(ContributorEmailPath, value);
    }
    public void SetContributorName(string value) {
      SetValue(ContributorNamePath,  value);
    }
    public void SetContributorUri(string value) {
      SetValue(ContributorUriPath, value);
    }
    public void SetCopyright(string value) {
      SetValue(CopyrightPath, value);
    }
    public void SetCreated(string value) {
      SetValue(CreatedPath, value);
    }
    public void SetId(string value) {
      SetValue(IdPath,  value);
    }
    public void SetIssued(string value) {
      SetValue(IssuedPath, value);
    }
    public void SetLinkHref(string value) {
      SetValue(LinkHrefPath,  value);
    }
    public void SetLinkHreflang(string value) {
      SetValue(LinkHreflangPath, value);
    }
    public void SetLinkLength(string value) {
      SetValue(LinkLengthPath, value);
    }
    public void SetLinkRel(string value) {
      SetValue(LinkRelPath, value);
    }
    public void SetLinkTitle(string value) {
      SetValue(LinkTitlePath, value);
    }
    public void SetLinkType(string value) {
      SetValue(LinkTypePath,  value);
    }
    public void SetModified(string value) {
      SetValue(ModifiedPath, value);
    }
    public void SetPublished(string value) {
      SetValue(PublishedPath, value);
    }
    public void SetRights(string value) {
      SetValue(RightsPath, value);
      SetTypeAttribute(RightsTypePath, GetRightsType(), value.Length == 0);
    }
    public void SetRightsType(int type) {
      rightsType = type;
      SetTypeAttribute(RightsTypePath, type, false);
    }
    public void SetSource(string value) {
      SetValue(SourcePath, value);
    }
    public void SetSummary(string value) {
      SetValue(SummaryPath,  value);
      SetTypeAttribute(SummaryTypePath, GetSummaryType(), value.Length == 0);
    }
    public void SetSummaryType(int type) {
      summaryType = type;
      SetTypeAttribute(SummaryTypePath, type, false);
    }
    public void SetTitle(string value) {
      SetValue(TitlePath,  value);
      SetTypeAttribute(TitleTypePath, GetTitleType(), value.Length == 0);
    }
    public void SetTitleType(int type) {
      titleType = type;
      SetTypeAttribute(TitleTypePath, type, false);
    }
    public void SetUpdated(string value) {
      SetValue(UpdatedPath,  value);
    }
    /// <summary>
    /// Splits an "element@attribute" path and sets that attribute on the entry's direct child to
    /// the text form of the code, adding the attribute if needed. When removeElement is true the
    /// element is removed first, which leaves nothing to update. A code outside 0 to 3 is written
    /// as an empty value, which ParseType reads back as TextType.
    /// </summary>
    private void SetTypeAttribute(string path, int type, bool removeElement) {
      ElementNode node = EntryNode;
      string attributeName = "";
      attributeName = StringUtil.SubstringFrom(path, path.IndexOf("@", StringComparison.Ordinal) + 1);
      path = StringUtil.SubstringRange(path, 0, path.IndexOf("@", StringComparison.Ordinal));
      if (removeElement) {
        EntryNode.RemoveByPath(path);
      }
      // When the element is absent, the method returns before IsDirty is touched.
      if (node.FindChild(path) != null) {
        node = node.FindChild(path);
      }
      else {
        return;
      }
      NativeXmlAttribute attribute = null;
      attribute = FindAttribute(node.Attributes, attributeName);
      if (attribute == null) {
        attribute = new NativeXmlAttribute(attributeName, "", "", TypeToString(type));
        node.Attributes.Add(attribute);
      }
      else {
        attribute.Value = TypeToString(type);
      }
      IsDirty = true;
    }
    /// <summary>
    /// An empty value is a removal, not an empty element.
    /// </summary>
    public virtual void SetValue(string path, string value) {
      if (value.Length == 0) {
        RemoveValue(path);
        return;
      }
      string[] parts = StringUtil.Split(path, "/");
      ElementNode node = EntryNode;
      string attributeName = "";
      // Creates each missing element on the way, in the Atom namespace, so setting "author/email"
      // on a new entry builds both author and email. Only the first matching child is followed at
      // each step, so repeated elements such as several links are not addressed separately.
      for (int i = 0; i < parts.Length; i++) {
        string part = parts[i];
        if (part.IndexOf("@", StringComparison.Ordinal) > 0) {
          attributeName = StringUtil.SubstringFrom(part, part.IndexOf("@", StringComparison.Ordinal) + 1);
          part = StringUtil.SubstringRange(part, 0, part.IndexOf("@", StringComparison.Ordinal));
        }
        if (node.FindChild(part) != null) {
          node = node.FindChild(part);
        }
        else {
          ElementNode child = new ElementNode();
          child.SetNameData("", part, AtomNamespace);
          node.AppendChild(child);
          node = node.FindChild(part);
        }
      }
      // An existing attribute is overwritten in place; a missing one is appended with an empty
      // prefix and namespace.
      if (attributeName.Length > 0) {
        NativeXmlAttribute attribute = null;
        attribute = FindAttribute(node.Attributes, attributeName);
        if (attribute == null) {
          attribute = new NativeXmlAttribute(attributeName, "", "", value);
          node.Attributes.Add(attribute);
          IsDirty = true;
          return;
        }
        attribute.Value = value;
        IsDirty = true;
        return;
      }
      node.SetText(value);
      IsDirty = true;
      return;
    }
    /// <summary>
    /// Locates the element or attribute for the path and returns without changes when any step is
    /// missing. It then prunes upward from the deepest element, climbing at most one level per path
    /// part and removing each element left empty. Example: removing "author/name" when author holds
    /// only name removes name and then author; if author also holds email, pruning stops at author.
    /// </summary>
    private void RemoveValue(string path) {
      string[] parts = StringUtil.Split(path, "/");
      ElementNode node = EntryNode;
      string attributeName = "";
      for (int i = 0; i < parts.Length; i++) {
        string part = parts[i];
        if (part.IndexOf("@", StringComparison.Ordinal) > 0) {
          attributeName = StringUtil.SubstringFrom(part, part.IndexOf("@", StringComparison.Ordinal) + 1);
          part = StringUtil.SubstringRange(part, 0, part.IndexOf("@", StringComparison.Ordinal));
        }
        if (node.FindChild(part) != null) {
          node = node.FindChild(part);
        }
        else {
          return;
        }
      }
      if (attributeName.Length > 0) {
        NativeXmlAttribute attribute = null;
        attribute = FindAttribute(node.Attributes, attributeName);
        if (attribute == null) {
          return;
        }
        node.Attributes.Remove(attribute);
      }
      for (int i = parts.Length - 1; i >= 0; i--) {
        // && binds tighter than ||, so the loop stops when the element has children or has any
        // attribute not named "type". Text is not checked, so the element whose value is being
        // removed goes even though it still holds text.
        if (node.GetChildCount() != 0 || node.Attributes.Count != 0 && !HasOnlyTypeAttributes(node.Attributes)) {
          break;
        }
        ElementNode emptyNode = node;
        node = node.GetParent();
        node.RemoveChild(emptyNode);
      }
      IsDirty = true;
    }
    /// <summary>
    /// True when every attribute is named "type", and also for an empty list.
    /// </summary>
    private bool HasOnlyTypeAttributes(Asn1Support.ObjectList attributes) {
      bool onlyType = true;
      for (int i = 0; i < attributes.Count; i++) {
        if (!((NativeXmlAttribute)attributes[i]).GetName().Equals("type")) {
          onlyType = false;
        }
      }
      return onlyType;
    }
    /// <summary>
    /// An entry with no child elements serializes to "" rather than to an empty entry element.
    /// </summary>
    public virtual string ToXml() {
      if (EntryNode == null || EntryNode.GetChildCount() == 0) {
        return "";
      }
      // Reuses the cache unless an edit marked the entry dirty or no cache exists.
      if (IsDirty || cachedXml == null || cachedXml.Length <= 0) {
        ByteBuffer2 buffer = new ByteBuffer2();
        WriteTo(buffer);
        cachedXml = buffer.GetString();
      }
      IsDirty = false;
      return cachedXml;
    }
    /// <summary>
    /// Parses xml into a new tree, passing this entry to the parser, then adopts the parser's root
    /// as EntryNode. It keeps xml as the cache, so ToXml returns the input text verbatim until the
    /// next edit.
    /// </summary>
    public virtual void LoadXml(string xml) {
      XmlParser parser = new XmlParser(this, new object());
      parser.ReservedHook(AtomNamespace);
      parser.WriteElementCore(xml, true, false);
      // For an entry placed in a feed, the parsed root is inserted into the feed node at
      // EntryIndex.
      if (EntryIndex > -1) {
        feedNode.InsertChildAt(parser.rootNode, EntryIndex);
      }
      EntryNode = parser.rootNode;
      cachedXml = xml;
      IsDirty = false;
    }
    /// <summary>
    /// A standalone entry starts with an XML declaration and no indent, while an entry inside a
    /// feed gets no declaration and a one-tab indent. Lines are separated by CRLF.
    /// </summary>
    public void WriteTo(ByteBuffer2 buffer) {
      string indent = "";
      if (feedNode == null) {
        buffer.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      } else {
        indent = "\t";
      }
      buffer.Append("\r\n" + indent + "<entry");
      for (int i = 0; i < namespaces.Count; i++) {
        NamespaceDeclaration declaration = (NamespaceDeclaration)namespaces[i];
        buffer.Append(" xmlns");
        // A declaration whose prefix is "xmlns" becomes the default namespace, xmlns="uri"; any
        // other prefix p becomes xmlns:p="uri".
        if (!declaration.GetPrefix().Equals("xmlns")) { 
          buffer.Append(":");
          buffer.Append(declaration.GetPrefix());
        }
        buffer.Append("=\"");
        buffer.Append(declaration.GetNamespaceUri());
        buffer.Append("\"");
      }
      buffer.Append(">");
      WriteElements(EntryNode, buffer, indent + "\t");
      buffer.Append("\r\n" + indent + "</entry>");
    }
    /// <summary>
    /// Writes each child recursively, one tab deeper per nesting level, escaping attribute values
    /// including quotes. A child with neither children nor text is self-closed. A child with
    /// children gets its closing tag on its own line and its own text is not written. A text-only
    /// child gets its content and closing tag on the same line.
    /// </summary>
    private void WriteElements(ElementNode parent, ByteBuffer2 buffer, string indent) {
      for (int i = 0; i < parent.GetChildCount(); i++) {
        ElementNode child = parent.GetChildAt(i);
        buffer.Append("\r\n" + indent + "<" + child.GetName());
        for (int j = 0; j < child.Attributes.Count; j++) {
          NativeXmlAttribute attribute = (NativeXmlAttribute)child.Attributes[j];
          string qualifiedName = attribute.GetPrefix().Length > 0 ? attribute.GetPrefix() + ":" + attribute.GetName() : attribute.GetName();
          buffer.Append(" " + qualifiedName + "=\"" + EscapeXml(attribute.GetValue(), true) + "\"");
        }
        if (child.GetChildCount() == 0 && child.GetText().Length == 0) {
          buffer.Append("/>");
        }
        else {
          buffer.Append(">");
          if (child.GetChildCount() > 0) {
            WriteElements(child, buffer, indent + "\t");
            buffer.Append("\r\n" + indent + "</" + child.GetName() + ">");
          }
          else if (child.GetText().Length > 0) {
            WriteContent(child, buffer);
            buffer.Append("</" + child.GetName() + ">");
          }
        }
      }
    }
    /// <summary>
    /// Chooses how element text is encoded from its type attribute. With no type, or with text or
    /// html, the text is escaped, so html markup is carried as escaped characters. Xhtml is written
    /// raw inside an XHTML div, and application/xml is written raw.
    /// </summary>
    private void WriteContent(ElementNode node, ByteBuffer2 buffer) {
      if (FindAttribute(node.Attributes, "type") == null) {
        buffer.Append(EscapeXml(node.GetText(), false));
        return;
      }
      string type = FindAttribute(node.Attributes, "type").GetValue();
      switch (ParseType(type)) {
        case TextType:
        case HtmlType:
          buffer.Append(EscapeXml(node.GetText(), false));
        	return;
        case XhtmlType:
          string text = node.GetText();
          // Wraps the text unless it contains "div" and no ">" occurs before the first "div".
          // Example: "<div>hi</div>" has ">" at 4, after "div" at 1, so it is kept as is.
          // "<p>x</p>" has no "div" and is wrapped, and text with no ">" at all gives -1, so it is
          // always wrapped.
          if (text.IndexOf("div", StringComparison.Ordinal) < 0 || text.IndexOf(">", StringComparison.Ordinal) < text.IndexOf("div", StringComparison.Ordinal)) {
            text = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + text + "</div>";
          }
          buffer.Append(text);
          return;
        case XmlType:
        default:
          buffer.Append(node.GetText());
        	return;
      }
    }
    /// <summary>
    /// Replaces &lt;, &gt; and &amp; with entities, and the double quote as well when escapeQuotes
    /// is true, as for attribute values. Apostrophes and all other characters pass through.
    /// </summary>
    static private string EscapeXml(string text, bool escapeQuotes) {
      Asn1Support.TextBuffer result = new Asn1Support.TextBuffer();
      for (int i = 0; i < text.Length; i++) {
        char c = text[i];
        switch (c) {
          case '<':
            result.AppendString("&lt;");
  	        continue;
          case '>':
            result.AppendString("&gt;");
  	        continue;
          case '&':
            result.AppendString("&amp;");
  	        continue;
          case '\"':
            if (escapeQuotes) {
              result.AppendString("&quot;");
              continue;
            }
            result.AppendChar(c);
            continue;
        }
        result.AppendChar(c);
      }
      return result.ToText();
    }
    /// <summary>
    /// Codes outside the four known ones map to "".
    /// </summary>
    private string TypeToString(int type) {
      switch (type) {
        case TextType:
          return "text";
        case HtmlType:
          return "html";
        case XhtmlType:
          return "xhtml";
        case XmlType:
          return "application/xml";
        default:
          return "";
      }
    }
    /// <summary>
    /// Comparison ignores case. Any string other than html, xhtml or application/xml, including
    /// "text" and "", yields TextType.
    /// </summary>
    private int ParseType(string type) {
      if (StringUtil.EqualsIgnoreCase(type, "html")) {
        return HtmlType;
      }
      if (StringUtil.EqualsIgnoreCase(type, "xhtml")) {
        return XhtmlType;
      }
      if (StringUtil.EqualsIgnoreCase(type, "application/xml")) {
        return XmlType;
      }
      return TextType;
    }
    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares EntryNode, the feed node and the namespaces
    /// list with the original, and tree edits through either object affect both.
    /// </summary>
    public override object Clone() {
      return MemberwiseClone();
    }
  }
}
