/*
 * Holds the feed-level metadata of an Atom feed in an ElementNode tree rooted at feedNode, using
 * the same "/" and "@" path scheme as the entry class. It adds two things: GetValue accepts a
 * bracketed selector before a second "@", and SetValue accepts 1-based indexed names such as
 * "link[2]" that create elements as needed. Typed getters and setters route through GetValue and
 * SetValue, and the text-construct setters also maintain a type attribute. WriteTo serializes the
 * children of feedNode in two passes, first everything except entry elements and then the entries,
 * so metadata precedes entries whatever the child order.
 */
using System;

namespace CertificateTools {
  internal class AtomFeed : CloneableBase {
    /// <summary>
    /// Child name, compared case-insensitively, that WriteElements uses to separate entries from
    /// feed metadata.
    /// </summary>
    private const string EntryElementName = "entry";
    /// <summary>
    /// Type codes; there is no separate code for application/xml, which ParseType here reads as
    /// text.
    /// </summary>
    private const int TextType = 0;
    private const int HtmlType = 1;
    private const int XhtmlType = 2;
    public const string AuthorEmailPath = "author/email";
    public const string AuthorNamePath = "author/name";
    public const string AuthorUriPath = "author/uri";
    public const string CategoryLabelPath = "category@label";
    public const string CategorySchemePath = "category@scheme";
    public const string CategoryTermPath = "category@term";
    public const string ContentTypePath = "content@type";
    public const string ContributorEmailPath = "contributor/email";
    public const string ContributorNamePath = "contributor/name";
    public const string ContributorUriPath = "contributor/uri";
    public const string GeneratorPath = "generator";
    public const string IconPath = "icon";
    public const string IdPath = "id";
    public const string LinkHrefPath = "link@href";
    public const string LinkHreflangPath = "link@hreflang";
    public const string LinkLengthPath = "link@length";
    public const string LinkRelPath = "link@rel";
    public const string LinkTitlePath = "link@title";
    public const string LinkTypePath = "link@type";
    public const string LogoPath = "logo";
    public const string RightsPath = "rights";
    public const string RightsTypePath = "rights@type";
    public const string SubtitlePath = "subtitle";
    public const string SubtitleTypePath = "subtitle@type";
    public const string TitlePath = "title";
    public const string TitleTypePath = "title@type";
    public const string UpdatedPath = "updated";
    /// <summary>
    /// Fallback type codes that the type getters use when the element has no type attribute. The
    /// type setters store them even when the target element does not exist yet.
    /// </summary>
    private int contentType;
    private int rightsType;
    private int subtitleType;
    private int titleType;
    /// <summary>
    /// Root whose children are the feed's metadata elements and any entry elements.
    /// </summary>
    private ElementNode feedNode;    
    public bool IsDirty;
    public AtomFeed() {
     feedNode = new ElementNode();
      feedNode.SetNamespaceUri("feed"); 
    }
    public void SetFeedNode(ElementNode node) {
      feedNode = node;
    }    
    public ElementNode GetFeedNode() {
      return feedNode;
    }    
    /// <summary>
    /// Returns the first attribute whose name equals name ordinally, or null.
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
    /// Returns the parsed code of the type attribute on the direct child named before "@", or -1
    /// when the child or attribute is missing.
    /// </summary>
    private int GetAttributeTypeCode(string path) {
      ElementNode node = feedNode;
      string attributeName = "";
      attributeName = StringUtil.SubstringFrom(path, path.IndexOf("@", StringComparison.Ordinal) + 1);
      path = StringUtil.SubstringRange(path, 0, path.IndexOf("@", StringComparison.Ordinal));
      node = node.FindChild(path);
      if (node == null || FindAttribute(node.Attributes, attributeName) == null) {
        return -1;
      }
      return ParseType(FindAttribute(node.Attributes, attributeName).GetValue());
    }
    protected internal string GetValue(string path) {
      string[] parts = StringUtil.Split(path, "/");
      ElementNode node = feedNode;
      string attributeName = "";
      for (int i = 0; i < parts.Length; i++) {
        string part = parts[i];
        int at = part.IndexOf("@", StringComparison.Ordinal);
        if (at > 0) {
          if (StringUtil.SubstringRange(part, at - 1, at).Equals("[")) {
            // Without a second "@" the part changes nothing: the current node stays where it was
            // and no attribute name is taken.
            if (part.IndexOf("@", at + 1, StringComparison.Ordinal) > at) {
              at = part.IndexOf("@", at + 1, StringComparison.Ordinal);
              attributeName = StringUtil.SubstringFrom(part, at + 1);
              part = StringUtil.SubstringRange(part, 0, at);
              FileEnumerator selector = new FileEnumerator(part, "/");
              if (selector.HasNext() && node != null) {
                node = node.SelectCompiledMode(selector, false);
              }
            }
          }
          else {
            // A plain "element@attribute" part: the element is found by name, and its attribute is
            // read after the loop.
            attributeName = StringUtil.SubstringFrom(part, at + 1);
            part = StringUtil.SubstringRange(part, 0, at);
            node = node.FindChild(part);
          }
        }
        else {
          node = node.FindChild(part);
        }
        if (node == null) {
          return "";
        }
      }
      // Returns the attribute value, "" when the attribute is absent, or the element text when no
      // attribute was named.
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
    public string GetCategoryTerm() {
      return GetValue(CategoryTermPath);
    }
    /// <summary>
    /// Each type getter prefers the attribute in the tree and falls back to the stored field.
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
    public string GetGenerator() {
      return GetValue(GeneratorPath);
    }
    public string GetIcon() {
      return GetValue(IconPath);
    }
    public string GetId() {
      return GetValue(IdPath);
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
    public string GetLogo() {
      return GetValue(LogoPath);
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
    public string GetSubtitle() {
      return GetValue(SubtitlePath);
    }
    public int GetSubtitleType() {
      int type = GetAttributeTypeCode(SubtitleTypePath);
      if (type != -1) {
        return type;
      }
      return subtitleType;
    }
    public string GetTitle() {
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
    public void SetContentType(int type) {
      contentType = type;
      SetTypeAttribute(ContentTypePath, type, false);
    }
    public void SetContributorEmail(string value) {
      SetValue(ContributorEmailPath, value);
    }
    public void SetContributorName(string value) {
      SetValue(ContributorNamePath, value);
    }
    public void SetContributorUri(string value) {
      SetValue(ContributorUriPath, value);
    }
    public void SetGenerator(string value) {
      SetValue(GeneratorPath, value);
    }
    public void SetIcon(string value) {
      SetValue(IconPath, value);
    }
    public void SetId(string value) {
      SetValue(IdPath, value);
    }
    public void SetLinkHref(string value) {
      SetValue(LinkHrefPath, value);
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
      SetValue(LinkTypePath, value);
    }
    public void SetLogo(string value) {
      SetValue(LogoPath, value);
    }
    /// <summary>
    /// Writes the text and then the type attribute. An empty value removes the element, and
    /// SetTypeAttribute then removes any remnant and finds nothing to tag.
    /// </summary>
    public void SetRights(string value) {
      SetValue(RightsPath, value);
      SetTypeAttribute(RightsTypePath, GetRightsType(), value.Length == 0);
    }
    public void SetRightsType(int type) {
      rightsType = type;
      SetTypeAttribute(RightsTypePath, type, false);
    }
    public void SetSubtitle(string value) {
      SetValue(SubtitlePath, value);
      SetTypeAttribute(SubtitleTypePath, GetSubtitleType(), value.Length == 0);
    }
    public void SetSubtitleType(int type) {
      subtitleType = type;
      SetTypeAttribute(SubtitleTypePath, type, false);
    }
    public void SetTitle(string value) {
      SetValue(TitlePath, value);
      SetTypeAttribute(TitleTypePath, GetTitleType(), value.Length == 0);
    }
    public void SetTitleType(int type) {
      titleType = type;
      SetTypeAttribute(TitleTypePath, type, false);
    }
    public void SetUpdated(string value) {
      SetValue(UpdatedPath, value);
    }
    /// <summary>
    /// Sets the type attribute on the direct child named before "@", adding the attribute when
    /// missing. When removeElement is true and the child exists, the child is removed first and the
    /// method returns with nothing to update. Codes other than 0, 1 and 2 are written as an empty
    /// value.
    /// </summary>
    private void SetTypeAttribute(string path, int type, bool removeElement) {
      ElementNode node = feedNode;
      string attributeName = "";
      attributeName = StringUtil.SubstringFrom(path, path.IndexOf("@", StringComparison.Ordinal) + 1);
      path = StringUtil.SubstringRange(path, 0, path.IndexOf("@", StringComparison.Ordinal));
      if (removeElement && feedNode.FindChild(path) != null) {
        feedNode.RemoveByPath(path);
      }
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
        return;
      }
      attribute.Value = TypeToString(type);
    }
    /// <summary>
    /// An empty value goes to RemoveValue instead of creating an empty element.
    /// </summary>
    public void SetValue(string path, string value) {
      if (value.Length == 0) {
        RemoveValue(path);
        return;
      }
      string[] parts = StringUtil.Split(path, "/");
      ElementNode node = feedNode;
      string attributeName = "";
      for (int i = 0; i < parts.Length; i++) {
        string part = parts[i];
        if (part.IndexOf("@", StringComparison.Ordinal) > 0) {
          attributeName = StringUtil.SubstringFrom(part, part.IndexOf("@", StringComparison.Ordinal) + 1);
          part = StringUtil.SubstringRange(part, 0, part.IndexOf("@", StringComparison.Ordinal));
        }
        // FindOrCreateChild resolves both plain and indexed parts and creates indexed elements
        // itself. A plain part that it cannot find is created here in the Atom namespace.
        if (FindOrCreateChild(part, node) != null) {
          node = FindOrCreateChild(part, node);
        }
        else {
          ElementNode child = new ElementNode();
          child.SetNameData("", part, "http://www.w3.org/2005/Atom");
          node.AppendChild(child);
          node = node.FindChild(part);
        }
      }
      // An existing attribute is overwritten and a missing one appended; when no attribute was
      // named, the element text is set instead.
      if (attributeName.Length > 0) {
        NativeXmlAttribute attribute = null;
        attribute = FindAttribute(node.Attributes, attributeName);
        if (attribute == null) {
          attribute = new NativeXmlAttribute(attributeName, "", "", value);
          node.Attributes.Add(attribute);
          return;
        }
        attribute.Value = value;
        return;
      }
      node.SetText(value);
      return;
    }
    /// <summary>
    /// Finds the target with FindChild at every step and returns quietly when anything is missing.
    /// After removing the attribute, if any, it climbs at most one level per path part and removes
    /// each element that has no children and no attributes. A lone type attribute keeps an element
    /// here. Example: SetRights("") on rights with type="html" leaves rights in place, and
    /// SetTypeAttribute then removes it.
    /// </summary>
    private void RemoveValue(string path) {
      string[] parts = StringUtil.Split(path, "/");
      ElementNode node = feedNode;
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
        if (node.GetChildCount() != 0 || node.Attributes.Count != 0) {
          break;
        }
        ElementNode emptyNode = node;
        node = node.GetParent();
        node.RemoveChild(emptyNode);
      }
    }
    /// <summary>
    /// Resolves one path part. "name[n]" finds the n-th matching child, counting from 1. When fewer
    /// exist, it appends new elements with an empty namespace until the n-th exists, and returns
    /// the last one. Example: with one entry child, "entry[3]" passes it at position 1, creates
    /// positions 2 and 3, and returns the third. For n below 1 nothing is created and null is
    /// returned. A plain name goes to FindChild and may give null. Int32.Parse throws
    /// FormatException when the bracket text is not a number.
    /// </summary>
    private ElementNode FindOrCreateChild(string name, ElementNode parent) {
      if (name.IndexOf("[", StringComparison.Ordinal) > -1) {
        string elementName = StringUtil.SubstringRange(name, 0, name.IndexOf("[", StringComparison.Ordinal));
        int position = 1;
        int wanted = Int32.Parse(StringUtil.SubstringRange(name, name.IndexOf("[", StringComparison.Ordinal) + 1, name.Length - 1));
        bool found = false;
        for (int i = 0; i < parent.GetChildCount(); i++) {
          ElementNode child = parent.GetChildAt(i);
          if (child.Matches(elementName)) {
            if (position == wanted) {
              found = true;
              parent = child;
              break;
            }
            position++;
          }
        }
        if (!found) {
          ElementNode created = null;
          for (; position <= wanted; position++) {
            created = new ElementNode();
            created.SetNameData("", elementName, "");
            parent.AppendChild(created);
          }
          parent = created;
        }
      }
      else {
        parent = parent.FindChild(name);
      }
      return parent;
    }
    /// <summary>
    /// Makes two passes over the same children, metadata first and then entry elements. No XML
    /// declaration or feed start tag is written here.
    /// </summary>
    public void WriteTo(ByteBuffer2 buffer) {
      WriteElements(feedNode, buffer, "\t", false);
      WriteElements(feedNode, buffer, "\t", true);
    }
    /// <summary>
    /// At the feed level, the first pass skips entry elements and the second pass writes only them.
    /// Below the feed level both tests pass and every child is written, with entries passed down
    /// unchanged. Output uses CRLF plus one tab per depth, escaped attribute values and
    /// self-closing empty elements, and text is written only for childless elements.
    /// </summary>
    private void WriteElements(ElementNode parent, ByteBuffer2 buffer, string indent, bool entries) {
      for (int i = 0; i < parent.GetChildCount(); i++) {
        ElementNode child = parent.GetChildAt(i);
        if (parent != feedNode || entries || !StringUtil.EqualsIgnoreCase(EntryElementName, child.GetName())) {
          if (!(((parent == feedNode) & entries)) || StringUtil.EqualsIgnoreCase(EntryElementName, child.GetName())) {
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
                WriteElements(child, buffer, indent + "\t", entries);
                buffer.Append("\r\n" + indent + "</" + child.GetName() + ">");
              }
              else if (child.GetText().Length > 0) {
                WriteContent(child, buffer);
                buffer.Append("</" + child.GetName() + ">");
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Without a type attribute, and for "text" and "html", the text is escaped, so html
    /// markup is emitted as escaped characters.
    /// </summary>
    private void WriteContent(ElementNode node, ByteBuffer2 buffer) {
      if (FindAttribute(node.Attributes, "type") == null) {
        buffer.Append(EscapeXml(node.GetText(), false));
        return;
      }
      string type = FindAttribute(node.Attributes, "type").GetValue();
      string text;
      switch (ParseType(type)) {
        case 0:
        case 1:
          buffer.Append(EscapeXml(node.GetText(), false));
          return;
        case 2:
          text = node.GetText();
          // Wraps the text in an XHTML div unless "div" appears with no ">" before its first
          // occurrence; text without any ">" is always wrapped.
          if (text.IndexOf("div", StringComparison.Ordinal) < 0 || text.IndexOf(">", StringComparison.Ordinal) < text.IndexOf("div", StringComparison.Ordinal)) {
            text = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + text + "</div>";
          }
          buffer.Append(text);
          return;
        default:
          buffer.Append(node.GetText());
          return;
      }
    }
    /// <summary>
    /// Escapes &lt;, &gt; and &amp;, and escapes double quotes only when escapeQuotes is set, as
    /// for attribute values.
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
          case '"':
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
    /// Codes other than 0, 1 and 2 become "", which ParseType reads back as 0.
    /// </summary>
    private string TypeToString(int type) {
      switch (type) {
        case 0:
          return "text";
        case 1:
          return "html";
        case 2:
          return "xhtml";
        default:
          return "";
      }
    }
    /// <summary>
    /// Comparison ignores case; anything other than html or xhtml, including application/xml and
    /// "", gives 0.
    /// </summary>
    private int ParseType(string type) {
      if (StringUtil.EqualsIgnoreCase(type, "html")) {
        return 1;
      }
      if (StringUtil.EqualsIgnoreCase(type, "xhtml")) {
        return 2;
      }
      return 0;
    }
    /// <summary>
    /// Shallow copy, so the clone shares feedNode and its tree with the original.
    /// </summary>
    public override object Clone() {
      return MemberwiseClone();
    }
  }
}
