/*
 * Keeps one entry as an element tree rooted at Element and reads and writes its fields through
 * short slash paths, where '@name' in a segment addresses an attribute. Every typed getter and
 * setter funnels into GetValueAt, SetValueAt or SetTypeAttribute, and each write sets NeedsRebuild
 * so that ToXml regenerates the markup instead of returning cachedXml. ToXml serialises through
 * WriteEntry, WriteElements and WriteContent, with EscapeText handling markup characters. LoadXml
 * replaces the tree from text and, when ParentIndex is set, swaps the new root into parentElement.
 * The int type fields hold the last type the caller set and are returned only when the tree has no
 * type attribute.
 */
namespace KerberosClient
{
    using System;
using IPWorks.KeyChecks;
    internal class Entry : MailEntity
    {
        public const string AtomNamespace = "http://www.w3.org/2005/Atom";
        /// <summary>
        /// Type codes shared by TypeToString and ParseType. An unknown code becomes an empty
        /// attribute value, and an unknown attribute string parses back as TextType.
        /// </summary>
        protected internal const int TextType = 0; // text
        protected internal const int HtmlType = 1; // html
        protected internal const int XhtmlType = 2; // xhtml
        protected internal const int ApplicationXmlType = 3; // xml
        /// <summary>
        /// Field paths: segments are split on '/', and an '@' after the first character of a
        /// segment splits it into an element name and an attribute name. For example,
        /// 'author/email' walks to author, then email, and uses its text, while 'link@href' walks
        /// to link and uses its href attribute.
        /// </summary>
        public const string AuthorEmail = "author/email";
        public const string AuthorName = "author/name";
        public const string AuthorUri = "author/uri";
        public const string CategoryLabel = "category@label";
        public const string CategoryScheme = "category@scheme";
        public const string CategoryTerm = "category@term";
        public const string Content = "content";
        public const string ContentType = "content@type";
        public const string ContributorEmail = "contributor/email";
        public const string ContributorName = "contributor/name";
        public const string ContributorUri = "contributor/uri";
        public const string Copyright = "copyright";
        public const string Created = "created";
        public const string Id = "id";
        public const string Issued = "issued";
        public const string LinkHref = "link@href";
        public const string LinkHreflang = "link@hreflang";
        public const string LinkLength = "link@length";
        public const string LinkRel = "link@rel";
        public const string LinkTitle = "link@title";
        public const string LinkType = "link@type";
        public const string Modified = "modified";
        public const string Published = "published";
        public const string Rights = "rights";
        public const string RightsType = "rights@type";
        public const string Source = "source";
        public const string Summary = "summary";
        public const string SummaryType = "summary@type";
        public const string Title = "title";
        public const string TitleType = "title@type";
        public const string Updated = "updated";
        /// <summary>
        /// Fallback type codes. The type setters store them, and the type getters return them only
        /// when the matching element has no type attribute. They start at 0, which is TextType.
        /// </summary>
        private int contentTypeValue;
        private int rightsTypeValue;
        private int summaryTypeValue;
        private int titleTypeValue;
        /// <summary>
        /// Root that every path starts from. The constructor makes an empty 'entry' element when
        /// none is given, and LoadXml replaces it.
        /// </summary>
        protected internal XmlErrorElement Element;
        /// <summary>
        /// Enclosing element, if any. LoadXml writes the parsed root into it at ParentIndex, and
        /// WriteEntry uses null to choose between an XML declaration and a tab indent.
        /// </summary>
        private XmlErrorElement parentElement;

        public Entry(string title)
            : this(title, "", "") {
        }

        public Entry(string title, string content)
            : this(title, content, "") {
        }

        /// <summary>
        /// Each setter runs against the fresh empty tree. An empty argument takes SetValueAt's
        /// removal branch, so no element is created for it. A null argument throws at value.Length.
        /// SetTitle and SetContent also add type="text", because the stored codes are still 0.
        /// </summary>
        public Entry(string title, string content, string linkHref)
            : this(null, null, -1, "") {
            SetTitle(title);
            SetContent(content);
            SetLinkHref(linkHref);
        }

        public Entry()
            : this(null, null, -1, "") {
        }

        /// <summary>
        /// Position of this entry among parentElement's children. The value -1 makes LoadXml leave
        /// the parent untouched.
        /// </summary>
        public int ParentIndex = -1;
        /// <summary>
        /// True while cachedXml may be stale. Every change to the tree sets it, and ToXml and
        /// LoadXml clear it.
        /// </summary>
        public bool NeedsRebuild = true;
        private string cachedXml = "";
        /// <summary>
        /// Declarations that WriteEntry puts on the entry start tag. SetNamespaceDeclarations
        /// replaces the list reference; it does not append.
        /// </summary>
        private ObjectList namespaceDeclarations = new ObjectList();

        /// <summary>
        /// A null element becomes a new empty 'entry' element under parent. Non-empty xml is taken
        /// as the current markup, so NeedsRebuild starts false and ToXml returns that text
        /// unchanged until a setter runs.
        /// </summary>
        public Entry(XmlErrorElement element, XmlErrorElement parent, int parentIndex, string xml) {
            if (element == null) {
                element = new XmlErrorElement(parent, "", "entry", "", "entry", new ObjectList(), new ObjectList(), -1, -1);
            }
            Element = element;
            parentElement = parent;
            ParentIndex = parentIndex;
            if (xml.Length > 0) {
                NeedsRebuild = false;
            }
            cachedXml = xml;
        }

        public XmlErrorElement GetElement() {
            return Element;
        }

        public XmlErrorElement GetParentElement() {
            return parentElement;
        }

        public void SetParentElement(XmlErrorElement parent) {
            parentElement = parent;
        }

        public void SetNamespaceDeclarations(ObjectList declarations) {
            namespaceDeclarations = declarations;
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name, ignoring any prefix. The first match wins,
        /// and null means there is no attribute of that name.
        /// </summary>
        protected internal HtmlAttribute FindAttribute(ObjectList attributes, string name) {
            for (int i = 0; i < attributes.Count; i++) {
                if (((HtmlAttribute) attributes[i]).GetName().Equals(name)) {
                    return (HtmlAttribute) attributes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Expects a one-level path with '@', such as 'title@type', where the part before '@' names
        /// a direct child of Element. Returns -1 when the child or the attribute is missing, so
        /// callers can fall back to their stored code. Otherwise ParseType maps the value; for
        /// example, 'XHTML' gives 2.
        /// </summary>
        public int GetAttributeType(string path) {
            XmlErrorElement element = Element;
            string attributeName = "";
            attributeName = TextUtil.SubstringFrom(path, path.IndexOf("@") + 1);
            path = TextUtil.SubstringBetween(path, 0, path.IndexOf("@"));
            element = element.GetChild(path);
            if (element == null || FindAttribute(element.Attributes, attributeName) == null) {
                return -1;
            } else {
                return ParseType(FindAttribute(element.Attributes, attributeName).GetValue());
            }
        }

        /// <summary>
        /// Walks one GetChild per segment from Element and returns an empty string as soon as a
        /// step finds nothing, so a missing value and an empty one look the same. The attribute
        /// name comes from whichever segment holds '@', but it is read only on the last element
        /// reached. For example, 'category@term' gives the term attribute of the category child.
        /// </summary>
        public virtual string GetValueAt(string path) {
            string[] parts = TextUtil.Split(path, "/");
            XmlErrorElement element = Element;
            string attributeName = "";
            for (int i = 0; i < parts.Length; i++) {
                string part = parts[i];
                // An '@' at index 0 is not a separator, so such a segment is looked up whole as an
                // element name.
                if (part.IndexOf("@") > 0) {
                    attributeName = TextUtil.SubstringFrom(part, part.IndexOf("@") + 1);
                    part = TextUtil.SubstringBetween(part, 0, part.IndexOf("@"));
                }
                element = element.GetChild(part);
                if (element == null) {
                    return "";
                }
            }
            if (attributeName.Length > 0) {
                if (FindAttribute(element.Attributes, attributeName) == null) {
                    return "";
                } else {
                    return FindAttribute(element.Attributes, attributeName).GetValue();
                }
            }
            return element.GetText();
        }

        public string GetAuthorEmail() {
            return GetValueAt(AuthorEmail);
        }

        public string GetAuthorName() {
            return GetValueAt(AuthorName);
        }

        public string GetAuthorUri() {
            return GetValueAt(AuthorUri);
        }

        public string GetCategoryLabel() {
            return GetValueAt(CategoryLabel);
        }

        public string GetCategoryScheme() {
            return GetValueAt(CategoryScheme);
        }

        public virtual string GetCategoryTerm() {
            return GetValueAt(CategoryTerm);
        }

        public string GetContent() {
            return GetValueAt(Content);
        }

        /// <summary>
        /// An attribute on the tree wins over the stored code. For example, after LoadXml with
        /// content type="html", this returns 1 even if SetContentType(0) ran earlier.
        /// </summary>
        public int GetContentType() {
            int type = GetAttributeType(ContentType);
            if (type != -1) {
                return type;
            } else {
                return contentTypeValue;
            }
        }

        public string GetContributorEmail() {
            return GetValueAt(ContributorEmail);
        }

        public string GetContributorName() {
            return GetValueAt(ContributorName);
        }

        public string GetContributorUri() {
            return GetValueAt(ContributorUri);
        }

        public string GetCopyright() {
            return GetValueAt(Copyright);
        }

        public string GetCreated() {
            return GetValueAt(Created);
        }

        public virtual string GetId() {
            return GetValueAt(Id);
        }

        public string GetIssued() {
            return GetValueAt(Issued);
        }

        public string GetLinkHref() {
            return GetValueAt(LinkHref);
        }

        public string GetLinkHreflang() {
            return GetValueAt(LinkHreflang);
        }

        public string GetLinkLength() {
            return GetValueAt(LinkLength);
        }

        public string GetLinkRel() {
            return GetValueAt(LinkRel);
        }

        public string GetLinkTitle() {
            return GetValueAt(LinkTitle);
        }

        public string GetLinkType() {
            return GetValueAt(LinkType);
        }

        public string GetModified() {
            return GetValueAt(Modified);
        }

        public string GetPublished() {
            return GetValueAt(Published);
        }

        public string GetRights() {
            return GetValueAt(Rights);
        }

        public int GetRightsType() {
            int type = GetAttributeType(RightsType);
            if (type != -1) {
                return type;
            }
            return rightsTypeValue;
        }

        public string GetSource() {
            return GetValueAt(Source);
        }

        public string GetSummary() {
            return GetValueAt(Summary);
        }

        public int GetSummaryType() {
            int type = GetAttributeType(SummaryType);
            if (type != -1) {
                return type;
            } else {
                return summaryTypeValue;
            }
        }

        public virtual string GetTitle() {
            return GetValueAt(Title);
        }

        public int GetTitleType() {
            int type = GetAttributeType(TitleType);
            if (type != -1) {
                return type;
            } else {
                return titleTypeValue;
            }
        }

        public string GetUpdated() {
            return GetValueAt(Updated);
        }

        public void SetAuthorEmail(string value) {
            SetValueAt(AuthorEmail, value);
        }

        public void SetAuthorName(string value) {
            SetValueAt(AuthorName, value);
        }

        public void SetAuthorUri(string value) {
            SetValueAt(AuthorUri, value);
        }

        public void SetCategoryLabel(string value) {
            SetValueAt(CategoryLabel, value);
        }

        public void SetCategoryScheme(string value) {
            SetValueAt(CategoryScheme, value);
        }

        public void SetCategoryTerm(string value) {
            SetValueAt(CategoryTerm, value);
        }

        /// <summary>
        /// The value is written first, so the content element exists when the type attribute is
        /// applied. The type is read back through GetContentType, which keeps any type already on
        /// the tree. An empty value removes the text and then removes the content element by name,
        /// so no bare type attribute is left behind.
        /// </summary>
        public void SetContent(string value) {
            SetValueAt(Content, value);
            SetTypeAttribute(ContentType, GetContentType(), value.Length == 0);
        }

        /// <summary>
        /// Stores the code as the fallback and writes it onto an existing content element. With no
        /// content element the tree is not changed, and a later SetContent picks up the stored
        /// code.
        /// </summary>
        public void SetContentType(int type) {
            contentTypeValue = type;
        SetTypeAttribute(ContentType, type, false);
        }

        public void SetContributorEmail(string value) {
            SetValueAt(ContributorEmail, value);
        }

        public void SetContributorName(string value) {
            SetValueAt(ContributorName, value);
        }

        public void SetContributorUri(string value) {
            SetValueAt(ContributorUri, value);
        }

        public void SetCopyright(string value) {
            SetValueAt(Copyright, value);
        }

        public void SetCreated(string value) {
            SetValueAt(Created, value);
        }

        public void SetId(string value) {
            SetValueAt(Id, value);
        }

        public void SetIssued(string value) {
            SetValueAt(Issued, value);
        }

        public void SetLinkHref(string value) {
            SetValueAt(LinkHref, value);
        }

        public void SetLinkHreflang(string value) {
            SetValueAt(LinkHreflang, value);
        }

        public void SetLinkLength(string value) {
            SetValueAt(LinkLength, value);
        }

        public void SetLinkRel(string value) {
            SetValueAt(LinkRel, value);
        }

        public void SetLinkTitle(string value) {
            SetValueAt(LinkTitle, value);
        }

        public void SetLinkType(string value) {
            SetValueAt(LinkType, value);
        }

        public void SetModified(string value) {
            SetValueAt(Modified, value);
        }

        public void SetPublished(string value) {
            SetValueAt(Published, value);
        }

        public void SetRights(string value) {
            SetValueAt(Rights, value);
            SetTypeAttribute(RightsType, GetRightsType(), value.Length == 0);
        }

        public void SetRightsType(int type) {
            rightsTypeValue = type;
        SetTypeAttribute(RightsType, type, false);
        }

        public void SetSource(string value) {
            SetValueAt(Source, value);
        }

        public void SetSummary(string value) {
            SetValueAt(Summary, value);
            SetTypeAttribute(SummaryType, GetSummaryType(), value.Length == 0);
        }

        public void SetSummaryType(int type) {
            summaryTypeValue = type;
        SetTypeAttribute(SummaryType, type, false);
        }

        public void SetTitle(string value) {
            SetValueAt(Title, value);
            SetTypeAttribute(TitleType, GetTitleType(), value.Length == 0);
        }

        public void SetTitleType(int type) {
            titleTypeValue = type;
        SetTypeAttribute(TitleType, type, false);
        }

        public void SetUpdated(string value) {
            SetValueAt(Updated, value);
        }

        /// <summary>
        /// Splits a path such as 'summary@type' into the child 'summary' and the attribute 'type',
        /// both looked up directly under Element. With removeElement true, the child is removed by
        /// name first. When no such child remains, the method returns without setting NeedsRebuild.
        /// Otherwise the attribute is created or overwritten with TypeToString(type), so an unknown
        /// code writes an empty value.
        /// </summary>
        private void SetTypeAttribute(string path, int type, bool removeElement) {
            XmlErrorElement element = Element;
            string attributeName = "";
            attributeName = TextUtil.SubstringFrom(path, path.IndexOf("@") + 1);
            path = TextUtil.SubstringBetween(path, 0, path.IndexOf("@"));
            if (removeElement) {
                Element.RemoveChildByName(path);
            }
            if (element.GetChild(path) != null) {
                element = element.GetChild(path);
            }
            else {
                return;
            }
            HtmlAttribute attribute = null;
            attribute = FindAttribute(element.Attributes, attributeName);
            if (attribute == null) {
                attribute = new HtmlAttribute(attributeName, "", "", TypeToString(type));
                element.Attributes.Add(attribute);
            }
            else {
                attribute.Value = TypeToString(type);
            }
            NeedsRebuild = true;
        }

        /// <summary>
        /// An empty value goes to RemoveValue instead of being stored as empty text. Otherwise each
        /// missing segment is created in the Atom namespace and appended, so 'author/email' on an
        /// empty entry builds author and then email beneath it. Attribute paths set or add the
        /// attribute on the last element, and other paths replace its text. Every branch sets
        /// NeedsRebuild.
        /// </summary>
        public virtual void SetValueAt(string path, string value) {
            if (value.Length == 0) {
                RemoveValue(path);
                return;
            }
            string[] parts = TextUtil.Split(path, "/");
            XmlErrorElement element = Element;
            string attributeName = "";
            for (int i = 0; i < parts.Length; i++) {
                string part = parts[i];
                if (part.IndexOf("@") > 0) {
                    attributeName = TextUtil.SubstringFrom(part, part.IndexOf("@") + 1);
                    part = TextUtil.SubstringBetween(part, 0, part.IndexOf("@"));
                }
                if (element.GetChild(part) != null) {
                    element = element.GetChild(part);
                }
                else {
                    XmlErrorElement child = new XmlErrorElement();
                    child.Initialize("", part, AtomNamespace);
                    element.AddChild(child);
                    element = element.GetChild(part);
                }
            }
            if (attributeName.Length > 0) {
                HtmlAttribute attribute = null;
                attribute = FindAttribute(element.Attributes, attributeName);
                if (attribute == null) {
                    attribute = new HtmlAttribute(attributeName, "", "", value);
                    element.Attributes.Add(attribute);
                    NeedsRebuild = true;
                    return;
                }
                attribute.Value = value;
                NeedsRebuild = true;
                return;
            }
            else {
                element.SetText(value);
                NeedsRebuild = true;
                return;
            }
        }

        /// <summary>
        /// Does nothing when a segment is missing, or when the path names an attribute that is not
        /// there. After removing the attribute it climbs up once per segment and deletes each
        /// element that has no children and either no attributes or only 'type' attributes. For
        /// 'author/email', email is removed. Author is removed too when email was its only child
        /// and it carries only type attributes. The climb never goes past Element, because it runs
        /// once per segment.
        /// </summary>
        private void RemoveValue(string path) {
            string[] parts = TextUtil.Split(path, "/");
            XmlErrorElement element = Element;
            string attributeName = "";
            for (int i = 0; i < parts.Length; i++) {
                string part = parts[i];
                if (part.IndexOf("@") > 0) {
                    attributeName = TextUtil.SubstringFrom(part, part.IndexOf("@") + 1);
                    part = TextUtil.SubstringBetween(part, 0, part.IndexOf("@"));
                }
                if (element.GetChild(part) != null) {
                    element = element.GetChild(part);
                }
                else {
                    return;
                }
            }
            if (attributeName.Length > 0) {
                HtmlAttribute attribute = null;
                attribute = FindAttribute(element.Attributes, attributeName);
                if (attribute == null) {
                    return;
                }
                element.Attributes.Remove(attribute);
            }
            for (int level = parts.Length - 1; level >= 0; level--) {
                // Element text is not checked, so a node is removed along with any text it holds.
                if (element.GetChildCount() == 0 && element.Attributes.Count == 0 || ((element.GetChildCount() == 0) && (element.Attributes.Count > 0) && (HasOnlyTypeAttributes(element.Attributes)))) {
                    XmlErrorElement emptyElement = element;
                    element = element.GetParent();
                    element.RemoveChild(emptyElement);
                }
                else {
                    break;
                }
            }
            // Also reached when the climb stops early, because removing the attribute alone
            // already changes the markup.
            NeedsRebuild = true;
        }

        /// <summary>
        /// True when every attribute is named exactly 'type', and also for an empty list.
        /// </summary>
        private bool HasOnlyTypeAttributes(ObjectList attributes) {
            bool onlyType = true;
            for (int i = 0; i < attributes.Count; i++) {
                if (!((HtmlAttribute) attributes[i]).GetName().Equals("type")) {
                    onlyType = false;
                }
            }
            return onlyType;
        }

        /// <summary>
        /// An entry whose root has no children serialises to an empty string, whatever is cached.
        /// Otherwise the cache is reused only when NeedsRebuild is false and the cache is
        /// non-empty; a rebuild writes through WriteEntry into a new ByteBuffer.
        /// </summary>
        public virtual string ToXml() {
            if (Element == null || Element.GetChildCount() == 0) {
                return "";
            }
            if (NeedsRebuild || cachedXml == null || cachedXml.Length <= 0) {
                ByteBuffer output = new ByteBuffer();
                WriteEntry(output);
                cachedXml = output.GetText();
            }
            NeedsRebuild = false;
            return cachedXml;
        }

        /// <summary>
        /// Parses with the Atom namespace as the default. The parsed root replaces Element and,
        /// when ParentIndex is at least 0, the child slot in parentElement, so the enclosing tree
        /// sees the new entry. The input text becomes the cache, so the next ToXml returns it
        /// verbatim. The stored type codes and namespaceDeclarations are kept.
        /// </summary>
        public virtual void LoadXml(string xml) {
            HtmlParser parser = new HtmlParser(this, new Object());
            parser.SetDefaultNamespace(AtomNamespace);
            parser.Parse(xml, true, false);
            if (ParentIndex > -1) {
                parentElement.ReplaceChildAt(parser.RootElement, ParentIndex);
            }
            Element = parser.RootElement;
            cachedXml = xml;
            NeedsRebuild = false;
        }

        /// <summary>
        /// An entry with no parentElement starts with an XML declaration and sits at column zero. A
        /// nested entry gets one tab so it lines up inside the enclosing output. Each line starts
        /// with CRLF, and children are indented one tab deeper.
        /// </summary>
        public void WriteEntry(ByteBuffer output) {
            string indent = "";
            if (parentElement == null) {
                output.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            }
            else {
                indent = "\t";
            }
            output.AppendText(("\r\n" + indent + "<entry"));
            // A declaration whose prefix is exactly 'xmlns' is written as a plain default xmlns
            // attribute, and any other prefix p becomes xmlns:p. Attributes held on Element itself
            // are not written on this tag.
            for (int i = 0; i < namespaceDeclarations.Count; i++) {
                NamespaceDecl declaration = (NamespaceDecl) namespaceDeclarations[i];
                output.AppendText(" xmlns");
                if (!declaration.GetPrefix().Equals("xmlns")) {
                    output.AppendText(":");
                    output.AppendText(declaration.GetPrefix());
                }
                output.AppendText("=\"");
                output.AppendText(declaration.GetUri());
                output.AppendText("\"");
            }
            output.AppendText(">");
            WriteElements(Element, output, indent + "\t");
            output.AppendText(("\r\n" + indent + "</entry>"));
        }

        /// <summary>
        /// The same layout as the feed writer, without the entry filter. Attribute values are
        /// escaped, an element with children loses its text, and empty elements are
        /// self-closed.
        /// </summary>
        private void WriteElements(XmlErrorElement parent, ByteBuffer output, string indent) {
            for (int i = 0; i < parent.GetChildCount(); i++) {
                XmlErrorElement child = parent.GetChildAt(i);
                output.AppendText(("\r\n" + indent + "<" + child.GetTagName()));
                for (int j = 0; j < child.Attributes.Count; j++) {
                    HtmlAttribute attribute = (HtmlAttribute) child.Attributes[j];
                    // A prefixed attribute is written as prefix:name.
                    string attributeName = attribute.GetPrefix().Length > 0 ? attribute.GetPrefix() + ":" + attribute.GetName() : attribute.GetName();
                    output.AppendText((" " + attributeName + "=\"" + EscapeText(attribute.GetValue(), true) + "\""));
                }
                if (child.GetChildCount() == 0 && child.GetText().Length == 0) {
                    output.AppendText("/>");
                }
                else {
                    output.AppendText(">");
                    // The closing tag goes on its own indented line after children. A text-only
                    // element closes right after its text on the same line.
                    if (child.GetChildCount() > 0) {
                        WriteElements(child, output, indent + "\t");
                        output.AppendText(("\r\n" + indent + "</" + child.GetTagName() + ">"));
                    }
                    else if (child.GetText().Length > 0) {
                        WriteContent(child, output);
                        output.AppendText(("</" + child.GetTagName() + ">"));
                    }
                }
            }
        }

        /// <summary>
        /// Picks the output form from the element's own 'type' attribute. With no type attribute,
        /// or with 'text', 'html' or any unrecognised value, markup characters are escaped, so HTML
        /// content appears as entities. For 'xhtml' the text is written raw and wrapped in an XHTML
        /// div unless 'div' occurs before the first '&gt;'. For example, '&lt;p&gt;x&lt;/p&gt;' is
        /// wrapped, while '&lt;div&gt;x&lt;/div&gt;' is left as is. 'application/xml' is written
        /// raw.
        /// </summary>
        private void WriteContent(XmlErrorElement element, ByteBuffer output)
        {
            if (FindAttribute(element.Attributes, "type") == null)
            {
                output.AppendText(EscapeText(element.GetText(), false));
                return;
            }
            string typeName = FindAttribute(element.Attributes, "type").GetValue();
            switch (ParseType(typeName)) {
                case 0:
                    output.AppendText(EscapeText(element.GetText(), false));
                    break;
                case 1:
                    output.AppendText(EscapeText(element.GetText(), false));
                    break;
                case 2:
                    {
                        string text = element.GetText();
                        if (text.IndexOf("div") < 0 || text.IndexOf(">") < text.IndexOf("div")) {
                            text = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + text + "</div>";
                        }
                        output.AppendText(text);
                        break;
                    }
                default:
                    output.AppendText(element.GetText());
                    break;
            }
        }

        /// <summary>
        /// Replaces &lt;, &gt; and &amp; with entities. A double quote becomes &amp;quot; only when
        /// escapeQuotes is true, which WriteElements passes for attribute values. Apostrophes and
        /// all other characters pass through.
        /// </summary>
        private static string EscapeText(string text, bool escapeQuotes)
        {
            TextBuffer buffer = new TextBuffer();
            for (int i = 0; i < text.Length; i++) {
                char c = text[i];
                switch (c) {
                    case '<':
                        buffer.Append("&lt;");
                        break;
                    case '>':
                        buffer.Append("&gt;");
                        break;
                    case '&':
                        buffer.Append("&amp;");
                        break;
                    case '"':
                        if (escapeQuotes) {
                            buffer.Append("&quot;");
                        }
                        else {
                            buffer.AppendChar(c);
                        }
                        break;
                    default:
                        buffer.AppendChar(c);
                        break;
                }
            }
            return buffer.GetText();
        }

        /// <summary>
        /// Inverse of ParseType for the four known codes. Any other code, including -1, gives an
        /// empty string.
        /// </summary>
        private string TypeToString(int type) {
            switch (type) {
                case TextType:
                    return "text";
                case HtmlType:
                    return "html";
                case XhtmlType:
                    return "xhtml";
                case ApplicationXmlType:
                    return "application/xml";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Matching is case-insensitive. 'text', an empty string and any unrecognised value all map
        /// to TextType.
        /// </summary>
        private int ParseType(string typeName) {
            if (TextUtil.EqualsIgnoreCase(typeName, "html")) {
                return HtmlType;
            }
            if (TextUtil.EqualsIgnoreCase(typeName, "xhtml")) {
                return XhtmlType;
            }
            if (TextUtil.EqualsIgnoreCase(typeName, "application/xml")) {
                return ApplicationXmlType;
            }
            return TextType;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares Element, parentElement and
        /// namespaceDeclarations with the original, and edits through either one change the same
        /// tree.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
