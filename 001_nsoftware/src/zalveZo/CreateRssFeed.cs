#region

using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace zalveZo
{
	internal sealed class RssChannel : RssElement
	{
		/// <summary>
		/// Creates a new channel element with the initial defaults.
		/// </summary>
		public RssChannel() : this("", "")
		{
		}

		/// <summary>
		/// Creates a new channel element with the initial defaults and the title and description set to the values indicated.
		/// </summary>
		/// <param name="title">The value to set the title to.</param>
		/// <param name="description">The value to set the description to.</param>
		public RssChannel(string title, string description) : base("channel", "")
		{
			// Reset runs before the title and description are set, so the generator and docs
			// defaults come first in the child order.
			Reset();
			changed = true;
			set_Title(title);
			set_Description(description);
		}

		/// <summary>
		/// Sets all properties of the channel element to the initial defaults.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			set_Generator("IPWorks Version 8.0 RSS Component");
			set_Docs("http://backend.userland.com/rss2");
		}

		public string get_Category()
		{
			return GetValue("category");
		}

		public string get_Domain()
		{
			return GetValue("category@domain");
		}

		public string get_Copyright()
		{
			return GetValue("copyright");
		}

		public string get_Description()
		{
			return GetValue("description");
		}

		public string get_Docs()
		{
			return GetValue("docs");
		}

		public string get_Generator()
		{
			return GetValue("generator");
		}

		public string get_ImageDescription()
		{
			return GetValue("image/description");
		}

		public string get_ImageHeight()
		{
			return GetValue("image/height");
		}

		public string get_ImageLink()
		{
			return GetValue("image/link");
		}

		public string get_ImageTitle()
		{
			return GetValue("image/title");
		}

		public string get_ImageUrl()
		{
			return GetValue("image/url");
		}

		public string get_ImageWidth()
		{
			return GetValue("image/width");
		}

		public string get_Language()
		{
			return GetValue("language");
		}

		public string get_LastBuildDate()
		{
			return GetValue("lastBuildDate");
		}

		public string get_Link()
		{
			return GetValue("link");
		}

		public string get_ManagingEditor()
		{
			return GetValue("managingEditor");
		}

		public string get_PubDate()
		{
			return GetValue("pubDate");
		}

		public string get_SkipDays()
		{
			return GetValue("skipDays");
		}

		public string get_SkipHours()
		{
			return GetValue("skipHours");
		}

		public string get_TextInputDescription()
		{
			return GetValue("textInput/description");
		}

		public string get_TextInputLink()
		{
			return GetValue("textInput/link");
		}

		public string get_TextInputName()
		{
			return GetValue("textInput/name");
		}

		public string get_TextInputTitle()
		{
			return GetValue("textInput/title");
		}

		public string get_Title()
		{
			return GetValue("title");
		}

		public string get_Ttl()
		{
			return GetValue("ttl");
		}

		public string get_WebMaster()
		{
			return GetValue("webMaster");
		}

		public void set_Category(string aval)
		{
			SetValue("category", aval);
		}

		public void set_Domain(string aval)
		{
			SetValue("category@domain", aval);
		}

		public void set_Copyright(string aval)
		{
			SetValue("copyright", aval);
		}

		public void set_Description(string aval)
		{
			SetValue("description", aval);
		}

		public void set_Docs(string aval)
		{
			SetValue("docs", aval);
		}

		public void set_Generator(string aval)
		{
			SetValue("generator", aval);
		}

		public void set_ImageDescription(string aval)
		{
			SetValue("image/description", aval);
		}

		public void set_ImageHeight(string aval)
		{
			SetValue("image/height", aval);
		}

		public void set_ImageLink(string aval)
		{
			SetValue("image/link", aval);
		}

		public void set_ImageTitle(string aval)
		{
			SetValue("image/title", aval);
		}

		public void set_ImageUrl(string aval)
		{
			SetValue("image/url", aval);
		}

		public void set_ImageWidth(string aval)
		{
			SetValue("image/width", aval);
		}

		public void set_Language(string aval)
		{
			SetValue("language", aval);
		}

		public void set_LastBuildDate(string aval)
		{
			SetValue("lastBuildDate", aval);
		}

		public void set_Link(string aval)
		{
			SetValue("link", aval);
		}

		public void set_ManagingEditor(string aval)
		{
			SetValue("managingEditor", aval);
		}

		public void set_PubDate(string aval)
		{
			SetValue("pubDate", aval);
		}

		public void set_SkipDays(string aval)
		{
			SetValue("skipDays", aval);
		}

		public void set_SkipHours(string aval)
		{
			SetValue("skipHours", aval);
		}

		public void set_Title(string aval)
		{
			SetValue("title", aval);
		}

		public void set_Ttl(string aval)
		{
			SetValue("ttl", aval);
		}

		public void set_WebMaster(string aval)
		{
			SetValue("webMaster", aval);
		}

		public void WriteImage(COY packet)
		{
			// The image block is written only when title, url and link are all non-empty; its
			// values are escaped like element text (EscapeText).
			if (get_ImageTitle().Length == 0 ||
				get_ImageUrl().Length == 0 ||
				get_ImageLink().Length == 0) return;
			packet.Uj("<image>\r\n<title>" + EscapeText(get_ImageTitle()) + "</title>\r\n");
			packet.Uj("<url>" + EscapeText(get_ImageUrl()) + "</url>\r\n");
			packet.Uj("<link>" + EscapeText(get_ImageLink()) + "</link>\r\n");
			if (get_ImageDescription().Length > 0)
				packet.Uj("<description>" + EscapeText(get_ImageDescription()) + "</description>\r\n");
			if (get_ImageHeight().Length > 0)
				packet.Uj("<height>" + get_ImageHeight() + "</height>\r\n");
			if (get_ImageWidth().Length > 0)
				packet.Uj("<width>" + get_ImageWidth() + "</width>\r\n");
			packet.Uj("</image>\r\n");
		}

		public void WriteTextInput(COY packet)
		{
			// All four textInput fields are needed, otherwise nothing is written.
			if (get_TextInputDescription().Length == 0 ||
				get_TextInputLink().Length == 0 ||
				get_TextInputName().Length == 0 ||
				get_TextInputTitle().Length == 0) return;
			packet.Uj("<textinput>\r\n<description>" + EscapeText(get_TextInputDescription()) +
				"</description>\r\n");
			packet.Uj("<link>" + EscapeText(get_TextInputLink()) + "</link>\r\n");
			packet.Uj("<name>" + EscapeText(get_TextInputName()) + "</name>\r\n");
			packet.Uj("<title>" + EscapeText(get_TextInputTitle()) + "</title>\r\n</textinput>\r\n");
		}

		// Same rule as element text: valueFormat 0 escapes, any other value writes it raw.
		private string EscapeText(string value)
		{
			return valueFormat == 0 ? Escape(value, false) : value;
		}

		/// <summary>
		/// Creates a new channel element that is a copy of this instance.
		/// </summary>
		/// <returns>A new copy of the object.</returns>
		public override object Clone()
		{
			var copy = new RssChannel();
			// The default constructor adds title, description, generator and docs; these are
			// cleared so that the copy holds only this instance's children.
			copy.Clear();
			for (var index = 0; index < Q(); index++)
			{
				if (B(index) is ICloneable)
				{
					copy.Add(((RssElement)B(index)).Clone());
				}
				else
				{
					copy.Add(B(index));
				}
			}
			return copy;
		}
	}

	internal sealed class RssItem : RssElement
	{
		/// <summary>
		/// Creates a new item with all values initialized to the initial defaults.
		/// </summary>
		public RssItem() : this("", "", "")
		{
		}

		/// <summary>
		/// Creates a new item with all values initialized to the initial defaults and the title and description set to the values indicated.
		/// </summary>
		/// <param name="title">The value to set the title to.</param>
		/// <param name="description">The value to set the description to.</param>
		public RssItem(string title, string description) : this(title, description, "")
		{
		}

		private string xml = "";

		private string extraContent = "";

		private bool isPermaLink = true;

		/// <summary>
		/// Creates a new item with all fields initialized to the initial defaults and the title, description and link initialized to the values specified.
		/// </summary>
		/// <param name="title">The value to intialize the title to.</param>
		/// <param name="description">The value to intialize the description to.</param>
		/// <param name="link">The value to intialize the link to.</param>
		public RssItem(string title, string description, string link) : base("item", "")
		{
			changed = true;
			set_Title(title);
			set_Description(description);
			set_Link(link);
		}

		/// <summary>
		/// Caches the item as a standalone element by copying the parent's namespace declarations
		/// onto a new item tag, so that prefixed content is still valid on its own.
		/// </summary>
		internal RssItem(CbK packet, CbC parentNode, bool include)
			: base(packet, parentNode, include)
		{
			var builder = new COY("<item");
			Cpm nss = parentNode.klh;
			for (var index = 0; index < nss.Count; index++)
			{
				var pair = (CbJ)nss[index];
				if (pair.p().Length > 0)
				{
					builder.Uj(" xmlns:" + pair.p() + "=\"" + pair.o() + "\"");
				}
				else
				{
					builder.Uj(" xmlns=\"" + pair.o() + "\"");
				}
			}
			builder.Uj(">" + packet.n(parentNode.S, parentNode.kll) +
				"</item>");
			xml = builder.K();
		}

		/// <summary>
		/// Returns a serialized form of this item.
		/// </summary>
		/// <returns>The item as XML text.</returns>
		public string GetXml()
		{
			// The cached XML is rebuilt only after a change; SetXml and the parsing constructor
			// fill the cache directly.
			if (changed)
			{
				var builder = new COY();
				Write(builder);
				xml = builder.K();
			}
			return xml;
		}

		/// <summary>
		/// Resets the item to the defaults, and deserializes the input string into this item.
		/// </summary>
		/// <param name="data">The string data from which to deserialize this item.</param>
		public void SetXml(string data)
		{
			// Reset comes first so that values from an earlier load do not mix with the parsed
			// children.
			Reset();
			var packet = new CbK(this, new object());
			packet.s(data, true);
			var field = packet.kma;
			Parse(packet, field, false);
			for (var child = field.e(); child != null; child = child.n())
			{
				var newEntry = new RssElement(packet, child, true);
				if (newEntry != null)
					Add(newEntry);
			}
			// Keeps the input text as the cached XML, so GetXml returns it unchanged until the
			// item is modified.
			xml = data;
			changed = false;
		}

		public string get_Author()
		{
			return GetValue("author");
		}

		public string get_Category()
		{
			return GetValue("category");
		}

		public string get_Domain()
		{
			return GetValue("category@domain");
		}

		public string get_Comments()
		{
			return GetValue("comments");
		}

		public string get_Description()
		{
			return GetValue("description");
		}

		public string get_EnclosureLength()
		{
			return GetValue("enclosure@length");
		}

		public string get_EnclosureType()
		{
			return GetValue("enclosure@type");
		}

		public string get_EnclosureUrl()
		{
			return GetValue("enclosure@url");
		}

		public string get_Guid()
		{
			return GetValue("guid");
		}

		public bool get_IsPermaLink()
		{
			// The stored attribute overrides the cached flag; any value other than "true" reads as
			// false. With no attribute, the last value set is returned, which starts as true.
			if (GetValue("guid@isPermaLink").Length > 0)
			{
				isPermaLink = GetValue("guid@isPermaLink").Equals("true");
			}
			return isPermaLink;
		}

		public string get_Link()
		{
			return GetValue("link");
		}

		public string get_PubDate()
		{
			return GetValue("pubDate");
		}

		public string get_Source()
		{
			return GetValue("source");
		}

		public string get_SourceUrl()
		{
			return GetValue("source@url");
		}

		public string get_Title()
		{
			return GetValue("title");
		}

		public void set_Author(string aval)
		{
			SetValue("author", aval);
		}

		public void set_Category(string aval)
		{
			SetValue("category", aval);
		}

		public void set_Domain(string aval)
		{
			SetValue("category@domain", aval);
		}

		public void set_Comments(string aval)
		{
			SetValue("comments", aval);
		}

		public void set_Description(string aval)
		{
			SetValue("description", aval);
		}

		public void set_EnclosureLength(string aval)
		{
			SetValue("enclosure@length", aval);
		}

		public void set_EnclosureType(string aval)
		{
			SetValue("enclosure@type", aval);
		}

		public void set_EnclosureUrl(string aval)
		{
			SetValue("enclosure@url", aval);
		}

		public void set_Guid(string aval)
		{
			SetValue("guid", aval);
			// An empty guid also clears isPermaLink, so no attribute is written on a guid with no
			// text.
			if (aval.Length == 0)
			{
				SetValue("guid@isPermaLink", "");
			}
			else
			{
				SetValue("guid@isPermaLink", isPermaLink ? "true" : "false");
			}
		}

		public void set_IsPermaLink(bool aval)
		{
			isPermaLink = aval;
			// The flag is written only when a guid exists; otherwise set_Guid applies it later.
			if (get_Guid().Length > 0)
				SetValue("guid@isPermaLink", aval ? "true" : "false");
		}

		public void set_Link(string aval)
		{
			SetValue("link", aval);
		}

		public void set_PubDate(string aval)
		{
			SetValue("pubDate", aval);
		}

		public void set_Source(string aval)
		{
			SetValue("source", aval);
		}

		public void set_SourceUrl(string aval)
		{
			SetValue("source@url", aval);
		}

		public void set_Title(string aval)
		{
			SetValue("title", aval);
		}

		public void SetExtraContent(string aval)
		{
			extraContent = aval;
			changed = true;
		}

		/// <summary>
		/// Creates a new item that is a copy of this instance.
		/// </summary>
		/// <returns>A new copy of the object.</returns>
		public override object Clone()
		{
			var copy = new RssItem();
			copy.Clear();
			for (var index = 0; index < Q(); index++)
			{
				if (B(index) is ICloneable)
				{
					copy.Add(((RssElement)B(index)).Clone());
				}
				else
				{
					copy.Add(B(index));
				}
			}
			// SetExtraContent also marks the copy as changed, so its XML is rebuilt on first use.
			copy.SetExtraContent(extraContent);
			return copy;
		}

		public override void WriteContent(COY packet)
		{
			base.WriteContent(packet);
			// Extra content is appended raw, without escaping, after the standard children.
			if (extraContent.Length > 0) packet.Uj(extraContent + "\r\n");
		}
	}

	internal class RssElement : Cpm
	{
		private string name = "";

		private string text = "";

		internal bool changed = false;

		internal Cpm attributes = new Cpm();

		internal Cpm extras = new Cpm();

		public int valueFormat = 0;

		/// <summary>
		/// Creates a new element object with the given name and value.
		/// </summary>
		/// <param name="name">The tag name of this element.</param>
		/// <param name="value">The value of this element.</param>
		public RssElement(string name, string value)
		{
			this.name = name;
			text = value;
		}

		public RssElement(CbK packet, CbC parentNode, bool include)
		{
			Parse(packet, parentNode, include);
		}

		/// <summary>
		/// Child names under image and textinput get a path prefix ("image/", "textInput/") so that
		/// they match the keys the channel getters use. Both checks ignore case.
		/// </summary>
		protected internal void Parse(CbK parent, CbC parentNode, bool include)
		{
			name = parentNode.a();
			var nextParent = parentNode.J();
			if (nextParent != null && nextParent.a().ToLower(CultureInfo.InvariantCulture).Equals("image"))
			{
				name = "image/" + name;
			}
			else if (nextParent != null && nextParent.a().ToLower(CultureInfo.InvariantCulture).Equals("textinput"))
			{
				name = "textInput/" + name;
			}
			attributes = parentNode.kli;
			var parseNode = parentNode;
			var capacity = 16;
			if (include)
			{
				// When the children are included, the builder is sized to the node's span in the
				// source text.
				capacity = parseNode.klk - parseNode.v;
			}
			var builder = new COY(capacity);
			builder.Uj(parseNode.aa());
			if (include)
			{
				for (var child = parseNode.e(); child != null; child = child.n())
				{
					builder.Uj(parent.n(child.S, child.kll));
				}
			}
			text = builder.K();
		}

		public string CountElements(string aName)
		{
			var count = 0;
			for (var index = 0; index < Q(); index++)
			{
				var aelem = GetElement(index);
				if (aelem.GetName().Equals(aName))
				{
					count++;
				}
			}
			return count.ToString();
		}

		/// <summary>
		/// Returns the value of the specified element / attribute.
		/// </summary>
		/// <param name="aname">The name of the element / attribute.</param>
		/// <returns>The value of the specified element / attribute.</returns>
		public string GetValue(string aname)
		{
			// A name of the form "element@attr" addresses an attribute of a child element; without
			// "@" it addresses the child's text.
			var pathParts = CpX.sX(aname, "@");
			var aelem = FindElement(pathParts[0]);
			if (aelem == null)
				return "";
			if (pathParts.Length > 1)
				return aelem.GetAttribute(pathParts[1]) ?? "";
			return aelem.GetText();
		}

		/// <summary>
		/// Sets the value of the given element / attribute.
		/// </summary>
		/// <param name="aname">The name of the element / attribute.</param>
		/// <param name="aval">The new value of the element / attribute.</param>
		public void SetValue(string aname, string aval)
		{
			var pathParts = CpX.sX(aname, "@");
			// SetValue creates the child element when it is missing, so setting only an attribute,
			// for example "enclosure@url", still adds an empty enclosure element.
			var aelem = FindElement(pathParts[0]);
			if (aelem == null)
			{
				aelem = new RssElement(pathParts[0], "");
				Add(aelem);
			}
			if (pathParts.Length > 1)
			{
				aelem.SetAttribute(pathParts[1], aval);
			}
			else
			{
				aelem.SetText(aval);
			}
			changed = true;
		}

		/// <summary>
		/// Returns the name of this element object.
		/// </summary>
		/// <returns>The name of the element.</returns>
		public string GetName()
		{
			return name;
		}

		/// <summary>
		/// Returns the value of this element object.
		/// </summary>
		/// <returns>The value of the element.</returns>
		public string GetText()
		{
			return text;
		}

		/// <summary>
		/// Sets value of this element object.
		/// </summary>
		/// <param name="value">The new value of the element.</param>
		public void SetText(string value)
		{
			text = value;
		}

		/// <summary>
		/// Returns the value of the specified attribute.
		/// </summary>
		/// <param name="aname">The name of the attribute to retrieve the value of.</param>
		/// <returns>The value of the specified attribute.</returns>
		public string GetAttribute(string aname)
		{
			var attr = FindAttribute(aname);
			if (attr == null)
				return null;
			return attr.t;
		}

		private Cdr FindAttribute(string aname)
		{
			for (var index = 0; index < attributes.Count; index++)
			{
				if (((Cdr)attributes[index]).V().Equals(aname))
				{
					return (Cdr)attributes[index];
				}
			}
			return null;
		}

		/// <summary>
		/// Sets the value of the specified attribute.
		/// </summary>
		/// <param name="aname">The name of attribute to set.</param>
		/// <param name="aval">The new value of the attribute.</param>
		public void SetAttribute(string aname, string aval)
		{
			var aatt = FindAttribute(aname);
			if (aatt == null)
			{
				attributes.Add(aatt = new Cdr());
				aatt.x = aname;
			}
			aatt.t = aval;
		}

		/// <summary>
		/// Returns the element of the specified index.
		/// </summary>
		/// <param name="index">The index of the element to retrieve.</param>
		/// <returns>The element of the specified index.</returns>
		public RssElement GetElement(int index)
		{
			return (RssElement)B(index);
		}

		/// <summary>
		/// Returns the element which matches the specified name.
		/// </summary>
		/// <param name="aname">The name of the element to retrieve.</param>
		/// <returns>The matching element, or null.</returns>
		public RssElement FindElement(string aname)
		{
			for (var index = 0; index < Q(); index++)
			{
				var aelem = GetElement(index);
				if (aelem.GetName().Equals(aname))
				{
					return aelem;
				}
				// An indexed name such as "category[2]" returns the element two slots after the
				// first one whose name the indexed name starts with. The offset is not checked
				// against the count, and matching is by prefix.
				if (aname.StartsWith(aelem.GetName(), StringComparison.Ordinal) && aname.EndsWith("]", StringComparison.Ordinal))
				{
					return GetElement(index + int.Parse(CpX.Z(aname, aname.IndexOf("[", StringComparison.Ordinal) + 1, aname.Length - 1)));
				}
			}
			return null;
		}

		/// <summary>
		/// Writes the opening tag of this element.
		/// </summary>
		public void WriteStartTag(COY packet)
		{
			// Prefixed image and textInput children are skipped here because the channel writes
			// them through WriteImage and WriteTextInput.
			if (name.StartsWith("image/", StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", StringComparison.Ordinal))
				return;
			packet.Uj("<" + name);
			WriteAttributes(packet);
			if (HasContent())
			{
				// An element with children but no text starts its children on a new line; with
				// text, the text follows the tag directly.
				packet.Uj(text.Length > 0 ? ">" : ">\r\n");
			}
			else
			{
				packet.Uj("/>\r\n");
			}
		}

		public bool HasContent()
		{
			return text.Length > 0 || Q() > 0;
		}

		public void WriteAttributes(COY packet)
		{
			for (var index = 0; index < attributes.Count; index++)
			{
				var anatt = (Cdr)attributes[index];
				packet.Uj(" ");
				if (anatt.b.Length > 0)
				{
					packet.Uj(anatt.b + ":");
				}
				packet.Uj(anatt.x + "=\"" + Escape(anatt.t, true) + "\"");
			}
		}

		/// <summary>
		/// Writes the closing tag of this element.
		/// </summary>
		public void WriteEndTag(COY packet)
		{
			if (name.StartsWith("image/", StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", StringComparison.Ordinal))
				return;
			if (HasContent())
			{
				packet.Uj("</" + name + ">\r\n");
			}
		}

		/// <summary>
		/// Writes the value and all child elements of this element.
		/// </summary>
		public virtual void WriteContent(COY packet)
		{
			if (name.StartsWith("image/", StringComparison.Ordinal) || name.ToLower(CultureInfo.InvariantCulture).StartsWith("textinput/", StringComparison.Ordinal))
				return;
			if (HasContent())
			{
				// valueFormat 0 escapes the text; any other value writes it raw. Children inherit
				// the parent's format before they are written.
				packet.Uj(valueFormat == 0 ? Escape(text, false) : text);
				for (var index = 0; index < Q(); index++)
				{
					GetElement(index).SetValueFormat(valueFormat);
					GetElement(index).Write(packet);
				}
			}
		}

		public void SetValueFormat(int value)
		{
			valueFormat = value;
		}

		/// <summary>
		/// Quotes are escaped only in attribute values, because attributes are written between
		/// double quotes.
		/// </summary>
		protected static string Escape(string avalue, bool isAttribute)
		{
			var retval = new COY();
			for (var i = 0; i < avalue.Length; i++)
			{
				var c = avalue[i];
				switch (c)
				{
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						retval.Uj(c);
						break;
					case '<':
						retval.Uj("&lt;");
						break;
					case '>':
						retval.Uj("&gt;");
						break;
					case '&':
						retval.Uj("&amp;");
						break;
					case '"':
						if (isAttribute)
							retval.Uj("&quot;");
						else
							retval.Uj(c);
						break;
					default:
						retval.Uj(c);
						break;
				}
			}
			return retval.K();
		}

		public void Write(COY packet)
		{
			WriteStartTag(packet);
			WriteContent(packet);
			WriteEndTag(packet);
			// Clears the dirty flag, so GetXml reuses the cached text until the next SetValue or
			// SetExtraContent.
			changed = false;
		}

		/// <summary>
		/// Resets the element object to the defaults.
		/// </summary>
		public virtual void Reset()
		{
			Clear();
			attributes.Clear();
			extras.Clear();
			// An item name is cleared on reset; for items, SetXml gives the name back by parsing.
			if (name.Equals("item"))
			{
				name = "";
			}
			text = "";
			changed = false;
		}

		/// <summary>
		/// Creates a new element that is a copy of this instance.
		/// </summary>
		/// <returns>A new copy of the object.</returns>
		public override object Clone()
		{
			return base.Clone();
		}
	}

	/// <summary>
	/// Read-only stream that decrypts an inner stream with the given transform. Seek and close
	/// calls go straight to the inner stream.
	/// </summary>
	internal sealed class CryptoReadStream : COS
	{
		private COS stream;

		private ICryptoTransform transform;

		private byte[] buffer;

		private int position;

		private int available;

		private int heldBytes;

		private int blockBytes;

		private int blockSize;

		private bool finished;

		/// <summary>
		/// Decrypts the held tail and replaces the buffer with the result. Any failure, such as bad
		/// padding, is reported as a decode error and not as the crypto exception.
		/// </summary>
		public void TransformFinal()
		{
			try
			{
				buffer = transform.TransformFinalBlock(buffer, blockBytes, heldBytes);
				available = buffer.Length;
				finished = true;
			}
			catch (Exception)
			{
				throw new CpJ(2803, "Could not decode message.");
			}
		}

		/// <summary>
		/// Refills the plaintext buffer. The last partial or full block of each read is held back
		/// (heldBytes) so that TransformFinalBlock always gets the true tail of the ciphertext,
		/// where padding is removed; only whole blocks before it go through TransformBlock.
		/// </summary>
		private void Fill()
		{
			available = position = 0;
			if (finished)
			{
				available = -1;
				return;
			}
			// blockBytes is -1 only before the first fill; that path reads straight into the
			// buffer with no tail to carry over.
			if (blockBytes > -1)
			{
				// Moves the held tail from the previous fill to the front before reading more, so
				// that ciphertext stays contiguous across fills.
				Array.Copy(buffer, blockBytes, buffer, 0, heldBytes);
				available = stream.j(buffer, heldBytes, buffer.Length - heldBytes);
				// A negative count from the inner stream means end of data; it is treated as zero
				// new bytes so that the held tail still reaches the final transform.
				if (available < 0)
				{
					available = 0;
				}
				available += heldBytes;
				// Example with a block size of 16: 40 bytes in the buffer give heldBytes 8 and
				// blockBytes 32; 48 bytes give heldBytes 16 and blockBytes 32, so a full block is
				// still kept back for the final transform.
				heldBytes = available % blockSize;
				if (heldBytes == 0)
				{
					heldBytes = blockSize;
				}
				// With nothing buffered, blockBytes becomes 0 rather than negative, which sends
				// control to TransformFinal below.
				blockBytes = available == 0 ? 0 : available - heldBytes;
			}
			else
			{
				available = stream.j(buffer, 0, buffer.Length);
				heldBytes = available % blockSize;
				if (heldBytes == 0)
				{
					heldBytes = blockSize;
				}
				blockBytes = available - heldBytes;
			}
			if (available > 0 && blockBytes > 0)
			{
				var output = new byte[blockBytes];
				try
				{
					available = transform.TransformBlock(buffer, 0, blockBytes, output, 0);
				}
				catch (Exception ex)
				{
					throw new CpJ(2801, "Unknown crypto error: " + CpJ.s(ex));
				}
				Array.Copy(output, 0, buffer, 0, output.Length);
				// TransformBlock may keep output back and return 0 bytes; the method fills again
				// so the caller never sees an empty buffer that is not the end.
				if (available == 0)
				{
					Fill();
				}
			}
			else
			{
				// Reached when no whole block precedes the held tail, meaning the inner stream is
				// exhausted; the tail is decrypted and unpadded once, and finished makes the next
				// fill report -1.
				TransformFinal();
			}
		}

		/// <summary>
		/// Async twin of Fill; the two must keep the same held-block arithmetic, or sync and async
		/// reads will return different plaintext.
		/// </summary>
		private async Task FillAsync()
		{
			available = position = 0;
			if (finished)
			{
				available = -1;
				return;
			}
			if (blockBytes > -1)
			{
				Array.Copy(buffer, blockBytes, buffer, 0, heldBytes);
				available = await stream.qq(buffer, heldBytes, buffer.Length - heldBytes);
				if (available < 0)
				{
					available = 0;
				}
				available += heldBytes;
				heldBytes = available % blockSize;
				if (heldBytes == 0)
				{
					heldBytes = blockSize;
				}
				blockBytes = available == 0 ? 0 : available - heldBytes;
			}
			else
			{
				available = await stream.qq(buffer, 0, buffer.Length);
				heldBytes = available % blockSize;
				if (heldBytes == 0)
				{
					heldBytes = blockSize;
				}
				blockBytes = available - heldBytes;
			}
			if (available > 0 && blockBytes > 0)
			{
				var output = new byte[blockBytes];
				try
				{
					available = transform.TransformBlock(buffer, 0, blockBytes, output, 0);
				}
				catch (Exception ex)
				{
					throw new CpJ(2801, "Unknown crypto error: " + CpJ.s(ex));
				}
				Array.Copy(output, 0, buffer, 0, output.Length);
				if (available == 0)
				{
					await FillAsync();
				}
			}
			else
			{
				TransformFinal();
			}
		}

		/// <summary>
		/// Reads a byte.
		/// </summary>
		public override int Sf()
		{
			// Returns -1 at end of data; otherwise a byte in the range 0 to 255.
			if (position >= available)
			{
				Fill();
				if (available <= 0) return -1;
			}
			return buffer[position++] & 0xFF;
		}

		/// <summary>
		/// Reads a buffer of bytes.
		/// </summary>
		public override int j(byte[] data, int offset, int length)
		{
			var total = 0;
			while (total < length)
			{
				if (position >= available)
				{
					Fill();
				}
				// Checked after every fill, because Fill sets available to -1 once the final block
				// has been handed out.
				if (available <= 0) break;
				var count = Math.Min(length - total, available - position);
				Array.Copy(buffer, position, data, offset + total, count);
				total += count;
				position += count;
			}
			// Returns -1 rather than 0 when nothing was read, including when length is 0.
			return total == 0 ? -1 : total;
		}

		public override async Task<int> N(byte[] data, int offset, int length, CancellationToken cancellationToken)
		{
			var total = 0;
			while (total < length)
			{
				if (position >= available)
				{
					await FillAsync();
				}
				if (available <= 0) break;
				var count = Math.Min(length - total, available - position);
				Array.Copy(buffer, position, data, offset + total, count);
				total += count;
				position += count;
			}
			return total == 0 ? -1 : total;
		}

		/// <summary>
		/// Estimate only: the buffered plaintext plus the inner stream's count, rounded up to the
		/// next whole block plus one more. Example with block 16: 40 becomes 48, and 32 becomes 48.
		/// Never negative.
		/// </summary>
		public override int Sv()
		{
			var length = available - position + stream.Sv();
			var remainder = length % Qu.Q(transform);
			if (remainder > 0)
			{
				length = length - remainder + Qu.Q(transform);
			}
			else
			{
				length += Qu.Q(transform);
			}
			return length > 0 ? length : 0;
		}

		public override long Sf(long value)
		{
			return stream.Sf(value);
		}

		public override void St()
		{
			stream.St();
		}
	}
}
