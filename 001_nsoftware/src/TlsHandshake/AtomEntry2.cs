using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using Common;
using TlsHandshake;

namespace TlsHandshake
{
	/// <summary>
	/// One Atom entry. Element holds its child elements, cachedXml holds a serialized copy, and
	/// IsXmlDirty marks when that copy no longer matches the tree.
	/// </summary>
	internal class AtomEntry2 : CancellableBase
	{
		//namespace declarations
		public const string AtomNamespaceUri = "http://www.w3.org/2005/Atom";

		/// <summary>
		/// -1 means the entry has no position in a container. LoadXml reinserts into container only
		/// when this is above -1.
		/// </summary>
		public int ContainerIndex = -1;
		public bool IsXmlDirty = true;

		//backwards-writing support
		protected internal XmlNode Element;
		private XmlNode container;
		private string cachedXml = "";
		private ObjectList namespaces = new ObjectList();

		public AtomEntry2(string title) : this(title, "", "")
		{
		}

		public AtomEntry2(string title, string content) : this(title, content, "")
		{
		}

		/// <summary>
		/// Empty arguments go through RemovePath, so new AtomEntry2("t") creates only a title
		/// element, stamped type="text".
		/// </summary>
		public AtomEntry2(string title, string content, string linkHref) : this(null, null, -1, "")
		{
			SetTitle(title);
			SetContent(content);
			SetLinkHref(linkHref);
		}

		public AtomEntry2() : this(null, null, -1, "")
		{
		}


		//type codes
		protected internal const int ContentTypeText = 0, ContentTypeHtml = 1, ContentTypeXhtml = 2, ContentTypeXml = 3;

		private int contentType, rightsType, summaryType, titleType;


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
		/// When element is null, a new "entry" node is built with container as its first argument.
		/// A non-empty xml is taken as already matching the tree, so GetXml returns it until an
		/// edit sets IsXmlDirty.
		/// </summary>
		public AtomEntry2(XmlNode element, XmlNode container, int containerIndex, string xml)
		{
			if (element == null)
			{
				element = new XmlNode(container, "", "entry", "", "entry", new ObjectList(), new ObjectList(), -1, -1);
			}
			Element = element;
			this.container = container;
			ContainerIndex = containerIndex;
			if (xml.Length > 0)
			{
				IsXmlDirty = false;
			}
			cachedXml = xml;
		}//constructor used by backwards-writing scheme

		public XmlNode GetElement()
		{
			return Element;
		}

		public XmlNode GetContainer()
		{
			return container;
		}

		public void SetContainer(XmlNode node)
		{
			container = node;
		}

		public void SetNamespaces(ObjectList list)
		{
			namespaces = list;
		}

		/// <summary>
		/// Exact, case-sensitive local-name match that ignores the prefix. Returns the first hit or
		/// null.
		/// </summary>
		protected internal AttributeEntry2 FindAttribute(ObjectList attributes, string name)
		{
			for (int i = 0; i < attributes.Count; i++)
			{
				if (((AttributeEntry2)(attributes)[i]).GetLocalName().Equals(name))
				{
					return (AttributeEntry2)(attributes)[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns -1 when the element or attribute is absent. The Read*Type callers then fall back
		/// to the code stored by the matching Set*Type method.
		/// </summary>
		public int ReadTypeCode(string path)
		{
			XmlNode node = Element;				// node is the current element, or an ancestor for the element
			string attributeName = "";				// attributeName is the attribute name, if applicable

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
		/// Unlike the feed reader, steps here are plain names, and "[n]" indexes are not
		/// interpreted. Returns "" for an absent element or attribute.
		/// </summary>
		public virtual string ReadPathText(string path)
		{
			string[] parts = StringUtil.Split(path, "/");	// break up XPath into array of element names (or element name + attribute)
			XmlNode node = Element;				// node is the node (element) currently being processed - initialized to Element but may change later
			string attributeName = "";				// attributeName is the attribute name, if applicable

			for (int i = 0; i < parts.Length; i++)		//loop for each element in the XPath
			{
				string part = parts[i];
				if (part.IndexOf("@", StringComparison.Ordinal) > 0)				//see if there is an attribute in this element part
				{
					attributeName = StringUtil.SubstringFrom(part, part.IndexOf("@", StringComparison.Ordinal) + 1);
					part = StringUtil.SubstringRange(part, 0, part.IndexOf("@", StringComparison.Ordinal));
				}
				node = node.FindChildByName(part);			//node is the node (element) currently being processed
				if (node == null)				//if requesting a non-existent element
				{
					return "";
				}
			}
			if (attributeName.Length > 0)		//if an attribute was specified
			{
				if (FindAttribute(node.attributes, attributeName) == null)			//if requesting a non-existent attribute
				{
					return "";
				}
				return FindAttribute(node.attributes, attributeName).GetValue();				//return attribute data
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

		public virtual string ReadCategoryTerm()
		{
			return ReadPathText(CategoryTermPath);
		}//category@term convenience function

		public string ReadContent()
		{
			return ReadPathText(ContentPath);
		}//content convenience function

		public int ReadContentType()
		{
			int code = ReadTypeCode(ContentTypePath);
			if (code != -1)
				return code;
			else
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

		public string ReadCopyright()
		{
			return ReadPathText(CopyrightPath);
		}//copyright convenience function

		public string ReadCreated()
		{
			return ReadPathText(CreatedPath);
		}//created convenience function

		public virtual string ReadId()
		{
			return ReadPathText(IdPath);
		}//id convenience function

		public string ReadIssued()
		{
			return ReadPathText(IssuedPath);
		}//issued convenience function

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

		public string ReadModified()
		{
			return ReadPathText(ModifiedPath);
		}//modified convenience function

		public string ReadPublished()
		{
			return ReadPathText(PublishedPath);
		}//published convenience function

		public string ReadRights()
		{
			return ReadPathText(RightsPath);
		}//rights convenience function

		public int ReadRightsType()
		{
			int code = ReadTypeCode(RightsTypePath);
			if (code != -1)
				return code;
			else
				return rightsType;
		}//rights@type convenience function

		public string ReadSource()
		{
			return ReadPathText(SourcePath);
		}//source convenience function

		public string ReadSummary()
		{
			return ReadPathText(SummaryPath);
		}//summary convenience function

		public int ReadSummaryType()
		{
			int code = ReadTypeCode(SummaryTypePath);
			if (code != -1)
				return code;
			else
				return summaryType;
		}//summary@type convenience function

		public virtual string ReadTitle()
		{
			return ReadPathText(TitlePath);
		}//title convenience function

		public int ReadTitleType()
		{
			int code = ReadTypeCode(TitleTypePath);
			if (code != -1)
				return code;
			else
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

		/// <summary>
		/// The text is set before the type so the content element exists when SetTypeCode looks for
		/// it. The type read beforehand keeps an existing attribute, or else uses the stored code.
		/// </summary>
		public void SetContent(string value)
		{
			SetPathText(ContentPath, value);
			// Clearing the content removes the element, and the remove flag drops anything
			// RemovePath left behind.
			SetTypeCode(ContentTypePath, ReadContentType(), (value.Length == 0));
		}//content convenience function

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

		public void SetCopyright(string value)
		{
			SetPathText(CopyrightPath, value);
		}//copyright convenience function

		public void SetCreated(string value)
		{
			SetPathText(CreatedPath, value);
		}//created convenience function

		public void SetId(string value)
		{
			SetPathText(IdPath, value);
		}//id convenience function

		public void SetIssued(string value)
		{
			SetPathText(IssuedPath, value);
		}//issued convenience function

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

		public void SetModified(string value)
		{
			SetPathText(ModifiedPath, value);
		}//modified convenience function

		public void SetPublished(string value)
		{
			SetPathText(PublishedPath, value);
		}//published convenience function

		public void SetRights(string value)
		{
			SetPathText(RightsPath, value);
			SetTypeCode(RightsTypePath, ReadRightsType(), (value.Length == 0));
		}//rights convenience function

		public void SetRightsType(int value)
		{
			rightsType = value;
			SetTypeCode(RightsTypePath, value, false);
		}//rights@type convenience function

		public void SetSource(string value)
		{
			SetPathText(SourcePath, value);
		}//source convenience function

		public void SetSummary(string value)
		{
			SetPathText(SummaryPath, value);
			SetTypeCode(SummaryTypePath, ReadSummaryType(), (value.Length == 0));
		}//summary convenience function

		public void SetSummaryType(int value)
		{
			summaryType = value;
			SetTypeCode(SummaryTypePath, value, false);
		}//summary@type convenience function

		public void SetTitle(string value)
		{
			SetPathText(TitlePath, value);
			SetTypeCode(TitleTypePath, ReadTitleType(), (value.Length == 0));
		}//title convenience function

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
		/// Returns early, without setting IsXmlDirty, when no element matches the path. Type
		/// attributes never create elements.
		/// </summary>
		private void SetTypeCode(string path, int typeCode, bool remove)
		{
			XmlNode node = Element;				//node is the current node during processing
			string attributeName = "";				//attributeName is the attribute name, if applicable

			//open node and process the XPath
			attributeName = StringUtil.SubstringFrom(path, path.IndexOf("@", StringComparison.Ordinal) + 1);
			path = StringUtil.SubstringRange(path, 0, path.IndexOf("@", StringComparison.Ordinal));

			if (remove)
			{
				Element.RemoveByPath(path);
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
				attribute = new AttributeEntry2(attributeName, "", "", TypeCodeToString(typeCode));
				node.attributes.Add(attribute);
			}
			else
			{
				//if the attribute exists, simply update its Value
				attribute.Value = TypeCodeToString(typeCode);
			}

			IsXmlDirty = true;
		}//default int to string code convenience function

		/// <summary>
		/// A null value throws on Length, and an empty value removes the path instead. Absent steps
		/// are created in the Atom namespace. Storing a value always marks the cached XML stale.
		/// </summary>
		public virtual void SetPathText(string path, string value)
		{
			if (value.Length == 0)
			{
				RemovePath(path);
				return;
			}

			string[] parts = StringUtil.Split(path, "/");
			XmlNode node = Element;			// node is the node (element) currently being processed - initialized to Element but may change later
			string attributeName = "";			// attributeName is the attribute name, if applicable
			for (int i = 0; i < parts.Length; i++)						//loop for each element in the XPath
			{
				string part = parts[i];
				if (part.IndexOf("@", StringComparison.Ordinal) > 0)				//see if there is an attribute in the element part
				{
					attributeName = StringUtil.SubstringFrom(part, part.IndexOf("@", StringComparison.Ordinal) + 1);
					part = StringUtil.SubstringRange(part, 0, part.IndexOf("@", StringComparison.Ordinal));
				}
				if (node.FindChildByName(part) != null)
				{
					node = node.FindChildByName(part);
				}
				else																//otherwise
				{
					//create the element node
					XmlNode child = new XmlNode();
					child.SetIdentity("", part, AtomNamespaceUri);
					node.AppendChild(child);
					node = node.FindChildByName(part);
				}
			}

			if (attributeName.Length > 0)			//if an attribute was requested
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
			else			//no attribute requested
			{
				node.SetContent(value);
			}

			IsXmlDirty = true;
		}


		private void RemovePath(string path)
		{
			string[] parts = StringUtil.Split(path, "/");							// break up XPath into array of element names (or element name + attribute)
			XmlNode node = Element;										// node is the node (element) currently being processed - initialized to Element but may change later
			string attributeName = "";											// attributeName is the attribute name, if applicable

			for (int i = 0; i < parts.Length; i++)						//loop for each element in the XPath
			{
				string part = parts[i];
				if (part.IndexOf("@", StringComparison.Ordinal) > 0)			//see if there is an attribute in the element part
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


			// Prunes upward once per path step. An element also goes when its only attributes are
			// named "type", so clearing "title" removes <title type="text"> together with its
			// text.
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (node.GetChildCount() != 0 || (node.attributes.Count != 0 && !(HasOnlyTypeAttributes(node.attributes))))
				{
					break;
				}
				XmlNode emptyNode = node;
				node = node.GetParent();
				node.RemoveChild(emptyNode);
			}

			IsXmlDirty = true;
		}


		/// <summary>
		/// Also true for an empty list, but the caller asks only when at least one attribute
		/// exists.
		/// </summary>
		private bool HasOnlyTypeAttributes(ObjectList attributes)
		{
			bool onlyType = true;
			for (int i = 0; i < attributes.Count; i++)
				if (!(((AttributeEntry2)attributes[i]).GetLocalName()).Equals("type"))
					onlyType = false;

			return onlyType;
		}


		/// <summary>
		/// An entry with no child elements serializes to "" even if cachedXml holds text. Otherwise
		/// the tree is re-serialized only when it is dirty or the cache is empty.
		/// </summary>
		public virtual string GetXml()
		{
			if (Element == null || Element.GetChildCount() == 0)
			{
				return "";
			}
			if (IsXmlDirty || cachedXml == null || cachedXml.Length <= 0)
			{
				ByteBuffer buffer = new ByteBuffer();
				WriteEntry(buffer);
				cachedXml = buffer.ToStringWithEncoding();
			}
			IsXmlDirty = false;
			return cachedXml;
		}//toXMLString convenience function

		/// <summary>
		/// After parsing, cachedXml is the input string itself, so GetXml returns it verbatim until
		/// the next edit.
		/// </summary>
		public virtual void LoadXml(string xml)	//FromXMLString
		{
			DocumentLoader loader = new DocumentLoader(this, new object());
			loader.OnDeclaration(AtomNamespaceUri);
			loader.WriteElementCore(xml, true, false);
			// Puts the parsed node into the container at the entry's recorded position.
			if (ContainerIndex > -1)							//if was read from a feed we may need to re-concatenate elements onto the feed parent
			{
				container.InsertChildAt(loader.RootNode, ContainerIndex);
			}
			Element = loader.RootNode;
			cachedXml = xml;							//we already know the state of the node, so set its write metadata
			IsXmlDirty = false;
		}


		public void WriteEntry(ByteBuffer buffer)
		{
			string indent = "";
			// A standalone entry gets the XML declaration and no indent. Inside a container it is
			// indented one tab to nest under the feed.
			if (container == null)	//if this is a standalone feed/entry/whatever, better add the bookend
			{
				buffer.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			}
			else
			{
				indent = "\t";
			}

			// Only namespace declarations go on the entry tag. Attributes set on Element itself
			// are not written.
			buffer.AppendText("\r\n" + indent + "<entry");
			for (int i = 0; i < (namespaces.Count); i++)
			{
				XmlNamespace ns = (XmlNamespace)namespaces[i];	//ns is the namespace declaration we are about to write
				buffer.AppendText(" xmlns");
				// A declaration whose prefix is "xmlns" is the default namespace and becomes
				// xmlns="uri". Any other prefix p becomes xmlns:p="uri".
				if (!((ns.GetPrefix()).Equals("xmlns")))
				{
					buffer.AppendText(":");
					buffer.AppendText(ns.GetPrefix());
				}
				buffer.AppendText("=\"");
				buffer.AppendText(ns.GetUri());
				buffer.AppendText("\"");
			}
			buffer.AppendText(">");

			WriteChildren(Element, buffer, indent + "\t");

			buffer.AppendText("\r\n" + indent + "</entry>");
		}


		/// <summary>
		/// Same layout as the feed writer but without the entry filter. An element with children
		/// writes only its children, not its text.
		/// </summary>
		private void WriteChildren(XmlNode parent, ByteBuffer buffer, string indent)
		{
			for (int i = 0; i < parent.GetChildCount(); i++)				//loop for each child element
			{
				XmlNode child = parent.GetChildAt(i);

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
					if (child.GetChildCount() > 0)
					{
						WriteChildren(child, buffer, indent + "\t");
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


		/// <summary>
		/// Text and html content and text without a type are escaped, xhtml is wrapped unless it
		/// already opens with a div, and application/xml is written unchanged. An unrecognized value
		/// such as "text/plain" parses as text and is escaped.
		/// </summary>
		private void WriteContent(XmlNode node, ByteBuffer buffer)
		{
			if (FindAttribute(node.attributes, "type") == null)
			{
				buffer.AppendText(EscapeXml(node.GetContent(), false));
				return;
			}

			string type = FindAttribute(node.attributes, "type").GetValue();

			switch (ParseTypeCode(type))
			{
				case ContentTypeText:
				case ContentTypeHtml:
					buffer.AppendText(EscapeXml(node.GetContent(), false));
					return;
				case ContentTypeXhtml:
					string content = node.GetContent();
					// Same test as the feed writer: "<div>x</div>" is kept and "x" is wrapped.
					if (content.IndexOf("div", StringComparison.Ordinal) < 0 || content.IndexOf(">", StringComparison.Ordinal) < content.IndexOf("div", StringComparison.Ordinal))
					{
						//wrap in a div
						content = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + content + "</div>";
					}
					buffer.AppendText(content);
					return;
				case ContentTypeXml:
				default:
					buffer.AppendText(node.GetContent());
					return;
			}
		}

		//HTML ESCAPE
		private static string EscapeXml(string text, bool escapeQuotes)
		{
			// With escapeQuotes false, quotes pass through: "<a & b>" becomes "&lt;a
			// &amp; b&gt;".
			TextBuilder builder = new TextBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];	//c is char at this place in text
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
				case ContentTypeText:
					return "text";
				case ContentTypeHtml:
					return "html";
				case ContentTypeXhtml:
					return "xhtml";
				case ContentTypeXml:
					return "application/xml";
				default:
					return "";
			}
		}

		private int ParseTypeCode(string value)
		{
			if (StringUtil.EqualsIgnoreCase(value, "html"))
			{
				return ContentTypeHtml;
			}
			if (StringUtil.EqualsIgnoreCase(value, "xhtml"))
			{
				return ContentTypeXhtml;
			}
			if (StringUtil.EqualsIgnoreCase(value, "application/xml"))
			{
				return ContentTypeXml;
			}
			return ContentTypeText;
		}


		/// <summary>
		/// The copy is shallow, so Element, container and the namespaces list are shared with the
		/// original.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}//class AtomEntry2
}//namespace TlsHandshake
