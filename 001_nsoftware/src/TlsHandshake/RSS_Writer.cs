/*
 * Models an RSS channel and its items as trees of FeedElement nodes, each an ObjectList of child
 * elements with a name, text and attribute list, and writes them back as XML text. The typed
 * getters and setters pass a key to GetValue or SetValue. A key like "category@domain" names a
 * child element and one of its attributes, and SetValue creates a missing child. Parsed elements
 * come from a DocumentLoader through InitializeFrom, and output goes through WriteTo: start tag,
 * escaped text, children written recursively, then end tag. Children named "image/..." or
 * "textInput/..." are skipped there; WriteImage and WriteTextInput write their values as grouped
 * blocks. RssItem keeps the XML text it was built from and rebuilds it only after a change sets
 * IsDirty.
 */
using Common;
using System;
using System.Globalization;

namespace TlsHandshake {
    /// <summary>
    /// Element named "channel". Each property is a child element addressed by one of the keys below
    /// and is created the first time it is set.
    /// </summary>
    internal class RssChannel : FeedElement {
        private const string CategoryKey = "category";
        /// <summary>
        /// The part after '@' is an attribute name. This key reads the "domain" attribute of the
        /// "category" child, and gives null rather than "" when the category exists without that
        /// attribute.
        /// </summary>
        private const string CategoryDomainKey = "category@domain";
        private const string CopyrightKey = "copyright";
        private const string DescriptionKey = "description";
        private const string DocsKey = "docs";
        private const string GeneratorKey = "generator";
        /// <summary>
        /// Keys with '/' are stored as single child names. InitializeFrom produces them for
        /// children of a parsed image or textinput element, and the normal child pass skips them on
        /// output.
        /// </summary>
        private const string ImageDescriptionKey = "image/description";
        private const string ImageHeightKey = "image/height";
        private const string ImageLinkKey = "image/link";
        private const string ImageTitleKey = "image/title";
        private const string ImageUrlKey = "image/url";
        private const string ImageWidthKey = "image/width";
        private const string LanguageKey = "language";
        private const string LastBuildDateKey = "lastBuildDate";
        private const string LinkKey = "link";
        private const string ManagingEditorKey = "managingEditor";
        private const string PubDateKey = "pubDate";
        private const string SkipDaysKey = "skipDays";
        private const string SkipHoursKey = "skipHours";
        private const string TextInputDescriptionKey = "textInput/description";
        private const string TextInputLinkKey = "textInput/link";
        private const string TextInputNameKey = "textInput/name";
        private const string TextInputTitleKey = "textInput/title";
        private const string TitleKey = "title";
        private const string TtlKey = "ttl";
        private const string WebMasterKey = "webMaster";

        public RssChannel()
            : this("", "")
        {
        }

        /// <summary>
        /// Reset runs first because it clears all children and attributes. Title and description
        /// are then added after the default generator and docs children.
        /// </summary>
        public RssChannel(string title, string description)
            : base("channel", "")
        {
            Reset();
            IsDirty = true;
            SetTitle(title);
            SetDescription(description);
        }

        /// <summary>
        /// base.Reset empties the child list, so the generator and docs defaults are put back on
        /// each reset and are the only children afterwards.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            SetGenerator("IPWorks Version 8.0 RSS Component");
            SetDocs("http://backend.userland.com/rss2");
        }

        public string GetCategory()
        {
            return GetValue(CategoryKey);
        }

        public string GetCategoryDomain()
        {
            return GetValue(CategoryDomainKey);
        }

        public string GetCopyright()
        {
            return GetValue(CopyrightKey);
        }

        public string GetDescription()
        {
            return GetValue(DescriptionKey);
        }

        public string GetDocs()
        {
            return GetValue(DocsKey);
        }

        public string GetGenerator()
        {
            return GetValue(GeneratorKey);
        }

        public string GetImageDescription()
        {
            return GetValue(ImageDescriptionKey);
        }

        public string GetImageHeight()
        {
            return GetValue(ImageHeightKey);
        }

        public string GetImageLink()
        {
            return GetValue(ImageLinkKey);
        }

        public string GetImageTitle()
        {
            return GetValue(ImageTitleKey);
        }

        public string GetImageUrl()
        {
            return GetValue(ImageUrlKey);
        }

        public string GetImageWidth()
        {
            return GetValue(ImageWidthKey);
        }

        public string GetLanguage()
        {
            return GetValue(LanguageKey);
        }

        public string GetLastBuildDate()
        {
            return GetValue(LastBuildDateKey);
        }

        public string GetLink()
        {
            return GetValue(LinkKey);
        }

        public string GetManagingEditor()
        {
            return GetValue(ManagingEditorKey);
        }

        public string GetPubDate()
        {
            return GetValue(PubDateKey);
        }

        public string GetSkipDays()
        {
            return GetValue(SkipDaysKey);
        }

        public string GetSkipHours()
        {
            return GetValue(SkipHoursKey);
        }

        public string GetTextInputDescription()
        {
            return GetValue(TextInputDescriptionKey);
        }

        public string GetTextInputLink()
        {
            return GetValue(TextInputLinkKey);
        }

        public string GetTextInputName()
        {
            return GetValue(TextInputNameKey);
        }

        public string GetTextInputTitle()
        {
            return GetValue(TextInputTitleKey);
        }

        public string GetTitle()
        {
            return GetValue(TitleKey);
        }

        public string GetTtl()
        {
            return GetValue(TtlKey);
        }

        public string GetWebMaster()
        {
            return GetValue(WebMasterKey);
        }

        public void SetCategory(string value)
        {
            SetValue(CategoryKey, value);
        }

        public void SetCategoryDomain(string value)
        {
            SetValue(CategoryDomainKey, value);
        }

        public void SetCopyright(string value)
        {
            SetValue(CopyrightKey, value);
        }

        public void SetDescription(string value)
        {
            SetValue(DescriptionKey, value);
        }

        public void SetDocs(string value)
        {
            SetValue(DocsKey, value);
        }

        public void SetGenerator(string value)
        {
            SetValue(GeneratorKey, value);
        }

        public void SetImageDescription(string value)
        {
            SetValue(ImageDescriptionKey, value);
        }

        public void SetImageHeight(string value)
        {
            SetValue(ImageHeightKey, value);
        }

        public void SetImageLink(string value)
        {
            SetValue(ImageLinkKey, value);
        }

        public void SetImageTitle(string value)
        {
            SetValue(ImageTitleKey, value);
        }

        public void SetImageUrl(string value)
        {
            SetValue(ImageUrlKey, value);
        }

        public void SetImageWidth(string value)
        {
            SetValue(ImageWidthKey, value);
        }

        public void SetLanguage(string value)
        {
            SetValue(LanguageKey, value);
        }

        public void SetLastBuildDate(string value)
        {
            SetValue(LastBuildDateKey, value);
        }

        public void SetLink(string value)
        {
            SetValue(LinkKey, value);
        }

        public void SetManagingEditor(string value)
        {
            SetValue(ManagingEditorKey, value);
        }

        public void SetPubDate(string value)
        {
            SetValue(PubDateKey, value);
        }

        public void SetSkipDays(string value)
        {
            SetValue(SkipDaysKey, value);
        }

        public void SetSkipHours(string value)
        {
            SetValue(SkipHoursKey, value);
        }

        public void SetTextInputDescription(string value)
        {
            SetValue(TextInputDescriptionKey, value);
        }

        public void SetTextInputLink(string value)
        {
            SetValue(TextInputLinkKey, value);
        }

        public void SetTextInputName(string value)
        {
            SetValue(TextInputNameKey, value);
        }

        public void SetTextInputTitle(string value)
        {
            SetValue(TextInputTitleKey, value);
        }

        public void SetTitle(string value)
        {
            SetValue(TitleKey, value);
        }

        public void SetTtl(string value)
        {
            SetValue(TtlKey, value);
        }

        public void SetWebMaster(string value)
        {
            SetValue(WebMasterKey, value);
        }

        public void WriteImage(TextBuilder sb)
        {
            // Nothing is written unless title, url and link are all non-empty. A missing element
            // reads as "", so the Length checks are safe. Values are escaped like element text
            // (EscapeText).
            if (GetImageTitle().Length == 0 || GetImageUrl().Length == 0 || GetImageLink().Length == 0) {
                return;
            }
            sb.AppendString("<image>\r\n<title>" + EscapeText(GetImageTitle()) + "</title>\r\n");
            sb.AppendString("<url>" + EscapeText(GetImageUrl()) + "</url>\r\n");
            sb.AppendString("<link>" + EscapeText(GetImageLink()) + "</link>\r\n");
            if (GetImageDescription().Length > 0) {
                sb.AppendString("<description>" + EscapeText(GetImageDescription()) + "</description>\r\n");
            }
            // Height and width are appended as stored, without EscapeText.
            if (GetImageHeight().Length > 0) {
                sb.AppendString("<height>" + GetImageHeight() + "</height>\r\n");
            }
            if (GetImageWidth().Length > 0) {
                sb.AppendString("<width>" + GetImageWidth() + "</width>\r\n");
            }
            sb.AppendString("</image>\r\n");
        }

        /// <summary>
        /// All four of description, link, name and title must be non-empty, or nothing is written.
        /// The block uses the lower-case "textinput" tag.
        /// </summary>
        public void WriteTextInput(TextBuilder sb)
        {
            if (GetTextInputDescription().Length == 0 || GetTextInputLink().Length == 0 || GetTextInputName().Length == 0 || GetTextInputTitle().Length == 0) {
                return;
            }
            sb.AppendString("<textinput>\r\n<description>" + EscapeText(GetTextInputDescription()) + "</description>\r\n");
            sb.AppendString("<link>" + EscapeText(GetTextInputLink()) + "</link>\r\n");
            sb.AppendString("<name>" + EscapeText(GetTextInputName()) + "</name>\r\n");
            sb.AppendString("<title>" + EscapeText(GetTextInputTitle()) + "</title>\r\n</textinput>\r\n");
        }

        // Same rule as element text: FormatCompact (0) escapes, any other mode writes verbatim.
        private string EscapeText(string value)
        {
            // In compact mode "A & B" becomes "A &amp; B"; in any other mode it is written
            // unchanged.
            return FormatMode == 0 ? EscapeXml(value, false) : value;
        }

        /// <summary>
        /// The new channel's constructor adds default children, so Clear removes them before
        /// copying. Only the child list is copied. Children that implement ICloneable are cloned;
        /// any other child is added by reference and shared with the original.
        /// </summary>
        public override object Clone3()
        {
            RssChannel rSS_Channel = new RssChannel();
            rSS_Channel.Clear();
            for (int i = 0; i < GetCount(); i++) {
                if (GetItem(i) is ICloneable) {
                    rSS_Channel.Add(((FeedElement)GetItem(i)).Clone());
                }
                else {
                    rSS_Channel.Add(GetItem(i));
                }
            }
            return rSS_Channel;
        }
    }

    /// <summary>
    /// Item element whose XML text is cached and rebuilt by GetXml only while IsDirty is set.
    /// </summary>
    internal class RssItem : FeedElement {
        public const string Title = "title";
        public const string Description = "description";
        public const string Link = "link";
        public const string Author = "author";
        public const string Comments = "comments";
        public const string PubDate = "pubDate";
        public const string Source = "source";
        public const string SourceUrl = "source@url";
        public const string Category = "category";
        public const string CategoryDomain = "category@domain";
        public const string Guid = "guid";
        public const string GuidIsPermaLink = "guid@isPermaLink";
        public const string EnclosureLength = "enclosure@length";
        public const string EnclosureType = "enclosure@type";
        public const string EnclosureUrl = "enclosure@url";
        /// <summary>
        /// Last known XML for this item: the raw parsed text, the string given to ParseXml, or the
        /// output of WriteTo.
        /// </summary>
        private string cachedXml = "";
        /// <summary>
        /// Raw markup that WriteChildren appends after the children, without escaping.
        /// </summary>
        private string extraXml = "";
        /// <summary>
        /// Remembered isPermaLink choice. It starts true and is written to the guid attribute only
        /// while a guid is set.
        /// </summary>
        private bool guidIsPermaLink = true;

        public RssItem()
            : this("", "", "")
        {
        }

        public RssItem(string title, string description)
            : this(title, description, "")
        {
        }

        public RssItem(string title, string description, string link)
            : base("item", "")
        {
            IsDirty = true;
            SetTitle(title);
            SetDescription(description);
            SetLink(link);
        }

        /// <summary>
        /// IsDirty stays false here, so GetXml returns this rebuilt text until a setter changes the
        /// item. The text is an item tag carrying one xmlns declaration per namespace on the node,
        /// wrapped around the node's raw inner text taken from the loader.
        /// </summary>
        internal RssItem(DocumentLoader loader, XmlNode node, bool includeChildren)
            : base(loader, node, includeChildren)
        {
            TextBuilder builder = new TextBuilder("<item");
            ObjectList namespaceList = node.namespaces;
            for (int i = 0; i < namespaceList.Count; i++) {
                XmlNamespace rssNamespace = (XmlNamespace)namespaceList[i];
                if (rssNamespace.GetPrefix().Length > 0) {
                    builder.AppendString(" xmlns:" + rssNamespace.GetPrefix() + "=\"" + rssNamespace.GetUri() + "\"");
                }
                else {
                    builder.AppendString(" xmlns=\"" + rssNamespace.GetUri() + "\"");
                }
            }
            builder.AppendString(">" + loader.SliceBuffer(node.nodeLevel, node.lineEnd) + "</item>");
            cachedXml = builder.ToText();
        }

        /// <summary>
        /// WriteTo clears IsDirty, so repeated calls reuse cachedXml until the next change.
        /// </summary>
        public string GetXml()
        {
            if (IsDirty) {
                TextBuilder sb = new TextBuilder();
                WriteTo(sb);
                cachedXml = sb.ToText();
            }
            return cachedXml;
        }

        /// <summary>
        /// Reset clears children and attributes, and the element name too since it is "item".
        /// extraXml and guidIsPermaLink are left as they are.
        /// </summary>
        public void ParseXml(string value)
        {
            Reset();
            // Empty input leaves an element with no children, and GetXml returns the given value.
            if (StringUtil.IsEmpty(value)) {
                cachedXml = value;
                IsDirty = false;
            }
            else {
                DocumentLoader tempParser = new DocumentLoader(this, new object());
                tempParser.WriteElement(value, true);

                XmlNode root = tempParser.RootNode;

                // The root contributes only its name, attributes and own text, because
                // includeChildren is false. Each direct child then becomes a FeedElement whose
                // text includes its own raw sub-elements.
                InitializeFrom(tempParser, root, false);
                for (XmlNode child = root.GetFirstChild(); child != null; child = child.GetNextSibling()) {
                    FeedElement xmlItem = new FeedElement(tempParser, child, true);
                    if (xmlItem != null) {
                        Add(xmlItem);
                    }
                }
                // The input string is kept as the cached XML rather than regenerated, so GetXml
                // returns it unchanged until a setter marks the item dirty.
                cachedXml = value;
                IsDirty = false;
            }
        }

        public string GetAuthor()
        {
            return GetValue(Author);
        }

        public string GetCategory()
        {
            return GetValue(Category);
        }

        public string GetCategoryDomain()
        {
            return GetValue(CategoryDomain);
        }

        public string GetComments()
        {
            return GetValue(Comments);
        }

        public string GetDescription()
        {
            return GetValue(Description);
        }

        public string GetEnclosureLength()
        {
            return GetValue(EnclosureLength);
        }

        public string GetEnclosureType()
        {
            return GetValue(EnclosureType);
        }

        public string GetEnclosureUrl()
        {
            return GetValue(EnclosureUrl);
        }

        public string GetGuid()
        {
            return GetValue(Guid);
        }

        /// <summary>
        /// A non-empty attribute value updates the remembered flag, and only the exact text "true"
        /// gives true, so "True" or "1" give false. With no attribute, GetValue returns null and
        /// the remembered flag is returned.
        /// </summary>
        public bool GetGuidIsPermaLink()
        {
            string permaLink = GetValue(GuidIsPermaLink);
            if (!string.IsNullOrEmpty(permaLink)) {
                guidIsPermaLink = permaLink.Equals("true");
            }
            return guidIsPermaLink;
        }

        public string GetLink()
        {
            return GetValue(Link);
        }

        public string GetPubDate()
        {
            return GetValue(PubDate);
        }

        public string GetSource()
        {
            return GetValue(Source);
        }

        public string GetSourceUrl()
        {
            return GetValue(SourceUrl);
        }

        public string GetTitle()
        {
            return GetValue(Title);
        }

        public void SetAuthor(string value)
        {
            SetValue(Author, value);
        }

        public void SetCategory(string value)
        {
            SetValue(Category, value);
        }

        public void SetCategoryDomain(string value)
        {
            SetValue(CategoryDomain, value);
        }

        public void SetComments(string value)
        {
            SetValue(Comments, value);
        }

        public void SetDescription(string value)
        {
            SetValue(Description, value);
        }

        public void SetEnclosureLength(string value)
        {
            SetValue(EnclosureLength, value);
        }

        public void SetEnclosureType(string value)
        {
            SetValue(EnclosureType, value);
        }

        public void SetEnclosureUrl(string value)
        {
            SetValue(EnclosureUrl, value);
        }

        /// <summary>
        /// The isPermaLink attribute follows the guid: it is cleared to "" when the guid is emptied
        /// and otherwise written from the remembered flag. Example: SetGuidIsPermaLink(false)
        /// before any guid only stores false, and a later SetGuid("abc") writes
        /// isPermaLink="false".
        /// </summary>
        public void SetGuid(string value)
        {
            SetValue(Guid, value);
            if (value.Length == 0) {
                SetValue(GuidIsPermaLink, "");
            }
            else {
                SetValue(GuidIsPermaLink, guidIsPermaLink ? "true" : "false");
            }
        }

        public void SetGuidIsPermaLink(bool value)
        {
            guidIsPermaLink = value;
            if (GetGuid().Length > 0) {
                SetValue(GuidIsPermaLink, value ? "true" : "false");
            }
        }

        public void SetLink(string value)
        {
            SetValue(Link, value);
        }

        public void SetPubDate(string value)
        {
            SetValue(PubDate, value);
        }

        public void SetSource(string value)
        {
            SetValue(Source, value);
        }

        public void SetSourceUrl(string value)
        {
            SetValue(SourceUrl, value);
        }

        public void SetTitle(string value)
        {
            SetValue(Title, value);
        }

        /// <summary>
        /// Marks the item dirty so the next GetXml includes the new markup.
        /// </summary>
        public void SetExtraXml(string value)
        {
            extraXml = value;
            IsDirty = true;
        }

        /// <summary>
        /// As in RssChannel, the constructor's default children are cleared first, then children
        /// are cloned or shared the same way, and extraXml is carried over.
        /// </summary>
        public override object Clone3()
        {
            RssItem item = new RssItem();
            item.Clear();
            for (int i = 0; i < GetCount(); i++) {
                if (GetItem(i) is ICloneable) {
                    item.Add(((FeedElement)GetItem(i)).Clone());
                }
                else {
                    item.Add(GetItem(i));
                }
            }
            item.SetExtraXml(extraXml);
            return item;
        }

        /// <summary>
        /// extraXml goes after the element's own text and children and before the end tag that
        /// WriteTo writes.
        /// </summary>
        public override void WriteChildren(TextBuilder sb)
        {
            base.WriteChildren(sb);
            if (extraXml.Length > 0) {
                sb.AppendString(extraXml + "\r\n");
            }
        }
    }

    /// <summary>
    /// This class is used to specify elements in both the RSS channel and RSS items lists.
    /// </summary>
    internal class FeedElement : ObjectList {
        /// <summary>
        /// Set by SetValue and the RssItem setters, cleared by WriteTo and Reset. SetValue marks
        /// the element it is called on, not the child it changes.
        /// </summary>
        internal bool IsDirty;
        public const int FormatCompact = 0;
        public const int FormatIndented = 1;
        /// <summary>
        /// FormatCompact (0) escapes element text on output; any other value writes it verbatim.
        /// WriteChildren copies the parent's mode to each child before writing it.
        /// </summary>
        public int FormatMode;
        private string elementName = "";
        private string elementText = "";
        internal ObjectList Attributes = new ObjectList();
        internal ObjectList Extensions = new ObjectList();

        /// <summary>
        /// Counts direct children whose name matches exactly and returns the count as text, e.g.
        /// "2" for two "category" children.
        /// </summary>
        public string CountChildrenNamed(string name)
        {
            int dictCnt = 0;
            for (int i = 0; i < GetCount(); i++) {
                if (GetChildAt(i).GetElementName().Equals(name)) {
                    dictCnt++;
                }
            }
            return dictCnt.ToString();
        }

        public FeedElement(string in_name, string inText)
        {
            elementName = in_name;
            elementText = inText;
        }

        public FeedElement(DocumentLoader loader, XmlNode node, bool includeChildren)
        {
            InitializeFrom(loader, node, includeChildren);
        }

        protected internal void InitializeFrom(DocumentLoader loader, XmlNode node, bool includeChildren)
        {
            // Children of "image" and "textinput" (any case) become "image/name" and
            // "textInput/name". This lines them up with RssChannel's keys.
            elementName = node.GetName5();

            XmlNode parent = node.GetParent();
            if (parent != null) {
                if (parent.GetName5().ToLower(CultureInfo.InvariantCulture) == "image") {
                    elementName = "image/" + elementName;
                }
                else if (parent.GetName5().ToLower(CultureInfo.InvariantCulture) == "textinput") {
                    elementName = "textInput/" + elementName;
                }
            }

            // The node's attribute list object is used directly, so SetAttribute later adds to
            // that same list.
            Attributes = node.attributes;

            XmlNode subNode = node;
            int capacity = 16;
            if (includeChildren) {
                capacity = subNode.lineStart - subNode.nodeIndex;
            }
            TextBuilder stringBuilder = new TextBuilder(capacity);
            stringBuilder.AppendString(subNode.GetContent());
            // With includeChildren, child elements do not become FeedElement objects. Their raw
            // text from the loader is appended after the node's own content, so the markup stays
            // inside elementText.
            if (includeChildren) {
                for (XmlNode subChild = subNode.GetFirstChild(); subChild != null; subChild = subChild.GetNextSibling()) {
                    stringBuilder.AppendString(loader.SliceBuffer(subChild.nodeLevel, subChild.lineEnd));
                }
            }
            elementText = stringBuilder.ToText();
        }

        /// <summary>
        /// Example: "enclosure@url" finds the "enclosure" child and returns its "url" attribute. A
        /// missing child gives "" and a missing attribute gives null. Tokens after a second '@' are
        /// ignored.
        /// </summary>
        public string GetValue(string path)
        {
            string[] tokens = StringUtil.Split(path, "@");

            FeedElement element = FindChild(tokens[0]);
            if (element == null) {
                return "";
            }
            else if (tokens.Length > 1) {
                return element.GetAttributeValue(tokens[1]);
            }
            else {
                return element.GetElementValue();
            }
        }

        /// <summary>
        /// A missing child is created with empty text and appended last, so new elements come after
        /// existing ones on output. IsDirty is set even when the value does not change.
        /// </summary>
        public void SetValue(string path, string value)
        {
            string[] tokens = StringUtil.Split(path, "@");

            FeedElement element = FindChild(tokens[0]);
            if (element == null) {
                element = new FeedElement(tokens[0], "");
                Add(element);
            }

            if (tokens.Length > 1) {
                element.SetAttribute(tokens[1], value);
            }
            else {
                element.SetElementValue(value);
            }

            IsDirty = true;
        }

        public string GetElementName()
        {
            return elementName;
        }

        public string GetElementValue()
        {
            return elementText;
        }

        public void SetElementValue(string out_text)
        {
            elementText = out_text;
        }

        /// <summary>
        /// Returns null, not "", when no attribute has this local name. Prefixes are not compared.
        /// </summary>
        public string GetAttributeValue(string in_attr)
        {
            AttributeEntry2 attr = FindAttribute(in_attr);
            if (attr == null) {
                return null;
            }
            else {
                return attr.Value;
            }
        }

        private AttributeEntry2 FindAttribute(string name)
        {
            for (int i = 0; i < Attributes.Count; i++) {
                if (((AttributeEntry2)Attributes[i]).GetLocalName().Equals(name)) {
                    return (AttributeEntry2)Attributes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the first attribute with this local name, or appends a new entry.
        /// </summary>
        public void SetAttribute(string attr_name, string attr_value)
        {
            AttributeEntry2 attr = FindAttribute(attr_name);
            if (attr == null) {
                Attributes.Add((attr = new AttributeEntry2()));
                attr.LocalName = attr_name;
            }
            attr.Value = attr_value;
        }

        public FeedElement GetChildAt(int index)
        {
            return (FeedElement)GetItem(index);
        }

        /// <summary>
        /// Children are checked in order. Each is returned on an exact name match. Otherwise a name
        /// ending in ']' that starts with the child's name counts as indexed, and the bracketed
        /// number is an offset from that child. Example: with children title, category, category,
        /// "category[1]" passes title, reaches the first category at index 1 and returns
        /// GetChildAt(1 + 1), the second category.
        /// </summary>
        public FeedElement FindChild(string in_name)
        {
            for (int i = 0; i < GetCount(); i++) {
                FeedElement item = GetChildAt(i);

                if (item.GetElementName().Equals(in_name)) {
                    return item;
                }
                else // check for indexed element...
                {
                    if (in_name.StartsWith(item.GetElementName(), System.StringComparison.Ordinal) && in_name.EndsWith("]", System.StringComparison.Ordinal)) {
                        return GetChildAt(i + int.Parse(StringUtil.Substring(in_name, in_name.IndexOf("[", System.StringComparison.Ordinal) + 1, in_name.Length - 1)));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Children named "image/..." or "textinput/..." (textinput compared case-insensitively)
        /// write nothing here. With text, "&gt;" is followed directly by the text on the same line.
        /// With only children, the tag ends in "&gt;\r\n". With neither, the element is
        /// self-closed.
        /// </summary>
        public void WriteStartTag(TextBuilder sb)
        {
            if (elementName.StartsWith("image/", System.StringComparison.Ordinal) || elementName.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal)) {
                return;
            }
            sb.AppendString("<" + elementName);
            WriteAttributes(sb);
            if (HasContent()) {
                sb.AppendString(elementText.Length > 0 ? ">" : ">\r\n");
            }
            else {
                sb.AppendString("/>\r\n");
            }
        }

        public bool HasContent()
        {
            return elementText.Length > 0 || GetCount() > 0;
        }

        /// <summary>
        /// Values are escaped with in_quotes true, so a '"' cannot end the attribute. A non-empty
        /// Prefix is written as "prefix:".
        /// </summary>
        public void WriteAttributes(TextBuilder sb)
        {
            for (int i = 0; i < Attributes.Count; i++) {
                AttributeEntry2 attr = (AttributeEntry2)Attributes[i];
                sb.AppendString(" ");
                if (attr.Prefix.Length > 0) {
                    sb.AppendString(attr.Prefix + ":");
                }
                sb.AppendString(attr.LocalName + "=\"" + EscapeXml(attr.Value, true) + "\"");
            }
        }

        /// <summary>
        /// The closing tag appears only when HasContent is true, matching the self-closed form
        /// WriteStartTag uses otherwise. The same skip rule keeps start and end tags paired.
        /// </summary>
        public void WriteEndTag(TextBuilder sb)
        {
            if (elementName.StartsWith("image/", System.StringComparison.Ordinal) || elementName.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal)) {
                return;
            }
            if (HasContent()) {
                sb.AppendString("</" + elementName + ">\r\n");
            }
        }

        /// <summary>
        /// Writes only the content, meaning own text plus children, without this element's own
        /// start and end tags.
        /// </summary>
        public string ToXmlString()
        {
            TextBuilder sb = new TextBuilder();
            WriteChildren(sb);
            return sb.ToText();
        }

        /// <summary>
        /// The skip also hides the text of "image/..." and "textInput/..." children. Own text is
        /// written before any child elements, whatever their order in the source.
        /// </summary>
        public virtual void WriteChildren(TextBuilder sb)
        {
            if (elementName.StartsWith("image/", System.StringComparison.Ordinal) || elementName.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", System.StringComparison.Ordinal)) {
                return;
            }
            if (HasContent()) {
                sb.AppendString(FormatMode == 0 ? EscapeXml(elementText, false) : elementText);

                for (int i = 0; i < GetCount(); i++) {
                    GetChildAt(i).SetFormatMode(FormatMode);
                    GetChildAt(i).WriteTo(sb);
                }
            }
        }

        public int GetFormatMode()
        {
            return FormatMode;
        }

        public void SetFormatMode(int mode)
        {
            FormatMode = mode;
        }

        /// <summary>
        /// Escapes only &lt;, &gt; and &amp;, plus '"' when in_quotes is true. Every other
        /// character, whitespace included, is copied. Example: a "b" &amp; c with in_quotes true
        /// gives a &amp;quot;b&amp;quot; &amp;amp; c.
        /// </summary>
        protected static string EscapeXml(string in_text, bool in_quotes)
        {
            TextBuilder builder = new TextBuilder();
            for (int i = 0; i < in_text.Length; i++) {
                char c = in_text[i];
                switch (c) {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                    builder.AppendChar(c);
                    break;
                case '<':
                    builder.AppendString("&lt;");
                    break;
                case '>':
                    builder.AppendString("&gt;");
                    break;
                case '&':
                    builder.AppendString("&amp;");
                    break;
                case '"':
                    if (in_quotes) {
                        builder.AppendString("&quot;");
                    }
                    else {
                        builder.AppendChar(c);
                    }
                    break;
                default:
                    builder.AppendChar(c);
                    break;
                }
            }
            return builder.ToText();
        }

        /// <summary>
        /// The start tag picks the self-closing or open form, and WriteEndTag applies the same
        /// HasContent test. IsDirty is cleared here for this element only; each child clears its
        /// own flag in its own WriteTo.
        /// </summary>
        public void WriteTo(TextBuilder sb)
        {
            WriteStartTag(sb);
            WriteChildren(sb);
            WriteEndTag(sb);
            IsDirty = false;
        }

        /// <summary>
        /// Only the name "item" is blanked, so a channel keeps "channel". Text, children,
        /// attributes and extensions are all emptied.
        /// </summary>
        public virtual void Reset()
        {
            Clear();
            Attributes.Clear();
            Extensions.Clear();

            if (elementName.Equals("item")) {
                elementName = "";
            }
            elementText = "";

            IsDirty = false;
        }

        /// <summary>
        /// Delegates to ObjectList.Clone3 and adds no copying of its own.
        /// </summary>
        public override object Clone3()
        {
            return base.Clone3();
        }
    }
}
