/*
 * Keeps feed-level fields as an element tree rooted at feedElement and reads and writes them
 * through slash paths with '@' for attributes. Getters go through GetValueAt. Setters go through
 * SetValueAt, SetTypeAttribute and RemoveValue, and the type getters prefer a type attribute on
 * the tree over the stored int codes. SetValueAt also accepts indexed segments such as 'link[2]'
 * through FindOrCreateChild. WriteTo serialises the children of feedElement in two passes, so
 * every non-entry element is written before any entry element, whatever their order in the tree.
 */
namespace KerberosClient
{
    using System;
    using IPWorks.KeyChecks;
    internal class Feed : MailEntity
    {
        /// <summary>
        /// Tag that WriteElements compares case-insensitively to separate entries from feed fields.
        /// </summary>
        private const string EntryElementName = "entry";
        /// <summary>
        /// Only three codes exist here, so ParseType maps 'application/xml', like any unrecognised
        /// string, to TextType.
        /// </summary>
        private const int TextType = 0; // text
        private const int HtmlType = 1; // html
        private const int XhtmlType = 2; // xhtml
        public const string AuthorEmail = "author/email";
        public const string AuthorName = "author/name";
        public const string AuthorUri = "author/uri";
        public const string CategoryLabel = "category@label";
        public const string CategoryScheme = "category@scheme";
        public const string CategoryTerm = "category@term";
        public const string ContentType = "content@type";
        public const string ContributorEmail = "contributor/email";
        public const string ContributorName = "contributor/name";
        public const string ContributorUri = "contributor/uri";
        public const string Generator = "generator";
        public const string Icon = "icon";
        public const string Id = "id";
        public const string LinkHref = "link@href";
        public const string LinkHreflang = "link@hreflang";
        public const string LinkLength = "link@length";
        public const string LinkRel = "link@rel";
        public const string LinkTitle = "link@title";
        public const string LinkType = "link@type";
        public const string Logo = "logo";
        public const string Rights = "rights";
        public const string RightsType = "rights@type";
        public const string Subtitle = "subtitle";
        public const string SubtitleType = "subtitle@type";
        public const string Title = "title";
        public const string TitleType = "title@type";
        public const string Updated = "updated";
        /// <summary>
        /// Fallback type codes, returned only when the matching element has no type attribute. They
        /// start at 0, which is TextType.
        /// </summary>
        private int contentTypeValue;
        private int rightsTypeValue;
        private int subtitleTypeValue;
        private int titleTypeValue;
        /// <summary>
        /// Root of the feed tree. The constructor creates an empty one named 'feed', and
        /// SetFeedElement replaces it by reference.
        /// </summary>
        private XmlErrorElement feedElement;

        public bool Dirty;

        public Feed() {
            feedElement = new XmlErrorElement();
            feedElement.SetName("feed");
        }

        public void SetFeedElement(XmlErrorElement element) {
            feedElement = element;
        }

        public XmlErrorElement GetFeedElement() {
            return feedElement;
        }

        /// <summary>
        /// Exact, case-sensitive match on the name, ignoring the prefix. The first match wins, and
        /// null means absent.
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
        /// Looks up a direct child of feedElement named before '@' and reads the attribute named
        /// after it. Returns -1 when either is missing, so the type getters fall back to their
        /// stored codes.
        /// </summary>
        private int GetAttributeType(string path) {
            XmlErrorElement element = feedElement;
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

        protected internal string GetValueAt(string path) {
            string[] parts = TextUtil.Split(path, "/");
            XmlErrorElement element = feedElement;
            string attributeName = "";
            for (int i = 0; i < parts.Length; i++) {
                string part = parts[i];
                int atIndex = part.IndexOf("@");
                if (atIndex > 0) {
                    // Checks the single character just before the first '@'.
                    if (TextUtil.SubstringBetween(part, atIndex - 1, atIndex).Equals("[")) {
                        if (part.IndexOf("@", (atIndex + 1)) > atIndex) {
                            atIndex = part.IndexOf("@", (atIndex + 1));
                            attributeName = TextUtil.SubstringFrom(part, atIndex + 1);
                            part = TextUtil.SubstringBetween(part, 0, atIndex);
                            ElementPath elementPath = new ElementPath(part, "/");
                            if (elementPath.IsValid() && element != null) {
                                element = element.SelectElement(elementPath, false);
                            }
                        }
                    }
                    else {
                        attributeName = TextUtil.SubstringFrom(part, atIndex + 1);
                        part = TextUtil.SubstringBetween(part, 0, atIndex);
                        element = element.GetChild(part);
                    }
                }
                else {
                    element = element.GetChild(part);
                }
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

        public string GetCategoryTerm() {
            return GetValueAt(CategoryTerm);
        }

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

        public string GetGenerator() {
            return GetValueAt(Generator);
        }

        public string GetIcon() {
            return GetValueAt(Icon);
        }

        public string GetId() {
            return GetValueAt(Id);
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

        public string GetLogo() {
            return GetValueAt(Logo);
        }

        public string GetRights() {
            return GetValueAt(Rights);
        }

        public int GetRightsType() {
            int type = GetAttributeType(RightsType);
            if (type != -1) {
                return type;
            } else {
                return rightsTypeValue;
            }
        }

        public string GetSubtitle() {
            return GetValueAt(Subtitle);
        }

        public int GetSubtitleType() {
            int type = GetAttributeType(SubtitleType);
            if (type != -1) {
                return type;
            } else {
                return subtitleTypeValue;
            }
        }

        public string GetTitle() {
            return GetValueAt(Title);
        }

        public int GetTitleType() {
            int type = GetAttributeType(TitleType);
            if (type != -1)
                return type;
            return titleTypeValue;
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
        /// No content setter exists here, so this affects only a 'content' child that is already in
        /// the tree, such as one in a tree passed to SetFeedElement.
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

        public void SetGenerator(string value) {
            SetValueAt(Generator, value);
        }

        public void SetIcon(string value) {
            SetValueAt(Icon, value);
        }

        public void SetId(string value) {
            SetValueAt(Id, value);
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

        public void SetLogo(string value) {
            SetValueAt(Logo, value);
        }

        /// <summary>
        /// An empty value goes through RemoveValue, which keeps an element that still has a type
        /// attribute. In that case SetTypeAttribute's removeElement step is what drops the rights
        /// element.
        /// </summary>
        public void SetRights(string value) {
            SetValueAt(Rights, value);
            SetTypeAttribute(RightsType, GetRightsType(), value.Length == 0);
        }

        public void SetRightsType(int type) {
            rightsTypeValue = type;
        SetTypeAttribute(RightsType, type, false);
        }

        /// <summary>
        /// The value is set before the type, so a new subtitle element already exists when its type
        /// attribute is written.
        /// </summary>
        public void SetSubtitle(string value) {
            SetValueAt(Subtitle, value);
            SetTypeAttribute(SubtitleType, GetSubtitleType(), value.Length == 0);
        }

        public void SetSubtitleType(int type) {
            subtitleTypeValue = type;
        SetTypeAttribute(SubtitleType, type, false);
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
        /// Unlike SetValueAt, this never creates the element; with no matching direct child it
        /// returns without change. Otherwise the attribute is added or overwritten with
        /// TypeToString(type), which writes an empty string for codes outside 0 to 2.
        /// </summary>
        private void SetTypeAttribute(string path, int type, bool removeElement) {
            XmlErrorElement element = feedElement;
            string attributeName = "";
            attributeName = TextUtil.SubstringFrom(path, path.IndexOf("@") + 1);
            path = TextUtil.SubstringBetween(path, 0, path.IndexOf("@"));
            if (removeElement && feedElement.GetChild(path) != null) {
                feedElement.RemoveChildByName(path);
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
        }

        /// <summary>
        /// Builds the path under feedElement, creating missing elements as it goes, then sets the
        /// attribute or the text on the last element. Indexed segments go through
        /// FindOrCreateChild, which may append several siblings. Plain segments fall back to a new
        /// child in the Atom namespace when GetChild finds none. An empty value removes instead.
        /// </summary>
        public void SetValueAt(string path, string value) {
            if (value.Length == 0) {
                RemoveValue(path);
                return;
            }
            string[] parts = TextUtil.Split(path, "/");
            XmlErrorElement element = feedElement;
            string attributeName = "";
            for (int i = 0; i < parts.Length; i++) {
                string part = parts[i];
                if (part.IndexOf("@") > 0) {
                    attributeName = TextUtil.SubstringFrom(part, part.IndexOf("@") + 1);
                    part = TextUtil.SubstringBetween(part, 0, part.IndexOf("@"));
                }
                // For an indexed name, the first call already appends any missing siblings, and
                // the second call repeats the lookup to fetch the element.
                if (FindOrCreateChild(part, element) != null) {
                    element = FindOrCreateChild(part, element);
                }
                else {
                    XmlErrorElement child = new XmlErrorElement();
                    child.Initialize("", part, "http://www.w3.org/2005/Atom");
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
                    return;
                }
                attribute.Value = value;
                return;
            }
            else {
                element.SetText(value);
                return;
            }
        }

        /// <summary>
        /// Walks the path without creating anything, and a missing segment or attribute ends it
        /// silently. The climb removes only elements with no children and no attributes, so an
        /// element that still has a type attribute survives with its text. This differs from
        /// Entry.RemoveValue, which ignores type attributes.
        /// </summary>
        private void RemoveValue(string path) {
            string[] parts = TextUtil.Split(path, "/");
            XmlErrorElement element = feedElement;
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
                if (element.GetChildCount() == 0 && element.Attributes.Count == 0) {
                    XmlErrorElement emptyElement = element;
                    element = element.GetParent();
                    element.RemoveChild(emptyElement);
                }
                else {
                    break;
                }
            }
        }

        /// <summary>
        /// 'name[n]' picks the n-th child called name, counting from 1. For example, 'link[3]' with
        /// one existing link appends two new link elements with an empty namespace and returns the
        /// last one. With n of 0 or less nothing is created and null is returned. The index is read
        /// up to the last character, and Int32.Parse throws on a non-numeric index. Without a
        /// bracket this is a plain GetChild that may return null.
        /// </summary>
        private XmlErrorElement FindOrCreateChild(string name, XmlErrorElement parent) {
            if (name.IndexOf("[") > -1) {
                string elementName = TextUtil.SubstringBetween(name, 0, name.IndexOf("["));
                int position = 1;
                int index = Int32.Parse(TextUtil.SubstringBetween(name, name.IndexOf("[") + 1, name.Length - 1));
                bool found = false;
                for (int i = 0; i < parent.GetChildCount(); i++) {
                    XmlErrorElement child = parent.GetChildAt(i);
                    if (child.HasName(elementName)) {
                        if (position == index) {
                            found = true;
                            parent = child;
                            break;
                        }
                        position++;
                    }
                }
                if (!found) {
                    XmlErrorElement created = null;
                    for (; position <= index; position++) {
                        created = new XmlErrorElement();
                        created.Initialize("", elementName, "");
                        parent.AddChild(created);
                    }
                    parent = created;
                }
            }
            else {
                parent = parent.GetChild(name);
            }
            return parent;
        }

        /// <summary>
        /// The first pass writes every direct child except entries, and the second pass writes only
        /// the entries. No feed start or end tag is written by this method.
        /// </summary>
        public void WriteTo(ByteBuffer output) {
            WriteElements(feedElement, output, "\t", false);
		    WriteElements(feedElement, output, "\t", true);
        }

        private void WriteElements(XmlErrorElement parent, ByteBuffer output, string indent, bool entriesOnly) {
            for (int i = 0; i < parent.GetChildCount(); i++) {
                XmlErrorElement child = parent.GetChildAt(i);
                // First test: the non-entry pass skips top-level entries, and nested elements
                // always pass.
                if (parent != feedElement || entriesOnly || !TextUtil.EqualsIgnoreCase(EntryElementName, child.GetTagName())) {
                    // Second test: the entry pass keeps only top-level entries. The bitwise &
                    // evaluates both bool operands and gives the same result as && here.
                    if (!((parent == feedElement) & entriesOnly) || TextUtil.EqualsIgnoreCase(EntryElementName, child.GetTagName())) {
                        output.AppendText(("\r\n" + indent + "<" + child.GetTagName()));
                        for (int j = 0; j < child.Attributes.Count; j++) {
                            HtmlAttribute attribute = (HtmlAttribute) child.Attributes[j];
                            string attributeName = attribute.GetPrefix().Length > 0 ? attribute.GetPrefix() + ":" + attribute.GetName() : attribute.GetName();
                            output.AppendText((" " + attributeName + "=\"" + EscapeText(attribute.GetValue(), true) + "\""));
                        }
                        if (child.GetChildCount() == 0 && child.GetText().Length == 0) {
                            output.AppendText("/>");
                        }
                        else {
                            output.AppendText(">");
                            if (child.GetChildCount() > 0) {
                                // entriesOnly is passed down, but both tests compare the parent
                                // against feedElement, so the flag has no effect below the top
                                // level.
                                WriteElements(child, output, indent + "\t", entriesOnly);
                                output.AppendText(("\r\n" + indent + "</" + child.GetTagName() + ">"));
                            }
                            else if (child.GetText().Length > 0) {
                                WriteContent(child, output);
                                output.AppendText(("</" + child.GetTagName() + ">"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the element's own type attribute changes how its text is written. Without a type
        /// attribute the text is written escaped.
        /// </summary>
        private void WriteContent(XmlErrorElement element, ByteBuffer output)
	    {
		    if (FindAttribute(element.Attributes, "type") == null)
		    {
			    output.AppendText(EscapeText(element.GetText(), false));
			    return;
		    }
		    string typeName = FindAttribute(element.Attributes, "type").GetValue();
		    int type = ParseType(typeName);
		    // 'html' is escaped like 'text', so HTML markup appears as entities in the output.
		    if (type != 0)
			    if (type != 1)
			    {
				    if (type == 2)
				    {
					    string text = element.GetText();
					    // xhtml text is left unwrapped only when it contains 'div' and its first
					    // '>' does not come before that 'div'. Text with no '>' at all is wrapped.
					    if (text.IndexOf("div") < 0 || text.IndexOf(">") < text.IndexOf("div"))
					    {
						    text = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + text + "</div>";
					    }
					    output.AppendText(text);
				    }
				    else
				    {
					    output.AppendText(element.GetText());
				    }
			    }
			    else// html
			    {
			    output.AppendText(EscapeText(element.GetText(), false));
		    }
		    else// text
		    {
			    output.AppendText(EscapeText(element.GetText(), false));
		    }
	    }

        /// <summary>
        /// Escapes &lt;, &gt; and &amp;. Double quotes are escaped only when escapeQuotes is true,
        /// which is passed for attribute values and not for element text.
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
        /// Maps codes 0 to 2 to their names, and any other code, including -1, to an empty string.
        /// </summary>
        private string TypeToString(int type) {
            switch (type) {
                case TextType:
                    return "text";
                case HtmlType:
                    return "html";
                case XhtmlType:
                    return "xhtml";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Case-insensitive. Anything other than 'html' or 'xhtml' maps to TextType.
        /// </summary>
        private int ParseType(string typeName) {
            if (TextUtil.EqualsIgnoreCase(typeName, "html")) {
                return HtmlType;
            }
            if (TextUtil.EqualsIgnoreCase(typeName, "xhtml")) {
                return XhtmlType;
            }
            return TextType;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares feedElement with the original,
        /// and edits through either one change the same tree.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
