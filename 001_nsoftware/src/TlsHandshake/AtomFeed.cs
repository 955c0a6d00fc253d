using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using Common;
using TlsHandshake;

namespace TlsHandshake
{
	/// <summary>
	/// Wraps one feed element tree. A path such as "author/name" selects a child element and
	/// "link@href" selects an attribute, and every read and write starts at root.
	/// </summary>
	internal class AtomFeed : CancellableBase
	{
		private const string EntryElementName = "entry";

		/// <summary>
		/// Type codes for text constructs. ParseTypeCode turns any value other than "html" or
		/// "xhtml" into TypeText, and TypeCodeToString turns any other number into an empty
		/// attribute value.
		/// </summary>
		private const int TypeText = 0, TypeHtml = 1, TypeXhtml = 2;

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


		//default type codes

		private int contentType, rightsType, subtitleType, titleType;


		private XmlNode root;

		public bool SubFlag;


		/// <summary>
		/// A new feed starts as an empty root named "feed". WriteTo emits only the root's children,
		/// never this element's own tags.
		/// </summary>
		public AtomFeed()
		{
			root = new XmlNode();
			root.SetLocalName("feed");
		}

		public void SetRoot(XmlNode node)
		{
			root = node;
		}

		public XmlNode GetRoot()
		{
			return root;
		}

		/// <summary>
		/// Compares local names exactly and case-sensitively, ignoring any prefix, and returns the
		/// first match or null.
		/// </summary>
		protected internal AttributeEntry2 FindAttribute(ObjectList attributes, string name)
		{
			for (int i = 0; i < attributes.Count; i++)
				if (((AttributeEntry2)attributes[i]).GetLocalName().Equals(name))
					return (AttributeEntry2)attributes[i];

			return null;
		}

		/// <summary>
		/// Only for "element@attribute" paths with a single element step. Returns -1 when the
		/// element or the attribute is absent, so callers can fall back to the code kept in the
		/// matching field.
		/// </summary>
		private int ReadTypeCode(string path)
		{
			XmlNode node = root;					// node is the current element, or an ancestor for the element
			string attributeName = "";					// attributeName is the attribute name, if applicable

			attributeName = StringUtil.SubstringFrom(path, path.IndexOf("@", StringComparison.Ordinal) + 1);
			path = StringUtil.SubstringRange(path, 0, path.IndexOf("@", StringComparison.Ordinal));

			node = node.FindChildByName(path);

			if (node == null || FindAttribute(node.attributes, attributeName) == null)
			{
				return -1;
			}
			return ParseTypeCode(FindAttribute(node.attributes, attributeName).GetValue());
		}//default string to int code convenience function


		/// <summary>
		/// Returns "" both when a step or attribute is absent and when it is present but empty, so
		/// callers cannot tell the two apart. The attribute is read from the element reached by the
		/// last step.
		/// </summary>
		protected internal string ReadPathText(string path)
		{
			string[] parts = StringUtil.Split(path, "/");		// break up XPath into array of element names (or element name + attribute)
			XmlNode node = root;					// node is the node (element) currently being processed - initialized to the root but may change later
			string attributeName = "";					// attributeName is the attribute name, if applicable

			for (int i = 0; i < parts.Length; i++)			//loop for each element in the XPath
			{
				string part = parts[i];
				int atIndex = part.IndexOf("@", StringComparison.Ordinal);
				// The test is atIndex > 0, so an '@' at the very start of a part stays in the
				// element name.
				if (atIndex > 0)			//see if there is an attribute in this element part
				{
					// see if this is an express index "a[2]"
					if (StringUtil.SubstringRange(part, atIndex - 1, atIndex).Equals("["))
					{
						if (part.IndexOf("@", atIndex + 1, StringComparison.Ordinal) > atIndex)
						{
							// this is the case for "a[2]@href"
							atIndex = part.IndexOf("@", atIndex + 1, StringComparison.Ordinal);
							attributeName = StringUtil.SubstringFrom(part, atIndex + 1);
							part = StringUtil.SubstringRange(part, 0, atIndex);
							DottedNameTokenizer tokenizer = new DottedNameTokenizer(part, "/");
							if (tokenizer.IsValid() && node != null)
							{
								node = node.SelectMatching(tokenizer, false);
							}
						}
					}
					else
					{
						attributeName = StringUtil.SubstringFrom(part, atIndex + 1);
						part = StringUtil.SubstringRange(part, 0, atIndex);
						node = node.FindChildByName(part);			//node is the node (element) currently being processed
					}
				}
				else
				{
					node = node.FindChildByName(part);			//node is the node (element) currently being processed
				}
				// One absent step ends the walk, and deeper steps are not tried.
				if (node == null)		//if requesting a non-existent element
				{
					return "";
				}
			}

			if (attributeName.Length > 0)	//if an attribute was specified
			{
				if (FindAttribute(node.attributes, attributeName) == null)		//if requesting a non-existent attribute
				{
					return "";
				}
				return FindAttribute(node.attributes, attributeName).GetValue();			//return attribute data
			}
			return node.GetContent(); //element text
		}

		public string ReadAuthorEmail()
		{
			return ReadPathText(AuthorEmailPath);
		}//author/email convenience function

		public string ReadAuthorName()
		{
			return ReadPathText(AuthorNamePath);
		}//author/name convenience function

		public string ReadAuthorUri()
		{
			return ReadPathText(AuthorUriPath);
		}//author/uri convenience function

		public string ReadCategoryLabel()
		{
			return ReadPathText(CategoryLabelPath);
		}//category@label convenience function

		public string ReadCategoryScheme()
		{
			return ReadPathText(CategorySchemePath);
		}//category@scheme convenience function

		public string ReadCategoryTerm()
		{
			return ReadPathText(CategoryTermPath);
		}//category@term convenience function

		/// <summary>
		/// With no type attribute in the tree, this returns the code last passed to SetContentType,
		/// which is 0 (text) before any call.
		/// </summary>
		public int ReadContentType()
		{
			int code = ReadTypeCode(ContentTypePath);
			if (code != -1)
			{
				return code;
			}
			return contentType;
		}//content@type convenience function

		public string ReadContributorEmail()
		{
			return ReadPathText(ContributorEmailPath);
		}//contributor/email convenience function

		public string ReadContributorName()
		{
			return ReadPathText(ContributorNamePath);
		}//contributor/name convenience function

		public string ReadContributorUri()
		{
			return ReadPathText(ContributorUriPath);
		}//contributor/uri convenience function

		public string ReadGenerator()
		{
			return ReadPathText(GeneratorPath);
		}//generator convenience function

		public string ReadIcon()
		{
			return ReadPathText(IconPath);
		}//icon convenience function

		public string ReadId()
		{
			return ReadPathText(IdPath);
		}//id convenience function

		public string ReadLinkHref()
		{
			return ReadPathText(LinkHrefPath);
		}//link@href convenience function

		public string ReadLinkHreflang()
		{
			return ReadPathText(LinkHreflangPath);
		}//link@hreflang convenience function

		public string ReadLinkLength()
		{
			return ReadPathText(LinkLengthPath);
		}//link@length convenience function

		public string ReadLinkRel()
		{
			return ReadPathText(LinkRelPath);
		}//link@rel convenience function

		public string ReadLinkTitle()
		{
			return ReadPathText(LinkTitlePath);
		}//link@title convenience function

		public string ReadLinkType()
		{
			return ReadPathText(LinkTypePath);
		}//link@type convenience function

		public string ReadLogo()
		{
			return ReadPathText(LogoPath);
		}//logo convenience function

		public string ReadRights()
		{
			return ReadPathText(RightsPath);
		}//rights convenience function

		public int ReadRightsType()
		{
			int code = ReadTypeCode(RightsTypePath);
			if (code != -1)
			{
				return code;
			}
			return rightsType;
		}//rights@type convenience function

		public string ReadSubtitle()
		{
			return ReadPathText(SubtitlePath);
		}//subtitle convenience function

		public int ReadSubtitleType()
		{
			int code = ReadTypeCode(SubtitleTypePath);
			if (code != -1)
			{
				return code;
			}
			return subtitleType;
		}//subtitle@type convenience function

		public string ReadTitle()
		{
			return ReadPathText(TitlePath);
		}//title convenience function

		public int ReadTitleType()
		{
			int code = ReadTypeCode(TitleTypePath);
			if (code != -1)
			{
				return code;
			}
			return titleType;
		}//title@type convenience function

		public string ReadUpdated()
		{
			return ReadPathText(UpdatedPath);
		}//updated convenience function

		public void SetAuthorEmail(string value)
		{
			SetPathText(AuthorEmailPath, value);
		}//author/email convenience function

		public void SetAuthorName(string value)
		{
			SetPathText(AuthorNamePath, value);
		}//author/name convenience function

		public void SetAuthorUri(string value)
		{
			SetPathText(AuthorUriPath, value);
		}//author/uri convenience function

		public void SetCategoryLabel(string value)
		{
			SetPathText(CategoryLabelPath, value);
		}//category@label convenience function

		public void SetCategoryScheme(string value)
		{
			SetPathText(CategorySchemePath, value);
		}//category@scheme convenience function

		public void SetCategoryTerm(string value)
		{
			SetPathText(CategoryTermPath, value);
		}//category@term convenience function

		public void SetContentType(int value)
		{
			contentType = value;
			SetTypeCode(ContentTypePath, value, false);
		}//content@type convenience function

		public void SetContributorEmail(string value)
		{
			SetPathText(ContributorEmailPath, value);
		}//contributor/email convenience function

		public void SetContributorName(string value)
		{
			SetPathText(ContributorNamePath, value);
		}//contributor/name convenience function

		public void SetContributorUri(string value)
		{
			SetPathText(ContributorUriPath, value);
		}//contributor/uri convenience function

		public void SetGenerator(string value)
		{
			SetPathText(GeneratorPath, value);
		}//generator convenience function

		public void SetIcon(string value)
		{
			SetPathText(IconPath, value);
		}//icon convenience function

		public void SetId(string value)
		{
			SetPathText(IdPath, value);
		}//id convenience function

		public void SetLinkHref(string value)
		{
			SetPathText(LinkHrefPath, value);
		}//link@href convenience function

		public void SetLinkHreflang(string value)
		{
			SetPathText(LinkHreflangPath, value);
		}//link@hreflang convenience function

		public void SetLinkLength(string value)
		{
			SetPathText(LinkLengthPath, value);
		}//link@length convenience function

		public void SetLinkRel(string value)
		{
			SetPathText(LinkRelPath, value);
		}//link@rel convenience function

		public void SetLinkTitle(string value)
		{
			SetPathText(LinkTitlePath, value);
		}//link@title convenience function

		public void SetLinkType(string value)
		{
			SetPathText(LinkTypePath, value);
		}//link@type convenience function

		public void SetLogo(string value)
		{
			SetPathText(LogoPath, value);
		}//logo convenience function

		/// <summary>
		/// The text is written first so the rights element exists when SetTypeCode looks for it.
		/// ReadRightsType runs before that call, so an existing attribute is kept and otherwise the
		/// stored code is used: on a fresh feed, SetRights("x") yields &lt;rights
		/// type="text"&gt;x&lt;/rights&gt;.
		/// </summary>
		public void SetRights(string value)
		{
			SetPathText(RightsPath, value);
			// For an empty value, RemovePath leaves the element in place because its type
			// attribute still counts, so the remove flag takes it out here.
			SetTypeCode(RightsTypePath, ReadRightsType(), (value.Length == 0));
		}//rights convenience function

		public void SetRightsType(int value)
		{
			rightsType = value;
			SetTypeCode(RightsTypePath, value, false);
		}//rights@type convenience function

		public void SetSubtitle(string value)
		{
			SetPathText(SubtitlePath, value);
			SetTypeCode(SubtitleTypePath, ReadSubtitleType(), (value.Length == 0));
		}//subtitle convenience function

		public void SetSubtitleType(int value)
		{
			subtitleType = value;
			SetTypeCode(SubtitleTypePath, value, false);
		}//subtitle@type convenience function

		public void SetTitle(string value)
		{
			SetPathText(TitlePath, value);
			// Same order and removal rule as SetRights.
			SetTypeCode(TitleTypePath, ReadTitleType(), (value.Length == 0));
		}//title convenience function

		/// <summary>
		/// When no title element exists yet, the code is only stored, because SetTypeCode creates
		/// nothing. The next SetTitle applies it.
		/// </summary>
		public void SetTitleType(int value)
		{
			titleType = value;
			SetTypeCode(TitleTypePath, value, false);
		}//title@type convenience function

		public void SetUpdated(string value)
		{
			SetPathText(UpdatedPath, value);
		}//updated convenience function

		/// <summary>
		/// Does nothing when the element is absent, so a type attribute never creates an element.
		/// With remove set, the element is dropped first and the lookup after it then finds
		/// nothing.
		/// </summary>
		private void SetTypeCode(string path, int typeCode, bool remove)
		{
			XmlNode node = root;	//node is the current node during processing
			string attributeName = "";	//attributeName is the attribute name, if applicable

			//open node and process the XPath
			attributeName = StringUtil.SubstringFrom(path, path.IndexOf("@", StringComparison.Ordinal) + 1);
			path = StringUtil.SubstringRange(path, 0, path.IndexOf("@", StringComparison.Ordinal));

			if (remove)
			{
				if (root.FindChildByName(path) != null)
				{
					root.RemoveByPath(path);
				}
			}
			if (node.FindChildByName(path) != null)
			{
				node = node.FindChildByName(path);
			}
			else
			{
				return;
			}

			//see if an attribute was requested and exists
			AttributeEntry2 attribute = null;
			attribute = FindAttribute(node.attributes, attributeName);

			//if the attribute does not exist, create it
			if (attribute == null)
			{
				// An unknown code produces type="".
				attribute = new AttributeEntry2(attributeName, "", "", TypeCodeToString(typeCode));
				node.attributes.Add(attribute);
			}
			else
			{
				//if the attribute exists, simply update its Value
				attribute.Value = TypeCodeToString(typeCode);
			}
		}

		/// <summary>
		/// A null value throws on Length. An empty value removes the element or attribute instead
		/// of storing "". Elements absent along the path are created in the Atom namespace.
		/// </summary>
		public void SetPathText(string path, string value)
		{
			if (value.Length == 0)
			{
				RemovePath(path);
				return;
			}

			string[] parts = StringUtil.Split(path, "/");
			XmlNode node = root;			// node is the node (element) currently being processed - initialized to the root but may change later
			string attributeName = "";			// attributeName is the attribute name, if applicable
			for (int i = 0; i < parts.Length; i++)					//loop for each element in the XPath
			{
				string part = parts[i];
				if (part.IndexOf("@", StringComparison.Ordinal) > 0)			//see if there is an attribute in the element part
				{
					attributeName = StringUtil.SubstringFrom(part, part.IndexOf("@", StringComparison.Ordinal) + 1);
					part = StringUtil.SubstringRange(part, 0, part.IndexOf("@", StringComparison.Ordinal));
				}
				// ResolveChild also handles indexed steps like "link[2]" and creates siblings when
				// needed.
				if (ResolveChild(part, node) != null)
				{
					node = ResolveChild(part, node);
				}
				else																																// otherwise
				{
					//create the element node
					XmlNode child = new XmlNode();
					child.SetIdentity("", part, "http://www.w3.org/2005/Atom");
					node.AppendChild(child);

					//get node name and set node to the node
					node = node.FindChildByName(part);
				}
			}

			// The attribute is placed on the final element reached.
			if (attributeName.Length > 0)		//if an attribute was requested
			{
				AttributeEntry2 attribute = null;
				attribute = FindAttribute(node.attributes, attributeName);

				//if the attribute does not exist, create it
				if (attribute == null)
				{
					attribute = new AttributeEntry2(attributeName, "", "", value);
					node.attributes.Add(attribute);
				}
				else
				{
					//if the attribute exists, simply update its Value
					attribute.Value = value;
				}
			}
			else		//no attribute requested
			{
				node.SetContent(value);
			}
		}

		/// <summary>
		/// Walks the whole path first and returns as soon as a step is absent, leaving the tree
		/// unchanged.
		/// </summary>
		private void RemovePath(string path)
		{
			string[] parts = StringUtil.Split(path, "/");					// break up XPath into array of element names (or element name + attribute)
			XmlNode node = root;						// node is the node (element) currently being processed - initialized to the root but may change later
			string attributeName = "";						// attributeName is the attribute name, if applicable

			for (int i = 0; i < parts.Length; i++)						//loop for each element in the XPath
			{
				string part = parts[i];
				if (part.IndexOf("@", StringComparison.Ordinal) > 0)				//see if there is an attribute in the element part
				{
					attributeName = StringUtil.SubstringFrom(part, part.IndexOf("@", StringComparison.Ordinal) + 1);
					part = StringUtil.SubstringRange(part, 0, part.IndexOf("@", StringComparison.Ordinal));
				}
				if (node.FindChildByName(part) != null)		//if an embedded element, get the embedded element
				{
					node = node.FindChildByName(part);
				}
				else							// otherwise
				{
					return;
				}
			}

			if (attributeName.Length > 0)		//if an attribute was specified
			{
				AttributeEntry2 attribute = null;
				attribute = FindAttribute(node.attributes, attributeName);
				if (attribute == null)		//if the attribute does not exist, exit function
				{
					return;
				}
				node.attributes.Remove(attribute);
			}

			// Prunes upward at most once per path step, so the root is never removed. An element
			// goes when it has no children and no attributes, even if it holds text. Clearing
			// "author/name" drops name, and then author too if nothing else is left in it.
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (node.GetChildCount() != 0 || node.attributes.Count != 0)
				{
					break;
				}
				XmlNode emptyNode = node;
				node = node.GetParent();
				node.RemoveChild(emptyNode);
			}
		}

		/// <summary>
		/// Handles "name[n]", with n counted from 1 among the children matching name. int.Parse
		/// throws on a non-numeric index, and the closing ']' is taken to be the last character.
		/// </summary>
		private XmlNode ResolveChild(string name, XmlNode node)
		{
			if (name.IndexOf("[", StringComparison.Ordinal) > -1)
			{
				string elementName = StringUtil.SubstringRange(name, 0, name.IndexOf("[", StringComparison.Ordinal));
				int count = 1;
				int index = int.Parse(StringUtil.SubstringRange(name, name.IndexOf("[", StringComparison.Ordinal) + 1, name.Length - 1));
				bool found = false;

				for (int i = 0; i < node.GetChildCount(); i++)
				{
					XmlNode child = node.GetChildAt(i);
					if (child.MatchesName(elementName))
					{
						if (count == index)
						{
							found = true;
							node = child;
							break;
						}
						count++;
					}
				}
				// Appends enough new siblings to reach position n. With one existing link,
				// "link[3]" appends two and returns the second of them. These nodes get an empty
				// namespace, unlike elements made in SetPathText.
				if (!found)
				{
					XmlNode created = null;
					for (; count <= index; count++)
					{
						created = new XmlNode();
						created.SetIdentity("", elementName, "");
						node.AppendChild(created);
					}
					node = created;
				}
			}
			else
			{
				node = node.FindChildByName(name);
			}

			return node;
		}


		/// <summary>
		/// Two passes keep every entry after the feed-level elements, whatever order they were
		/// added in.
		/// </summary>
		public void WriteTo(ByteBuffer buffer)
		{
			WriteChildren(root, buffer, "\t", false);
			WriteChildren(root, buffer, "\t", true);
		}

		private void WriteChildren(XmlNode parent, ByteBuffer buffer, string indent, bool entriesPass)
		{
			for (int i = 0; i < parent.GetChildCount(); i++)				//loop for each child element
			{
				XmlNode child = parent.GetChildAt(i);

				// At the root, the first pass skips "entry" children (case-insensitive) and the
				// second pass takes only them. Below the root both tests always pass, so whole
				// subtrees are written.
				if (parent != root || entriesPass || !StringUtil.EqualsIgnoreCase(EntryElementName, child.GetName5()))		//exclude non-relevant elements for this pass
				{
					if (!(parent == root && entriesPass) || StringUtil.EqualsIgnoreCase(EntryElementName, child.GetName5()))	//exclude non-relevant elements for this pass
					{
						buffer.AppendText("\r\n" + indent + "<" + child.GetName5());

						for (int j = 0; j < child.attributes.Count; j++)
						{
							AttributeEntry2 attribute = (AttributeEntry2)child.attributes[j];
							string qualifiedName = attribute.GetPrefix().Length > 0 ? attribute.GetPrefix() + ":" + attribute.GetLocalName() : attribute.GetLocalName();
							buffer.AppendText(" " + qualifiedName + "=\"" + EscapeXml(attribute.GetValue(), true) + "\"");
						}
						if (child.GetChildCount() == 0 && child.GetContent().Length == 0)
						{
							buffer.AppendText("/>");
						}
						else
						{
							buffer.AppendText(">");
							// An element with children writes only its children and not its own
							// text. A text-only element closes on the same line.
							if (child.GetChildCount() > 0)
							{
								WriteChildren(child, buffer, indent + "\t", entriesPass);
								buffer.AppendText("\r\n" + indent + "</" + child.GetName5() + ">");
							}
							else if (child.GetContent().Length > 0)
							{
								WriteContent(child, buffer);
								buffer.AppendText("</" + child.GetName5() + ">");
							}
						}
					}
				}
			}
		}

		private void WriteContent(XmlNode node, ByteBuffer buffer)
		{
			// Without a type attribute the text is written as escaped plain text.
			if (FindAttribute(node.attributes, "type") == null)
			{
				buffer.AppendText(EscapeXml(node.GetContent(), false));
				return;
			}

			string type = FindAttribute(node.attributes, "type").GetValue();

			switch (ParseTypeCode(type))
			{
				case TypeText:
				case TypeHtml:
					buffer.AppendText(EscapeXml(node.GetContent(), false));
					return;
				case TypeXhtml:
					string content = node.GetContent();
					// Wraps unless the text contains "div" with no '>' before it. "<div>hi</div>"
					// is kept, while "<p>div</p>" and "hello" are wrapped.
					if (content.IndexOf("div", StringComparison.Ordinal) < 0 || content.IndexOf(">", StringComparison.Ordinal) < content.IndexOf("div", StringComparison.Ordinal))
					{
						//wrap in a div
						content = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + content + "</div>";
					}
					buffer.AppendText(content);
					return;
				default:
					buffer.AppendText(node.GetContent());
					return;
			}
		}

		/// <summary>
		/// Only &lt;, &gt; and &amp; are replaced, and double quotes only when escapeQuotes is set:
		/// "a&lt;b &amp; \"c\"" becomes "a&amp;lt;b &amp;amp; \"c\"" with the flag off.
		/// </summary>
		private static string EscapeXml(string text, bool escapeQuotes)
		{
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				switch (c)
				{
					case '<':
						builder.AppendString("&lt;");
						continue;
					case '>':
						builder.AppendString("&gt;");
						continue;
					case '&':
						builder.AppendString("&amp;");
						continue;
					case '"':
						if (escapeQuotes)
						{
							builder.AppendString("&quot;");
							continue;
						}
						builder.AppendChar(c);
						continue;
				}
				builder.AppendChar(c);
			}
			return builder.ToText();
		}

		private string TypeCodeToString(int typeCode)
		{
			switch (typeCode)
			{
				case TypeText:
					return "text";
				case TypeHtml:
					return "html";
				case TypeXhtml:
					return "xhtml";
				default:
					return "";
			}
		}

		private int ParseTypeCode(string value)
		{
			if (StringUtil.EqualsIgnoreCase(value, "html"))
			{
				return TypeHtml;
			}
			if (StringUtil.EqualsIgnoreCase(value, "xhtml"))
			{
				return TypeXhtml;
			}
			return TypeText;
		}

		/// <summary>
		/// The copy is shallow, so the clone shares root with this feed and tree edits through
		/// either one are seen by both.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}//class AtomFeed
}//namespace TlsHandshake
