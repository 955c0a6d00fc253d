/*
 * Models RSS items as trees of FeedElement nodes, writes them back out as XML text, passes a byte
 * stream through a CryptoFacade in buffered chunks, and routes storage listing callbacks to a
 * listener. RssItem keeps each field as a child element or attribute addressed by a path such as
 * "source@url", and caches its serialized XML until a change marks it dirty. FeedElement.Write
 * emits the start tag, content and end tag, recursing through children, and skips elements whose
 * names carry an "image/" or "textInput/" prefix. EncryptingStream collects writes into a fixed
 * buffer and hands each full buffer, or the remainder on flush, to the crypto object before
 * writing the result to the inner stream.
 */
using Asn1Support;
using System;

namespace CertificateTools
{
internal class RssItem : FeedElement
{
	public const string TitleName = "title";
	public const string DescriptionName = "description";
	public const string LinkName = "link";
	public const string AuthorName = "author";
	public const string CommentsName = "comments";
	public const string PubDateName = "pubDate";
	public const string SourceName = "source";
	/// <summary>
	/// Names with '@' address an attribute: GetValue and SetValue use the part before it to pick
	/// the child element and the part after it as the attribute name.
	/// </summary>
	public const string SourceUrlName = "source@url";
	public const string CategoryName = "category";
	public const string CategoryDomainName = "category@domain";
	public const string GuidName = "guid";
	public const string GuidIsPermaLinkName = "guid@isPermaLink";
	public const string EnclosureLengthName = "enclosure@length";
	public const string EnclosureTypeName = "enclosure@type";
	public const string EnclosureUrlName = "enclosure@url";

	/// <summary>
	/// Goes through the three-argument constructor, so even an empty item starts with title,
	/// description and link children holding empty text, which are written as self-closed tags.
	/// </summary>
	public RssItem() : this("", "", "")
  {
  }
	public RssItem(System.String title, System.String description) : this(title, description, "")
  {
  }
	/// <summary>
	/// Cached serialized form that GetXml returns while isDirty is false.
	/// </summary>
	private string xml = "";
	private string extraXml = "";
	/// <summary>
	/// Written to guid@isPermaLink only when a guid is set; GetIsPermaLink refreshes it from that
	/// attribute when the attribute is non-empty.
	/// </summary>
	private bool isPermaLink = true;

	public RssItem(System.String title, System.String description, System.String link) : base("item", "")
  {
		isDirty = true;
		SetTitle(title);
		SetDescription(description);
		SetLink(link);
	}

	/// <summary>
	/// Builds the cached xml from the parsed node: an item start tag that repeats the node's
	/// namespace declarations, the text the parser returns for the node's range, and a closing tag.
	/// isDirty keeps its default of false, so GetXml returns this text until a setter runs.
	/// </summary>
	internal RssItem(XmlParser parser, ElementNode node, bool deep) : base(parser, node, deep)
  {
		TextBuffer buffer = new TextBuffer("<item");
		ObjectList namespaces = node.Namespaces;
		for (int i = 0; i < namespaces.Count; i++)
    {
			NamespaceDeclaration declaration = (NamespaceDeclaration) namespaces[i];
			// An empty prefix means a default namespace, written as xmlns="..." instead of
			// xmlns:prefix="...".
			if (declaration.GetPrefix().Length > 0)
      {
				buffer.AppendString(" xmlns:" + declaration.GetPrefix() + "=\"" + declaration.GetNamespaceUri() + "\"");
			}
      else
      {
				buffer.AppendString(" xmlns=\"" + declaration.GetNamespaceUri() + "\"");
			}
		}
		buffer.AppendString(">" + parser.GetRange(node.EndIndex, node.LinePosition) + "</item>");
		xml = buffer.ToText();
	}

	/// <summary>
	/// Re-serializes only when dirty; Write clears isDirty, so later calls return the cached string
	/// until the next change.
	/// </summary>
	public System.String GetXml()
  {
		if (isDirty)
    {
			TextBuffer buffer = new TextBuffer();
			Write(buffer);
			xml = buffer.ToText();
		}
		return xml;
	}

	/// <summary>
	/// Replaces the whole content. The root is loaded shallowly for its name, attributes and own
	/// text, then each direct child is loaded deeply as its own FeedElement, so paths like
	/// "source@url" resolve one level down. The input becomes the cache and isDirty is cleared, so
	/// GetXml returns the given text verbatim rather than a re-serialization.
	/// </summary>
	public void LoadXml(System.String value)
  {
		// Reset empties the name because it is "item", so afterwards the name comes from the
		// parsed root; on the empty-input path it stays empty.
		Reset();
		if (StringUtil.IsEmpty(value))
    {
			xml = value;
			isDirty = false;
			return;
		}
		XmlParser parser = new XmlParser(this, new object());
		parser.WriteElement(value, true);
		ElementNode root = parser.rootNode;
		Load(parser, root, false);
		for (ElementNode child = root.GetFirstChild(); child != null; child = child.GetNextSibling())
    {
			FeedElement element = new FeedElement(parser, child, true);
			if (element != null)
      {
				Add(element);
			}
		}
		xml = value;
		isDirty = false;
	}

	public System.String GetAuthor()
  {
		return GetValue(AuthorName);
	}

	public System.String GetCategory()
  {
		return GetValue(CategoryName);
	}

	public System.String GetCategoryDomain()
  {
		return GetValue(CategoryDomainName);
	}

	public System.String GetComments()
  {
		return GetValue(CommentsName);
	}

	public System.String GetDescription()
  {
		return GetValue(DescriptionName);
	}

	public System.String GetEnclosureLength()
  {
		return GetValue(EnclosureLengthName);
	}

	public System.String GetEnclosureType()
  {
		return GetValue(EnclosureTypeName);
	}

	public System.String GetEnclosureUrl()
  {
		return GetValue(EnclosureUrlName);
	}

	public System.String GetGuid()
  {
		return GetValue(GuidName);
	}

	/// <summary>
	/// Keeps the stored flag when the attribute is missing or empty; otherwise only the exact
	/// lowercase "true" counts as true, so "True" or "1" give false. The result is also stored back
	/// into the field.
	/// </summary>
	public bool GetIsPermaLink()
  {
		if (!string.IsNullOrEmpty(GetValue(GuidIsPermaLinkName)))
    {
			isPermaLink = GetValue(GuidIsPermaLinkName).Equals("true");
		}
		return isPermaLink;
	}

	public System.String GetLink()
  {
		return GetValue(LinkName);
	}

	public System.String GetPubDate()
  {
		return GetValue(PubDateName);
	}

	public System.String GetSource()
  {
		return GetValue(SourceName);
	}

	public System.String GetSourceUrl()
  {
		return GetValue(SourceUrlName);
	}

	public System.String GetTitle()
  {
		return GetValue(TitleName);
	}

	public void SetAuthor(System.String value)
  {
		SetValue(AuthorName, value);
	}

	public void SetCategory(System.String value)
  {
		SetValue(CategoryName, value);
	}

	public void SetCategoryDomain(System.String value)
  {
		SetValue(CategoryDomainName, value);
	}

	public void SetComments(System.String value)
  {
		SetValue(CommentsName, value);
	}

	public void SetDescription(System.String value)
  {
		SetValue(DescriptionName, value);
	}

	public void SetEnclosureLength(System.String value)
  {
		SetValue(EnclosureLengthName, value);
	}

	public void SetEnclosureType(System.String value)
  {
		SetValue(EnclosureTypeName, value);
	}

	public void SetEnclosureUrl(System.String value)
  {
		SetValue(EnclosureUrlName, value);
	}

	/// <summary>
	/// value must not be null, since its Length is read. An empty guid sets the isPermaLink
	/// attribute to an empty string; any other guid writes the current flag as "true" or "false".
	/// </summary>
	public void SetGuid(System.String value)
  {
		SetValue(GuidName, value);
		if (value.Length == 0)
    {
			SetValue(GuidIsPermaLinkName, "");
			return;
		}
		SetValue(GuidIsPermaLinkName, isPermaLink ? "true" : "false");
	}

	/// <summary>
	/// The flag is always stored, but the attribute is only written when a guid exists; otherwise
	/// the stored flag is applied when SetGuid runs.
	/// </summary>
	public void SetIsPermaLink(bool value)
  {
		isPermaLink = value;
		if (GetGuid().Length > 0)
    {
			SetValue(GuidIsPermaLinkName, value ? "true" : "false");
		}
	}

	public void SetLink(System.String value)
  {
		SetValue(LinkName, value);
	}

	public void SetPubDate(System.String value)
  {
		SetValue(PubDateName, value);
	}

	public void SetSource(System.String value)
  {
		SetValue(SourceName, value);
	}

	public void SetSourceUrl(System.String value)
  {
		SetValue(SourceUrlName, value);
	}

	public void SetTitle(System.String value)
  {
		SetValue(TitleName, value);
	}

	/// <summary>
	/// Raw text appended after the child elements on write; it is not escaped and takes no part in
	/// GetValue lookups.
	/// </summary>
	public void SetExtraXml(System.String value)
  {
		extraXml = value;
		isDirty = true;
	}

	/// <summary>
	/// Starts from a new item, clears its three default children, then copies each child, cloning
	/// those that implement ICloneable. Only the children and extraXml are carried over; the item's
	/// own attributes, text and isPermaLink field start from defaults.
	/// </summary>
	public override object Clone()
  {
		RssItem copy = new RssItem();
		copy.Clear();
		for (int i = 0; i < Size(); i++)
    {
			if (ElementAt(i) is ICloneable)
      {
				copy.Add(((FeedElement) ElementAt(i)).Clone());
			}
      else
      {
				copy.Add(ElementAt(i));
			}
		}
		copy.SetExtraXml(extraXml);
		return copy;
	}

	public override void WriteContent(TextBuffer buffer)
  {
		base.WriteContent(buffer);
		if (extraXml.Length > 0)
    {
			buffer.AppendString(extraXml + "\r\n");
		}
	}
}

/// <summary>
/// A named XML element whose child elements are this list's own entries, with its attributes kept
/// in a separate list.
/// </summary>
internal class FeedElement : ObjectList
{
	/// <summary>
	/// Set by the RssItem constructors, SetValue and SetExtraXml; cleared by Write and Reset.
	/// GetXml reads it to decide whether to re-serialize.
	/// </summary>
	internal bool isDirty;

	public const int IndentNone = 0;
	public const int IndentSingle = 1;

	/// <summary>
	/// Zero means text is escaped on write; any other value writes text raw. WriteContent copies it
	/// to every child before writing that child.
	/// </summary>
	public int IndentLevel;
	private string name = "";
	private string text = "";
	internal ObjectList attributes = new ObjectList();
	internal ObjectList cache = new ObjectList();

	public FeedElement(System.String elementName, System.String elementText)
  {
		name = elementName;
		text = elementText;
	}

	public FeedElement(XmlParser parser, ElementNode node, bool deep)
  {
		Load(parser, node, deep);
	}

	/// <summary>
	/// Takes the name, attributes and text from a parsed node. With deep set, the parser's text for
	/// each child's range is appended after the node's own text, so nested markup is kept as raw
	/// text in this element rather than as child objects.
	/// </summary>
	protected internal void Load(XmlParser parser, ElementNode node, bool deep)
  {
		name = node.GetName();
		ElementNode parent = node.GetParent();
		// Children of image and textinput get a path prefix; both matches ignore case. Elements
		// with these prefixes are never written by WriteStart, WriteContent or WriteEnd.
		if (parent != null && (parent.GetName().ToLower(System.Globalization.CultureInfo.InvariantCulture)).Equals("image"))
    {
			name = "image/" + name;
		}
    else if (parent != null && (parent.GetName().ToLower(System.Globalization.CultureInfo.InvariantCulture)).Equals("textinput"))
    {
			name = "textInput/" + name;
		}
		attributes = node.Attributes;
		ElementNode current = node;
		int capacity = 16;
		if (deep)
    {
			capacity = current.LineNumber - current.StartIndex;
		}
		TextBuffer buffer = new TextBuffer(capacity);
		buffer.AppendString(current.GetText());
		if (deep)
    {
			for (ElementNode child = current.GetFirstChild(); child != null; child = child.GetNextSibling())
      {
				buffer.AppendString(parser.GetRange(child.EndIndex, child.LinePosition));
			}
		}
		text = buffer.ToText();
	}

	/// <summary>
	/// Counts direct children whose name matches exactly and returns the count as a decimal string,
	/// "0" when none match.
	/// </summary>
	public System.String CountChildren(System.String childName)
  {
		int count = 0;
		for (int i = 0; i < Size(); i++)
    {
			if ((GetChild(i).GetName()).Equals(childName))
      {
				count++;
			}
		}
		return count.ToString();
	}

	/// <summary>
	/// A missing child yields "", but a present child that lacks the attribute yields null from
	/// GetAttribute, so callers can receive either.
	/// </summary>
	public System.String GetValue(string path)
  {
		System.String[] parts = StringUtil.Split(path, "@");
		FeedElement element = FindChild(parts[0]);
		if (element == null)
    {
			return "";
		}
		if (parts.Length > 1)
    {
			return element.GetAttribute(parts[1]);
		}
		return element.GetText();
	}

	/// <summary>
	/// Creates the child when absent and appends it at the end, so setting "enclosure@url" on an
	/// item without an enclosure adds an enclosure element with empty text. Marks this element
	/// dirty, not the child.
	/// </summary>
	public void SetValue(System.String path, System.String value)
  {
		System.String[] parts = StringUtil.Split(path, "@");
		FeedElement element = FindChild(parts[0]);
		if (element == null)
    {
			element = new FeedElement(parts[0], "");
			Add(element);
		}
		if (parts.Length > 1)
    {
			element.SetAttribute(parts[1], value);
		}
    else
    {
			element.SetText(value);
		}
		isDirty = true;
	}

	public System.String GetName()
  {
		return name;
	}

	public System.String GetText()
  {
		return text;
	}

	public void SetText(string value)
  {
		text = value;
	}

	/// <summary>
	/// Returns null, not "", when no attribute has that exact, case-sensitive name.
	/// </summary>
	public System.String GetAttribute(string attributeName)
  {
		NativeXmlAttribute attribute = FindAttribute(attributeName);
		if (attribute == null)
    {
			return null;
		}
		return attribute.Value;
	}

	private NativeXmlAttribute FindAttribute(System.String attributeName)
  {
		for (int i = 0; i < attributes.Count; i++)
    {
			if (((NativeXmlAttribute) attributes[i]).GetName().Equals(attributeName))
      {
				return (NativeXmlAttribute) attributes[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Updates the first attribute with a matching name or else appends a new one, so repeated
	/// calls never add duplicates.
	/// </summary>
	public void SetAttribute(System.String attributeName, System.String value)
  {
		NativeXmlAttribute attribute = FindAttribute(attributeName);
		if (attribute == null)
    {
			attributes.Add(attribute = new NativeXmlAttribute());
			attribute.Name = attributeName;
		}
		attribute.Value = value;
	}

	public FeedElement GetChild(int index)
  {
		return (FeedElement) ElementAt(index);
	}

	/// <summary>
	/// Scans children in order. An exact name match wins; otherwise, if the path ends in "]" and
	/// starts with this child's name, an int parsed from the text after "[" is added to this
	/// child's position. If that parses to 1 and the first category sits at position 2,
	/// "category[1]" returns the child at position 3.
	/// </summary>
	public FeedElement FindChild(System.String childName)
  {
		for (int i = 0; i < Size(); i++)
    {
			FeedElement child = GetChild(i);
			if (child.GetName().Equals(childName))
      {
				return child;
			}
			if (childName.StartsWith(child.GetName(), StringComparison.Ordinal) && childName.EndsWith("]", StringComparison.Ordinal))
      {
				return GetChild(i + int.Parse(StringUtil.Substring(childName, childName.IndexOf("[", StringComparison.Ordinal) + 1, childName.Length - 1)));
			}
		}
		return null;
	}

	/// <summary>
	/// Writes "&lt;name" and the attributes. With text the tag closes with "&gt;" so the text
	/// follows directly; with only children it closes with "&gt;" and a line break; with neither it
	/// is self-closed. The image/ test is case-sensitive, while textinput/ is checked lowercased.
	/// </summary>
	public void WriteStart(TextBuffer buffer)
  {
		if (name.StartsWith("image/", StringComparison.Ordinal) || (name.ToLower(System.Globalization.CultureInfo.InvariantCulture)).StartsWith("textinput/", StringComparison.Ordinal))
    {
			return;
		}
		buffer.AppendString("<" + name);
		WriteAttributes(buffer);
		if (HasContent())
    {
			buffer.AppendString(text.Length > 0 ? ">" : ">\r\n");
			return;
		}
		buffer.AppendString("/>\r\n");
	}

	/// <summary>
	/// Non-empty text or at least one child; WriteStart, WriteContent and WriteEnd all use this
	/// test, so they agree on when a tag is self-closed.
	/// </summary>
	public bool HasContent()
  {
		return text.Length > 0 || Size() > 0;
	}

	/// <summary>
	/// Values are escaped with quotes turned into &amp;quot;, and a non-empty prefix is written
	/// before the name.
	/// </summary>
	public void WriteAttributes(TextBuffer buffer)
  {
		for (int i = 0; i < attributes.Count; i++)
    {
			NativeXmlAttribute attribute = (NativeXmlAttribute) attributes[i];
			buffer.AppendString(" ");
			if (attribute.Prefix.Length > 0)
      {
				buffer.AppendString(attribute.Prefix + ":");
			}
			buffer.AppendString(attribute.Name + "=\"" + Escape(attribute.Value, true) + "\"");
		}
	}

	/// <summary>
	/// Closes the tag only when WriteStart left it open, which is when HasContent is true.
	/// </summary>
	public void WriteEnd(TextBuffer buffer)
  {
		if (name.StartsWith("image/", StringComparison.Ordinal) || (name.ToLower(System.Globalization.CultureInfo.InvariantCulture)).StartsWith("textinput/", StringComparison.Ordinal))
    {
			return;
		}
		if (HasContent())
    {
			buffer.AppendString("</" + name + ">\r\n");
		}
	}

	/// <summary>
	/// Returns only the inner content, without this element's own start and end tags.
	/// </summary>
	public System.String ToXmlString()
  {
		TextBuffer buffer = new TextBuffer();
		WriteContent(buffer);
		return buffer.ToText();
	}

	/// <summary>
	/// Writes the text, escaped when IndentLevel is 0, then each child in full through Write after
	/// giving it this element's IndentLevel.
	/// </summary>
	public virtual void WriteContent(TextBuffer buffer)
  {
		if (name.StartsWith("image/", StringComparison.Ordinal) || (name.ToLower(System.Globalization.CultureInfo.InvariantCulture)).StartsWith("textinput/", StringComparison.Ordinal))
    {
			return;
		}
		if (HasContent())
    {
			buffer.AppendString(IndentLevel == 0 ? Escape(text, false) : text);
			for (int i = 0; i < Size(); i++)
      {
				GetChild(i).SetIndentLevel(IndentLevel);
				GetChild(i).Write(buffer);
			}
		}
	}

	public int GetIndentLevel()
  {
		return IndentLevel;
	}

	public void SetIndentLevel(System.Int32 level)
  {
		IndentLevel = level;
	}

	/// <summary>
	/// Replaces &lt;, &gt; and &amp; with entities, and " only when inAttribute; every other
	/// character passes through. For example a&lt;b &amp; "c" gives a&amp;lt;b &amp;amp; "c" in
	/// text and a&amp;lt;b &amp;amp; &amp;quot;c&amp;quot; in an attribute.
	/// </summary>
	protected static System.String Escape(System.String value, bool inAttribute)
  {
		TextBuffer buffer = new TextBuffer();
		for (int i = 0; i < value.Length; i++)
    {
			char c = value[i];
			switch (c)
      {
				case '\t' :
				case '\n' :
				case '\r' :
				case ' ':
					buffer.AppendChar(c);
					break;
				case '<':
					buffer.AppendString("&lt;");
					break;
				case '>':
					buffer.AppendString("&gt;");
					break;
				case '&':
					buffer.AppendString("&amp;");
					break;
				case '\"':
					if (inAttribute)
          {
						buffer.AppendString("&quot;");
					}
          else
          {
						buffer.AppendChar(c);
					}
					break;
				default:
					buffer.AppendChar(c);
					break;
			}
		}
		return buffer.ToText();
	}

	/// <summary>
	/// Clears isDirty only after all three parts have been written.
	/// </summary>
	public void Write(TextBuffer buffer)
  {
		WriteStart(buffer);
		WriteContent(buffer);
		WriteEnd(buffer);
		isDirty = false;
	}

	/// <summary>
	/// Empties children, attributes, cache and text. The name is cleared only when it is "item", so
	/// other elements keep their names.
	/// </summary>
	public virtual void Reset()
  {
		Clear();
		attributes.Clear();
		cache.Clear();
		if (name.Equals("item"))
    {
			name = "";
		}
		text = "";
		isDirty = false;
	}

	/// <summary>
	/// The copy gets the same name and text, receives this element's entries through AddRange, and
	/// gets each attribute through that attribute's Clone. isDirty and IndentLevel stay at their
	/// defaults.
	/// </summary>
	public override object Clone()
  {
		FeedElement copy = new FeedElement(name, text);
		copy.AddRange(this);
		for (int i = 0; i < attributes.Count; i++)
    {
			copy.attributes.Add(((NativeXmlAttribute) attributes[i]).Clone());
		}
		return copy;
	}
}

internal class EncryptingStream : ByteStream
{
	private ByteStream inner;
	private CryptoFacade crypto;
	private byte[] buffer;
	private int count;

	public EncryptingStream(ByteStream stream, CryptoFacade facade)
  {
		inner = stream;
		crypto = facade;
		// Holds 10000 blocks: the block size for the facade's current state divided by 8, times
		// 10000, so a block size of 128 gives 160000 bytes. A full buffer is therefore a whole
		// number of blocks.
		buffer = new byte[((CryptoFacade.GetSymmetricBlockSizeById(facade.GetCurrentState()) / 8) * 10000)];
	}

	public override void Flush()
  {
		FlushBuffer(true);
		inner.Flush();
	}

	/// <summary>
	/// Flushes a full buffer before storing, so count never exceeds the buffer length.
	/// </summary>
	public override void WriteByte(int value)
  {
		if (count >= buffer.Length)
    {
			FlushBuffer(false);
		}
		buffer[count++] = (byte) value;
	}

	public override void WriteBytes(System.Byte[] data)
  {
		WriteRange(data, 0, data.Length);
	}

	/// <summary>
	/// Copies in chunks that fit the free space, flushing whenever the buffer is full. For 250000
	/// bytes into an empty 160000-byte buffer, the first 160000 fill it, the next pass flushes
	/// them, and the last 90000 stay buffered until a later flush.
	/// </summary>
	public override void WriteRange(Byte[] data, int offset, int length)
  {
		for (int written = 0; written < length;)
    {
			if (count >= buffer.Length)
      {
				FlushBuffer(false);
			}
			int chunk = Math.Min(length - written, buffer.Length - count);
			ArrayUtil.ArrayCopy(data, offset + written, buffer, count, chunk);
			written += chunk;
			count += chunk;
		}
	}

	/// <summary>
	/// Does nothing when empty. A full buffer on a non-final flush is passed to the crypto call
	/// with its last argument false; a final flush, or any partial buffer, passes true.
	/// </summary>
	public void FlushBuffer(bool final)
  {
		if (count == 0)
    {
			return;
		}
		try
    {
			switch (count == buffer.Length && !final)
      {
				case true:
					inner.WriteBytes(crypto.DecryptSymmetric(buffer, 0, count, false));
					break;
				default:
					inner.WriteBytes(crypto.DecryptSymmetric(buffer, 0, count, true));
					break;
			}
		}
    catch (Exception ex)
    {
			// Any failure is rethrown as NativeException 2801; count is not reset on that path, so
			// the buffered bytes remain.
			throw new NativeException(2801, "Error Encrypting data: " + NativeException.GetMessage(ex));
		}
		count = 0;
	}

	/// <summary>
	/// Flushing first processes pending bytes as the final chunk before the inner stream closes.
	/// </summary>
	public override void Close()
  {
		Flush();
		inner.Close();
	}
}

/// <summary>
/// Supplies the entry types and lists used by the storage client base and forwards its listing
/// callbacks to the owner.
/// </summary>
internal class ServiceListHandler : S3ClientBase<ValueHolder, StorageObjectInfo, ObjectRecord>
{
	private IFragmentListener listener;
	private ObjectList bucketEntries = new ObjectList();
	private ObjectList objectEntries = new ObjectList();
	private ObjectList partEntries = new ObjectList();

	/// <summary>
	/// The owner becomes the listener only when it implements IFragmentListener; otherwise every
	/// notification below is dropped.
	/// </summary>
	public ServiceListHandler(object owner, object state) : base(owner, state, 0)
  {
		if (owner is IFragmentListener)
    {
			listener = (IFragmentListener) owner;
		}
		ProviderLocked = true;
	}

	protected internal override ValueHolder CreateBucketEntry()
  {
		return new ValueHolder();
	}

	protected internal override StorageObjectInfo CreateObjectEntry()
  {
		return new StorageObjectInfo();
	}

	protected internal override ObjectRecord CreatePartEntry()
  {
		return new ObjectRecord();
	}

	protected internal override ObjectList BucketEntryList()
  {
		return bucketEntries;
	}

	protected internal override ObjectList ObjectEntryList()
  {
		return objectEntries;
	}

	protected internal override ObjectList PartEntryList()
  {
		return partEntries;
	}

	/// <summary>
	/// Handles two property names itself: a get returns the current value and a set returns an
	/// empty string. Any other name goes to the base class.
	/// </summary>
	protected internal override string HandleProperty(PropertyRequest request)
  {
		if (request.NameIs("GoogleProjectId"))
    {
			if (request.IsGet())
      {
				return GetGoogleProjectId();
			}
			SetGoogleProjectId(request.GetValue());
		}
    else if (request.NameIs("OAuthAuthorization"))
    {
			if (request.IsGet())
      {
				return GetAuthorization();
			}
			SetAuthorization(request.GetValue());
		}
    else
    {
			return base.HandleProperty(request);
		}
		return @"";
	}

	public override void NotifyBucketList(System.String bucketName, System.String creationDate, System.String ownerId, System.String ownerName)
  {
		if (listener != null)
    {
			listener.FireBucketList(bucketName, creationDate, ownerId, ownerName);
		}
	}

	/// <summary>
	/// Passes the interrupt array itself, so any change the listener makes to its elements is
	/// visible to the caller.
	/// </summary>
	public override void OnFragmentProgress(System.Int32 fragmentNumber, System.Int32 fragmentCount, bool[] interrupt)
  {
		if (listener != null)
    {
			listener.FireFragmentComplete(fragmentNumber, fragmentCount, interrupt);
		}
	}

	public override void NotifyMetadataList(System.String name, System.String value)
  {
		if (listener != null)
    {
			listener.FireMetadataList(name, value);
		}
	}

	public override void NotifyObjectList(System.String bucketName, System.String objectName, System.String lastModified, System.Int64 size, System.String eTag, System.String ownerId, System.String ownerName, System.String uploadId, System.String versionId, bool latestVersion, bool deleted)
  {
		if (listener != null)
    {
			listener.FireObjectList(bucketName, objectName, lastModified, size, eTag, ownerId, ownerName, uploadId, versionId, latestVersion, deleted);
		}
	}

	public override void NotifyPartList(System.Int32 partNumber, System.String bucketName, System.String objectName, System.Int64 size, System.String eTag, System.String lastModified, System.String uploadId)
  {
		if (listener != null)
    {
			listener.FirePartList(partNumber, bucketName, objectName, size, eTag, lastModified, uploadId);
		}
	}

	public override void NotifyPrefixList(System.String prefix, System.String bucketName)
  {
		if (listener != null)
    {
			listener.FirePrefixList(prefix, bucketName);
		}
	}
}
}
